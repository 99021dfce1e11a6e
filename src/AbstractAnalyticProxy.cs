/*
 * Abstract base for analytics backends: concrete subclasses implement session, tutorial, ad,
 * booster, level and purchase tracking, while this class supplies only a one-time initialization
 * guard.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

public abstract class AbstractAnalyticProxy 
{
    /// <summary>
    /// Set by Init; protected so subclasses can check whether initialization has already run.
    /// </summary>
    protected bool isInited;
    public abstract void StartSession();

    public abstract void StopSession();

    /// <summary>
    /// Implementations must accept a null param, since events may be sent without parameters.
    /// </summary>
    public abstract void TrackEvent(string eventName, Dictionary<string, object> param = null);
    
    public abstract void FirstLauch();

    public abstract void StartTutorial();

    public abstract void StopTutorial(bool isSkipped);

    public abstract void TutorialStep(int step);

    public abstract void AdStart();

    public abstract void RewardedAdWatched(AdType type, bool success, bool fully);
    public abstract void InterstitialAdWatched(AdType type, bool success, bool fully);
    public abstract void UsedBooster(EBoosterType type);
    public abstract void StartLevel();
    /// <summary>
    /// A call with no argument reports the level as won.
    /// </summary>
    public abstract void EndLevel(bool won = true);
    public abstract void PurchaseFail(Product purchasedProduct, PurchaseFailureReason failureReason);
    public abstract void PurchaseSuccess(Product purchasedProduct);
    public abstract void CurrentTutorialStep(TutorialStep step);

    /// <summary>
    /// Only the first call sets isInited; every later call returns without effect.
    /// </summary>
    public virtual void Init()
    {
        if (isInited)
            return;

        isInited = true;
    }
}
