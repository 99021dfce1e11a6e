// Ads, analytics, social, notifications, localization, debug tools and the visual parts, started from the host.
using System;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp.game;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test boots its own Game and disposes it. Tests that need the first-launch path use new
	/// Game().Start(); the rest go through Map().
	/// </summary>
	public class ServiceTests
	{
		/// <summary>A third launch: the game opens the map.</summary>
		static Game Map()
		{
			var game = new Game();
			// This is set between boot and Start, so Start sees a third launch and opens the map.
			GameData.Get().launches = 3;
			return game.Start().Run("wait 1");
		}

		/// <summary>
		/// Unlike Game.Logged, which only checks that some log line matches, this counts the
		/// matching lines. The tests use it to assert that something happened exactly N times.
		/// </summary>
		static int Count(string text) => HostRuntime.Log.Count(l => l.Contains(text));

		/// <summary>
		/// This returns component T of the object found by name, or null when no object has that
		/// name.
		/// </summary>
		static T Find<T>(string name) where T : Component => Commands.Find(name)?.GetComponent<T>();

		[Fact]
		public void Timer_CallsBackEveryPeriodWithTheTimePassed_OncePerCallback_EvenWhileTimeIsStopped()
		{
			using (var game = new Game().Start())
			{
				var passed = new System.Collections.Generic.List<float>();
				Action<float> tick = passed.Add;
				// The same delegate is added twice with the same period. Three callbacks in 3.5
				// seconds, not six, show it is called once per tick.
				TimerManager.Instance.AddListener(1f, tick);
				TimerManager.Instance.AddListener(1f, tick);
				// The callbacks keep coming with timeScale at 0, so this timer does not stop when
				// game time stops.
				Time.timeScale = 0f;
				game.Run("wait 3.5");
				Assert.Equal(3, passed.Count);
				// Each callback gets the time passed since the last one, about one second, within
				// 0.02 for the frame step.
				Assert.All(passed, p => Assert.InRange(p, 1f, 1.02f));
				// After removal, two more seconds add no callbacks.
				TimerManager.Instance.RemoveListener(1f, tick);
				game.Run("wait 2");
				Assert.Equal(3, passed.Count);
			}
		}

		[Fact]
		public void Analytics_FirstLaunchReportsTheLaunchTheFirstLevelAndTheTutorial_PauseEndsTheSession()
		{
			// No launches value is set here, so this is the first launch. The start logs the
			// session, the first-launch events, the first level's progression start and the
			// tutorial.
			using (var game = new Game().Start())
			{
				Assert.True(game.Logged("DevToDev (user '', app 1.0): session start"));
				Assert.True(game.Logged("event First Launch"));
				Assert.True(game.Logged("Adjust: event b62p62"));
				Assert.True(game.Logged("progression start Level 1 3x3 (source=Level 1 3x3, difficulty=3)"));
				Assert.True(game.Logged("DevToDev (user '', app 1.0): tutorial -1"));
				// The host "pause" command is enough to end the analytics session.
				game.Run("pause");
				Assert.True(game.Logged("session end"));
			}
		}

		[Fact]
		public void Social_FacebookLoginFromTheMapLinksThePlayer_TheWorldBoardShowsTheirPassedLevels()
		{
			using (var game = Map())
			{
				game.Run("tap FriendsLeaderboardButton", "tap FacebookLoginButton", "wait 2");
				Assert.True(BasicFacebookSocial.Instance.IsLoggedIn);
				Assert.True(GameLeaderboardSocial.Instance.IsReady);
				// Logging in saves the user info under the Facebook id and keeps that id as the
				// last profile.
				Assert.True(game.Logged("User info (" + BasicFacebookSocial.Instance.FbUserId + ") saved successfully"));
				Assert.Equal(BasicFacebookSocial.Instance.FbUserId, GameData.Get().lastUserFbProfile.UserId);

				GameLeaderboardSocial.Instance.app42SubmitTotalPassedLevels(4);
				game.Run("tap WorldRankingButton", "wait 1");
				// Single fails unless exactly one ranking row carries the host user's name.
				var row = HostRuntime.AllObjects().Select(o => o.transform)
					.Single(t => t.name == "RankingItem(Clone)" && t.Find("name").GetComponent<Text>().text == Environment.UserName);
				Assert.Equal("4", row.Find("score").GetComponent<Text>().text);
			}
		}

		[Fact]
		public void Notifications_PushRegistersAtStart_PauseSchedulesReminders_ResumeClearsThem()
		{
			// finished_init is static and outlives earlier tests' games. Clearing it before the
			// Game is created lets notifications initialize during this start.
			NotificationManager.finished_init = false;
			using (var game = new Game().Start())
			{
				Assert.Equal(1, Count("OneSignal: register for push notifications"));
				Assert.True(game.Logged("OneSignal: tags lang="));
				Assert.True(GameData.Get().pushRegistered);
				NotificationManager.finished_init = false;
				// A second init with the flag cleared again still registers only once. So
				// finished_init alone does not decide whether registration repeats.
				NotificationManager.InitNotifications();
				Assert.Equal(1, Count("OneSignal: register for push notifications"));
				// Pausing schedules local reminders, including the lives-full one, and moves the
				// notification id counter above 1.
				game.Run("pause");
				Assert.True(game.Logged("LocalNotification: scheduled #0"));
				Assert.True(game.Logged("Your lives are full. Come and play!"));
				Assert.True(GameData.Get().LastLocalNotificationId > 1);
				int scheduled = GameData.Get().LastLocalNotificationId;
				// Resuming clears as many notifications as the counter held and resets it to 0.
				game.Run("resume");
				Assert.True(game.Logged("LocalNotification: cleared " + scheduled + " notification(s)"));
				Assert.Equal(0, GameData.Get().LastLocalNotificationId);
			}
		}

		[Fact]
		public void Localization_SettingsLanguageButtonsSwitchTheTerms()
		{
			using (var game = Map())
			{
				Assert.Equal("Picture puzzle", Loc.Get("ELEMENTIX"));
				// The Russian and English buttons switch the term and then switch it back.
				game.Run("tap SettingsButton", "tap RussianButton");
				Assert.Equal("Пазл", Loc.Get("ELEMENTIX"));
				game.Run("tap EnglishButton");
				Assert.Equal("Picture puzzle", Loc.Get("ELEMENTIX"));
			}
		}

		[Fact]
		public void Debug_KeyDOpensTheLogPage_TestButtonsRun_GoToStartLoadsTheStartScene()
		{
			using (var game = Map())
			{
				Assert.Null(Commands.Find("DebugUIRoot"));
				// See PressD: one frame with D held opens the debug UI.
				PressD();
				Assert.NotNull(Commands.Find("DebugUIRoot"));
				// The logger page's TestScript logs a line, and that line also appears in the
				// page's log_msg label.
				game.Run("tap LoggerButton", "tap TestScript");
				Assert.True(game.Logged("Print Something"));
				Assert.Contains("Print Something", Find<UILabel>("log_msg").text);
				// The Start scene begins the menu playlist, so one more start proves that
				// GoToStartButton loaded it.
				int starts = Count("MasterAudio: start playlist menu");
				game.Run("tap GoToStartButton");
				Assert.Equal(starts + 1, Count("MasterAudio: start playlist menu"));
				// No error trace from DebugTools.Update may appear after the scene change.
				Assert.False(game.Logged("at DebugTools.Update"));
			}
		}

		[Fact]
		public void Visual_MapHeroBlocksAndTheBriefingPreviewRunWithoutErrors()
		{
			using (var game = Map())
			{
				game.Run("tap Level1", "wait 1");
				Assert.Equal(ScreenType.Briefing, game.Top);
				var hero = GameObject.Find("Hero");
				Assert.NotNull(hero.GetComponentInChildren<IHeroAnimationController>());
				// The hero body must have been placed away from the origin.
				Assert.NotEqual(Vector3.zero, hero.GetComponentInChildren<HeroBodyController>().transform.localPosition);
				Assert.NotNull(Find<GridPreviewImage>("Preview"));
				Assert.True(game.Logged("Main Cam aspect = 0.5625"));
				// No log line from the map or the briefing may mention an exception.
				Assert.DoesNotContain(HostRuntime.Log, l => l.Contains("Exception"));
			}
		}

		[Fact]
		public void Ads_VideoClosedBeforeItsEndWarnsThePlayerAndGivesNoLife()
		{
			using (var game = Map())
			{
				GameData.Get().PlayerLives.SpendLife(2);
				int lives = GameData.Get().PlayerLives.LivesCount;
				// With skipped videos the rewarded ad closes before its end. No life is given, a
				// Confirm popup warns the player, and the rewarded-ad event is not logged.
				IronSource.VideosSkipped = true;
				game.Run("tap ExtraLifeButton", "tap OkButton", "wait 3");
				Assert.Equal(lives, GameData.Get().PlayerLives.LivesCount);
				Assert.Equal(ScreenType.Confirm, game.Top);
				Assert.Contains(Loc.Get("AdNotFinishedText"), game.Screen);
				Assert.False(game.Logged("Rewarded ad at Map"));
			}
		}

		[Fact]
		public void Ads_NoVideoWhenUnavailableOrOffline_NoLifeAndTheInputComesBack()
		{
			using (var game = Map())
			{
				GameData.Get().PlayerLives.SpendLife(2);
				int lives = GameData.Get().PlayerLives.LivesCount;
				// With ads off no video is available. After eight seconds the player sees the
				// no-ads text, the attempt is still reported, and input is unblocked again.
				game.Run("ads off", "tap ExtraLifeButton", "tap OkButton", "wait 8");
				Assert.True(game.Logged("Can't show video..."));
				Assert.Contains(Loc.Get("NoAdsText"), game.Screen);
				Assert.True(game.Logged("Rewarded ad at Map"));
				Assert.True(game.Logged("Adjust: event 4ngj9f"));
				Assert.Equal(lives, GameData.Get().PlayerLives.LivesCount);
				Assert.False(InputManager.Instance.IsInputBlocked);

				game.Run("tap OkButton", "ads on", "tap ExtraLifeButton", "offline on", "tap OkButton");
				// The first part already logged "Can't show video..." once. A sum of 1 therefore
				// shows that the offline tap logged neither line and stopped before trying to show
				// a video.
				Assert.Equal(1, Count("Attempt to show video...") + Count("Can't show video..."));
				Assert.True(NoInternetConnectionView.Instance.gameObject.activeSelf);
				Assert.Equal(lives, GameData.Get().PlayerLives.LivesCount);
				Assert.False(InputManager.Instance.IsInputBlocked);
			}
		}

		[Fact]
		public void Ads_InterstitialRunsItsCallbackWhenClosed_NoAdsAndTheFirstLaunchesSkipIt()
		{
			using (var game = Map())
			{
				int calls = 0;
				AdProxy.Instance.PrepareInterstial();
				// A shown interstitial runs its callback once it closes.
				AdProxy.Instance.ShowInterstitial("After level win", false, () => calls++);
				game.Run("wait 2");
				Assert.Equal(1, calls);
				Assert.True(game.Logged("Interstitial ad at After level win"));

				GameData.Get().isNoAds = true;
				AdProxy.Instance.PrepareInterstial();
				// With no-ads set, the callback runs at once, with no wait, and no ad is shown.
				AdProxy.Instance.ShowInterstitial("After level win", false, () => calls++);
				Assert.Equal(2, calls);
				GameData.Get().isNoAds = false;
				GameData.Get().launches = 2;
				// On the second launch the interstitial is skipped, and its callback is not run
				// either: calls stays 2. Only the first call showed an IronSource interstitial.
				AdProxy.Instance.ShowInterstitial("After level win", false, () => calls++);
				game.Run("wait 2");
				Assert.Equal(2, calls);
				Assert.Equal(1, Count("IronSource: interstitial"));
			}
		}

		[Fact]
		public void Analytics_UnpaidPurchaseIsReportedAsAFailure()
		{
			using (var game = Map())
			{
				// Without TestPayNextPurchase the purchase goes unpaid. It is reported as an
				// iapFail for that store id and never as a real payment.
				game.Run("tap ShopButton", "tap Buy_carrot005", "wait 1");
				Assert.True(game.Logged("event iapFail (product.definition.storeSpecificId=carrot005"));
				Assert.True(game.Logged("Adjust: event 4fxolp"));
				Assert.False(game.Logged("real payment"));
			}
		}

		[Fact]
		public void Analytics_LevelEndCountsTheBoostersAndAdsOfThatLevelOnly_TutorialStepsAreSentPlusOne()
		{
			using (var game = new Game().Start())
			{
				var analytics = rg.GameAnalytics.Instance;
				// The end-of-level report sums this level's two FrostX1 uses and one watched ad.
				// Each booster use is also logged as a zero-carrot in-app purchase.
				analytics.UseBooster(EBoosterType.FrostX1);
				analytics.UseBooster(EBoosterType.FrostX1);
				analytics.WatchedRewardedAd("Fail menu", true, true);
				analytics.EndLevel(false);
				Assert.True(game.Logged("progression end Level 1 3x3 (source=Level 1 3x3, earned={Moves=15}, spent={SpentMoves=0, WatchedAds=1, FrostX1=2}, success=False)"));
				Assert.True(game.Logged("in-app purchase FrostX1 (FrostX1) x1 for 0 Carrots"));
				// StartLevel resets the per-level counts. The next report has no ads and no
				// booster entries, and EndLevel() with no argument reports success.
				analytics.StartLevel();
				analytics.EndLevel();
				Assert.True(game.Logged("spent={SpentMoves=0, WatchedAds=0}, success=True)"));
				// Tutorial step 0 is sent as 1.
				analytics.TutorialStepDone((TutorialStep)0);
				Assert.True(game.Logged("DevToDev (user '', app 1.0): tutorial 1"));
			}
		}

		[Fact]
		public void Social_LoginOfflineFails_ThenOnlineGivesTheBonusLivesOnlyOnce()
		{
			using (var game = Map())
			{
				// Lives and bonus lives are summed, because the login bonus may land in either.
				int lives = GameData.Get().PlayerLives.LivesCount + GameData.Get().PlayerLives.BonusLivesCount;
				// Offline, the login fails with a no-connection error. The next online login
				// raises the total.
				game.Run("tap FriendsLeaderboardButton", "offline on", "tap FacebookLoginButton");
				Assert.False(BasicFacebookSocial.Instance.IsLoggedIn);
				Assert.True(game.Logged("Error logging in: No internet connection"));
				game.Run("offline off", "tap FacebookLoginButton");
				Assert.True(BasicFacebookSocial.Instance.IsLoggedIn);
				int bonus = GameData.Get().PlayerLives.LivesCount + GameData.Get().PlayerLives.BonusLivesCount;
				Assert.True(bonus > lives);
				// Logging out and back in leaves the total unchanged, so the bonus is given once
				// per save.
				BasicFacebookSocial.Instance.Logout();
				BasicFacebookSocial.Instance.Authenitcate();
				game.Run("wait 1");
				Assert.True(BasicFacebookSocial.Instance.IsLoggedIn);
				Assert.Equal(bonus, GameData.Get().PlayerLives.LivesCount + GameData.Get().PlayerLives.BonusLivesCount);
			}
		}

		[Fact]
		public void Social_NetworkDropsBeforeTheProfileRequest_NoBonusAndTheSavedProfileStays()
		{
			using (var game = Map())
			{
				GameData.Get().lastUserFbProfile = new FBUserProfile { UserName = "Saved" };
				int lives = GameData.Get().PlayerLives.LivesCount + GameData.Get().PlayerLives.BonusLivesCount;
				// The callback cuts the network right after login, before the profile is
				// requested. The saved profile, the lives and the first-time bonus flag all stay
				// as they were.
				BasicFacebookSocial.Instance.Authenitcate(ok => Application.SetInternetReachable(false));
				game.Run("wait 1");
				Assert.True(BasicFacebookSocial.Instance.IsLoggedIn);
				Assert.Equal("Saved", GameData.Get().lastUserFbProfile.UserName);
				Assert.Equal(lives, GameData.Get().PlayerLives.LivesCount + GameData.Get().PlayerLives.BonusLivesCount);
				Assert.False(GameData.Get().firstTimeFBBonusReceived);
			}
		}

		[Fact]
		public void Social_APlayerLoggedInBeforeTheStartIsLinked_SoIsTheirNextLogin()
		{
			using (var game = new Game())
			{
				GameData.Get().launches = 3;
				// This logs in before Start. The start links that session once, and a later login
				// links again, making two saves.
				Facebook.Unity.FB.LogInWithPublishPermissions();
				game.Start().Run("wait 1");
				Assert.Equal(1, Count("saved successfully"));
				BasicFacebookSocial.Instance.Logout();
				BasicFacebookSocial.Instance.Authenitcate();
				game.Run("wait 1");
				Assert.Equal(2, Count("saved successfully"));
			}
		}

		[Fact]
		public void Social_FewerMovesRankFirstOnTheLevelBoards_ShownAsPositiveMoves_WorldRowsNamedFromProfiles()
		{
			using (var game = Map())
			{
				game.Run("tap FriendsLeaderboardButton", "tap FacebookLoginButton", "wait 2");
				// Three move counts are submitted for world 3, level 7. The friends board shows
				// one row for the player with 12, the fewest, as a positive number.
				GameLeaderboardSocial.Instance.app42SubmitMoves(3, 7, 20);
				GameLeaderboardSocial.Instance.app42SubmitMoves(3, 7, 12);
				GameLeaderboardSocial.Instance.app42SubmitMoves(3, 7, 15);
				// The board opens for the current world and level, so these must match the
				// submitted ones.
				GameData.CurrentWorldId = 3;
				GameData.CurrentLevelId = 7;
				game.Run("tap FriendsLeaderboardButton", "tap friendsButton", "wait 1");
				var rows = HostRuntime.AllObjects().Where(o => o.name == "UserItem(Clone)").ToList();
				Assert.Single(rows);
				Assert.Equal("12", rows[0].transform.Find("score").GetComponent<UILabel>().text);
				Assert.Equal(Environment.UserName, rows[0].transform.Find("name").GetComponent<UILabel>().text);

				// The world board names its rows from the profile documents saved at login.
				game.Run("tap worldButton", "wait 1");
				rows = HostRuntime.AllObjects().Where(o => o.name == "UserItem(Clone)").ToList();
				Assert.Single(rows);
				Assert.Equal(Environment.UserName, rows[0].transform.Find("name").GetComponent<UILabel>().text);
			}
		}

		[Fact]
		public void Social_WorldBoardAddsThePlayerBelowTheTopWithTheirRank()
		{
			using (var game = Map())
			{
				var server = new ScoreBoardService();
				// Five other players with scores 101 to 105 are written straight to the score
				// service.
				for (int i = 1; i <= 5; i++)
					server.SaveUserScore("default_game", "other" + i, 100 + i, null);
				game.Run("tap FriendsLeaderboardButton", "tap FacebookLoginButton", "wait 2");
				GameLeaderboardSocial.Instance.app42SubmitTotalPassedLevels(2);
				game.Run("tap WorldRankingButton", "wait 1");
				var rows = HostRuntime.AllObjects().Where(o => o.name == "RankingItem(Clone)").Select(o => o.transform).ToList();
				// The five others fill ranks 1 to 5 with 105 first. The player, with 2 passed
				// levels, is added as the sixth row with rank 6.
				Assert.Equal(6, rows.Count);
				Assert.Equal("1", rows[0].Find("rank").GetComponent<Text>().text);
				Assert.Equal("105", rows[0].Find("score").GetComponent<Text>().text);
				Assert.Equal("6", rows[5].Find("rank").GetComponent<Text>().text);
				Assert.Equal(Environment.UserName, rows[5].Find("name").GetComponent<Text>().text);
			}
		}

		[Fact]
		public void Social_ThePlatformSignsInAtStart_AWinPostsItsScoresAndCountsTheFinishedPlay_TheLeftLevelSubmitsNoMoreAtLogin()
		{
			using (var game = new Game().Start())
			{
				// The platform sign-in runs during Start.
				Assert.True(game.Logged("Result of user authenticate = True"));
				game.Run("wait 3");
				BoardTests.SolveFirstLevel(game);
				game.Run("wait 4");
				// Winning the first level posts score 1 to LEADERBOARD_ID_1, posts the total time
				// and counts one finished play.
				Assert.True(game.Logged("Social: score 1 to LEADERBOARD_ID_1"));
				Assert.True(game.Logged("Result of post total time = True"));
				Assert.Equal(1, PlayerPrefs.GetInt("local_player_finishplay"));
				game.Run("tap TakeButton", "wait 2", "tap MainMenuButton", "wait 3", "tap FriendsLeaderboardButton", "tap FacebookLoginButton", "wait 2");
				Assert.True(BasicFacebookSocial.Instance.IsLoggedIn);
				// A later Facebook login from the map does not submit this game's score again.
				Assert.False(game.Logged("Submit score for this game"));
			}
		}

		[Fact]
		public void Social_PlaysADayAndAHalfApartKeepTheStreak_TheTileAchievementsAreReported()
		{
			using (var game = new Game().Start())
			{
				var social = PlatformSocial.Instance();
				string[] keys = { "local_player_tdst_ACHIEVEMENT_ID_5", "local_player_tdlst_ACHIEVEMENT_ID_5" };
				// After a first play, both stored times are moved back 1.5 days before each of two
				// more plays. The saved start then lies about 3 days back (2 × 1.5), so the streak
				// kept its start instead of resetting.
				social.trackFinishPlay();
				for (int play = 0; play < 2; play++)
				{
					foreach (string key in keys)
						PlayerPrefs.SetString(key, (double.Parse(PlayerPrefs.GetString(key)) - 1.5 * 86400).ToString());
					social.trackFinishPlay();
				}
				// The stored time is read as seconds since 1970 in UTC.
				double started = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds - double.Parse(PlayerPrefs.GetString(keys[0]));
				Assert.InRange(started / 86400, 2.9, 3.1);

				social.trackTile2048();
				social.trackTile4096();
				Assert.True(game.Logged("PlatformSocial: track 2048 tile = True"));
				Assert.True(game.Logged("PlatformSocial: track 4096 tile = True"));
			}
		}

		[Fact]
		public void Notifications_EveryReminderFallsWithinTheAllowedHours_UnlimitedLivesNeedNoRefillReminder()
		{
			using (var game = Map())
			{
				GameData.Get().PlayerLives.SpendLife(2);
				game.Run("pause", "resume");
				GameData.Get().PlayerLives.ResetUnlimitedLivesTimer();
				game.Run("pause");
				// The time of each scheduled reminder is parsed from the text after the last " at
				// " in its log line.
				var times = HostRuntime.Log.Where(l => l.StartsWith("LocalNotification: scheduled"))
					.Select(l => DateTime.Parse(l.Substring(l.LastIndexOf(" at ") + 4))).ToList();
				Assert.NotEmpty(times);
				// Every reminder must fall on an hour from 8 to 19.
				Assert.All(times, t => Assert.InRange(t.Hour, 8, 19));
				// The first pause schedules one lives-full reminder. The second pause, with
				// unlimited lives running, schedules none, so the count over both pauses is 1.
				Assert.Equal(1, Count("Your lives are full"));
			}
		}

		[Fact]
		public void Localization_MissingTermIsLoggedAndEmpty_DropdownSwitches_UnknownLanguageIsIgnored()
		{
			using (var game = Map())
			{
				// A missing term returns an empty string and logs an error.
				Assert.Equal("", Loc.Get("NO_SUCH_TERM"));
				Assert.True(game.Logged("[E] Term NO_SUCH_TERM is empty or don't exist"));
				game.Run("tap SettingsButton");
				var dropdown = Find<Dropdown>("LanguageDropdown");
				Assert.Equal(new[] { "English", "Russian" }, dropdown.options.Select(o => o.text));
				game.Run("pick LanguageDropdown Russian");
				Assert.Equal("Пазл", Loc.Get("ELEMENTIX"));
				var klingon = Commands.Find("EnglishButton").GetComponent<I2.Loc.SetLanguage>();
				// The English button is pointed at an unknown language name. Tapping it leaves
				// Russian in place.
				klingon._Language = "Klingon";
				game.Run("tap EnglishButton");
				Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
			}
		}

		[Fact]
		public void Debug_GamesGeneratorNeedsTheAdminKey_ThenCreatesEveryLevelGame_TestShareLogsInAndShares()
		{
			using (var game = Map())
			{
				PressD();
				// Without the admin key, Generate logs an error. Stop ends that run.
				HostRuntime.ClickGui("Generate");
				game.Run("wait 0.1");
				Assert.True(game.Logged("Error creating game:Creating a game needs the admin key"));
				HostRuntime.ClickGui("Stop");
				game.Run("wait 0.1");
				// The log is cleared so that the asserts below only see the run made with the key.
				HostRuntime.Log.Clear();
				HostRuntime.TypeGui("admin key");
				HostRuntime.ClickGui("Generate");
				game.Run("wait 0.1");
				// With the key, the run creates game g_9_499 with no key error and no error for
				// that game.
				Assert.True(game.Logged("App42: GameService: create game g_9_499"));
				Assert.False(game.Logged("needs the admin key"));
				Assert.False(game.Logged("Error creating game:Game g_9_499"));

				// The share test logs in first and then logs the shared level 1 result with its
				// link.
				game.Run("tap TestShareButton");
				Assert.True(BasicFacebookSocial.Instance.IsLoggedIn);
				Assert.True(game.Logged("shared \"Picture puzzle\": Level 1: 40 moves, 909 s https://apps.facebook.com/your_game_app/"));
			}
		}

		static void PressD()
		{
			// D is held for one frame and released in the next. A key-down check therefore sees
			// one press, and the key is not left held for later frames.
			Input.SetKey(KeyCode.D, true);
			HostRuntime.RunFrame();
			Input.SetKey(KeyCode.D, false);
			HostRuntime.RunFrame();
		}
	}
}
