// Stand-in for the Android local notifications plug-in: keeps the scheduled notifications and logs them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	static readonly Dictionary<int, string> s_Scheduled = new Dictionary<int, string>();

	/// <summary>
	/// Only records and logs, so nothing is shown; bgColor, sound, vibrate, lights and bigIcon are
	/// ignored, unlike the plug-in.
	/// </summary>
	public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
	{
		s_Scheduled[id] = $"{title}: {message} at {DateTime.Now + delay:yyyy-MM-dd HH:mm:ss}";
		Debug.Log($"LocalNotification: scheduled #{id} in {delay}: {s_Scheduled[id]}");
	}

	public static void CancelNotification(int id)
	{
		if (s_Scheduled.Remove(id)) Debug.Log("LocalNotification: cancelled #" + id);
	}

	public static void ClearNotifications()
	{
		Debug.Log($"LocalNotification: cleared {s_Scheduled.Count} notification(s)");
		s_Scheduled.Clear();
	}
}
