// The MapScene: the scrolling level map with its blocks and hero, the map's buttons, and the rankings.
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
	public static class MapScene
	{
		public static void Build()
		{
			StartScene.Camera("Main Camera");
			var canvasGo = StartScene.Canvas("MapCanvas");
			var canvas = canvasGo.GetComponent<Canvas>();
			Add<BgResizer>(Obj("Background", canvasGo));
			Add<GameGUICamConfig>(Obj("GUICamera", canvasGo, false));

			// The map: a scroll view whose content holds the blocks that MapManager loads.
			var scroll = Obj("MapScroll", canvasGo);
			((RectTransform)scroll.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
			var mapRoot = (RectTransform)Obj("MapRoot", scroll).transform;
			var scrollRect = Add<ScrollRect>(scroll, ("content", mapRoot));
			var manager = Add<MapManager>(Obj("MapManager", canvasGo), ("mapBlockPrefabs", Prefabs.MapBlocks),
				("mapRoot", mapRoot), ("canv", canvas), ("scrollRect", scrollRect), ("loadingPref", Prefabs.LoadingBar),
				("correction", ScriptableObject.CreateInstance<MapScrollCorrectionValues>()));
			Add<HeroController>(Obj("Hero", canvasGo), ("mapManager", manager), ("avatarsPrefabs", Prefabs.Avatars.ToArray()),
				("canv", canvas), ("mapRoot", mapRoot));

			// Rankings: the App42 boards of passed levels, and the legacy Facebook friends board.
			var rankings = Obj("Rankings", canvasGo);
			var rootList = Obj("root_list", rankings).transform;
			GlobalRankings global = null;
			var friends = Btn("FriendsRankingButton", rankings, () => global.btnShowFriends());
			var world = Btn("WorldRankingButton", rankings, () => global.btnShowWorld());
			Add<Animation>(friends.gameObject);
			Add<Animation>(world.gameObject);
			global = Add<GlobalRankings>(rankings, ("userItemPrefab", Prefabs.RankingItem), ("root_list", rootList),
				("buttons", new[] { friends.gameObject, world.gameObject }), ("waitingObject", Obj("Waiting", rankings)));
			FacebookBoard(canvasGo);
			Add<SocialLogo>(Obj("SocialLogo", canvasGo, false), ("logo", Obj("Logo", canvasGo)), ("clicksToLogo", 3));
			Add<SocialBtnEnabled>(Obj("SocialButton", canvasGo));

			// The map's own buttons, shown as the MainUI screen.
			var ui = Obj("MapUI", canvasGo);
			var timerPanel = Obj("TimerPanel", ui);
			var view = Add<MapUIView>(ui, ("m_timeLeftText", Label("TimeLeft", timerPanel)), ("m_timerPanel", timerPanel),
				("lifeIcon", Blank("life")));
			Set(view, "m_extraLifeBtn", Popups.PPBtn("ExtraLifeButton", ui, view.ShowExtraLifePopup));
			Set(view, "m_SettingsButton", Btn("SettingsButton", ui, view.ShowSettings));
			Set(view, "m_MarketButton", Btn("ShopButton", ui, view.ShowMarket));
			Set(view, "m_WindowsButton", Btn("WindowsButton", ui, view.ShowWindows));
			Set(view, "m_NoAdsButton", Btn("NoAdsButton", ui, view.RemoveAds));

			Prefabs.ViewManager(canvasGo);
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
			rankings = Add<UsersRankings>(users, ("userItemPrefab", Prefabs.UserItem), ("buttons", new[] { friends, world }),
				("waitingObject", Obj("waiting", users, false)));
			var fb = Add<FacebookLeaderboard>(board, ("facebookListBtn", login), ("userRankings", rankings));
			Add<ClickHandler>(Obj("FriendsLeaderboardButton", canvas, false)).onClick = fb.checkAndShowLeaderboard;
			Add<ClickHandler>(login).onClick = fb.btnClickLogin;
			Add<ClickHandler>(friends).onClick = rankings.btnShowFriends;
			Add<ClickHandler>(world).onClick = rankings.btnShowWorld;
		}
	}
}
