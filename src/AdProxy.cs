/*
 * Wraps the IronSource SDK for rewarded videos and interstitials in a singleton that survives
 * scene loads. Callers pass a call place and an optional callback to ShowRewardedVideo or
 * ShowInterstitial. These store both in shared fields, then either run the callback at once when
 * the player has no-ads and the ad is not forced, or start a coroutine that waits for an ad and
 * asks the SDK to show it. SDK events subscribed in OnEnable later run the stored callback, report
 * to game analytics under the stored place, and clear those fields. A new request overwrites a
 * pending one, and a shared flag lets only one show coroutine work at a time.
 */
using System.Collections;
using UnityEngine;

public class AdProxy : MonoBehaviour
{
    /// <summary>
    /// Limits the one-second availability polls. The loop runs while the count is at most this
    /// value, so it waits up to six times before giving up.
    /// </summary>
    private const int MAX_SHOW_ATTEMPTS = 5;

    public delegate void AdCallback();
    /// <summary>
    /// Callback of the most recent show request. The reward or close event runs it once and clears
    /// it; on the no-ads path it runs and is cleared at once.
    /// </summary>
    private AdCallback lastCallback = null;

    /// <summary>
    /// Held by a show coroutine from the end of its wait loop until it finishes. Any other show
    /// coroutine waits frame by frame until it is cleared.
    /// </summary>
    private bool isShowCoroutineStarted = false;
    private string lastCallPlace = null;
    /// <summary>
    /// Reset at each rewarded show and set by the ended event; the reward event reports it as the
    /// fully-watched flag.
    /// </summary>
    private bool isFullyWatched = false;
    /// <summary>
    /// Cleared when a skip check starts and set by the reward event; the check shows the
    /// not-finished message only if it is still false.
    /// </summary>
    private bool isUserRewarded = false;
    /// <summary>
    /// Stops a second skip check from starting while one is pending, since both the opened and the
    /// started events try to start one.
    /// </summary>
    private bool isSkippersCheckStarted = false;
    /// <summary>
    /// Holds the last pause state so the skip check can require that the app is not paused.
    /// </summary>
    private bool isPaused = false;
    static GlobalActions.ConditionIsFulfilled adw;
    static GlobalActions.ConditionIsFulfilled adx;
    static AdProxy _instance = null;
    static public AdProxy Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Only the first instance becomes Instance. That instance resets the per-show state, survives
    /// scene loads and initializes the SDK; later instances destroy themselves here without running
    /// Init.
    /// </summary>
    void Awake()
    {
        if (_instance != null)
        {
            Destroy(this);
            return;
        }
        _instance = this;
        lastCallback = null;
        lastCallPlace = null;
        isShowCoroutineStarted = false;
        isFullyWatched = false;
        isUserRewarded = false;
        isSkippersCheckStarted = false;
        DontDestroyOnLoad(this);
        Init();
    }

    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
        // Forwards the pause state to the SDK, then keeps a copy for the skip check.
        this.isPaused = isPaused;
    }

    private void Init()
    {
        // Initializes all four ad units with the key from SdkKey; this runs only from the Awake of
        // the first instance.
        IronSource.Agent.init(SdkKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.OFFERWALL, IronSourceAdUnits.BANNER);
        IronSource.Agent.validateIntegration();                             // validateIntegration Must be called right after SDK init!
        IronSource.Agent.shouldTrackNetworkState(true);
        IronSource.Agent.setAdaptersDebug(true);
    }

    /// <summary>
    /// Subscriptions are added on each enable and removed in OnDisable, so the handlers are
    /// attached only while this component is enabled.
    /// </summary>
    void OnEnable()
    {
        // RV
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        // Interstitial
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }

    /// <summary>
    /// Remove all the event handlers for the Is events 
    /// </summary>
    void OnDisable()
    {
        // RV
        IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
        // Interstitial
        IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
    }

    private string SdkKey
    {
        get { return "IRONSOURCE_APP_KEY"; }
    }

    public bool IsNoAds
    {
        get { return GameData.Get().isNoAds; }
    }

    private void RewardedVideoAdOpenedEvent()
    {
        // Opening a rewarded video starts the skip check; the started event tries again, and the
        // guard flag turns that second call into a no-op.
        StartSkippersCoroutine();
        Debug.Log("RewardedVideoAdOpenedEvent");
    }

    private void RewardedVideoAdClosedEvent()
    {
        // Only checks the guard and returns, so closing a video starts no check.
        StartSkippersCoroutineIos();
        Debug.Log("RewardedVideoAdClosedEvent");
    }

    private void RewardedVideoAvailabilityChangedEvent(bool available)
    {
    }

    private void RewardedVideoAdStartedEvent()
    {
        rg.GameAnalytics.Instance.TrackAdStart();
        StartSkippersCoroutine();
        Debug.Log("RewardedVideoAdStartedEvent");
    }

    /// <summary>
    /// Runs two nested delayed calls of half a second each, and the outer call also carries a
    /// condition that the app is not paused and the UI is not busy. The inner call shows the
    /// not-finished confirm screen if no reward event has set isUserRewarded by then, and on either
    /// path frees the guard flag.
    /// </summary>
    private void StartSkippersCoroutine()
    {
        if (isSkippersCheckStarted)
        {
            return;
        }
        // Resetting here means only a reward event that arrives after the check starts can
        // suppress the message.
        isUserRewarded = false;
        isSkippersCheckStarted = true;
        GlobalActions.Instance.InvokeWithDelay(() =>
        {
            GlobalActions.Instance.InvokeWithDelay(() =>
            {
                if (!isUserRewarded)
                {
                    UIViewManager.Instance.PrepareConfirmView(true, Loc.Get("AdNotFinishedText"), null, true, null, null);
                    UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
                }
                isSkippersCheckStarted = false;

            }, GlobalActions._wait0dot5Second, null);
        }, GlobalActions._wait0dot5Second, () => { return !isPaused && !UIViewManager.Instance.IsBusy; });
    }

    private void StartSkippersCoroutineIos()
    {
        if (isSkippersCheckStarted)
        {
            return;
        }
    }

    private void RewardedVideoAdEndedEvent()
    {
        isFullyWatched = true;
        Debug.Log("RewardedVideoAdEndedEvent");
    }

    private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        // Marks the reward so that a pending skip check shows no message.
        isUserRewarded = true;
        if (lastCallback != null)
        {
            // The callback runs through a delayed call that carries a not-on-pause condition, and
            // it is cleared right after it runs so it fires only once.
            GlobalActions.Instance.InvokeWithDelay(() =>
            {
                lastCallback();
                lastCallback = null;
            }, GlobalActions._waitForEndOfFrame, () => { return !GlobalActions.Instance.IsOnPause; });
        }
        // Falls back to a fixed label when no place was stored. The stored place is consumed so
        // later events do not report it again.
        string gaPlace = "unknown place";
        if (!string.IsNullOrEmpty(lastCallPlace))
        {
            gaPlace = lastCallPlace;
            lastCallPlace = null;
        }
        rg.GameAnalytics.Instance.WatchedRewardedAd(gaPlace, true, isFullyWatched);
        Debug.Log("RewardedVideoAdRewardedEvent");
    }

    private void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        string gaPlace = "unknown place";
        if (!string.IsNullOrEmpty(lastCallPlace))
        {
            gaPlace = lastCallPlace;
            lastCallPlace = null;
        }
        // A show failure is reported as neither successful nor fully watched.
        rg.GameAnalytics.Instance.WatchedRewardedAd(gaPlace, false, false);
        Debug.Log("RewardedVideoAdShowFailedEvent");
    }

    public bool IsRewardedAdAvailable()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public void ShowRewardedVideo(string callPlace, bool forseAd = false, AdCallback callback = null)
    {
        // Both fields are stored before the no-ads check, so the immediate path and the coroutine
        // path read them from here. On the no-ads path the callback runs at once, no ad or
        // analytics event follows, and lastCallPlace stays set.
        lastCallback = callback;
        lastCallPlace = callPlace;

        if (IsNoAds && !forseAd)
        {
            if (lastCallback != null)
            {
                lastCallback();
                lastCallback = null;
            }
        }
        else
        {
            StartCoroutine(ShowRewardedAdCoroutine());
        }
    }

    public void ShowRewardedVideo(string callPlace, string placementName, bool forseAd = false, AdCallback callback = null)
    {
        // Looks up the placement first. If the SDK knows no such placement, the request falls back
        // to the default rewarded video through the other overload, which stores the callback and
        // place again.
        IronSourcePlacement currentPlacement = IronSource.Agent.getPlacementInfo(placementName);
        lastCallPlace = callPlace;
        if (IsNoAds && !forseAd)
        {
            lastCallback = callback;
            if (lastCallback != null)
            {
                lastCallback();
                lastCallback = null;
            }
        }
        else if (currentPlacement != null)
        {
            lastCallback = callback;
            StartCoroutine(ShowRewardedAdCoroutine(placementName));
        }
        else
        {
            ShowRewardedVideo(callPlace, forseAd, callback);
        }
    }

    private IEnumerator ShowRewardedAdCoroutine(string placementName = null)
    {
        // Both ad kinds share this flag, so a rewarded show and an interstitial show never
        // overlap; a waiting coroutine takes the flag once it is clear.
        while (isShowCoroutineStarted)
        {
            yield return GlobalActions._waitForEndOfFrame;
        }
        isShowCoroutineStarted = true;
        isFullyWatched = false;
        // Input stays disabled until the coroutine ends, and it is enabled again before each exit.
        InputManager.Instance.DisableInput();

        // With no network the no-internet view is shown and the request ends without analytics and
        // without running the callback.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoInternetConnectionView.Instance.Show();
            isShowCoroutineStarted = false;
            InputManager.Instance.EnableInput();
            yield break;
        }

        int showAttempts = 0;
        // Example: if the ad becomes available after the third wait, the count is 3, which is at
        // most 5, so the ad is shown. If it is still unavailable after the sixth wait, the count
        // is 6 and the request gives up.
        while (!IsRewardedAdAvailable() && showAttempts <= MAX_SHOW_ATTEMPTS)
        {
            yield return GlobalActions._wait1Second;
            showAttempts++;
        }
        // This only asks the SDK to show the ad; the callback and analytics come later from the
        // reward or failure events.
        if (showAttempts <= MAX_SHOW_ATTEMPTS)
        {
            Debug.Log("Attempt to show video...");
            if (string.IsNullOrEmpty(placementName))
            {
                IronSource.Agent.showRewardedVideo();
            }
            else
            {
                IronSource.Agent.showRewardedVideo(placementName);
            }
        }
        else
        {
            Debug.Log("Can't show video...");
            // On giving up, the no-ads confirm screen is shown through a delayed call that carries
            // a UI-not-busy condition, and a failed watch is reported; the stored callback is not
            // run here.
            GlobalActions.Instance.InvokeWithDelay(() =>
            {
                UIViewManager.Instance.PrepareConfirmView(true, Loc.Get("NoAdsText"), () =>
                {
                }, true, null, null);
                UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
            }, GlobalActions._waitForEndOfFrame, () => { return !UIViewManager.Instance.IsBusy; });
            string gaPlace = "unknown place";
            if (!string.IsNullOrEmpty(lastCallPlace))
            {
                gaPlace = lastCallPlace;
                lastCallPlace = null;
            }
            rg.GameAnalytics.Instance.WatchedRewardedAd(gaPlace, false, false);
        }

        // The flag and input are released once the show request is issued, not when the ad closes.
        isShowCoroutineStarted = false;
        InputManager.Instance.EnableInput();
    }

    /**
    * Invoked when the interstitial ad failed to load.
    */
    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        string gaPlace = "unknown place";
        if (!string.IsNullOrEmpty(lastCallPlace))
        {
            gaPlace = lastCallPlace;
            lastCallPlace = null;
        }
        rg.GameAnalytics.Instance.WatchedInterstitialAd(gaPlace, false, false);
        Debug.Log("InterstitialAdLoadFailedEvent");
    }
    // Indicates that the Interstitial ad succeeded to be shown.
    private void InterstitialAdShowSucceededEvent()
    {
        // Ad start is reported for an interstitial when it shows successfully, and for a rewarded
        // video on its started event.
        rg.GameAnalytics.Instance.TrackAdStart();
        Debug.Log("InterstitialAdShowSucceededEvent");
    }
    // The Interstitial ad failed to show.

    private void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        string gaPlace = "unknown place";
        if (!string.IsNullOrEmpty(lastCallPlace))
        {
            gaPlace = lastCallPlace;
            lastCallPlace = null;
        }
        rg.GameAnalytics.Instance.WatchedInterstitialAd(gaPlace, false, false);
        Debug.Log("InterstitialAdShowFailedEvent");
    }
    // Invoked when end user click on the interstitial ad
    private void InterstitialAdClickedEvent()
    {
        Debug.Log("InterstitialAdClickedEvent");
    }
    // Invoked when the interstitial ad closed and the user goes back to the application screen.
    private void InterstitialAdClosedEvent()
    {
        Debug.Log("InterstitialAdClosedEvent");
        // Closing counts as a full watch. The callback is handled as in the reward event, and a
        // success is reported only when a call place was stored; otherwise no analytics event is
        // sent.
        isFullyWatched = true;
        if (lastCallback != null)
        {
            GlobalActions.Instance.InvokeWithDelay(() =>
            {
                lastCallback();
                lastCallback = null;
            }, GlobalActions._waitForEndOfFrame, () => { return !GlobalActions.Instance.IsOnPause; });
        }
        if (!string.IsNullOrEmpty(lastCallPlace))
        {
            rg.GameAnalytics.Instance.WatchedInterstitialAd(lastCallPlace, true, true);
            lastCallPlace = null;
        }
    }
    /************* interstitialEvents *************/
    /**
     * Invoked when the interstitial ad was loaded succesfully.
     */
    private void InterstitialAdReadyEvent()
    {
        Debug.Log("InterstitialAdReadyEvent");
    }
    // Invoked right before the ad screen is presented.
    private void InterstitialAdOpenedEvent()
    {
        Debug.Log("InterstitialAdOpenedEvent");
    }

    public void PrepareInterstial()
    {
        // The show coroutine only polls readiness and never requests a load; this method is the
        // only load request in this class.
        IronSource.Agent.loadInterstitial();
    }

    public bool IsInterstitialReady()
    {
        return IronSource.Agent.isInterstitialReady();
    }
    public void ShowInterstitial(string callPlace, bool forseAd = false, AdCallback callback = null)
    {
        lastCallPlace = callPlace;
        lastCallback = callback;
        if (IsNoAds && !forseAd)
        {
            if (lastCallback != null)
            {
                lastCallback();
                lastCallback = null;
            }
        }
        else
        {
            StartCoroutine(ShowInterstitialCoroutine());
        }
    }

    public void ShowInterstitial(string callPlace, string placementName, bool forseAd = false, AdCallback callback = null)
    {
        lastCallPlace = callPlace;
        lastCallback = callback;

        // Unlike the rewarded overload, this does not check that the placement exists before
        // starting the coroutine.
        if (IsNoAds && !forseAd)
        {
            if (lastCallback != null)
            {
                lastCallback();
                lastCallback = null;
            }
        }

        else
        {
            StartCoroutine(ShowInterstitialCoroutine(placementName));
        }
    }

    private IEnumerator ShowInterstitialCoroutine(string placementName = null)
    {
        while (isShowCoroutineStarted)
        {
            yield return GlobalActions._waitForEndOfFrame;
        }
        isShowCoroutineStarted = true;
        InputManager.Instance.DisableInput();

        // Also skips silently while the stored launches value is 2 or less, so 0, 1 or 2 skips and
        // 3 goes on. This path runs neither the callback nor analytics.
        if (Application.internetReachability == NetworkReachability.NotReachable || GameData.Get().launches <= 2)
        {
            isShowCoroutineStarted = false;
            InputManager.Instance.EnableInput();
            yield break;
        }

        int showAttempts = 0;
        while (!IsInterstitialReady() && showAttempts <= MAX_SHOW_ATTEMPTS)
        {
            yield return GlobalActions._wait1Second;
            showAttempts++;
        }
        // Gives up after the same poll limit as rewarded videos, but it reports a failed watch
        // without showing any message screen.
        if (showAttempts <= MAX_SHOW_ATTEMPTS)
        {
            Debug.Log("Attempt to show interstitial!");
            if (string.IsNullOrEmpty(placementName))
            {
                IronSource.Agent.showInterstitial();
            }
            else
            {
                IronSource.Agent.showInterstitial(placementName);
            }
        }
        else
        {
            Debug.Log("Can't show interstitial!");
            string gaPlace = "unknown place";
            if (!string.IsNullOrEmpty(lastCallPlace))
            {
                gaPlace = lastCallPlace;
                lastCallPlace = null;
            }
            rg.GameAnalytics.Instance.WatchedInterstitialAd(gaPlace, false, false);
        }

        isShowCoroutineStarted = false;
        InputManager.Instance.EnableInput();
    }

    public bool IsInterstitialPlacementCapped(string placementName)
    {
        return IronSource.Agent.isInterstitialPlacementCapped(placementName);
    }

    void OnDestroy()
    {
        // Stops any show coroutine still running on this object.
        StopAllCoroutines();
    }
}
