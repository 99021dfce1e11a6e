// Popups, lives and purchases (jobs 4, 6, 7, 8, 9, 12, 13), then the stack, lives and purchase rules they rest on.
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test owns a fresh Game inside a using block, so its save folder and host state are
	/// thrown away when the test ends. The helpers below only bring that game to a known place
	/// before the asserts.
	/// </summary>
	public class PopupTests
	{
		/// <summary>A later launch with the tutorial passed: the map opens.</summary>
		static Game OnMap(int lastUnlockLevelId = 0)
		{
			var game = new Game();
			// These fields are written after the constructor has booted the save and before Start.
			// Start therefore sees a fifth launch with the tutorial finished and takes the map
			// path rather than the tutorial.
			GameData.Get().launches = 5;
			// This sets how far the map is unlocked. Passing 3 lets the booster test below tap
			// Level4.
			GameData.Get().lastUnlockLevelId = lastUnlockLevelId;
			GameData.Get().tutorialSteps.Add(TutorialStep.Finished);
			// The extra two seconds let the map scene finish loading after Start's own one-second
			// wait.
			return game.Start().Run("wait 2");
		}

		/// <summary>From the map into level 1 through its briefing.</summary>
		static Game InLevel()
		{
			// The briefing's PlayButton spends a life, taking a full 5 down to 4 as the tests
			// below expect. The three-second wait covers loading the InGame scene.
			return OnMap().Run("tap Level1", "tap PlayButton", "wait 3");
		}

		/// <summary>Puts the tutorial board's hole back in the middle: row, then column.</summary>
		static void Solve(Game game)
		{
			// This scans the 3x3 board for the empty tile and brings it to (1,1) with at most one
			// row swipe and one column swipe. For example, a hole at x=2, y=0 gives "swipe row 0
			// -1", which moves it to x=1. Then "swipe col 1 1" takes it from y=0 to y=1. The
			// column swipe always uses column 1 because the row swipe has already put the hole
			// there.
			var grid = GameGrid.Instance;
			for (int x = 0; x < 3; x++)
				for (int y = 0; y < 3; y++)
					if (grid.IsTileEmpty(x, y))
					{
						// A hole already in the middle column needs no row swipe. A hole already
						// in the middle row needs no column swipe either.
						if (x != 1)
							game.Run($"swipe row {y} {1 - x}");
						if (y != 1)
							game.Run($"swipe col 1 {1 - y}");
						// The six-second wait lets the win sequence run, so the caller sees the
						// popup that follows.
						game.Run("wait 6");
						// Returning here means one call makes at most one pair of swipes.
						return;
					}
		}

		/// <summary>The last move of the level: all but one are spent, then a swipe that keeps the hole off the middle.</summary>
		static void LoseLastMove(Game game)
		{
			var grid = GameGrid.Instance;
			// This raises MovesSinceStart by MovesLeft - 1 instead of playing those moves. With 15
			// moves left it grows by 14, so the swipe below is the level's last move.
			grid.MovesSinceStart += GameManager.Instance.MovesLeft - 1;
			// If the hole is in row 1, row 0 is swiped; otherwise the hole is in row 0 or 2 and
			// row 1 is swiped. Either way the swiped row holds no hole, so the hole stays off the
			// centre and the level is lost rather than won.
			int row = grid.IsTileEmpty(0, 1) || grid.IsTileEmpty(1, 1) || grid.IsTileEmpty(2, 1) ? 0 : 1;
			game.Run($"swipe row {row} 1", "wait 4");
		}

		[Fact]
		public void Briefing_ShowsTheLevelAndPlaySpendsALifeAndLoadsIt()
		{
			using (var game = OnMap().Run("tap Level1"))
			{
				Assert.Equal(ScreenType.Briefing, game.Top);
				Assert.Contains("Title: Level 1", game.Screen);
				// The briefing must show level 1's 15 moves.
				Assert.Contains("Moves: Moves: 15", game.Screen);
				game.Run("tap PlayButton", "wait 3");
				Assert.Equal("InGame", game.Scene);
				// Level ids start at 0, so Level1 is id 0.
				Assert.Equal(0, GameData.CurrentLevelId);
				Assert.Equal(4, GameData.Get().PlayerLives.LivesCount);
			}
		}

		[Fact]
		public void Win_PassesTheLevelGivesTheBonusCarrotAndNextOpensTheNextBriefing()
		{
			using (var game = InLevel())
			{
				double carrots = GameData.Get().Carrots;
				Solve(game);
				Assert.Equal(ScreenType.BonusCarrot, game.Top);
				Assert.Equal(3, GameData.Get().GetLevelStat(0).BestStars);
				Assert.Equal(1, GameData.Get().lastUnlockLevelId);
				// Lives are back at 5 after a win, although Play took them to 4.
				Assert.Equal(5, GameData.Get().PlayerLives.LivesCount);
				game.Run("tap TakeButton", "wait 2");
				Assert.Equal(ScreenType.Debriefing, game.Top);
				Assert.Contains("Level: Level 1", game.Screen);
				Assert.NotNull(Host.Commands.Find("Star2"));
				// The carrots only rise after TakeButton on the bonus popup.
				Assert.True(GameData.Get().Carrots > carrots);
				game.Run("tap NextButton", "wait 2");
				Assert.Equal(ScreenType.Briefing, game.Top);
				Assert.Contains("Title: Level 2", game.Screen);
			}
		}

		[Fact]
		public void Fail_OutOfMovesOpensFailAndRestartSpendsALife()
		{
			using (var game = InLevel())
			{
				LoseLastMove(game);
				Assert.Equal(ScreenType.Fail, game.Top);
				Assert.Contains("Level: Level 1", game.Screen);
				game.Run("tap RestartButton", "wait 4");
				Assert.Equal("InGame", game.Scene);
				// This counts down from 5: one life went at Play and one at Restart from the Fail
				// popup.
				Assert.Equal(3, GameData.Get().PlayerLives.LivesCount);
				// The restarted level gets its full 15 moves again.
				Assert.Equal(15, GameManager.Instance.MovesLeft);
			}
		}

		[Fact]
		public void Pause_ContinueResumesAndMainMenuAsksFirstThenLeaves()
		{
			using (var game = InLevel().Run("tap PauseButton"))
			{
				Assert.Equal(ScreenType.Pause, game.Top);
				game.Run("tap ContinueButton", "wait 1");
				Assert.Equal(ScreenType.MainUI, game.Top);
				game.Run("tap PauseButton", "tap MainMenuButton");
				// MainMenu from pause only asks for confirmation. The scene changes after
				// OkButton.
				Assert.Equal(ScreenType.Confirm, game.Top);
				game.Run("tap OkButton", "wait 3");
				Assert.Equal("MapScene", game.Scene);
			}
		}

		[Fact]
		public void BackKey_ClosesTheTopPopupAsksToLeaveTheLevelAndToQuitOnTheMap()
		{
			// Escape closes the pause popup and leaves the in-game UI on top.
			using (var game = InLevel().Run("tap PauseButton", "key escape"))
			{
				Assert.Equal(ScreenType.MainUI, game.Top);
				game.Run("swipe row 0 1", "wait 1");
				// One real swipe is made and counted before escape is tried with no popup open.
				Assert.Equal(1, GameGrid.Instance.MovesSinceStart);
				game.Run("key escape");
				Assert.Equal(ScreenType.Confirm, game.Top);
				game.Run("tap OkButton", "wait 3");
				Assert.Equal("MapScene", game.Scene);
				// On the map, escape asks to quit, and OkButton sets the host's quit flag.
				game.Run("key escape");
				Assert.Equal(ScreenType.Confirm, game.Top);
				game.Run("tap OkButton");
				Assert.True(HostRuntime.HasQuit);
			}
		}

		[Fact]
		public void Lives_NoLivesPopupCountsDownAndARefilledLifeClosesIt()
		{
			using (var game = OnMap())
			{
				// A one-minute refill lets a single 60-second wait bring back one life.
				RemoteConfig.Instance.lifeRefillTimeMin = 1;
				var lives = GameData.Get().PlayerLives;
				// Five spends empty a full set of 5, so Play opens NoLives instead of the level.
				for (int i = 0; i < 5; i++)
					lives.SpendLife();
				game.Run("tap Level1", "tap PlayButton", "wait 2");
				Assert.Equal(ScreenType.NoLives, game.Top);
				// This is a prefix match, so any countdown from 00:50 to 00:59 passes.
				Assert.Contains("TimeLeft: 00:5", game.Screen);
				// After a minute one life comes back. The NoLives popup then closes and the
				// briefing is on top again.
				game.Run("wait 60");
				Assert.Equal(1, lives.LivesCount);
				Assert.Equal(ScreenType.Briefing, game.Top);
			}
		}

		[Fact]
		public void Shop_UnpaidPurchaseGrantsNothingAndAPaidOneGrantsTheCarrots()
		{
			using (var game = OnMap().Run("tap ShopButton"))
			{
				Assert.Equal(ScreenType.Shop, game.Top);
				double carrots = GameData.Get().Carrots;
				// This tap runs without TestPayNextPurchase, so it is an unpaid purchase and the
				// carrot count must not change.
				game.Run("tap Buy_carrot025");
				Assert.Equal(carrots, GameData.Get().Carrots);
				// This marks only the next purchase as paid, so the following tap adds the 25
				// carrots.
				UnityPurchasing.TestPayNextPurchase();
				game.Run("tap Buy_carrot025");
				Assert.Equal(carrots + 25, GameData.Get().Carrots);
			}
		}

		[Fact]
		public void Stack_BusyDropsAShowOnlyTheTopHidesADuplicateIsItsOwnScreenAndAPersistentTopClearsTheStack()
		{
			using (var game = OnMap())
			{
				var ui = UIViewManager.Instance;
				// The two shows come in the same frame. Only Settings makes it onto the stack, and
				// Shop is dropped without creating its popup object.
				ui.ShowScreen(ScreenType.Settings);
				ui.ShowScreen(ScreenType.Shop);
				game.Run("wait 1");
				Assert.Equal(ScreenType.Settings, game.Top);
				Assert.False(ui.Contains(ScreenType.Shop));
				Assert.Null(Host.Commands.Find("ShopPopup(Clone)"));
				var settings = ui.TopScreen;
				// Shop now goes above Settings in a later frame. HideScreen on Settings, which is
				// not on top, removes nothing: Shop stays on top and the count stays at 3.
				ui.ShowScreen(ScreenType.Shop);
				game.Run("wait 1");
				ui.HideScreen(settings.gameObject);
				game.Run("wait 1");
				Assert.Equal(ScreenType.Shop, game.Top);
				Assert.Equal(3, ui.Count);
				// Showing Settings again creates a new instance above Shop instead of reusing the
				// one below. The count therefore goes to 4.
				ui.ShowScreen(ScreenType.Settings);
				game.Run("wait 1");
				var copy = ui.TopScreen;
				Assert.Equal(4, ui.Count);
				Assert.NotSame(settings, copy);
				game.Run("key escape", "wait 1");
				Assert.Equal(ScreenType.Shop, game.Top);
				// Unity's overloaded == reports a destroyed object as null, which Assert.Null
				// would not detect. This check shows that escape destroyed the copy.
				Assert.True(copy == null);
				// Reflection sets the private m_IsPersistent flag on the top screen. Hiding a
				// persistent top then clears the whole stack to 0, and Settings can still be shown
				// afterwards.
				typeof(BasePopupView).GetField("m_IsPersistent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ui.TopScreen, true);
				ui.HideScreen(ui.TopScreen.gameObject);
				game.Run("wait 1");
				Assert.Equal(0, ui.Count);
				ui.ShowScreen(ScreenType.Settings);
				game.Run("wait 1");
				Assert.True(ui.Contains(ScreenType.Settings));
			}
		}

		[Fact]
		public void Briefing_NewBoosterOpensFirstAndItsPlayStartsTheLevel()
		{
			// OnMap(3) unlocks up to Level4, whose Play opens NewBooster first. No life is spent
			// until that popup's own Play.
			using (var game = OnMap(3).Run("tap Level4", "tap PlayButton"))
			{
				Assert.Equal(ScreenType.NewBooster, game.Top);
				Assert.Equal(5, GameData.Get().PlayerLives.LivesCount);
				game.Run("tap PlayButton", "wait 3");
				Assert.Equal("InGame", game.Scene);
				// Level4 is id 3. Playing it unlocks the Undo booster.
				Assert.Equal(3, GameData.CurrentLevelId);
				Assert.True(GameData.Get().HasUnlockedBooster(EBoosterType.Undo));
				Assert.Equal(4, GameData.Get().PlayerLives.LivesCount);
			}
		}

		[Fact]
		public void PauseRestart_AsksFirstWithoutAStatRestartsChargedWithOneAndFreeWithUnlimitedLives()
		{
			using (var game = InLevel().Run("tap PauseButton", "tap RestartButton"))
			{
				// The level has no stat yet, so Restart from pause asks first. The life is only
				// charged after OkButton, taking 4 to 3.
				Assert.Equal(ScreenType.Confirm, game.Top);
				Assert.Equal(4, GameData.Get().PlayerLives.LivesCount);
				game.Run("tap OkButton", "wait 3");
				Assert.Equal(3, GameData.Get().PlayerLives.LivesCount);
				// With a stat recorded for level 0, Restart skips the confirmation and charges one
				// life straight away.
				GameData.Get().SetLevelPassedStat(0, 1, 100, 5, false);
				game.Run("tap PauseButton", "tap RestartButton", "wait 3");
				Assert.Equal(ScreenType.MainUI, game.Top);
				Assert.Equal(2, GameData.Get().PlayerLives.LivesCount);
				// Once the unlimited-lives timer is running, a restart leaves the count at 2.
				GameData.Get().PlayerLives.ResetUnlimitedLivesTimer();
				game.Run("tap PauseButton", "tap RestartButton", "wait 3");
				Assert.Equal(ScreenType.MainUI, game.Top);
				Assert.Equal(2, GameData.Get().PlayerLives.LivesCount);
			}
		}

		[Fact]
		public void Restart_WithNoLivesIsDisabledAndOpensNoLivesIfReached()
		{
			using (var game = InLevel())
			{
				// Four spends after Play's one leave 0 lives.
				for (int i = 0; i < 4; i++)
					GameData.Get().PlayerLives.SpendLife();
				LoseLastMove(game);
				game.Run("tap RestartButton", "wait 1");
				// Tapping Restart with no lives does nothing, so Fail stays on top. The next line
				// calls DoRestart directly, which opens NoLives without spending below 0.
				Assert.Equal(ScreenType.Fail, game.Top);
				((FailPopupView)UIViewManager.Instance.TopScreen).DoRestart();
				game.Run("wait 1");
				Assert.Equal(ScreenType.NoLives, game.Top);
				Assert.Equal(0, GameData.Get().PlayerLives.LivesCount);
			}
		}

		[Fact]
		public void Fail_ExtraMovesForAnAdOnlyOncePerLevel()
		{
			using (var game = InLevel())
			{
				LoseLastMove(game);
				game.Run("tap WatchAdButton", "wait 3");
				Assert.Equal(ScreenType.MainUI, game.Top);
				// The first ad on Fail resumes the level with 5 extra moves.
				Assert.Equal(5, GameManager.Instance.MovesLeft);
				LoseLastMove(game);
				Assert.Equal(ScreenType.Fail, game.Top);
				// The second Fail reports the lost life. Its ad button grants no further moves in
				// this level, so the moves stay at 0.
				Assert.Contains("You lost a life.", game.Screen);
				game.Run("tap WatchAdButton", "wait 3");
				Assert.Equal(ScreenType.Fail, game.Top);
				Assert.Equal(0, GameManager.Instance.MovesLeft);
			}
		}

		[Fact]
		public void Lives_FreeLifeForAdFromTheMapThenTheButtonWaitsForTheCooldown()
		{
			using (var game = OnMap())
			{
				// Spending 2 leaves 3, and the ad's free life makes 4.
				GameData.Get().PlayerLives.SpendLife(2);
				game.Run("tap ExtraLifeButton", "tap OkButton", "wait 4");
				Assert.Equal(4, GameData.Get().PlayerLives.LivesCount);
				Assert.Contains("You got a free life!", game.Screen);
				// A second tap during the cooldown opens nothing. The lives panel shows a
				// countdown caption starting with 9 minutes.
				game.Run("tap OkButton", "wait 1", "tap ExtraLifeButton");
				Assert.Equal(ScreenType.MainUI, game.Top);
				game.Run("tap LivesButton");
				Assert.Contains("FreeLifeButton/Caption: Free life in 9:", game.Screen);
			}
		}

		[Fact]
		public void Lives_BonusLivesAreSpentFirstAndUnlimitedLivesSpendNone()
		{
			using (var game = OnMap())
			{
				var lives = GameData.Get().PlayerLives;
				// Spending 2 and adding the bonus gives 5 lives plus 1 bonus life. Play then takes
				// the bonus first and leaves the 5 untouched.
				lives.SpendLife(2);
				lives.AddBonusLives();
				Assert.Equal(5, lives.LivesCount);
				Assert.Equal(1, lives.BonusLivesCount);
				game.Run("tap Level1", "tap PlayButton", "wait 3");
				Assert.Equal(0, lives.BonusLivesCount);
				Assert.Equal(5, lives.LivesCount);
				lives.ResetUnlimitedLivesTimer();
				// Escape, OK and Play leave the level and start it again with unlimited lives
				// running, so no life is spent.
				game.Run("key escape", "tap OkButton", "wait 3", "tap Level1", "tap PlayButton", "wait 3");
				Assert.Equal("InGame", game.Scene);
				Assert.Equal(5, lives.LivesCount);
				Assert.Contains("Lives: Unlimited lives:", game.Screen);
			}
		}

		[Fact]
		public void Purchases_UnpaidGrantNothing_PaidUnlimitedLivesFromTheLivesPanelAndNoAdsFromTheShop()
		{
			// Both purchases are tapped before any payment is marked, so neither grants anything.
			using (var game = OnMap().Run("tap LivesButton", "tap UnlimitedLivesButton", "tap ShopButton", "tap Buy_no_ads"))
			{
				Assert.False(GameData.Get().PlayerLives.IsUserHasUnlimitedLives);
				Assert.False(GameData.Get().isNoAds);
				UnityPurchasing.TestPayNextPurchase();
				// After the paid no-ads purchase and closing the shop, the map no longer has a
				// NoAdsButton.
				game.Run("tap Buy_no_ads", "key escape", "wait 2");
				Assert.True(GameData.Get().isNoAds);
				Assert.Null(Host.Commands.Find("NoAdsButton"));
				UnityPurchasing.TestPayNextPurchase();
				game.Run("tap LivesButton", "tap UnlimitedLivesButton");
				Assert.True(GameData.Get().PlayerLives.IsUserHasUnlimitedLives);
				Assert.Contains("StatsPanel/Lives: Unlimited lives: 2", game.Screen);
			}
		}
	}
}
