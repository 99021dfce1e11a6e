using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace rg
{
    /// <summary>
    /// The one analytics front of the game: a scene-persistent object that creates, initializes and
    /// hands every call on to the DevToDev and Adjust proxies. A session runs while the app is in
    /// front. Created on first access when no scene holds it; AdJustProxy.Init needs the scene's
    /// "Adjust" object at that moment.
    /// </summary>
    public class GameAnalytics : MonoSingleton<GameAnalytics>
    {
        private readonly AbstractAnalyticProxy[] proxies = { new DevToDevProxy(), new AdJustProxy() };

        void Awake()
        {
            if (!Register())
            {
                return;
            }
            Each(p => p.Init());
            Each(p => p.StartSession());
            if (GameData.Get().launches == 1)
            {
                Each(p => p.FirstLauch());
            }
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Each(p => p.StopSession());
            }
            else
            {
                Each(p => p.StartSession());
            }
        }

        void OnApplicationQuit()
        {
            Each(p => p.StopSession());
        }

        private void Each(Action<AbstractAnalyticProxy> call)
        {
            foreach (AbstractAnalyticProxy proxy in proxies)
            {
                call(proxy);
            }
        }

        public void StartLevel() { Each(p => p.StartLevel()); }
        public void EndLevel(bool won = true) { Each(p => p.EndLevel(won)); }
        public void TrackAdStart() { Each(p => p.AdStart()); }
        public void UseBooster(EBoosterType type) { Each(p => p.UsedBooster(type)); }
        public void TrackPurchase(Product product) { Each(p => p.PurchaseSuccess(product)); }
        public void TrackPurchaseFail(Product product, PurchaseFailureReason reason) { Each(p => p.PurchaseFail(product, reason)); }
        public void TrackEvent(string eventName, Dictionary<string, object> param) { Each(p => p.TrackEvent(eventName, param)); }

        public void WatchedRewardedAd(string place, bool success, bool fully)
        {
            LogLog.Log("Rewarded ad at " + place);
            Each(p => p.RewardedAdWatched(AdType.RewardedVideo, success, fully));
        }

        public void WatchedInterstitialAd(string place, bool success, bool fully)
        {
            LogLog.Log("Interstitial ad at " + place);
            Each(p => p.InterstitialAdWatched(AdType.Interstitial, success, fully));
        }

        public void StartTutorial() { Each(p => p.StartTutorial()); }
        public void TutorialStepDone(TutorialStep step) { Each(p => p.CurrentTutorialStep(step)); }
        public void StopTutorial() { Each(p => p.StopTutorial(false)); }
    }
}
