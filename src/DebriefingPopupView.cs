/*
 * Runs the level-won popup. When its show animation ends, it may request an interstitial ad,
 * starts the star display and begins counting the score label up from zero to the level score in
 * FixedUpdate. When the count-up finishes, it enables input and may open the bonus-carrot screen.
 * PreviewSetup, called before showing, reads the level's stars and score from GameData, disables
 * buttons that don't apply, fills the carrot, level and moves labels and logs map statistics. The
 * restart, next-level and main-menu handlers route to other screens. The shared stats panel is
 * hidden on Show and shown again on each exit path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebriefingPopupView : BasePopupView
{
	[SerializeField]
	private GameObject m_CarrotsPanel;

	[SerializeField]
	private Text m_ScoreLabel;

	[SerializeField]
	private Text m_LevelLabel;

	[SerializeField]
	private Text m_MovesSinceStartLabel;

	[SerializeField]
	private Text m_BonusCarrotLabel;

	[SerializeField]
	private Button m_ButtonNext;

	[SerializeField]
	private Button m_ButtonRestart;

	[SerializeField]
	private ParticleSystem m_VolcanoParticles;

	[SerializeField]
	private StarsDisplay starsDisplay;

	/// <summary>
	/// Score currently displayed during the count-up; reset to 0 in PreviewSetup and advanced
	/// toward LevelScore in FixedUpdate.
	/// </summary>
	private float m_AnimScore;

	/// <summary>
	/// True while the count-up should run; set when the show animation ends, cleared when the
	/// target is reached or when the popup finishes hiding.
	/// </summary>
	private bool m_IsScoreAnimated;

	/// <summary>
	/// Limits the interstitial to one request; nothing in this class clears it, so it holds for the
	/// life of this instance.
	/// </summary>
	private bool m_IsAdWasShown;

	/// <summary>
	/// Set once the count-up reaches its target so the stats refresh and bonus-carrot check run
	/// only once; nothing in this class clears it.
	/// </summary>
	private bool m_IsScoreAnimationWasShown;

	/// <summary>
	/// Keeps FixedUpdate idle until OnShowAnimationEnd has run.
	/// </summary>
	private bool m_IsAnimationStarted;

	/// <summary>
	/// Ascending lower bounds of the three level tiers used by IsAdNeeded; the highest bound not
	/// above the level id picks the tier.
	/// </summary>
	private static readonly int[] ADS_LEVELS_LOW_LIMIT = new int[3] { 0, 10, 20 };

	private float StarAnimateLength => 1f;

	private int LevelScore { get; set; }

	/// <summary>
	/// Speed is chosen so the count-up takes about 1.5 seconds whatever the score: for 3000 points
	/// this gives 2000 per second, or 40 per step at a 0.02 s fixed step.
	/// </summary>
	private int PtsPerSecond => Mathf.FloorToInt(LevelScore / 1.5f);

	private int EarnedStarsCount { get; set; }

	public override ScreenType Type => ScreenType.Debriefing;

	private void UpdateScoreLabel()
	{
		// The custom "#" pattern prints no leading zeros and renders a score of 0 as an empty
		// string.
		m_ScoreLabel.text = $"{Mathf.FloorToInt(m_AnimScore):########}";
	}

	private void FixedUpdate()
	{
		if (!m_IsAnimationStarted)
		{
			return;
		}
		// The count-up runs once; afterwards, or after hiding clears m_IsScoreAnimated, the else
		// branch pins the label to the full score on every step.
		if (m_IsScoreAnimated && !m_IsScoreAnimationWasShown)
		{
			SFX.YouWin();
			if (m_AnimScore < LevelScore)
			{
				// MoveTowards never overshoots, so the last step lands exactly on LevelScore and
				// the following step takes the completion path.
				m_AnimScore = Mathf.MoveTowards(m_AnimScore, LevelScore, PtsPerSecond * Time.fixedDeltaTime);
			}
			else
			{
				// Both flags flip together so this completion block runs once, then the stats
				// panel is refreshed with the final score.
				m_IsScoreAnimated = false;
				m_IsScoreAnimationWasShown = true;
				StatsPanelView.Instance.UpdateScoreInfo();
				// The bonus-carrot screen opens only when GameData reports the score carrot
				// earned; queued sounds are forgotten before the booster sound plays.
				if (GameData.Get().IsScoreCarrotEarned)
				{
					SFX.ForgetSounds();
					SFX.UnlockingBooster();
					UIViewManager.Instance.ShowScreen(ScreenType.BonusCarrot);
				}
				// Input is enabled only here, after the count-up, whether or not the bonus screen
				// opened.
				InputManager.Instance.EnableInput();
			}
			UpdateScoreLabel();
		}
		else
		{
			m_AnimScore = LevelScore;
			UpdateScoreLabel();
		}
	}

	protected override void OnShowAnimationEnd()
	{
		base.OnShowAnimationEnd();
		// The ad request is made before the count-up and star display start; IsAdNeeded decides by
		// level number.
		if (IsAdNeeded() && !m_IsAdWasShown)
		{
			m_IsAdWasShown = true;
			AdProxy.Instance.ShowInterstitial("After level win");
		}
		m_IsScoreAnimated = true;
		m_IsAnimationStarted = true;
		// OnStarsDisplayed is the completion callback that activates and starts the volcano
		// particles.
		starsDisplay.Display(EarnedStarsCount, 0f, OnStarsDisplayed);
	}

	private void OnStarsDisplayed()
	{
		m_VolcanoParticles.gameObject.SetActive(value: true);
		m_VolcanoParticles.Play();
	}

	public void DoRestart()
	{
		SFX.ForgetSounds();
		SFX.ClickMenu();
		SetEnabled(enabled: false);
		// Limited lives with none left opens the NoLives screen. Limited lives with lives left
		// restarts charged, asking for confirmation first if the level already has a stat record.
		// Unlimited lives restarts with isCharged false. The stats panel is shown in every case.
		if (!GameData.Get().PlayerLives.IsUserHasUnlimitedLives && !GameData.Get().PlayerLives.IsGotLives)
		{
			UIViewManager.Instance.ShowScreen(ScreenType.NoLives);
		}
		else if (!GameData.Get().PlayerLives.IsUserHasUnlimitedLives)
		{
			if (GameData.Get().GetLevelStat(GameData.CurrentLevelId) != null)
			{
				// The restart runs only if the player confirms.
				UIViewManager.Instance.PrepareConfirmView(false, Loc.Get("ConfirmRestartOfCompletedLevelText"), delegate
				{
					DoRestartActions();
				});
				UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
			}
			else
			{
				DoRestartActions();
			}
		}
		else
		{
			DoRestartActions(isCharged: false);
		}
		StatsPanelView.Instance.Show();
	}

	private void DoRestartActions(bool isCharged = true)
	{
		// Clears UIViewManager's screens before GameManager restarts the level; isCharged is
		// passed through unchanged.
		UIViewManager.Instance.Clear();
		StatsPanelView.ShowExtraLife = true;
		GameManager.Instance.OnBtnRestart(isCharged);
	}

	public void DoNextLevel()
	{
		SFX.ForgetSounds();
		SFX.ClickMenu();
		SetEnabled(enabled: false);
		// When the rate-us popup takes over, the level id is not advanced and no briefing is shown
		// here.
		if (!RateUsPopUp.AttemptToShow())
		{
			GameData.CurrentLevelId++;
			UIViewManager.Instance.ShowScreen(ScreenType.Briefing);
		}
	}

	public void DoMainMenu()
	{
		SFX.ForgetSounds();
		SFX.ClickMenu();
		UIViewManager.DoReturnToMainMenu();
		StatsPanelView.Instance.Show();
	}

	protected override void PreviewSetup()
	{
		// Next is disabled on the last loaded level: with levelsToLoad at 50, level id 49 matches.
		if (GameData.CurrentLevelId + 1 == RemoteLevelsConfig.Instance.levelsToLoad)
		{
			InputManager.Instance.AddButtonToDisabledList(m_ButtonNext);
		}
		// Restart stays disabled until the tutorial is passed.
		if (!GameData.Get().IsTutorialPassed)
		{
			InputManager.Instance.AddButtonToDisabledList(m_ButtonRestart);
		}
		StatsPanelView.ShowExtraLife = false;
		// Stars and score are read before UpdateWinBonus and TryToGiveBonusCarrot run. The carrot
		// panel reflects IsCarrotEarned as it stands before TryToGiveBonusCarrot. Lives and
		// carrots in the stats panel are refreshed after both calls.
		EarnedStarsCount = GameData.Get().GetLevelStars();
		LevelScore = GameData.Get().GetLevelScore();
		GameData.Get().UpdateWinBonus();
		if (GameData.Get().IsCarrotEarned(GameData.CurrentLevelId))
		{
			m_CarrotsPanel.gameObject.SetActive(value: true);
			// Formats the constant 1 with "###", so the label reads "1".
			m_BonusCarrotLabel.text = string.Format("{0:###}", 1);
		}
		else
		{
			m_CarrotsPanel.gameObject.SetActive(value: false);
		}
		GameData.Get().TryToGiveBonusCarrot();
		StatsPanelView.Instance.UpdateLivesInfo();
		StatsPanelView.Instance.UpdateCarrotsInfo();
		m_AnimScore = 0f;
		// The label's current text serves as the format template and receives the 1-based level
		// number.
		m_LevelLabel.text = string.Format(m_LevelLabel.text, GameData.CurrentLevelId + 1);
		// As with the score, a move count of zero prints as an empty string under "###".
		m_MovesSinceStartLabel.text = $"{GameGrid.Instance.MovesSinceStart:###}";
		UpdateScoreLabel();
		ShowStatsInfoInDebugger();
	}

	public override void Close()
	{
		// Both close paths play the cross sound and return to the main menu; only Close also runs
		// the base close.
		SFX.Cross();
		DoMainMenu();
		base.Close();
		StatsPanelView.Instance.Show();
	}

	public override void SafeClose()
	{
		SFX.Cross();
		DoMainMenu();
		StatsPanelView.Instance.Show();
	}

	protected override void OnHideAnimationEnd()
	{
		SFX.YouWinStop();
		// Stops a count-up that was still running when the popup hid.
		m_IsScoreAnimated = false;
		base.OnHideAnimationEnd();
	}

	public override void Show(UnityAction callback = null)
	{
		base.Show(callback);
		// The shared stats panel is hidden while this popup is up; the exit handlers show it
		// again.
		StatsPanelView.Instance.Hide();
	}

	/// <summary>
	/// Logs a summary of the current map: level, moves used and granted, play time, score, size and
	/// obstacle counts per type.
	/// </summary>
	public void ShowStatsInfoInDebugger()
	{
		GameMap currentMap = GameData.Get().GetCurrentMap();
		Dictionary<EnemyType, int> enemyCounts = new Dictionary<EnemyType, int>();
		// obstaclesCount adds every enemy, Unknown ones included, plus one per distinct non-None
		// effector type; for effectors A, A, B, None it adds 2.
		int obstaclesCount = 0;
		if (currentMap.enemies != null)
		{
			obstaclesCount += currentMap.enemies.Length;
			Enemy[] enemies = currentMap.enemies;
			for (int i = 0; i < enemies.Length; i++)
			{
				Enemy enemy = enemies[i];
				// Unknown enemies count toward obstaclesCount but get no per-type entry.
				if (enemy.type == EnemyType.Unknown)
				{
					continue;
				}
				if (enemyCounts.ContainsKey(enemy.type))
				{
					enemyCounts[enemy.type]++;
					continue;
				}
				enemyCounts.Add(enemy.type, 1);
			}
		}
		Dictionary<MapLineEffectors, int> effectorCounts = new Dictionary<MapLineEffectors, int>();
		MapLineEffectors[] effectors = currentMap.Effectors;
		foreach (MapLineEffectors effector in effectors)
		{
			if (effector == MapLineEffectors.None)
			{
				continue;
			}
			if (effectorCounts.ContainsKey(effector))
			{
				effectorCounts[effector]++;
				continue;
			}
			effectorCounts.Add(effector, 1);
			obstaclesCount++;
		}
		Debug.Log("----------------------------------------------");
		Debug.Log("----------------------------------------------");
		Debug.LogFormat("Level: {0}", GameData.CurrentLevelId + 1);
		Debug.LogFormat("Moves: {0}", GameManager.Instance.MovesCount);
		Debug.LogFormat("Granted moves: {0}", currentMap.MovesLimit);
		// Game time is floored to whole seconds and zero-padded to nine digits.
		Debug.LogFormat("Time: {0:D9} sec", Mathf.FloorToInt(GameManager.Instance.GameTime));
		Debug.LogFormat("Stars: {0}", LevelScore);
		Debug.LogFormat("Width x Height: {0} x {1}", currentMap.width, currentMap.height);
		Debug.LogFormat("Obstacles count: {0}", obstaclesCount);
		foreach (KeyValuePair<EnemyType, int> item in enemyCounts)
		{
			Debug.LogFormat("Enemy type: {0} ; Count: {1} ", item.Key, item.Value);
		}
		foreach (KeyValuePair<MapLineEffectors, int> item in effectorCounts)
		{
			Debug.LogFormat("Line effector type: {0} ; Count: {1} ", item.Key, item.Value);
		}
		Debug.Log("----------------------------------------------");
		Debug.Log("----------------------------------------------");
	}

	private bool IsAdNeeded()
	{
		// Once an ad was requested on this instance, no further one is.
		if (m_IsAdWasShown)
		{
			return false;
		}
		int currentLevelId = GameData.CurrentLevelId;
		int tier = -1;
		// A negative id is the only case that yields tier -1 and no ad. Tier 0 (ids 0 to 9) shows
		// an ad every third level: id 5 gives 6 % 3 == 0, true. Tier 1 (10 to 19) shows on even
		// level numbers: id 12 gives 13, false. Tier 2 (20 and up) shows except on every third: id
		// 25 gives 26 % 3 = 2, true.
		for (int i = ADS_LEVELS_LOW_LIMIT.Length - 1; i >= 0; i--)
		{
			if (currentLevelId >= ADS_LEVELS_LOW_LIMIT[i])
			{
				tier = i;
				break;
			}
		}
		if (tier == -1)
		{
			return false;
		}
		bool result = false;
		switch (tier)
		{
		case 0:
			result = (currentLevelId + 1) % 3 == 0;
			break;
		case 1:
			result = (currentLevelId + 1) % 2 == 0;
			break;
		default:
			result = (currentLevelId + 1) % 3 != 0;
			break;
		}
		return result;
	}
}
