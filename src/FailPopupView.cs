/*
 * Fail popup for a level, offering a restart, extra moves through a rewarded video, or a return to
 * the main menu. Show hides the stats panel, and Close, DoRestart and DoMainMenu show it again.
 * PreviewSetup runs Init, which sets the texts and the ad button state from
 * GameManager.IsAdsButtonUsed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailPopupView : BasePopupView
{
	// === PUBLIC FIELDS ===

	// === INSPECTOR FIELDS ===

	// === COMPONENTS ===

	// === CACHED VARIABLES ===
	[SerializeField] private GameObject m_RestartObj;
	[SerializeField] private Text m_LevelLabel;
	[SerializeField] private Text m_MessageText;
	[SerializeField] private GameObject m_WatchAdsObj;

	// === PRIVATE FIELDS ===

	// === ACCESSORS ===
	public override ScreenType Type { get { return ScreenType.Fail; } }
	private FailScrenType FailType { get { return GetFailType(); } }

	// === PUBLIC METHODS ===
	public void DoRestart()
	{
		SFX.ClickMenu();
		SetEnabled(false);
		// With no lives and no unlimited lives, the NoLives screen opens. Otherwise the level
		// restarts, passing isCharged false only when lives are unlimited.
		if (!GameData.Get().PlayerLives.IsUserHasUnlimitedLives
			&& !GameData.Get().PlayerLives.IsGotLives)
			UIViewManager.Instance.ShowScreen(ScreenType.NoLives);

		else if (!GameData.Get().PlayerLives.IsUserHasUnlimitedLives)
				DoRestartActions();

		else DoRestartActions(false);
		// Runs on every branch, undoing the Hide done in Show.
		StatsPanelView.Instance.Show();
	}

	private void DoRestartActions(bool isCharged = true)
	{
		UIViewManager.Instance.Clear();
		StatsPanelView.ShowExtraLife = true; // set value for restart
		GameManager.Instance.OnBtnRestart(isCharged);
	}

	public void DoBuySomeMoves()
	{
		SFX.ClickMenu();

		AdProxy.Instance.ShowRewardedVideo("Fail menu", true, () =>
		{
			// Runs only when the rewarded video callback fires. Setting IsAdsButtonUsed makes
			// later Init calls switch the message text.
			GameManager.Instance.GiveExtraMoves();
			GameManager.Instance.IsAdsButtonUsed = true;
			SetEnabled(false);
			Close();
		});
	}

	public void DoMainMenu()
	{
		SFX.ClickMenu();
		UIViewManager.DoReturnToMainMenu();
		StatsPanelView.Instance.Show();
	}

	// === PRIVATE METHODS ===
	// default init func when game is run and popup is shown
	private void Init()
	{
		StatsPanelView.ShowExtraLife = false; // set value for showing from current popup

		InputManager.Instance.AddPPButtonToDisabledList(m_WatchAdsObj, !GameManager.Instance.IsAdsButtonUsed);

		// Keeps the existing message until the ad has been used.
		m_MessageText.text = !GameManager.Instance.IsAdsButtonUsed ? m_MessageText.text : Loc.Get("LOST_LIFE_POPUP_TEXT");
		// Fills the label's placeholder with the one-based level, e.g. CurrentLevelId 4 shows 5.
		m_LevelLabel.text = string.Format(m_LevelLabel.text, GameData.CurrentLevelId + 1);

		switch (FailType)
		{
			case FailScrenType.Type1: break;
			case FailScrenType.Type2: break;
		}

		StatsPanelView.Instance.UpdateAllInfo();

		InputManager.Instance.EnableInput();
	}

	private FailScrenType GetFailType()
	{
		// Type1 while the player still has lives, Type2 otherwise.
		if (GameData.Get().PlayerLives.IsGotLives)
			return FailScrenType.Type1;

		return FailScrenType.Type2;
	}

	// override to add additional init methods in children
	protected override void PreviewSetup()
	{
		base.PreviewSetup();
		Init();
	}

	// === OVERRIDE METHODS === //
	public override void SafeClose() { DoMainMenu(); }
	public override void Close()
	{
		base.Close();
		StatsPanelView.Instance.Show();
	}
	public override void Show(UnityEngine.Events.UnityAction callback = null)
	{
		base.Show(callback);
		StatsPanelView.Instance.Hide();
	}
}
