/*
 * Forwards game analytics callbacks to the Adjust SDK as tracked events, each named by a fixed
 * event token. Init must run before any other call so that Adjust.start has configured the SDK
 * before trackEvent is used. A successful purchase also carries revenue, currency and transaction
 * id. Several callbacks have empty bodies and send nothing to Adjust.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using com.adjust.sdk;

public class AdJustProxy : AbstractAnalyticProxy
{
    public override void AdStart()
    {
        AdjustEvent adjustEvent = new AdjustEvent("g1b545");
        Adjust.trackEvent(adjustEvent);
    }

    public override void EndLevel(bool won = true)
    {
    }

    public override void FirstLauch()
    {
        AdjustEvent adjustEvent = new AdjustEvent("b62p62");
        Adjust.trackEvent(adjustEvent);
    }

    public override void Init()
    {
        // The base initialization runs first, before the Adjust component is looked up and the SDK
        // is started.
        base.Init();
        // Expects a scene object named "Adjust" that has an Adjust component; if there is none,
        // Find returns null and the GetComponent call throws.
        GameObject adjustObj = GameObject.Find("Adjust");
        Adjust adjustComponent = adjustObj.GetComponent<Adjust>();
        // Passing the component keeps its game object alive across scene loads.
        GameObject.DontDestroyOnLoad(adjustComponent);

        Debug.Log("Starting Adjust in normal mode");
        string appToken = "ADJUST_APP_TOKEN";
        Adjust.start(new AdjustConfig(appToken, AdjustEnvironment.Production, false) { logLevel = AdjustLogLevel.Info });
    }

    public override void InterstitialAdWatched(AdType type, bool success, bool fully)
    {
        // The interstitial and rewarded callbacks share one helper, and that helper picks its
        // event only from success and fully.
        TrackAdWatchedStatus(AdType.Interstitial, success, fully);
    }

    public override void PurchaseFail(Product purchasedProduct, PurchaseFailureReason failureReason)
    {
        AdjustEvent adjustEvent = new AdjustEvent("4fxolp");
        Adjust.trackEvent(adjustEvent);
    }

    public override void PurchaseSuccess(Product purchasedProduct)
    {
        string eventToken = null;
        // Parses the store product id into PurchaseItem, ignoring case, so "NO_ADS" parses to
        // no_ads; an id that matches no member name makes Enum.Parse throw before the switch runs.
        switch ((PurchaseItem)Enum.Parse(typeof(PurchaseItem), purchasedProduct.definition.id, true))
        {
            case PurchaseItem.carrot005:
                eventToken = "p8xcci";
                break;
            case PurchaseItem.carrot025:
                eventToken = "2ygh9o";
                break;
            case PurchaseItem.carrot050:
                eventToken = "cjjccq";
                break;
            case PurchaseItem.lives_unlim_24:
                eventToken = "95bpbk";
                break;
            case PurchaseItem.no_ads:
                eventToken = "st8zmm";
                break;
            // unknown and any member not listed return without sending an event.
            case PurchaseItem.unknown:
            default:
                return;
        }
        AdjustEvent adjustEvent = new AdjustEvent(eventToken);
        // Revenue is the localized price converted from decimal to double, paired with the store's
        // ISO currency code.
        adjustEvent.setRevenue(decimal.ToDouble(purchasedProduct.metadata.localizedPrice), purchasedProduct.metadata.isoCurrencyCode);
        adjustEvent.setTransactionId(purchasedProduct.transactionID);
        Adjust.trackEvent(adjustEvent);
    }

    public override void RewardedAdWatched(AdType type, bool success, bool fully)
    {
        TrackAdWatchedStatus(AdType.RewardedVideo, success, fully);
    }

    private void TrackAdWatchedStatus(AdType type, bool success, bool fully)
    {
        if (success)
        {
            // A successful watch picks one of two tokens depending on whether the ad was watched
            // fully; a failed watch uses a third token whatever fully is.
            string eventToken = fully ? "795elb" : "mzmawb";
            AdjustEvent adjustEvent = new AdjustEvent(eventToken);
            Adjust.trackEvent(adjustEvent);
        }
        else
        {
            string eventToken = "4ngj9f";
            AdjustEvent adjustEvent = new AdjustEvent(eventToken);
            Adjust.trackEvent(adjustEvent);
        }
    }

    public override void StartLevel()
    {
    }

    public override void StartSession()
    {
    }

    public override void StartTutorial()
    {
        AdjustEvent adjustEvent = new AdjustEvent("f5wafa");
        Adjust.trackEvent(adjustEvent);
    }

    public override void StopSession()
    {
    }

    public override void StopTutorial(bool isSkipped)
    {
        // A skipped tutorial and a completed tutorial send different tokens.
        string eventToken = isSkipped ? "4jx9zg" : "a4bdo2";
        AdjustEvent adjustEvent = new AdjustEvent(eventToken);
        Adjust.trackEvent(adjustEvent);
    }

    public override void TrackEvent(string eventName, Dictionary<string, object> param = null)
    {

    }

    public override void TutorialStep(int step)
    {
    }

    public override void UsedBooster(EBoosterType type)
    {
    }

    public override void CurrentTutorialStep(TutorialStep step)
    {
    }
}
