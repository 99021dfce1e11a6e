// The Start scene: the services that live across scenes, the persistent panels, and the start menu.
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
	public static class StartScene
	{
		public static void Build()
		{
			Camera("Main Camera");

			// Services kept across scenes (each calls DontDestroyOnLoad itself).
			var services = Obj("Services", (Transform)null, false);
			Add<GlobalActions>(services);
			Add<TimerManager>(services);
			Add<AdProxy>(services);
			Add<Purchaser>(services);
			Add<InputManager>(services);
			Add<RemoteConfig>(services);
			Add<AdvertizeManager>(services);
			Add<NotificationManager>(services);
			Add<LocalNotificationsManager>(services);
			Add<RemoteLevelsConfig>(Obj("RemoteLevelsConfig", (Transform)null, false),
				("url", HostGame.LevelsUrl), ("levelsToLoad", 16), ("levelsPrefixName", "level_"),
				("levelsIdFormat", "{0:D3}"), ("levelsSuffixName", ".json"), ("versionFilename", "version.txt"),
				("zipName", "levels.zip"));
			Add<com.adjust.sdk.Adjust>(Obj("Adjust", (Transform)null, false));
			Add<rg.GameAnalytics>(services);
			Add<PlayAndCallback>(services);
			Prefabs.BriefingTutorial(Obj("BriefingTutorialManager", (Transform)null, false));
			Prefabs.DebugTools();

			// The panels that stay on screen across scenes.
			Popups.PersistentPanels();

			// The start menu, with its own popup manager for the loading bar.
			var canvas = Canvas("StartCanvas");
			Prefabs.ViewManager(canvas);
			var menu = Obj("StartMenu", canvas);
			Add<StartMenu>(menu, ("start", Btn("StartButton", menu)));
		}

		public static Camera Camera(string name)
		{
			var go = Obj(name, (Transform)null, false);
			go.tag = "MainCamera";
			var cam = Add<Camera>(go);
			cam.orthographic = true;
			cam.orthographicSize = 5f;
			go.transform.position = new Vector3(0, 0, -10);
			return cam;
		}

		public static GameObject Canvas(string name)
		{
			var go = Obj(name, (Transform)null);
			Add<Canvas>(go);
			var rt = (RectTransform)go.transform;
			rt.sizeDelta = new Vector2(Screen.width, Screen.height);
			return go;
		}
	}
}
