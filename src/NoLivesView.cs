/*
 * Shows the "no lives" popup with a countdown to the next life refill and a button to watch an ad
 * for a free life. PreviewSetup starts a one-second TimerManager tick for the refill countdown
 * when the player has no lives; that tick closes the popup once a life arrives. CheckForAdTimer
 * sets the ad button's caption and, while the ad reward is not available, starts a second
 * one-second tick that counts down a local copy of the cooldown. When that local countdown reaches
 * zero, the tick stops and CheckForAdTimer runs again. The two flags record which ticks are
 * running so OnDestroy removes only those.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NoLivesView : BasePopupView
{
    [SerializeField] private Text timeLeftText;

    [SerializeField] private PPButton adsButton;

    private bool isTimerWasStarted = false;
    private bool buttonTimerStarted = false;
    /// <summary>
    /// Keeps the ad button from being added to the input manager's disabled list more than once
    /// during one showing.
    /// </summary>
    private bool addedToBtnsList = false;
    private TimeSpan timeLeftToFreeLifeGet; // time left to free life get
    private int updatePeriodSec = 1;

    public override ScreenType Type
    {
        get { return ScreenType.NoLives; }
    }

    /// <summary>
    /// UpdateLivesInfo(0) runs at once so the countdown text is filled before the first one-second
    /// tick.
    /// </summary>
    protected override void PreviewSetup()
    {
        base.PreviewSetup();

        isTimerWasStarted = false;
        LivesManager livesM = GameData.Get().PlayerLives;
        if (!livesM.IsGotLives)
        {
            isTimerWasStarted = true;
            TimerManager.Instance.AddListener(updatePeriodSec, UpdateLivesInfo);
            UpdateLivesInfo(0);
        }

        buttonTimerStarted = false;
        addedToBtnsList = false;
        CheckForAdTimer();
    }

    /// <summary>
    /// Reads the cooldown once into timeLeftToFreeLifeGet, which FreeLifeForAdTimer then counts
    /// down locally. While the reward is unavailable, the caption is the timer format filled with
    /// minutes and seconds; a cooldown of 90 s gives 1 and 30.
    /// </summary>
    private void CheckForAdTimer()
    {
        timeLeftToFreeLifeGet = GameData.Get().PlayerLives.TimeLeftToFreeLifeForAdGet;
        bool canGetFreeLife = GameData.Get().PlayerLives.CanGetFreeLifeMethod(GameData.Get().PlayerLives.TimeLeftToFreeLifeForAdGet) && !GameData.Get().PlayerLives.IsUserHasUnlimitedLives && !GameData.Get().PlayerLives.HasMaxLives;
        if (!canGetFreeLife)
        {
            if (!addedToBtnsList)
            {
                addedToBtnsList = true;
                InputManager.Instance.AddPPButtonToDisabledList(adsButton, false);
            }
            TimerManager.Instance.AddListener(updatePeriodSec, FreeLifeForAdTimer);
            buttonTimerStarted = true;
            string txt = string.Format(Loc.Get("LIFES_FREE_FOR_AD_TIMER_BTN"), timeLeftToFreeLifeGet.Minutes, timeLeftToFreeLifeGet.Seconds);
            adsButton.SetCaption(txt, true);
        }
        else
        {
            string txt = Loc.Get("LIFES_FREE_FOR_AD_BTN");
            adsButton.SetCaption(txt, false);
        }
    }

    /// <summary>
    /// Floors LifeRefillTimer to whole seconds and splits it into minutes and seconds; 125.7 gives
    /// "02:05". When lives are back, the tick stops and Close waits until the UI is not busy and
    /// this popup is the top screen.
    /// </summary>
    private void UpdateLivesInfo(float deltaTime)
    {
        LivesManager playerLivesM = GameData.Get().PlayerLives;
        timeLeftText.text = string.Format("{0:D2}:{1:D2}", Mathf.FloorToInt((float)playerLivesM.LifeRefillTimer) / 60, (Mathf.FloorToInt((float)playerLivesM.LifeRefillTimer) % 60));
        if (GameData.Get().PlayerLives.IsGotLives)
        {
            TimerManager.Instance.RemoveListener(updatePeriodSec, UpdateLivesInfo);
            isTimerWasStarted = false;
            GlobalActions.Instance.InvokeWithDelay(() =>
            {
                Close();
            }, GlobalActions._waitForEndOfFrame, () => { return !UIViewManager.Instance.IsBusy && UIViewManager.Instance.TopScreen.Type == ScreenType.NoLives; });
        }
    }

    public void DoShop()
    {
        UIViewManager.Instance.ShowScreen(ScreenType.Shop);
    }

    public void WatchAdForLife()
    {
        SFX.ClickMenu();
        UIViewManager.Instance.PrepareConfirmView(true, Loc.Get("LIFES_FREE_POPUP_MESSAGE"), () =>
        {
            AdProxy.Instance.ShowRewardedVideo("DetailedLifePanel",
                true, OnRewardedVideoShown);
        });
        UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
    }

    /// <summary>
    /// Only grants the life; closing the popup is left to the refill tick.
    /// </summary>
    private void OnRewardedVideoShown()
    {
        GameData.Get().PlayerLives.GiveFreeLifeForAd();
    }

    private void OnDestroy()
    {
        if(isTimerWasStarted)
        {
            TimerManager.Instance.RemoveListener(updatePeriodSec, UpdateLivesInfo);
        }
        if(buttonTimerStarted)
        {
            TimerManager.Instance.RemoveListener(updatePeriodSec, FreeLifeForAdTimer);
        }
    }

    /// <summary>
    /// Subtracts the tick's delta from the local cooldown. Once it reaches zero or less, the tick
    /// is removed, the button is re-enabled and CheckForAdTimer re-reads the real cooldown, which
    /// may start a new countdown.
    /// </summary>
    private void FreeLifeForAdTimer(float delta)
    {
        timeLeftToFreeLifeGet = timeLeftToFreeLifeGet.Subtract(TimeSpan.FromSeconds(delta));
        string txt = string.Empty;
        bool interactable = false;
        if (timeLeftToFreeLifeGet.TotalSeconds <= 0)
        {
            buttonTimerStarted = false;
            TimerManager.Instance.RemoveListener(updatePeriodSec, FreeLifeForAdTimer);
            adsButton.Interactable = true;
            CheckForAdTimer();
        }
        else
        {
            txt = string.Format(Loc.Get("LIFES_FREE_FOR_AD_TIMER_BTN"), timeLeftToFreeLifeGet.Minutes, timeLeftToFreeLifeGet.Seconds);
            interactable = true;
            adsButton.SetCaption(txt, interactable);
        }
    }
}
