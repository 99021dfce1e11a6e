/*
 * Calls GameData.Reset on click, then saves whatever GameData.Get returns afterwards.
 */
using UnityEngine;

public class BtnResetProgress : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	void OnClick () {
		LogLog.Log("Click reset");
		GameData.Reset();
		GameData.Get().Save();
	}
}
