// The MapScene: the scrolling level map with its blocks and hero, the map's buttons, and the rankings.
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
	/// <summary>
	/// MapScene builds the map scene in code: a scroll view with the map, the hero, the rankings
	/// boards and the map's buttons.
	/// </summary>
	public static class MapScene
	{
		public static void Build()
		{
			StartScene.Camera("Main Camera");
			var canvasGo = StartScene.Canvas("MapCanvas");
			// A screen-space canvas: world units are screen pixels, the map's rects grow up from their bottom edge.
			canvasGo.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			var canvas = canvasGo.GetComponent<Canvas>();
			Add<BgResizer>(Obj("Background", canvasGo));
			Add<GameGUICamConfig>(Obj("GUICamera", canvasGo, false));

			// The map: a scroll view whose content holds the blocks that MapManager loads.
			var scroll = Obj("MapScroll", canvasGo);
			var viewport = (RectTransform)scroll.transform;
			// The viewport fills the screen. Its bottom-centre pivot, moved down half a screen,
			// puts its bottom edge on the screen's bottom: 1920 pixels high gives local y -960.
			viewport.sizeDelta = new Vector2(Screen.width, Screen.height);
			viewport.pivot = new Vector2(0.5f, 0f);
			viewport.localPosition = new Vector3(0, -Screen.height / 2f, 0);
			var mapRoot = (RectTransform)Obj("MapRoot", scroll).transform;
			// The content also pivots at its bottom, so its height grows upward from the bottom of
			// the view.
			mapRoot.pivot = new Vector2(0.5f, 0f);
			// The same content rect is handed to ScrollRect, MapManager and the hero, so all three
			// work on one map.
			var scrollRect = Add<ScrollRect>(scroll, ("content", mapRoot));
			// MapManager gets the three block prefabs, the loading bar, the canvas, the scroll
			// view and the empty corrections asset.
			var manager = Add<MapManager>(Obj("MapManager", canvasGo), ("mapBlockPrefabs", Prefabs.MapBlocks),
				("mapRoot", mapRoot), ("canv", canvas), ("scrollRect", scrollRect), ("loadingPref", Prefabs.LoadingBar),
				("correction", Correction()));
			// The avatars are stored as a list but handed over as an array.
			Add<HeroController>(Obj("Hero", canvasGo), ("mapManager", manager), ("avatarsPrefabs", Prefabs.Avatars.ToArray()),
				("canv", canvas), ("mapRoot", mapRoot));

			// Rankings: the App42 boards of passed levels, and the legacy Facebook friends board.
			var rankings = Obj("Rankings", canvasGo);
			var rootList = Obj("root_list", rankings).transform;
			var friends = Btn("FriendsRankingButton", rankings);
			var world = Btn("WorldRankingButton", rankings);
			Add<Animation>(friends.gameObject);
			Add<Animation>(world.gameObject);
			// GlobalRankings receives both ranking buttons and a waiting object; each button's
			// click calls its matching show method below.
			var global = Add<GlobalRankings>(rankings, ("userItemPrefab", Prefabs.RankingItem), ("root_list", rootList),
				("buttons", new[] { friends.gameObject, world.gameObject }), ("waitingObject", Obj("Waiting", rankings)));
			friends.onClick.AddListener(global.btnShowFriends);
			world.onClick.AddListener(global.btnShowWorld);
			FacebookBoard(canvasGo);
			Legacy(canvasGo);
			// SocialLogo is handed a Logo object and a click count of 3.
			Add<SocialLogo>(Obj("SocialLogo", canvasGo, false), ("logo", Obj("Logo", canvasGo)), ("clicksToLogo", 3));
			Add<SocialBtnEnabled>(Obj("SocialButton", canvasGo));

			// The map's own buttons, shown as the MainUI screen.
			var ui = Obj("MapUI", canvasGo);
			var timerPanel = Obj("TimerPanel", ui);
			// The view gets the time label and its timer panel, plus a blank "life" sprite as the
			// life icon.
			var view = Add<MapUIView>(ui, ("m_timeLeftText", Label("TimeLeft", timerPanel)), ("m_timerPanel", timerPanel),
				("lifeIcon", Blank("life")));
			// Each button is created with its click handler and also stored in the view's field,
			// so the view can change it later.
			Set(view, "m_extraLifeBtn", Popups.PPBtn("ExtraLifeButton", ui, view.ShowExtraLifePopup));
			Set(view, "m_SettingsButton", Btn("SettingsButton", ui, view.ShowSettings));
			Set(view, "m_MarketButton", Btn("ShopButton", ui, view.ShowMarket));
			Set(view, "m_WindowsButton", Btn("WindowsButton", ui, view.ShowWindows));
			Set(view, "m_NoAdsButton", Btn("NoAdsButton", ui, view.RemoveAds));

			Prefabs.ViewManager(canvasGo);
		}

		/// <summary>The scroll corrections asset: Unity saves its list empty, never null; no level needs one here.</summary>
		static MapScrollCorrectionValues Correction()
		{
			// Created in memory rather than loaded from a saved asset.
			var correction = ScriptableObject.CreateInstance<MapScrollCorrectionValues>();
			correction.LevelNormals = new System.Collections.Generic.List<LevelNormal>();
			return correction;
		}

		/// <summary>The legacy NGUI parts: the wait overlay and a level button of the old map.</summary>
		static void Legacy(GameObject canvas)
		{
			// The wait overlay animates with two clips of 0.3 s each.
			var overlay = Obj("InfoOverlay", canvas, false);
			Add<UIPanel>(overlay);
			var overlayAnimation = Add<Animation>(overlay);
			foreach (var clip in new[] { "wait_overlay_appear", "wait_overlay_hide" })
				overlayAnimation.AddClip(clip, 0.3f);
			var close = Obj("InfoOverlayClose", overlay, false);
			Add<UIPlayTween>(close);
			// InfoOverlay gets its close button, message label and wait wheel.
			Add<InfoOverlay>(overlay, ("closeBtn", close), ("mainMessage", Add<UILabel>(Obj("InfoMessage", overlay, false))),
				("waitWheel", Obj("WaitWheel", overlay, false)));
			// The lone legacy level button gets its frame, checkmark and number parts.
			var button = Obj("LegacyLevelButton", canvas, false);
			Add<UIWidget>(button);
			Add<LevelButton>(button, ("sprFrame", Add<UISprite>(Obj("Frame", button, false))),
				("sprCheckmark", Add<UISprite>(Obj("Checkmark", button, false))), ("lblNumber", Add<UILabel>(Obj("Number", button, false))));
		}

		static void FacebookBoard(GameObject canvas)
		{
			var board = Obj("FacebookLeaderboard", canvas, false);
			var login = Obj("FacebookLoginButton", board, false);
			Add<BoxCollider>(login);
			Add<Animation>(login);
			var users = Obj("UsersRankings", board, false);
			var table = Obj("root_list", users, false);
			Add<UITable>(table);
			UsersRankings rankings = null;
			var friends = Obj("friendsButton", users, false);
			var world = Obj("worldButton", users, false);
			Add<Animation>(friends);
			Add<Animation>(world);
			// The users board gets the two buttons that switch its list and a waiting object.
			rankings = Add<UsersRankings>(users, ("userItemPrefab", Prefabs.UserItem), ("buttons", new[] { friends, world }),
				("waitingObject", Obj("waiting", users, false)));
			var fb = Add<FacebookLeaderboard>(board, ("facebookListBtn", login), ("userRankings", rankings));
			// Clicks go through ClickHandler delegates: an outside button opens the leaderboard
			// after a check, the login button logs in, and the two list buttons switch between
			// friends and world.
			Add<ClickHandler>(Obj("FriendsLeaderboardButton", canvas, false)).onClick = fb.checkAndShowLeaderboard;
			Add<ClickHandler>(login).onClick = fb.btnClickLogin;
			Add<ClickHandler>(friends).onClick = rankings.btnShowFriends;
			Add<ClickHandler>(world).onClick = rankings.btnShowWorld;
		}
	}
}
