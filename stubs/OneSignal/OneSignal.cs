// Stand-in for the OneSignal push SDK: logs registration, tags and posted notifications.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class OneSignal
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	/// <summary>
	/// inNotificationDelegate is never stored or called, so no received notification reaches the
	/// game, unlike OneSignal; googleProjectNumber is ignored.
	/// </summary>
	public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate, bool autoRegister)
	{
		Debug.Log("OneSignal: init " + appId + (autoRegister ? ", registering" : ""));
	}

	public static void RegisterForPushNotifications() => Debug.Log("OneSignal: register for push notifications");

	public static void SendTags(IDictionary<string, string> tags) =>
		Debug.Log("OneSignal: tags " + string.Join(", ", tags.Select(t => t.Key + "=" + t.Value)));

	public static void PostNotification(Dictionary<string, object> data)
	{
		Debug.Log("OneSignal: post notification " + string.Join(", ", data.Select(d => d.Key + "=" + d.Value)));
	}
}
