// Jobs 1 Start, 2 Level update, 3 Map and 20 Progress, started as a player would start them, and the rules they rest on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DarkTonic.MasterAudio;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Drives the game through the host the way a player would and checks the rules beneath it.
	/// Each test seeds the save file with JSON fields, starts a Game, runs text commands such as
	/// "wait", "tap" and "key", then asserts on the scene, the top screen, GameData and the saved
	/// file. The level-update tests put a local HTTP server (LevelsServer) up before the game
	/// starts. They pace frames in real time, because the download runs on its own thread.
	/// GameData.Get(), the MasterAudio mute flags and the LEVELS_URL variable outlive a single
	/// Game, so tests reset or dispose them in order.
	/// </summary>
	public class StartMapTests
	{
		[Fact]
		public void Start_FirstLaunchGoesIntoTheFirstLevelSpendingALife_LaterLaunchesOpenTheMap()
		{
			using (var game = new Game().Start())
			{
				Assert.Equal("InGame", game.Scene);
				Assert.Equal(0, GameData.CurrentLevelId);
				// One below the maximum because entering the level spends a life.
				Assert.Equal(Constants.kMaximumConstantLivesCount - 1, GameData.Get().PlayerLives.LivesCount);
				Assert.Equal(1, GameData.Get().launches);
				Assert.True(game.Logged("MasterAudio: start playlist menu"));
			}
			// The seeded count of 2 becomes 3 on start and is written straight back to the save
			// file.
			using (var game = Seeded("\"launches\":2").Start())
			{
				Assert.Equal("MapScene", game.Scene);
				Assert.Equal(Constants.kMaximumConstantLivesCount, GameData.Get().PlayerLives.LivesCount);
				Assert.Contains("\"launches\":3", File.ReadAllText(SaveFile(game)));
			}
		}

		[Fact]
		public void LevelUpdate_NewerVersionOnTheServerIsDownloadedExtractedAndPlayed()
		{
			// The server comes first, so LEVELS_URL is set before Start. Using blocks dispose in
			// reverse, so the game closes before the server.
			using (var server = new LevelsServer("1"))
			using (var game = Seeded("\"launches\":0"))
			{
				game.Start();
				RunUntilLevelsInitialized();
				game.Run("wait 2");
				// The version is asked for first, and the zip is requested only because "1" is
				// newer than the missing saved version.
				Assert.Equal(new[] { "/version.txt", "/levels.zip" }, server.Requests);
				// This file exists only after extraction; the zip-failure tests assert it stays
				// absent.
				Assert.True(File.Exists(Path.Combine(game.DataDir, "level_016.json")));
				Assert.True(game.Logged("Levels were extracted from zip"));
				Assert.Equal(1, GameData.Get().levelsVersion);
				Assert.Equal("InGame", game.Scene);
				// 20 moves, against 15 for the built-in first level, shows the downloaded level is
				// the one played.
				Assert.Equal(20, GameManager.Instance.MovesLeft);
			}
		}

		[Fact]
		public void Map_ShowsTheBlocksAroundTheLastLevel_AnUnlockedLevelOpensBriefing_ALockedOneNothing()
		{
			// Button names count from one and level ids from zero, so Level11 is id 10, the last
			// unlocked; Level12 is id 11 and stays locked.
			using (var game = Seeded("\"launches\":2,\"lastUnlockLevelId\":10,\"lastOpenedLevelId\":10," + TutorialPassed).Start())
			{
				game.Run("wait 1");
				Assert.Equal(new[] { 1, 2 }, MapManager.Instance.blocksOnMap.Select(b => b.blockIndex));
				// Level6 has no button because block 0 is not loaded around level 10.
				Assert.Null(Commands.Find("Level6"));
				Assert.Contains("Level13/Number: 13", game.Screen);
				game.Run("tap Level12");
				Assert.Equal(ScreenType.MainUI, game.Top);
				game.Run("tap Level11");
				Assert.Equal(ScreenType.Briefing, game.Top);
				Assert.Equal(10, GameData.CurrentLevelId);
				Assert.Contains("Title: Level 11", game.Screen);
			}
		}

		[Fact]
		public void Progress_SettingsAndProgressAreSavedAndLoadedOnTheNextStart()
		{
			string save;
			using (var game = Seeded("\"launches\":2,\"lastUnlockLevelId\":3").Start())
			{
				game.Run("wait 1", "tap SettingsButton", "tap MusicButton", "tap SoundButton");
				Assert.True(MasterAudio.PlaylistsMuted);
				Assert.True(MasterAudio.MixerMuted);
				save = File.ReadAllText(SaveFile(game));
			}
			// The mute flags are static and survive the first game; clearing them means the
			// asserts below can only pass if the save restored them.
			MasterAudio.PlaylistsMuted = MasterAudio.MixerMuted = false;
			// Not Seeded, because the earlier save is copied verbatim and must be in place before
			// Start.
			using (var game = new Game())
			{
				File.WriteAllText(SaveFile(game), save);
				game.Start();
				Assert.Equal("MapScene", game.Scene);
				// Seeded 2, the first start made 3, this start makes 4.
				Assert.Equal(4, GameData.Get().launches);
				Assert.Equal(3, GameData.Get().lastUnlockLevelId);
				Assert.True(MasterAudio.PlaylistsMuted);
				Assert.True(MasterAudio.MixerMuted);
			}
		}

		[Fact]
		public void Start_TheSecondLaunchStillGoesIntoTheFirstLevel_WhateverLevelWasOpened()
		{
			using (var game = Seeded("\"launches\":1,\"lastOpenedLevelId\":5").Start())
			{
				Assert.Equal("InGame", game.Scene);
				Assert.Equal(0, GameData.CurrentLevelId);
				// The opened level seeded as 5 is reset to 0 on this launch.
				Assert.Equal(0, GameData.Get().lastOpenedLevelId);
				Assert.Equal(2, GameData.Get().launches);
			}
		}

		[Fact]
		public void LevelUpdate_OfflineShowsTheNoInternetViewAndPlaysTheBuiltInLevels()
		{
			using (var server = new LevelsServer("1"))
			using (var game = new Game())
			{
				// Offline is switched on before the start, so the update sees no network and sends
				// no request.
				game.Run("offline on");
				HostGame.Start();
				Assert.NotNull(Commands.Find("NoInternet"));
				game.Run("wait 1");
				Assert.Empty(server.Requests);
				Assert.Equal("InGame", game.Scene);
				// 15 moves is the built-in first level.
				Assert.Equal(15, GameManager.Instance.MovesLeft);
			}
		}

		[Fact]
		public void LevelUpdate_SameUnreadableOrMissingVersion_DownloadsNothingAndKeepsTheBuiltInLevels()
		{
			// The cases, all with saved version 1. "1" is the same version and the update just
			// completes. "one" cannot be read and is logged in quotes. null makes the server
			// answer 404, logged as a version-check error.
			foreach (var (version, logged) in new[] { ("1", "Levels loading process was completed"), ("one", "'one'"), (null, "error (version check)") })
			{
				using (var server = new LevelsServer(version))
				using (var game = Seeded("\"launches\":0,\"levelsVersion\":1"))
				{
					game.Start();
					RunUntilLevelsInitialized();
					game.Run("wait 2");
					Assert.Equal(new[] { "/version.txt" }, server.Requests);
					Assert.True(game.Logged(logged));
					Assert.Equal(1, GameData.Get().levelsVersion);
					Assert.Equal(15, GameManager.Instance.MovesLeft);
				}
			}
		}

		[Fact]
		public void LevelUpdate_AZipThatNeverComesShowsTheNoInternetViewAfterFiveSeconds_TheBuiltInLevelsPlay()
		{
			// zip: 0 makes the server hold the zip request unanswered until AnswerZip.
			using (var server = new LevelsServer("1", zip: 0))
			using (var game = Seeded("\"launches\":0"))
			{
				game.Start();
				// Frames paced in real time until the zip's request reaches the server, as in a real run.
				for (var wait = Stopwatch.StartNew(); !server.Requests.Contains("/levels.zip") && wait.Elapsed.TotalSeconds < 10; Thread.Sleep(16))
					HostRuntime.RunFrame();
				// At most 300 host frames after the real-time wait above, stopping as soon as the
				// view appears.
				for (int frame = 0; frame < 300 && Commands.Find("NoInternet") == null; frame++)
					HostRuntime.RunFrame();
				Assert.NotNull(Commands.Find("NoInternet"));
				// The update counts as finished even though the zip request is still open.
				Assert.True(RemoteLevelsConfig.Instance.IsInitialized);
				game.Run("wait 2");
				Assert.Equal("InGame", game.Scene);
				Assert.Equal(15, GameManager.Instance.MovesLeft);
				// The zip that comes after the view is neither extracted nor counted as the new version.
				server.AnswerZip();
				var clock = Stopwatch.StartNew();
				// "ip was downloaded" matches the download log whether it starts "Zip" or "zip";
				// "zip download" covers a failure. Either ends the wait, with a 10 s cap.
				while (!HostRuntime.Log.ToArray().Any(l => l.Contains("ip was downloaded") || l.Contains("zip download")) && clock.Elapsed.TotalSeconds < 10)
					HostRuntime.RunFrame();
				game.Run("wait 1");
				Assert.False(File.Exists(Path.Combine(game.DataDir, "level_016.json")));
				// Still 0, so the late zip did not record version 1.
				Assert.Equal(0, GameData.Get().levelsVersion);
			}
		}

		[Fact]
		public void LevelUpdate_AFailedZipDownloadEndsTheUpdate_TheVersionIsNotKeptSoTheNextStartTriesAgain()
		{
			using (var server = new LevelsServer("1", zip: 404))
			using (var game = Seeded("\"launches\":0"))
			{
				game.Start();
				RunUntilLevelsInitialized();
				// A 404 zip still ends the update. No ZipException means nothing tried to extract
				// the missing body.
				Assert.True(game.Logged("Levels loading process was completed"));
				Assert.False(game.Logged("ZipException"));
				// Version 0 is kept, so the next start asks for the zip again.
				Assert.Equal(0, GameData.Get().levelsVersion);
				game.Run("wait 2");
				Assert.Equal(15, GameManager.Instance.MovesLeft);
			}
		}

		[Fact]
		public void Map_ScrollingToTheTopLoadsTheNextBlockAndUnloadsTheBottomOne_AndBack()
		{
			using (var game = Seeded("\"launches\":2").Start())
			{
				game.Run("wait 1");
				var map = MapManager.Instance;
				Assert.Equal(new[] { 0, 1 }, map.blocksOnMap.Select(b => b.blockIndex));
				// In a Unity ScrollRect, 1 is the top and 0 the bottom.
				map.scrollRect.verticalNormalizedPosition = 1f;
				game.Run("wait 1");
				Assert.Equal(new[] { 1, 2 }, map.blocksOnMap.Select(b => b.blockIndex));
				Assert.Null(Commands.Find("Level1"));
				// Level18 belongs to block 2 and Level1 to block 0, so each shows which block is
				// loaded.
				Assert.NotNull(Commands.Find("Level18"));
				map.scrollRect.verticalNormalizedPosition = 0f;
				game.Run("wait 1");
				Assert.Equal(new[] { 0, 1 }, map.blocksOnMap.Select(b => b.blockIndex));
				Assert.NotNull(Commands.Find("Level1"));
			}
		}

		[Fact]
		public void Map_BackFromALevelShowsTheBlocksAroundTheLastOpenedLevel()
		{
			using (var game = Seeded("\"launches\":2,\"lastUnlockLevelId\":15,\"lastOpenedLevelId\":15," + TutorialPassed).Start())
			{
				game.Run("wait 1", "tap Level8", "tap MainMenuButton", "wait 2");
				Assert.Equal("MapScene", game.Scene);
				// Level8 is id 7, which becomes the last opened level the map centres on.
				Assert.Equal(7, GameData.Get().lastOpenedLevelId);
				Assert.Equal(new[] { 0, 1 }, MapManager.Instance.blocksOnMap.Select(b => b.blockIndex));
			}
		}

		[Fact]
		public void Map_LevelButtonsShowPassedStarsUnlockedAndLockedColoursFromGameData()
		{
			// Ids 0 and 1 are passed with 2 and 3 stars, id 2 is unlocked but unplayed, and id 3
			// is locked.
			using (var game = Seeded("\"launches\":2,\"lastUnlockLevelId\":2,\"levelStats\":{\"0\":{\"BestStars\":2},\"1\":{\"BestStars\":3}}").Start())
			{
				game.Run("wait 1");
				Assert.Equal(new Color(0.3f, 0.8f, 0.3f, 1f), Ring("Level1"));
				Assert.Equal(2, Stars("Level1"));
				Assert.Equal(3, Stars("Level2"));
				Assert.Equal(new Color(1f, 0.8f, 0.2f, 1f), Ring("Level3"));
				Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), Ring("Level4"));
				Assert.Equal(0, Stars("Level3"));
			}
		}

		[Fact]
		public void Map_ButtonsOpenSettingsAndShop_NoAdsIsBoughtOnlyWhenPaid()
		{
			using (var game = Seeded("\"launches\":2").Start())
			{
				game.Run("wait 1", "tap SettingsButton");
				Assert.Equal(ScreenType.Settings, game.Top);
				game.Run("key escape", "wait 1", "tap ShopButton");
				Assert.Equal(ScreenType.Shop, game.Top);
				game.Run("key escape", "wait 1", "tap NoAdsButton");
				Assert.False(GameData.Get().isNoAds);
				Assert.NotNull(Commands.Find("NoAdsButton"));
				UnityEngine.Purchasing.UnityPurchasing.TestPayNextPurchase();
				game.Run("tap NoAdsButton");
				Assert.True(GameData.Get().isNoAds);
				Assert.Null(Commands.Find("NoAdsButton"));
			}
		}

		[Fact]
		public void GameData_StarsScoreAndBonusCarrotsFollowTheMovesAndAreGivenOnceAWin()
		{
			using (var game = new Game().Start())
			{
				var data = GameData.Get();
				// With no moves made, the result is 3 stars and 450 points. Five banked extra
				// moves lower the score by 75, and ten moves bring it to 1 star and 150.
				Assert.Equal(3, data.GetLevelStars());
				Assert.Equal(450, data.GetLevelScore());
				data.ExtraMovesBank = 5;
				Assert.Equal(375, data.GetLevelScore());
				data.ExtraMovesBank = 0;
				GameGrid.Instance.MovesSinceStart = 10;
				Assert.Equal(1, data.GetLevelStars());
				Assert.Equal(150, data.GetLevelScore());
				Assert.False(data.IsCarrotEarned(0));
				// A one-star pass is stored as the best for level 0, and the win bonus then gives
				// 4 carrots.
				data.SetLevelPassedStat(0, 1, 150, 10, false);
				data.UpdateWinBonus();
				Assert.True(data.IsScoreCarrotEarned);
				data.TryToGiveBonusCarrot();
				Assert.Equal(4, data.Carrots);
				// The same win checked again gives nothing more: the bonus is given once a win.
				data.UpdateWinBonus();
				data.TryToGiveBonusCarrot();
				Assert.Equal(4, data.Carrots);
				GameGrid.Instance.MovesSinceStart = 0;
				Assert.True(data.IsCarrotEarned(0));
				// Rising from one stored star to three earns again (6 carrots); afterwards level 0
				// has nothing left to earn.
				data.SetLevelPassedStat(0, 3, 450, 0, false);
				data.UpdateWinBonus();
				data.TryToGiveBonusCarrot();
				Assert.Equal(6, data.Carrots);
				Assert.False(data.IsCarrotEarned(0));
			}
		}

		[Fact]
		public void GameData_SetLevelPassedStatKeepsTheBestAndUnlocksTheNextLevel()
		{
			using (var game = new Game())
			{
				var data = GameData.Get();
				// The return follows the score: 250 is new (true), 200 is lower (false), 300 is
				// higher (true). The 3 stars from the second call are still kept as best.
				Assert.True(data.SetLevelPassedStat(4, 2, 250, 9, false));
				Assert.False(data.SetLevelPassedStat(4, 3, 200, 7, false));
				Assert.True(data.SetLevelPassedStat(4, 1, 300, 12, true));
				// The last argument adds to the total played time: 30 + 40 = 70.
				data.SetLevelStats(0, 4, 9, 30);
				data.SetLevelStats(0, 4, 12, 40);
				var stat = data.GetLevelStat(4);
				Assert.Equal((3, 300, 9), (stat.BestStars, stat.BestScore, stat.BestMoves));
				// Passing id 4 unlocks id 5.
				Assert.Equal(5, data.lastUnlockLevelId);
				Assert.Equal(70, data.totalPlayedTime);
				Assert.Contains("\"4\":{\"BestMoves\":9,\"BestStars\":3,\"BestScore\":300}", File.ReadAllText(SaveFile(game)));
			}
		}

		[Fact]
		public void GameData_AnUnreadableSaveStartsANewOne()
		{
			using (var game = new Game())
			{
				// The garbage is written before the first GameData.Get(), so the load fails and a
				// fresh save with one launch is written.
				File.WriteAllText(SaveFile(game), "{ not json");
				Assert.Equal(1, GameData.Get().launches);
				Assert.True(game.Logged("Save file unreadable"));
				Assert.Contains("\"launches\":1", File.ReadAllText(SaveFile(game)));
			}
		}

		[Fact]
		public void Progress_DebugResetClearsTheProgressAndAllProgressUnlocksEveryLevel()
		{
			using (var game = Seeded("\"launches\":2,\"lastUnlockLevelId\":3,\"levelStats\":{\"0\":{\"BestStars\":2}}," + TutorialPassed).Start())
			{
				// The reset and all-progress buttons are tapped after "key d".
				game.Run("key d", "tap ResetProgressButton");
				Assert.Equal(0, GameData.Get().lastUnlockLevelId);
				Assert.Null(GameData.Get().GetLevelStat(0));
				Assert.False(GameData.Get().IsTutorialPassed);
				Assert.Contains("\"lastUnlockLevelId\":0", File.ReadAllText(SaveFile(game)));
				game.Run("tap AllProgressButton");
				// All progress unlocks up to id 15, which is 16 levels cleared with ids counted
				// from zero.
				Assert.Equal(15, GameData.Get().lastUnlockLevelId);
				Assert.Equal(16, GameData.Get().levelsCleared);
				Assert.Contains("\"lastUnlockLevelId\":15", File.ReadAllText(SaveFile(game)));
			}
		}

		/// <summary>
		/// A save fragment whose tutorial steps hold only the Finished step; the debug reset shows
		/// IsTutorialPassed depends on it.
		/// </summary>
		static readonly string TutorialPassed = "\"tutorialSteps\":[" + (int)TutorialStep.Finished + "]";

		/// <summary>A game whose save holds these fields, not started yet.</summary>
		static Game Seeded(string fields)
		{
			var game = new Game();
			// Callers pass comma-separated JSON members; the braces are added here.
			File.WriteAllText(SaveFile(game), "{" + fields + "}");
			return game;
		}

		static string SaveFile(Game game) => Path.Combine(game.DataDir, Constants.kSavesFileName);

		/// <summary>
		/// Reads the Image colour of the button's child named "Ring".
		/// </summary>
		static Color Ring(string button) => Commands.Find(button).transform.Find("Ring").GetComponent<Image>().color;

		/// <summary>
		/// Counts StarBack0/Star0 to StarBack2/Star2 that are active; a missing child counts as
		/// unlit through ?. and == true.
		/// </summary>
		static int Stars(string button) => Enumerable.Range(0, 3).Count(i => Commands.Find(button).transform.Find("StarBack" + i + "/Star" + i)?.gameObject.activeInHierarchy == true);

		/// <summary>Frames paced in real time (the download runs on its own thread) until the update ends, 10 s at most.</summary>
		static void RunUntilLevelsInitialized()
		{
			// The 16 ms sleep gives the download thread real time between frames.
			var clock = Stopwatch.StartNew();
			while (!RemoteLevelsConfig.Instance.IsInitialized && clock.Elapsed.TotalSeconds < 10)
			{
				HostRuntime.RunFrame();
				Thread.Sleep(16);
			}
			// Fails the test when the 10 s ran out first.
			Assert.True(RemoteLevelsConfig.Instance.IsInitialized);
		}

		/// <summary>The levels server on a free local port, set as LEVELS_URL: the test output's Assets/LevelsServer, with this version (null: none); zip 404 answers the zip's request as not found, 0 holds it until AnswerZip.</summary>
		sealed class LevelsServer : IDisposable
		{
			readonly HttpListener m_Http = new HttpListener();
			/// <summary>
			/// Concurrent because the listener thread enqueues while the test thread reads.
			/// </summary>
			public readonly System.Collections.Concurrent.ConcurrentQueue<string> Log = new System.Collections.Concurrent.ConcurrentQueue<string>();
			/// <summary>
			/// A snapshot array in arrival order, so tests can compare request sequences.
			/// </summary>
			public string[] Requests => Log.ToArray();
			readonly string m_Dir = Path.Combine(AppContext.BaseDirectory, "Assets", "LevelsServer");
			/// <summary>
			/// Volatile so AnswerZip's spin sees the context stored by the listener thread.
			/// </summary>
			volatile HttpListenerContext m_Held;

			public LevelsServer(string version, int zip = 200)
			{
				// Port 0 lets the system pick a free port; it is read, then released for
				// HttpListener.
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
				probe.Stop();
				m_Http.Prefixes.Add(url);
				m_Http.Start();
				Environment.SetEnvironmentVariable("LEVELS_URL", url);
				// A background thread, so it never keeps the test process alive.
				new Thread(() =>
				{
					while (true)
					{
						HttpListenerContext ctx;
						// GetContext throws once Dispose closes the listener, which ends this
						// loop.
						try { ctx = m_Http.GetContext(); }
						catch (Exception) { return; }
						string path = ctx.Request.Url.AbsolutePath;
						Log.Enqueue(path);
						// The zip context is stored without a reply; continue keeps serving later
						// requests.
						if (path == "/levels.zip" && zip == 0)
						{
							m_Held = ctx;
							continue;
						}
						// Any path other than the version is read from m_Dir plus the path, so
						// "/levels.zip" reads Assets/LevelsServer/levels.zip. In 404 mode it gets
						// no body. The version path answers the version text, or no body when the
						// version is null.
						byte[] body = path != "/version.txt" ? (zip == 404 ? null : File.ReadAllBytes(m_Dir + path)) : version != null ? Encoding.ASCII.GetBytes(version) : null;
						if (body == null)
							ctx.Response.StatusCode = 404;
						else
							ctx.Response.OutputStream.Write(body, 0, body.Length);
						// Closing sends the response, with its status or written body.
						ctx.Response.Close();
					}
				}) { IsBackground = true }.Start();
			}

			public void AnswerZip()
			{
				byte[] body = File.ReadAllBytes(m_Dir + "/levels.zip");
				SpinWait.SpinUntil(() => m_Held != null, 10000); // the request is logged just before it is held
				// Completing the held request delivers the zip only now, after the game has given
				// up on it.
				m_Held.Response.OutputStream.Write(body, 0, body.Length);
				m_Held.Response.Close();
			}

			public void Dispose()
			{
				// Cleared so a game started later finds no server URL.
				Environment.SetEnvironmentVariable("LEVELS_URL", null);
				m_Http.Close();
			}
		}
	}
}
