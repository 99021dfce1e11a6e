/*
 * Scene component holding tunable store links and timing values. It is reachable through a static
 * Instance that Awake sets, so the last object to wake replaces any earlier one.
 */
using UnityEngine;

public class RemoteConfig : MonoBehaviour 
{
	public string googleFormURL = string.Empty;
	public string googleStoreURL 	= string.Empty;
	public string appleStoreURL 	= string.Empty;

	public int periodFreeLifeForAdMin = 10;
	public int lifeRefillTimeMin = 10;

	public float tilesSpeedMultiplier = 10f;

	#region Singleton

	private static RemoteConfig instance = null;
	public static RemoteConfig Instance { get { return instance; } }

	void Awake () 
	{
		instance = this;
	}

	#endregion

	public int LifeRefillTime
	{
		// Converts minutes to seconds: the default 10 gives 600.
		get { return lifeRefillTimeMin * 60; }
	}
}
