/*
 * Handles the in-level pause popup: restart, continue, settings, shop and return to the main menu.
 * m_CloseState records why the popup closed: 1 for restart, 2 for continue or SafeClose, and 0
 * otherwise. OnHideAnimationEnd reads it and resumes the game only for 2. Restart checks lives
 * first. It sends the player to the NoLives screen when no life is left, asks for confirmation
 * before charging for a level with no stored stats, and restarts without charge when lives are
 * unlimited.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class PausePopupView : BasePopupView
{
    [SerializeField] private Button m_RestartBtn;

    [SerializeField] private Image m_RestartImage;

    [SerializeField] private Text m_RestartText;

    [SerializeField] private Color m_InactiveColor;

    /// <summary>
    /// 0 means closed by another path, 1 restart, 2 continue; only 2 resumes play after the hide
    /// animation.
    /// </summary>
    private int m_CloseState = 0;

    /// <summary>
    /// Reads true when the stored musicEnabled value is 0 and writes through SetMusicEnabled;
    /// SoundState works the same way for effects.
    /// </summary>
    private bool MusicState
    {
        get { return GameData.Get().musicEnabled == 0; }
        set { GameData.Get().SetMusicEnabled(value); }
    }

    private bool SoundState
    {
        get { return GameData.Get().sfxEnabled == 0; }
        set { GameData.Get().SetSFXEnabled(value); }
    }

    public override ScreenType Type
    {
        get { return ScreenType.Pause; }
    }

    private void Awake()
    {
    }

    private void OnDestroy()
    {
    }

    private void OnMusicStateChanged(bool state)
    {
        MusicState = state;
    }

    private void OnSoundStateChange(bool state)
    {
        SoundState = state;
    }

    /// <summary>
    /// Restart with no lives and no unlimited lives opens NoLives instead. With limited lives, the
    /// confirm appears only when GetLevelStat returns null for the current level, and both paths
    /// charge. Unlimited lives restart at once with isCharged false.
    /// </summary>
    public void DoRestart()
    {
        SFX.ClickMenu();
        if (!GameData.Get().PlayerLives.IsUserHasUnlimitedLives && !GameData.Get().PlayerLives.IsGotLives)
        {
            UIViewManager.Instance.ShowScreen(ScreenType.NoLives);
        }
        else
        {
            if (!GameData.Get().PlayerLives.IsUserHasUnlimitedLives)
            {
                bool levelPassedBefore = GameData.Get().GetLevelStat(GameData.CurrentLevelId) != null;
                if (!levelPassedBefore)
                {
                    UIViewManager.Instance.PrepareConfirmView(false, Loc.Get("ConfirmRestartText"), () =>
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
                DoRestartActions(false);
            }
        }
    }

    /// <summary>
    /// Sets the close state before clearing the view manager, so a hide triggered by Clear does not
    /// resume the game. It also sets StatsPanelView to show the extra-life element again.
    /// </summary>
    private void DoRestartActions(bool isCharged = true)
    {
        m_CloseState = 1;
        UIViewManager.Instance.Clear();
        StatsPanelView.ShowExtraLife = true;
        GameManager.Instance.OnBtnRestart(isCharged);
    }

    public void DoContinue()
    {
        SFX.ClickMenu();
        m_CloseState = 2;
        Close();
    }

    public void DoSettings()
    {
        SFX.ClickMenu();
        UIViewManager.Instance.ShowScreen(ScreenType.Settings);
    }

    public void DoShop()
    {
        SFX.ClickMenu();
        UIViewManager.Instance.ShowScreen(ScreenType.Shop);
    }

    /// <summary>
    /// The confirm text depends on unlimited lives. Only after confirmation is the extra-life
    /// element hidden, the stats panel refreshed, the level quit and game moves released.
    /// </summary>
    public void DoMainMenu()
    {
        SFX.ClickMenu();
        string confirmLocKey = GameData.Get().PlayerLives.IsUserHasUnlimitedLives ? "CONFIRM_MESSAGE" : "ConfirmQuitLevelText";
        UIViewManager.Instance.PrepareConfirmView(false, Loc.Get(confirmLocKey), () =>
        {
            StatsPanelView.ShowExtraLife = false;
            StatsPanelView.Instance.UpdateLivesInfo();
            GameManager.Instance.OnQuitGame();
            InputManager.Instance.ReleaseGameMoves();
        });
        UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
    }

    /// <summary>
    /// The game resumes only after the hide animation finishes, and only for continue or back. Restart
    /// handles its own flow.
    /// </summary>
    protected override void OnHideAnimationEnd()
    {
        base.OnHideAnimationEnd();

        switch (m_CloseState)
        {
            case 1:
                break;
            case 2:
                StatsPanelView.ShowExtraLife = true;
                GameManager.Instance.OnBtnContinue();
                break;
            default:
                break;
        }
    }

    protected override void OnShowAnimationEnd()
    {
        base.OnShowAnimationEnd();
    }

    /// <summary>
    /// The restart button is disabled until the tutorial is passed. The input manager is also told
    /// to release game moves while the pause is shown.
    /// </summary>
    protected override void PreviewSetup()
    {
        base.PreviewSetup();

        if (!GameData.Get().IsTutorialPassed)
        {
            InputManager.Instance.AddButtonToDisabledList(m_RestartBtn, false);
        }

        InputManager.Instance.InformToReleaseGameMoves(true);
    }

    /// <summary>
    /// Uses the continue state, so closing this way resumes the game like DoContinue.
    /// </summary>
    public override void SafeClose()
    {
        m_CloseState = 2;
        Close();
    }

    public override void Close()
    {
        base.Close();
    }
}
