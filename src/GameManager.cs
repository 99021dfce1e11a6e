/*
 * Runs one play session of a puzzle level: a state machine in setState moves between tutorial
 * start, shuffling, running, pause, restart, game over and failed. Each change first undoes the
 * state being left, then sets up the new one, which can start grids, timers, input locks and
 * coroutines. GameGrid callbacks registered in Awake drive the flow: finished moves update the
 * counter and count down the event timer, the end of a shuffle moves to RUNNING, and a finished
 * game moves to GAME_OVER. Moves left are the map's limit plus the extra-move bank in GameData.
 * Button handlers and the end coroutines fade the field out, then show a result screen or load a
 * scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using rg;
using DarkTonic.MasterAudio;

/// <summary>
/// Scene controller for one level; Instance points at the latest awakened object and is cleared
/// again in OnDestroy.
/// </summary>
public class GameManager : MonoBehaviour
{
		/// <summary>
		/// Raised after a booster's action has run, from Update, DoBoosterEvent and
		/// RestoreLastTurn.
		/// </summary>
		public delegate void BoosterCompletedEvent();

		/// <summary>
		/// Used as the cloud tween duration and as the refresh interval for the time label.
		/// </summary>
		public const float FADER_TIME = 0.5f;
		public const float FADER_ALPHA = 0.76f;
		/// <summary>
		/// Shortest time in seconds the shuffle message stays up, counted from shuffleStartDate; if
		/// the shuffle took 1.2 s, the label hides 0.55 s later.
		/// </summary>
		public const float SHUFFLE_MAX_DURATION = 1.75f;

		public Text movesCounter;
		public CenterMessage labelCenter;
		public Text labelTime;
		/// <summary>
		/// Polled in Update; setting it true ends the level as GAME_OVER on the next frame, and
		/// Update clears it so this happens once.
		/// </summary>
		public bool buttonPassClicked = false;
		public GameObject bottomMenuBlock;
		public GameObject gameFieldRoot;
		/// <summary>
		/// Null until InitEventsTimer builds it when SHUFFLING ends; a new shuffle replaces it with
		/// a fresh timer.
		/// </summary>
		[HideInInspector] public GameGridTimer gTimer;
		[SerializeField]
		GameObject tutorialRoot = null;
		[SerializeField]
		GameObject tutorialFingerRoot = null;
		[SerializeField]
		Image faderImage = null;
		[SerializeField]
		private GameObject LeftCloudBlock = null;
		[SerializeField]
		private GameObject RightCloudBlock = null;

		private static GameManager _instance = null;

		public Text levelNo;
		public Text bestInfo;

		private GameGrid gameGrid = null;
		private GameData gameData = null;

		[SerializeField]
		private GridEventFactory gridEventFactory = null;

		/// <summary>
		/// Seconds of play; it only grows while RUNNING and after the first move, and
		/// fxShuffleFinish resets it.
		/// </summary>
		private float gameTime = 0;
		/// <summary>
		/// Time gathered since the last time-label refresh, so the label is redrawn every
		/// FADER_TIME seconds rather than every frame.
		/// </summary>
		private float gameTimeUpdated = 0;
		/// <summary>
		/// Cleared when a shuffle starts and set by fxShuffleFinish;
		/// DoDisableInputBeforeShuffleFinished loops while it is false.
		/// </summary>
		private bool shuffleFinished = false;
		private bool isCloudsShown = false;

		/// <summary>
		/// Resting positions taken in Awake, before any tween, so HideClouds can send the clouds
		/// back.
		/// </summary>
		private Vector3 RightCloudBlockStartPos;
		private Vector3 LeftCloudBlockStartPos;

		private bool isAdsButtonUsed = false;
		public Image background;
		public GameObject backGradient;

		public BoosterCompletedEvent onBoosterCompletedEvent = null;
		
		/// <summary>
		/// UTC time at which SHUFFLING was entered; fxShuffleFinish measures the shuffle's length
		/// from it.
		/// </summary>
		private DateTime shuffleStartDate;

		private State currentState = State.UNDEFINED;
		private State previousState = State.UNDEFINED;

		/// <summary>
		/// Set when the player chooses to leave or restart; the end coroutines check it before
		/// registering notifications.
		/// </summary>
		private bool isAboutToLeave = false;
		private GameLeaderboardSocial leaderBoardSocial = null;
		/// <summary>
		/// Frame number of the last share that went through, used to ignore repeated presses.
		/// </summary>
		private int lastShareFc = 0;
		/// <summary>
		/// Moves left as of the last countdown; onGridMoveDone turns the change since then into
		/// timer steps.
		/// </summary>
		private int lastMovesLeft = 0;

		public static GameManager Instance {
			get {
				return _instance;
			}
        }

		public bool IsAdsButtonUsed {
			get {
				return isAdsButtonUsed;
			}
	
			set {
				isAdsButtonUsed = value;
			}
		}

		public float GameTime {
			get {
				return gameTime;
			}
		}

		/// <summary>
		/// Always false, so UpdateTimerPanel hides the timer and Update never refreshes labelTime.
		/// </summary>
		public bool IsTimerShown {
			get {
				return false;
			}
		}

		public int MovesCount {
			get {
				return gameGrid.MovesSinceStart;
			}
		}

		public int ExtraMovesCount {
			get {
				return gameData.ExtraMovesBank;
			}
		}

		/// <summary>
		/// Update checks this every frame and runs the booster's action while it is set.
		/// </summary>
		public Booster ActiveBooster { get; set; }
		public GameObject ActiveObject { get; set; }
		private bool IsBoosterEventStarted { get; set; }

		public bool IsCloudsShown {
			get {
				return isCloudsShown;
			}
			private set {
				isCloudsShown = value;
			}
		}

		public State CurrentState {
			get {
				return currentState;
			}
		}

		public void ChangeCloudsState(bool state) {
			IsCloudsShown = state;
		}

		public int MovesLeft {
			get {
				// The limit is the map's limit plus banked extra moves, e.g. 20 + 5 = 25.
				int localMovesLimit = ExtraMovesCount + gameGrid.CurrentMap.MovesLimit;
				// The getter also clamps the grid's move count to that limit: with 27 moves made
				// it is set to 25 and 0 is returned, so the result is never negative.
				gameGrid.MovesSinceStart = (gameGrid.MovesSinceStart > localMovesLimit) ? localMovesLimit : gameGrid.MovesSinceStart;
				return localMovesLimit - gameGrid.MovesSinceStart;
			}
		}

		// -------------------------------------------------------------------------------------------------------------
		private void Awake()
		{
				// Set first so code reached from the steps below can already use Instance.
				_instance = this; 
				InputManager.Instance.ReleaseGameMoves();
				shuffleFinished = false;
				// GameGrid must sit on the same GameObject; every grid call in this class goes
				// through this reference.
				gameGrid = (GameGrid)(GetComponent(typeof(GameGrid)));
				
				if (movesCounter == null) {
						Debug.LogError("Pls attach UILabel for counter");
				}

				gameData = GameData.Get();

				// These three handlers are how the grid reports moves, shuffles and the game's end
				// back to this class.
				gameGrid.OnMoveComplete += new GameGrid.MoveCompletedAction(onGridMoveDone);
				gameGrid.OnEventComplete += new GameGrid.EventCompleted(onGridEvent);
				gameGrid.OnSmoothMoveComplete += new GameGrid.SmoothMoveCompleted(onInstantMoveDone);
			
				UpdateMovesUI();

				leaderBoardSocial = GameLeaderboardSocial.Instance;

				// subscribe submit score event
				BasicFacebookSocial.Instance.OnUserLoggedIn += onFbUserAuthenticated;
				SmartLocalization.LanguageManager.Instance.OnChangeLanguage += onLanguageChange;
			
				// Start with a fully transparent fader, keeping its color.
				faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, 0.0f);
				IsBoosterEventStarted = false;

				RightCloudBlockStartPos = RightCloudBlock.transform.localPosition;
				LeftCloudBlockStartPos = LeftCloudBlock.transform.localPosition;

				// Runs after the cloud positions are stored; it lays out the top bar for a hidden
				// timer and the safe area.
				UpdateTimerPanel();
		}

		// -------------------------------------------------------------------------------------------------------------
		
		private void UpdateTimerPanel() {
			// When the timer is hidden, its container is turned off and the parent panels are
			// resized to fill the gap.
			if (!IsTimerShown) {
				GameObject timerContainer = labelTime.gameObject.transform.parent.gameObject;
				timerContainer.SetActive(false);
				
				// make full size for all things near
				RectTransform rectTransform = timerContainer.transform.parent.parent.GetComponent<RectTransform>();
				float oldWidth = rectTransform.rect.width;
				// The outer panel shrinks to two thirds of its width, e.g. 600 to 400.
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTransform.rect.width / 1.5f);
				rectTransform.pivot = new Vector2(rectTransform.pivot.x, rectTransform.pivot.y);

				RectTransform statsRectTransform = timerContainer.transform.parent.GetComponent<RectTransform>();
				// The stats panel keeps its share of the outer panel: 300 of 600 becomes 300 * 400
				// / 600 = 200.
				float newWidth = rectTransform.rect.width * statsRectTransform.rect.width / oldWidth;
				statsRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
				
				RectTransform movesRectTransform = movesCounter.gameObject.transform.parent.GetComponent<RectTransform>();
				// A pivot x of -0.8 moves the moves counter sideways inside its parent.
				movesRectTransform.pivot = new Vector2(-0.8f, movesRectTransform.pivot.y);
			}
			PrepareForNonStandardScreen();
		}

		private void PrepareForNonStandardScreen() {
			// The top menu is found four parents above the time label, so this depends on that
			// hierarchy, and is offset by the safe area's yMin.
			RectTransform topMenu = labelTime.gameObject.transform.parent.parent.parent.parent.GetComponent<RectTransform>();
			topMenu.anchoredPosition = new Vector3(0, -Screen.safeArea.yMin);
		}

		// -------------------------------------------------------------------------------------------------------------
		private void OnDestroy()
		{
				// Unsubscribes from both long-lived singletons so they stop calling a destroyed
				// manager.
				_instance = null;
				BasicFacebookSocial.Instance.OnUserLoggedIn -= onFbUserAuthenticated;
				SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= onLanguageChange;
		}

		// -------------------------------------------------------------------------------------------------------------
		private void onLanguageChange(SmartLocalization.LanguageManager lm)
		{
				if (levelNo != null) {
						// Level ids start at 0 but show from 1: id 4 is displayed as level 5.
						levelNo.text = string.Format(Loc.Get("PACK_LEVEL"), GameData.CurrentWorldId, (GameData.CurrentLevelId + 1));
				}
		}

		// -------------------------------------------------------------------------------------------------------------
		private void Start()
		{
				LogLog.Log("Started game manager: WorldId = " + GameData.CurrentWorldId + " level id = " + GameData.CurrentLevelId);

				ColorizeBackground();

				// The branch and the two lines after it both enter SHUFFLING. setState ignores the
				// repeat, and StartLevel is called once on either path.
				if (!gameData.IsTutorialPassed) {
						setState(State.TUTORIAL_BEGIN);
				} else {
						setState(State.SHUFFLING);
				}
				setState(State.SHUFFLING);
				// Analytics level tracking starts here and ends in the fail or game-over sequence.
				GameAnalytics.Instance.StartLevel();
		}

		private void ColorizeBackground() {
			background.color = UIColorizer.IngameBeginColor;
			var gGradient = backGradient.GetComponent<GradientsController>();
			// The gradient keeps its own colors when no in-game scheme is set.
			if(UIColorizer.IngameBgColorScheme!=null)
				gGradient.colors = UIColorizer.IngameBgColorScheme;
		}

		// -------------------------------------------------------------------------------------------------------------
		private void FillTimer()
		{
				// Needs gTimer to exist already, which is why only InitEventsTimer calls this.
				GameMap map = gameGrid.CurrentMap;

				// One timer event per effector line, using the line index; lines the factory
				// returns null for are skipped.
				for (int i = 0; i < map.Effectors.Length; i++) {
						MapLineEffectors item = (MapLineEffectors)map.Effectors.GetValue(i);
						GridEvent gEvent = gridEventFactory.GetGridEvent(gameGrid, map, item, i, 0);
						if (gEvent != null) {
								gTimer.AddEvent(gEvent);
						}
				}

				// One event per enemy index; these are added without a null check.
				if (map.enemies != null) {
						for (int i = 0; i < map.enemies.Length; i++) {
								GridEvent gEvent = gridEventFactory.GetGridEvent(gameGrid, map, i, 0);
								gTimer.AddEvent(gEvent);
						}
				}
        }

		// -------------------------------------------------------------------------------------------------------------
		private void onFbUserAuthenticated()
		{
				// If login finishes while the result screen is up, the moves score is sent now; in
				// other states nothing happens.
				if (currentState == State.GAME_OVER) {
						LogLog.Log("Submit score for this game");
						leaderBoardSocial.app42SubmitMoves(GameData.CurrentWorldId, 
								GameData.CurrentLevelId, gameGrid.MovesSinceStart);	
                }
        }

		// -------------------------------------------------------------------------------------------------------------
		private void onGridMoveDone()
		{		
				UpdateMovesUI();
				
				if (gTimer != null) {
						// The change in moves left since the last snapshot: 10 before and 9 now
						// counts the timer down by 1.
						int movesCountDelta = lastMovesLeft - MovesLeft;
						gTimer.DoCountDown(movesCountDelta);
						lastMovesLeft = MovesLeft;
				}

				// Out of moves: the level fails unless it is already over or the grid reports it
				// completed.
				if (MovesLeft <= 0) {
						UpdateMovesUI();
						
						if (currentState != State.GAME_OVER && !GameGrid.Instance.IsCompleted()) {
								setState(State.FAILED);
						}
						return;
				}
		}

		private void UpdateMovesUI() {
			// Zero-padded to three digits, so 7 shows as "007".
			movesCounter.text = string.Format("{0:D3}", MovesLeft);
		}

		// -------------------------------------------------------------------------------------------------------------
		private void onInstantMoveDone(int dx, int dy)
		{
				// Smooth moves only refresh the counter during play.
				if (currentState != State.RUNNING)
						return;
		
				UpdateMovesUI();
		}

		// -------------------------------------------------------------------------------------------------------------
		void onGridEvent(GameGrid.EventType eventType)
		{
				switch (eventType) {
						case GameGrid.EventType.SHUFFLE_START:
								showFader();
								labelCenter.Show(Loc.Get("SHUFFLE"), 0f);
								break;
						
						case GameGrid.EventType.SHUFFLE_FINISH:
								// AUDIO:
								MasterAudio.PlaySoundAndForget("sfx_click1", 1f, null, 0f, null);
								// The extra-move bank is emptied on each new shuffle, so the move
								// limit is the map's again.
								GameData.Get().ExtraMovesBank = 0; // discard extra moves 
								UpdateMovesUI();
								// fxShuffleFinish has no yield before its end, so it runs fully
								// here, before the state changes.
								StartCoroutine(fxShuffleFinish());
								// Leaving SHUFFLING here builds the event timer and shows the
								// bottom menu.
								setState(State.RUNNING);
							
								if (TutorialManager.Instance != null) {
										TutorialManager.Instance.ResolveTutorial();
								}
								break;

						case GameGrid.EventType.GAME_FINISH:
								gameGrid.DisabledControl = true;
								// In try-theme mode a finished game goes straight to the main
								// menu, with no stats or result screen.
								if (GameData.TryThemeMode) {
									OnBtnMainMenu();
									break;
								}
							
								setState(State.GAME_OVER);
								StartCoroutine(doGameOverSequence());		
								break;

						default:
								break;
			
				}
		}
			
		// -------------------------------------------------------------------------------------------------------------
		private void Update()
		{
			// Play time starts counting only after the first move.
			if (currentState == State.RUNNING && MovesCount > 0) {
				gameTime = gameTime + Time.deltaTime;
				
				if (IsTimerShown) {
					gameTimeUpdated = gameTimeUpdated + Time.deltaTime;
					
					if (gameTimeUpdated >= FADER_TIME) {
						updateAndFormatTime();
						gameTimeUpdated = 0;
					}
				}
			}
			
			if (buttonPassClicked) {
				buttonPassClicked = false;
				
				setState(State.GAME_OVER);
				StartCoroutine(doGameOverSequence());
			}
			
			// A booster that needs a target waits in a coroutine for ActiveObject; one that does
			// not runs at once, after the timer's events are deactivated.
			if ((ActiveBooster != null)) {
				if (ActiveBooster.IsActiveObjectNeeded) {
					IsBoosterEventStarted = true;
					StartCoroutine(DoBoosterEvent());
				} else {
					IsBoosterEventStarted = true;
					gTimer.DeactivateAll();
					ActiveBooster.DoEvent();
					if (onBoosterCompletedEvent != null) {
						onBoosterCompletedEvent();
					}
					IsBoosterEventStarted = false;
				} 
			}	
		}
		
		public void InitEventsTimer() {
			// The snapshot is taken before the timer is built, so the first move's countdown delta
			// starts from the current count.
			lastMovesLeft = MovesLeft;
			gTimer = new GameGridTimer();
			FillTimer();
		}
	
		// -------------------------------------------------------------------------------------------------------------
		void updateAndFormatTime() 
		{
			labelTime.text = string.Format("{0:D3}", Mathf.FloorToInt(gameTime));
        }

		// -------------------------------------------------------------------------------------------------------------
		private void setState(State newState) 
		{
			// Entering the current state again does nothing, so repeated calls are harmless.
			if (currentState == newState)
				return;
		
			previousState = currentState;
			currentState = newState;
		
			// The state being left is undone first, then the new state is set up in the second
			// switch.
			switch (previousState) {
			case State.PAUSE:
				// Leaving PAUSE always restores time scale; controls, fader and bottom menu come
				// back only if the game goes on instead of restarting.
				Time.timeScale = 1;
				if (currentState != State.RESTART) {
					hideFader();
					gameGrid.DisabledControl = false;
					showOrHideViaAnimator(bottomMenuBlock, true, true);
				}
				InputManager.Instance.ReleaseGameMoves();
				if (ActiveBooster != null) {
					// A booster still active when the pause ends is refunded its price and turned
					// off.
					gameData.ReceiveCarrots(ActiveBooster.Price);
					ActiveBooster.Deactivate();
				}
				break;

			case State.SHUFFLING:
				showOrHideViaAnimator(bottomMenuBlock, true, true);
				// Each shuffle ends with a new event timer and start positions for its events.
				InitEventsTimer();
				gTimer.PrepareEventsStartPositions();
				break;
			}
			switch (currentState) {
				
			case State.TUTORIAL_BEGIN:
				gameFieldRoot.GetComponent<Animation>().Play("field_fadein");
				
				// The tutorial chooses the level for its current step, or level 0 when there is no
				// TutorialManager.
				GameData.CurrentLevelId = (TutorialManager.Instance == null) 
					? 0 
						: TutorialManager.Instance.GetLevelIdForCurrentStep();
				GameMap map = GameData.Get().GetLevelMap(GameData.CurrentLevelId);
				if (map == null) {
					Debug.LogError("No map to init!");
					// On this return, and the one under SHUFFLING, currentState has already
					// changed.
					return;
				}
				 
				gameGrid.init(map);
				gameGrid.DisabledControl = false;

				bool hasCounter = ((TutorialManager.Instance == null) || TutorialManager.Instance.HasCounter());
				// The counter panel, three parents above the label, shows only if the tutorial
				// step uses a counter.
				movesCounter.transform.parent.parent.parent.gameObject.SetActive(hasCounter);

				// This nested change leaves TUTORIAL_BEGIN, so the SHUFFLING case below skips
				// re-initialising the grid already set up here.
				setState(State.SHUFFLING);
				
				break;

			case State.SHUFFLING:
				shuffleStartDate = DateTime.UtcNow;
				InputManager.Instance.DisableInput();
				shuffleFinished = false;
				showOrHideViaAnimator(bottomMenuBlock, false, true);
				gameFieldRoot.GetComponent<Animation>().Play("field_fadein");
				
				GameMap map2 = gameData.GetCurrentMap(true);
				if (map2 == null) {
					Debug.LogError("No map to init!");
					return;
				}
				
				LevelStat levelStats = gameData.GetLevelStat(GameData.CurrentLevelId);
				int bestMovesForThisMap = 0;
				
				if (levelStats != null) {
					bestMovesForThisMap = levelStats.BestMoves;
				}

				if (GameData.TryThemeMode) {
					bestInfo.text = Loc.Get("THEME_TRY_MODE");
					levelNo.text = string.Empty;
				} else if (bestMovesForThisMap <= 0) {
					// With no best result recorded, the best-moves label is hidden.
					bestInfo.gameObject.SetActive(false);
				}

				if (previousState != State.TUTORIAL_BEGIN)
						gameGrid.init(map2);
				gameGrid.startShuffle();
				gameTime = 0;
				updateAndFormatTime();
				
				if (!GameData.TryThemeMode) {
					Tracking.TrackEvent("game_start");
				} else {
					Tracking.TrackEvent("game_theme_try");
				}
				break;

			case State.PAUSE:
				gameGrid.DisabledControl = true;
				// A time scale of 0 stops scaled time, including tweens and WaitForSeconds, until
				// the pause ends.
				Time.timeScale = 0;
				showFader();
				break;

			case State.RESTART:
				StartCoroutine(doRestartSequence());
				Tracking.TrackEvent("game_restart");
				break;

			case State.GAME_OVER:
				// AUDIO:
				MasterAudio.PlaySound("Elementix_Win");
				gameGrid.DisabledControl = true;
				isAboutToLeave = false;

				bool isNewBest = gameData.SetLevelPassedStat(
									GameData.CurrentLevelId, 
					                gameData.GetLevelStars(), 
					                gameData.GetLevelScore(), 
					                gameGrid.MovesSinceStart, 
					                true
									);
				
				LevelStat levelStats2 = gameData.GetLevelStat(GameData.CurrentLevelId);
				int bestMovesForThisMap2 = 0;

				if (levelStats2 != null) {

					bestMovesForThisMap2 = levelStats2.BestMoves;
				}
				
				// Shown only when a positive best is stored and this run used fewer moves, e.g.
				// best 30, run 25.
				if (bestMovesForThisMap2 > 0 && gameGrid.MovesSinceStart < bestMovesForThisMap2 && !GameData.TryThemeMode) {
						bestInfo.gameObject.SetActive(true);
						bestInfo.text = string.Format(Loc.Get("BEST_MOVES_NUM"), gameGrid.MovesSinceStart); // $1 - best moves
				}
				
				// Stats, leaderboards and tracking are skipped in try-theme mode.
				if (!GameData.TryThemeMode) {
					GameData.Get().SetLevelStats(GameData.CurrentWorldId, 
					                    GameData.CurrentLevelId,	
					                    gameGrid.MovesSinceStart,
					                    (int)gameTime);

					PlatformSocial.Instance().RegisterGameFinishStat(gameData.levelsCleared, gameData.totalPlayedTime);
					PlatformSocial.Instance().trackFinishPlay();
					leaderBoardSocial.app42SubmitMoves(
									GameData.CurrentWorldId, 
									GameData.CurrentLevelId, 
									gameGrid.MovesSinceStart);
					leaderBoardSocial.app42SubmitTotalPassedLevels(gameData.levelsCleared);

					Dictionary<string, string> data = new Dictionary<string, string>();
					data.Add("world", "" + GameData.CurrentWorldId);
					data.Add("level", "" + GameData.CurrentLevelId);
					data.Add("moves", "" + gameGrid.MovesSinceStart);
					data.Add("time", "" + (int)gameTime);
					data.Add("sfx", "" + gameData.sfxEnabled);
					data.Add("music", "" + gameData.musicEnabled);
					data.Add("dis_ad", "" + gameData.disabledAds);

					Tracking.TrackEvent("game_finish", data);
					
					Tracking.TrackEvent("game_finish_w_" + GameData.CurrentWorldId);
				}

				break;

			case State.FAILED:
					OnGameFailed();
					break;

			default:
				break;
			}
		}

	// -------------------------------------------------------------------------------------------------------------
		private void showOrHideViaAnimator(GameObject go, bool show, bool newUI = false) {
			// With newUI the UIViewManager shows or hides the screen; otherwise the object's
			// Animator gets a "show" or "hide" trigger. Every call in this class passes true.
			if (newUI) {
				if (show) {
					UIViewManager.Instance.ShowScreen(go);
				} else { 
					UIViewManager.Instance.HideScreen(go);
				}
			} else {
				Animator goAnimator = go.GetComponent<Animator>();
				goAnimator.SetTrigger(show ? "show" : "hide");
			}
		}

		// -------------------------------------------------------------------------------------------------------------

		private void OnGameFailed() {
			// AUDIO:
			MasterAudio.PlaySound("Elementix_Fail");
			gameGrid.DisabledControl = true;
			isAboutToLeave = false;

			StartCoroutine(doGameFailedSequence());
		}

		private IEnumerator doGameFailedSequence() {

			InputManager.Instance.DisableInput();

			float timeout = 2f; // 2 sec
			// Waits for the grid to stop moving, for 2 seconds at most, before the shake and
			// fade-out.
			while (gameGrid.isInMove()  && timeout > 0) {
				timeout -= Time.deltaTime;
				yield return GlobalActions._waitForEndOfFrame;
			}
			
			gameFieldRoot.transform.DOShakePosition(1.5f, 0.05f, 5, 45, false).OnComplete(() => { gameFieldRoot.GetComponent<Animation>().Play("field_fadeout"); });
			
			yield return GlobalActions._wait3Seconds;

			GameAnalytics.Instance.EndLevel(false);
			UIViewManager.Instance.ShowScreen(ScreenType.Fail);

			yield return GlobalActions._wait1Second;
			
			// If the player chose to leave or restart during the waits, no notifications are
			// registered.
			if (isAboutToLeave) {
				yield break;
			}
			NotificationManager.RegisterNotifications();
		}

		public void RestoreLastTurn() {
			gTimer.RestoreLastTurn();
			GameGrid.Instance.RestoreToState(gTimer.LastTurn.TilesMap);
			gTimer.ClearLastTurn();
			lastMovesLeft++;
			UpdateMovesUI();

			if (onBoosterCompletedEvent != null) {
				onBoosterCompletedEvent();
			}
		}

		public void ShowClouds() {
			// Each tween sets the flag when it ends; since both take FADER_TIME, the flag changes
			// about when both finish.
			RightCloudBlock.transform.DOLocalMove(Vector3.zero, FADER_TIME).OnComplete(() => {
				IsCloudsShown = true;
		});
			LeftCloudBlock.transform.DOLocalMove(Vector3.zero, FADER_TIME).OnComplete(() => {
				IsCloudsShown = true;
			});
		}

		public void HideClouds() {
			RightCloudBlock.transform.DOLocalMove(RightCloudBlockStartPos, FADER_TIME).OnComplete(() => {
				IsCloudsShown = false;
			});
			LeftCloudBlock.transform.DOLocalMove(LeftCloudBlockStartPos, FADER_TIME).OnComplete(() => {
				IsCloudsShown = false;
				// Input comes back only when the left cloud has returned.
				InputManager.Instance.EnableInput();
			});
		}

		private void showFader() {
		}

		// -------------------------------------------------------------------------------------------------------------
		private void hideFader() {
		}
		
		private IEnumerator DoBoosterEvent() {
			// Checked every frame until a target is chosen; if the booster is cleared first, the
			// event stops without running.
			while (ActiveObject == null) {
				yield return GlobalActions._waitForEndOfFrame;
				if (ActiveBooster == null) {
					IsBoosterEventStarted = false;
					yield break;
				}
			}
			gTimer.DeactivateAll();
			ActiveBooster.DoEvent();
			if (onBoosterCompletedEvent != null) {
				onBoosterCompletedEvent();
			}
			IsBoosterEventStarted = false;
		}
		
		private IEnumerator DoDisableInputBeforeShuffleFinished() {
			// Disables input again every frame, so nothing that turns it on can last until the
			// shuffle has finished.
			while (!shuffleFinished) {
				InputManager.Instance.DisableInput();
				yield return GlobalActions._waitForEndOfFrame;
			}
		}

		private IEnumerator doGameOverSequence() {
			
			InputManager.Instance.DisableInput();
			
			// The interstitial ad is loaded now so it is ready once the result screen shows.
			AdProxy.Instance.PrepareInterstial();

			float timeout = 2f; // 2 sec
			while (gameGrid.isInMove()  && timeout > 0) {
				timeout -= Time.deltaTime;
				yield return GlobalActions._waitForEndOfFrame;
			}
			
			// Finishing a level gives back one life, and the stats panel is refreshed to show it.
			gameData.PlayerLives.RefillLife(1);

			StatsPanelView.ShowExtraLife = false;
			StatsPanelView.Instance.UpdateLivesInfo();

			gameFieldRoot.GetComponent<Animation>().Play("field_fadeout");

			// The debriefing screen appears 1.5 s after the fade starts; notifications follow 1.6
			// s later.
			yield return GlobalActions._wait1dot5Seconds;
			UIViewManager.Instance.ShowScreen(ScreenType.Debriefing);
			GameAnalytics.Instance.EndLevel();

			yield return GlobalActions._wait1Second;

			yield return GlobalActions._wait0dot6Second;

			if (isAboutToLeave) {
				yield break;
			}
			NotificationManager.RegisterNotifications();
		}

		public void OnQuitGame() {
			StartCoroutine(doGameQuitSequence());
		}
		
		private IEnumerator doGameQuitSequence() {
			// Setting UNDEFINED runs the exit step of the current state; leaving PAUSE resets time
			// scale, so the waits below can move on.
			setState (State.UNDEFINED);
			float timeout = 2f; // 2 sec
			gameGrid.DisabledControl = true;
			while (gameGrid.isInMove()  && timeout > 0) {
				timeout -= Time.deltaTime;
				yield return GlobalActions._waitForEndOfFrame;
			}
			
			gameFieldRoot.GetComponent<Animation>().Play("field_fadeout");
			
			yield return GlobalActions._wait1dot5Seconds;
			UIViewManager.DoReturnToMainMenu();
		}

		private IEnumerator fxShuffleFinish() {
			
			Color origTextColor = Color.white;
			
			// await longer, for better showing ;)
			
			hideFader();
			
			// The message stays up for what is left of SHUFFLE_MAX_DURATION; once the shuffle has
			// run longer, it is hidden at once.
			double delay = SHUFFLE_MAX_DURATION - (DateTime.UtcNow - shuffleStartDate).TotalSeconds;
			if (delay > 0) {
				GlobalActions.Instance.InvokeWithDelay(() => {
						labelCenter.Hide(false);
					}, new WaitForSeconds((float)delay), null);
			} else {
				labelCenter.Hide();
			}
			
			// Play time counts from the end of the shuffle, not from when the level started.
			gameTime = 0;
			shuffleFinished = true;
			// little delay 0.5 sec to disable possible starting moves
			GlobalActions.Instance.InvokeWithDelay(() => InputManager.Instance.EnableInput(), GlobalActions._wait0dot5Second, () => !labelCenter.IsShown);
			yield break;
		}
	
		// -------------------------------------------------------------------------------------------------------------
		// Animations and state transition sequences
		// -------------------------------------------------------------------------------------------------------------

		private IEnumerator doRestartSequence() 
		{	
			// Coming from PAUSE, the bottom menu was not shown again when the pause ended, so it
			// is not hidden here.
			if (previousState != State.PAUSE) {
				showOrHideViaAnimator(bottomMenuBlock, false, true);
			}
			gameFieldRoot.GetComponent<Animation>().Play("field_fadeout");
			hideFader();

			yield return GlobalActions._wait1dot5Seconds;
			InputManager.Instance.ReleaseGameMoves();
			// Reloading the active scene rebuilds the manager, which starts the level given by
			// GameData.CurrentLevelId.
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			yield break;
		}
	
		// -------------------------------------------------------------------------------------------------------------
		// Animations and state transition sequences
		// -------------------------------------------------------------------------------------------------------------

		private IEnumerator doNextLevelSequence() 
		{
			hideFader();

			yield return GlobalActions._wait1dot5Seconds;

			int nextLevelId = GameData.CurrentLevelId + 1; 
		
			if (nextLevelId == -1) {
				GameData.CurrentLevelId = 0;
				UnityEngine.SceneManagement.SceneManager.LoadScene(UIViewManager.MainMenu);
				yield break;
			}

			// The level id is changed first, and then RESTART reloads the scene, which starts the
			// next level.
			GameData.CurrentLevelId = nextLevelId;

			StatsPanelView.Instance.Show();
			// Starting the next level costs one life.
			GameData.Get().PlayerLives.SpendLife(1);
			StatsPanelView.Instance.UpdateLivesInfo();
			setState(State.RESTART);
		}

		// -------------------------------------------------------------------------------------------------------------
		// Animations and state transition sequences
		// -------------------------------------------------------------------------------------------------------------
	
		private IEnumerator doMainMenuSequence() {	
			
			// Resets time scale, as this can be reached from the paused menu.
			Time.timeScale = 1f;

			gameFieldRoot.GetComponent<Animation>().Play("field_fadeout");
			hideFader();

			showOrHideViaAnimator(bottomMenuBlock, false, true);

			yield return GlobalActions._wait1dot5Seconds;
			UnityEngine.SceneManagement.SceneManager.LoadScene(UIViewManager.MainMenu);
			yield break;
		}

		public void OnButtonPause() {
			// Pausing only works during play, and continuing only from PAUSE.
			if (currentState != State.RUNNING) return;
			setState(State.PAUSE);
			Tracking.TrackEvent("game_menu_pause");
		}
	
		public void OnBtnContinue() {
			if (currentState != State.PAUSE) return;
			setState(State.RUNNING);
			Tracking.TrackEvent("game_menu_continue");
		}

		public void OnBtnMainMenu() {
			isAboutToLeave = true;
			StartCoroutine(doMainMenuSequence());
			Tracking.TrackEvent("game_menu_mainmenu");
		}

		/// <summary>
		/// Passing charge false restarts without spending a life.
		/// </summary>
		public void OnBtnRestart(bool charge = true) {
			Time.timeScale = 1f;
			isAboutToLeave = true;
			
			if (charge) {
				GameData.Get().PlayerLives.SpendLife(1);
			}
			setState(State.RESTART);
			Tracking.TrackEvent("game_menu_restart");
		}

		public void OnBtnNextLevel() {
			if (GameData.TryThemeMode) {
				OnBtnMainMenu();
			} else {
				isAboutToLeave = true;
				StartCoroutine(doNextLevelSequence());
				Tracking.TrackEvent("game_menu_nextlevel");
			}
		}

		// -------------------------------------------------------------------------------------------------------------
		// Sharing
		// -------------------------------------------------------------------------------------------------------------
		public void OnBtnShare() {
			int fc = Time.frameCount;
			// Presses less than 10 frames after the last accepted one are ignored: after 100, a
			// press on frame 105 does nothing.
			if (Mathf.Abs(fc - lastShareFc) < 10) {
				// button smashing detected
				return;
			}
			lastShareFc = fc;
			LogLog.Log("!!!>>>> !!!! PRESSED BUTTON SHARE!!! <<<<<<: " + fc);
			
			Tracking.TrackEvent("game_menu_share");
			BasicFacebookSocial.Instance.ShareResult(GameData.CurrentWorldId, 
                                                GameData.CurrentLevelId,
                                                gameGrid.MovesSinceStart, 
                                                (int)gameTime);
        }

		public void GiveExtraMoves()
		{
				int extraMoves = Constants.kExtraMovesCount;
				// When the constant is 0, the failed game stays as it is.
				if (extraMoves == 0)
						return;

				// Continues a failed game: back to RUNNING, the field fades in and controls come
				// back.
				setState(State.RUNNING);
				gameFieldRoot.GetComponent<Animation>().Play("field_fadein");
				gameData.ExtraMovesBank += extraMoves;
				gameGrid.DisabledControl = false;
				// The snapshot is taken after the bank grows, so the next move counts the timer
				// down by 1, not by the number of moves added: 0 left plus 5 gives a snapshot of
				// 5.
				lastMovesLeft = MovesLeft;

				UpdateMovesUI();
		}

		/// <summary>
		/// Only the cases named in setState's two switches do anything; other states, like
		/// UNDEFINED, only record the change.
		/// </summary>
		public enum State {
			TUTORIAL_BEGIN,
			SHUFFLING,
			RUNNING,
			PAUSE,
			GAME_OVER,
			RESTART,
			UNDEFINED,
			FAILED
		}

	}
