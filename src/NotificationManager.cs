/*
 * Sets up OneSignal push notifications once per process, from Start or from a direct call. The
 * first time the saved game data shows no registration, it registers the device and sends player
 * stats as tags. Incoming notifications only trigger a tracking event and a log line.
 */
using UnityEngine;
using Sample.Data;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour 
{
	public static bool finished_init = false;

	void Start() 
	{
		NotificationManager.InitNotifications();
	}

	public static void InitNotifications()
	{
		// The static flag is shared by every instance, so a second manager in a later scene does
		// not call OneSignal.Init again.
		if(finished_init) return;

		OneSignal.Init(GameSettings.PUSH_APP_ID, GameSettings.PUSH_APP_ID_ANDROID, HandleNotification, false);

		if(GameData.Get().pushRegistered == false)
		{
			RegisterNotifications ();
		}

		finished_init = true;
	}

	private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive) 
    {
		Tracking.TrackEvent ("recieved_notif", null);
		Debug.Log ("ONE SIGNAL PUSH WAS COMPLETED!");
	}

	public static void PushNotification(Dictionary<string, object> data)
	{
		OneSignal.PostNotification(data);
	}

	public static void RegisterNotifications()
	{
		OneSignal.RegisterForPushNotifications ();

		// The flag is saved right away, so registration and the tag upload run once per saved game
		// data rather than once per launch.
		GameData.Get().pushRegistered = true;
		GameData.Get().Save();

		OneSignal.SendTags (new Dictionary<string, string> () { {"lang", Application.systemLanguage.ToString () }, {"model", Application.platform.ToString()}, 
			{"disabled_ad", GameData.Get().disabledAds.ToString()}, {"levels_cleared", GameData.Get().levelsCleared.ToString()}, {"time_played", GameData.Get().totalPlayedTime.ToString()}});
	}
}
