/*
 * Runs the main map screen: it shows itself after a short delay, offers settings, shop and no-ads
 * purchase, and manages a free-life-for-ad button. Start subscribes to the lives manager's change
 * events and starts a coroutine that keeps requesting the screen until UIViewManager holds it.
 * PreviewSetup decides whether the extra-life button should be usable and, if not, sets a
 * TimerManager callback for the remaining ad cooldown. That decision is kept in
 * m_extraLifeBtnInteractable and applied to the button only in OnShowAnimationEnd and in the lives
 * callbacks. Hide starts a coroutine that shows the map again once the view manager holds a single
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MapUIView : BasePopupView
{
    /// <summary>
    /// Seconds of real time to wait before the screen asks to be shown, both at Start and after it
    /// hides.
    /// </summary>
    private const float kShowDelay = 0.5f;
    
    [SerializeField] private Text m_timeLeftText;
    [SerializeField] private GameObject m_timerPanel;
    [SerializeField] private PPButton m_extraLifeBtn;
    [SerializeField] private Sprite lifeIcon;

    private bool isTimerWasStarted = false;

    public Button m_SettingsButton;
    public Button m_MarketButton;
    public Button m_WindowsButton;
    public Button m_NoAdsButton;

    private TimeSpan TimeLeftToFreeLifeForAdGet;
    /// <summary>
    /// The computed availability of the extra-life button, stored so it can be applied after the
    /// show animation rather than during PreviewSetup.
    /// </summary>
    private bool m_extraLifeBtnInteractable;

    #region public
    public override ScreenType Type
    {
        get { return ScreenType.MainUI; }
    }

    /// <summary>
    /// The purchase runs only with network access. The button is hidden if the no-ads flag is
    /// already set or is set by the time BuyProduct returns.
    /// </summary>
    public void RemoveAds()
    {
        SFX.ClickMenu();
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (GameData.Get().isNoAds)
            {
                m_NoAdsButton.gameObject.SetActive(false);
            }
            else
            {
                Purchaser.Instance.BuyProduct(PurchaseItem.no_ads, null);
                if (GameData.Get().isNoAds)
                {
                    m_NoAdsButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            NoInternetConnectionView.Instance.Show();
        }
    }

    /// <summary>
    /// Disables this view and puts the settings button on the input manager's disabled list before
    /// opening the Settings screen.
    /// </summary>
    public void ShowSettings()
    {
        SFX.ClickMenu();
        SetEnabled(false);
        InputManager.Instance.AddButtonToDisabledList(m_SettingsButton, false);
        UIViewManager.Instance.ShowScreen(ScreenType.Settings);
    }

    public void ShowMarket()
    {
        SFX.ClickMenu();
        UIViewManager.Instance.ShowScreen(ScreenType.Shop);
    }

    public void ResetProgress()
    {
        GameData.Reset();
    }

    public void ShowWindows()
    {
    }
    #endregion public

    #region core
    private void Start()
    {
        GameData.Get().PlayerLives.AddOnLivesCountChangedListener(OnLivesCountChangedCallback);
        GameData.Get().PlayerLives.AddOnUnlimLivesChanged(OnUnlimLivesChangedCallback);

        StartCoroutine(ShowWithDelay(kShowDelay));
    }

    /// <summary>
    /// Counts down in Time.realtimeSinceStartup, so the delay ignores Time.timeScale. After that it
    /// calls ShowScreen once per frame until the manager contains a MainUI screen, or until the
    /// manager is gone.
    /// </summary>
    private System.Collections.IEnumerator ShowWithDelay(float delay)
    {
        Debug.Log("RealTimeSinceStartup: " + Time.realtimeSinceStartup);
        float mTime = Time.realtimeSinceStartup + delay;
        while (mTime > Time.realtimeSinceStartup)
        {
            yield return GlobalActions._waitForEndOfFrame;
        }
        Debug.Log("RealTimeSinceStartup: " + Time.realtimeSinceStartup);
        while (UIViewManager.Instance != null && !UIViewManager.Instance.Contains(Type))
        {
            UIViewManager.Instance.ShowScreen(gameObject);
            yield return GlobalActions._waitForEndOfFrame;
        }
    }

    /// <summary>
    /// The button is available only when lives are below the maximum, lives are not unlimited and
    /// CanGetFreeLife is true. Otherwise any earlier timer listener is removed and a new one is
    /// armed for the remaining cooldown. For example, a cooldown of 90 s fires FreeLifeForAdTimer
    /// after 90 s; a zero or negative cooldown arms nothing.
    /// </summary>
    protected override void PreviewSetup()
    {
        base.PreviewSetup();

        PrepareForNonStandardScreen();
        LivesManager livesM = GameData.Get().PlayerLives;
        if (livesM.LivesCount < livesM.MaxLivesCount && !livesM.IsUserHasUnlimitedLives && livesM.CanGetFreeLife)
        {
            m_extraLifeBtnInteractable = true;
            isTimerWasStarted = false;
        }
        else
        {
            m_extraLifeBtnInteractable = false;
            TimerManager.Instance.RemoveListener(FreeLifeForAdTimer);
            TimeLeftToFreeLifeForAdGet = livesM.TimeLeftToFreeLifeForAdGet;
            if (TimeLeftToFreeLifeForAdGet.TotalSeconds > 0)
            {
                isTimerWasStarted = true;
                TimerManager.Instance.AddListener((float)TimeLeftToFreeLifeForAdGet.TotalSeconds, FreeLifeForAdTimer);
            }
        }
        if (GameData.Get().isNoAds)
        {
            m_NoAdsButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves both buttons by the safe area's yMin. If yMin is 34 pixels, each anchoredPosition
    /// becomes (0, -34).
    /// </summary>
    private void PrepareForNonStandardScreen()
    {
        RectTransform extraLifeRT = m_extraLifeBtn.gameObject.GetComponent<RectTransform>();
        extraLifeRT.anchoredPosition = new Vector3(0, -Screen.safeArea.yMin);
        RectTransform noadsRT = m_NoAdsButton.GetComponent<RectTransform>();
        noadsRT.anchoredPosition = new Vector3(0, -Screen.safeArea.yMin);
    }

    /// <summary>
    /// The update waits until the view manager is not busy. If input is blocked at that point, the
    /// market, no-ads and settings buttons are disabled and the extra-life flag is forced off. A
    /// button left off is also added to the input manager's disabled list.
    /// </summary>
    protected override void OnShowAnimationEnd()
    {
        base.OnShowAnimationEnd();

        GlobalActions.Instance.InvokeWithDelay(() =>
        {
            if (InputManager.Instance.IsInputBlocked)
            {
                m_extraLifeBtnInteractable = false;
                m_MarketButton.interactable = false;
                m_NoAdsButton.interactable = false;
                m_SettingsButton.interactable = false;
            }
            m_extraLifeBtn.Interactable = m_extraLifeBtnInteractable;
            if (!m_extraLifeBtnInteractable)
            {
                InputManager.Instance.AddPPButtonToDisabledList(m_extraLifeBtn, false);
            }

        }, GlobalActions._waitForEndOfFrame, () => { return !UIViewManager.Instance.IsBusy; });
    }

    /// <summary>
    /// Runs once when the cooldown set in PreviewSetup or here ends. It removes itself and repeats
    /// the same availability check. If the button must stay off, it re-arms with the cooldown the
    /// lives manager now reports.
    /// </summary>
    private void FreeLifeForAdTimer(float delta)
    {
        TimerManager.Instance.RemoveListener((float)TimeLeftToFreeLifeForAdGet.TotalSeconds, FreeLifeForAdTimer);
        isTimerWasStarted = false;
        if (GameData.Get().PlayerLives.LivesCount < GameData.Get().PlayerLives.MaxLivesCount && GameData.Get().PlayerLives.CanGetFreeLife && !GameData.Get().PlayerLives.IsUserHasUnlimitedLives)
        {
            m_extraLifeBtnInteractable = true;
            m_extraLifeBtn.Interactable = m_extraLifeBtnInteractable;
        }
        else
        {
            m_extraLifeBtnInteractable = false;
            m_extraLifeBtn.Interactable = m_extraLifeBtnInteractable;
            TimeLeftToFreeLifeForAdGet = GameData.Get().PlayerLives.TimeLeftToFreeLifeForAdGet;
            if (TimeLeftToFreeLifeForAdGet.TotalSeconds > 0)
            {
                isTimerWasStarted = true;
                TimerManager.Instance.AddListener((float)TimeLeftToFreeLifeForAdGet.TotalSeconds, FreeLifeForAdTimer);
            }
        }
    }

    /// <summary>
    /// The reshow coroutine starts after the base hide, so it runs each time this view is hidden.
    /// </summary>
    public override void Hide(UnityEngine.Events.UnityAction callback = null)
    {
        base.Hide(callback);
        StartCoroutine(TryToShowAfterClose());
    }

    /// <summary>
    /// Polls every frame until UIViewManager.Count is exactly 1, then runs the same delayed-show
    /// routine used at Start and stops.
    /// </summary>
    private System.Collections.IEnumerator TryToShowAfterClose()
    {
        while (true)
        {
            if (UIViewManager.Instance.Count == 1)
            {
                yield return ShowWithDelay(kShowDelay);
                break;
            }
            yield return GlobalActions._waitForEndOfFrame;
        }
    }

    /// <summary>
    /// Undoes what Start and the timer code registered, so no callback reaches a destroyed view.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();

        TimerManager.Instance.RemoveListener((float)TimeLeftToFreeLifeForAdGet.TotalSeconds, FreeLifeForAdTimer);
        GameData.Get().PlayerLives.RemoveOnLivesCountChangedListener(OnLivesCountChangedCallback);
        GameData.Get().PlayerLives.RemoveOnUnlimLivesChanged(OnUnlimLivesChangedCallback);
    }

    /// <summary>
    /// Without network it only shows the no-connection view. Otherwise a confirm screen leads to
    /// OnConfirmCallback.
    /// </summary>
    public void ShowExtraLifePopup()
    {
        SFX.ClickMenu();
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoInternetConnectionView.Instance.Show();
            return;
        }

        UIViewManager.Instance.PrepareConfirmView(true, Loc.Get("LIFES_FREE_POPUP_MESSAGE"), OnConfirmCallback);
        UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
    }

    /// <summary>
    /// Closes the confirm screen only if it is still on top, then requests a rewarded video with
    /// the "Map" placement.
    /// </summary>
    private void OnConfirmCallback()
    {
        if (UIViewManager.Instance.TopScreen.Type == ScreenType.Confirm)
        {
            UIViewManager.Instance.TopScreen.Close();
        }
        AdProxy.Instance.ShowRewardedVideo("Map", true, OnRewardedVideoShown);
    }

    /// <summary>
    /// Grants the life first, then disables this view and waits until the UI is not busy before
    /// showing the success confirm.
    /// </summary>
    private void OnRewardedVideoShown()
    {
        GameData.Get().PlayerLives.GiveFreeLifeForAd();
        SetEnabled(false);
        GlobalActions.Instance.InvokeWithDelay(() =>
        {
            OnAdShown();
        }, GlobalActions._waitForEndOfFrame, () => { return !UIViewManager.Instance.IsBusy; });
    }

    private void OnAdShown()
    {
        UIViewManager.Instance.PrepareConfirmView(true, Loc.Get("LIFES_FREE_POPUP_MESSAGE_GOT_LIFE"), null, true, lifeIcon);
        UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
    }

    /// <summary>
    /// Turns the button off when lives equal the maximum, when lives are unlimited or when
    /// CanGetFreeLife is false; otherwise turns it on.
    /// </summary>
    private void OnLivesCountChangedCallback(int currentLives, int maxLives)
    {
        if(currentLives == maxLives || GameData.Get().PlayerLives.IsUserHasUnlimitedLives || !GameData.Get().PlayerLives.CanGetFreeLife)
        {
            m_extraLifeBtnInteractable = false;
        }
        else
        {
            m_extraLifeBtnInteractable = true;
        }
        m_extraLifeBtn.Interactable = m_extraLifeBtnInteractable;
    }

    /// <summary>
    /// Activating unlimited lives always turns the button off. Deactivating it turns the button on
    /// only if a free life can be taken and lives are not at maximum.
    /// </summary>
    private void OnUnlimLivesChangedCallback(bool activated)
    {
        m_extraLifeBtnInteractable = !activated && GameData.Get().PlayerLives.CanGetFreeLife && !GameData.Get().PlayerLives.HasMaxLives;
        m_extraLifeBtn.Interactable = m_extraLifeBtnInteractable;
    }
    #endregion core
}
