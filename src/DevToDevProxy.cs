/*
 * Reports level progress, purchases, tutorials, sessions and custom events to the DevToDev
 * analytics SDK. StartLevel opens a progression event and resets the per-level counters. Ads
 * watched and boosters used build up in fields until EndLevel closes the event with those totals
 * and clears the booster counts. The two calls must bracket each level for these totals to match
 * it.
 */
using DevToDev;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class DevToDevProxy : AbstractAnalyticProxy
{
    /// <summary>
    /// Counts every interstitial and rewarded callback, whatever their success; it is reset only in
    /// StartLevel.
    /// </summary>
    private int adsWatched = 0;
    private DateTime startSessionTime = DateTime.Now;
    private DateTime startLevelTime = DateTime.Now;
    /// <summary>
    /// Booster uses per type during the current level; cleared at both level start and level end.
    /// </summary>
    private Dictionary<EBoosterType, int> spentBoosters = new Dictionary<EBoosterType, int>();

    public override void AdStart()
    {

    }

    public override void EndLevel(bool won = true)
    {
        LocationEventParams lep = new LocationEventParams();
        string levelName = GetCurrentLevelName();
        lep.SetSource(levelName);
        // Earned moves come from the map's moves limit, and spent moves come from the grid's move
        // counter.
        Dictionary<string, int> earned = new Dictionary<string, int>() { { "Moves", GameData.Get().GetCurrentMap(true).MovesLimit } };
        lep.SetEarned(earned);
        Dictionary<string, int> spent = new Dictionary<string, int>() {
                 { "SpentMoves", GameGrid.Instance.MovesSinceStart }, { "WatchedAds", adsWatched} };
        // Each used booster type adds its own spent entry named after the enum value; for example,
        // Undo used twice adds Undo = 2.
        foreach (KeyValuePair<EBoosterType, int> pair in spentBoosters)
        {
            spent.Add(pair.Key.ToString(), pair.Value);
        }
        lep.SetSpent(spent);
        lep.SetSuccessfulCompletion(won);
        Analytics.EndProgressionEvent(levelName, lep);
        spentBoosters.Clear();
    }

    public override void FirstLauch()
    {
        TrackEvent("First Launch");
    }

    public override void Init()
    {
        base.Init();
        Analytics.UserId = string.Empty;
        Analytics.ApplicationVersion = Application.version;
    }

    public override void InterstitialAdWatched(AdType type, bool success, bool fully)
    {
        adsWatched++;
    }

    public override void PurchaseFail(Product purchasedProduct, PurchaseFailureReason failureReason)
    {
        TrackEvent("iapFail", new Dictionary<string, object> {
                    { "product.definition.storeSpecificId", purchasedProduct.definition.storeSpecificId },
                    { "failureReason", failureReason.ToString() }});
    }

    public override void PurchaseSuccess(Product purchasedProduct)
    {
        // The price is converted from decimal to float for the payment report.
        Analytics.RealPayment(purchasedProduct.transactionID,
            Convert.ToSingle(purchasedProduct.metadata.localizedPrice),
             purchasedProduct.definition.id, purchasedProduct.metadata.isoCurrencyCode);
    }

    public override void RewardedAdWatched(AdType type, bool success, bool fully)
    {
        adsWatched++;
    }

    public override void StartLevel()
    {
        startLevelTime = DateTime.Now;
        adsWatched = 0;

        LocationEventParams lep = new LocationEventParams();
        string levelName = GetCurrentLevelName();
        lep.SetSource(levelName);
        GameMap map = GameData.Get().GetCurrentMap(false);
        // Difficulty is the larger side of the map; a 7x5 map gives 7.
        int diff = map.height > map.width ? map.height : map.width;
        lep.SetDifficulty(diff);

        Analytics.StartProgressionEvent(levelName, lep);
        spentBoosters.Clear();
    }

    private string GetCurrentLevelName()
    {
        GameMap map = GameData.Get().GetCurrentMap(false);
        // The level number is one-based and the size is written height first; CurrentLevelId 0 on
        // a map with height 7 and width 5 gives "Level 1 7x5".
        return string.Format("Level {0} {1}x{2}", (GameData.CurrentLevelId + 1).ToString(), map.height, map.width);
    }

    public override void StartSession()
    {
        startSessionTime = DateTime.Now;
        Analytics.StartSession();
    }

    public override void StartTutorial()
    {
        // Tutorial codes sent: -1 at start, 0 when skipped, -2 when completed, and the step enum
        // value plus one for each step.
        Analytics.Tutorial(-1);
    }

    public override void StopSession()
    {
        Analytics.EndSession();
    }

    public override void StopTutorial(bool isSkipped)
    {
        Analytics.Tutorial(isSkipped ? 0 : -2);
    }

    public override void TrackEvent(string eventName, Dictionary<string, object> param = null)
    {
        CustomEventParams customParameters = new CustomEventParams();
        if (param != null)
        {
            foreach (KeyValuePair<string, object> kvp in param)
            {
                // Each parameter value is sent as its ToString text.
                customParameters.AddParam(kvp.Key, kvp.Value.ToString());
            }
        }
        Analytics.CustomEvent(eventName, customParameters);
    }

    public override void TutorialStep(int step)
    {

    }

    public override void UsedBooster(EBoosterType type)
    {
        // Increments the per-level count for the type, starting at 1 the first time that type is
        // used.
        if (spentBoosters.ContainsKey(type))
        {
            spentBoosters[type]++;
        }
        else
        {
            spentBoosters[type] = 1;
        }
        // Each booster use also increments the game data's bought counter.
        GameData.Get().boostersBoughtCnt++;
        string itemNameAndType = string.Format("{0}", type.ToString());
        int defaultAmount;
        // Chameleon, Demolisher and Undo report an amount of 1 and any other type reports 0; each
        // use is sent as an in-app purchase of one item priced in "Carrots".
        switch (type)
        {
            case EBoosterType.Chameleon:
                defaultAmount = 1;
                break;
            case EBoosterType.Demolisher:
                defaultAmount = 1;
                break;
            case EBoosterType.Undo:
                defaultAmount = 1;
                break;
            default:
                defaultAmount = 0;
                break;
        }
        Analytics.InAppPurchase(itemNameAndType, type.ToString(), 1, defaultAmount, "Carrots");
    }

    public override void CurrentTutorialStep(TutorialStep step)
    {
        Analytics.Tutorial((int)step + 1);
    }
}
