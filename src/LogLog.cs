/*
 * Wraps Unity logging: info messages are dropped when PRODUCTION_BUILD is set, but warnings and
 * errors are not.
 */
using UnityEngine;

public class LogLog {

	public static void Log(string msg)
	{
		if (!GameSettings.PRODUCTION_BUILD)
			Debug.Log(msg);
	}

	public static void Warning(string msg)
	{
		Debug.LogWarning(msg);
	}

	public static void Error(string msg)
	{
		Debug.LogError(msg);
	}
}
