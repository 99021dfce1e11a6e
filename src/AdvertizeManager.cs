/*
 * Keeps one AdvertizeManager instance that survives scene loads and subscribes it to the game
 * data's ad-disable event. The handler and the ad callbacks either log or do nothing.
 */
using UnityEngine;
using System;


public class AdvertizeManager : MonoBehaviour
{
    public static AdvertizeManager get()
    {
        return instance;
    }

    static AdvertizeManager instance = null;
    private GameData gdata;
    string topBannerId = GameSettings.IOS_ADMOB_TOP_BANNER;
    void Awake()
    {
        // A second instance destroys its whole game object and returns before it subscribes, so
        // only the kept instance registers the handler.
        if (instance != null && instance != this)
        {
            LogLog.Log("Kill ad manager from awake");
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        gdata = GameData.Get();
        gdata.OnDisabledAd += new System.Action(onDisableAdsEvent);
    }

    private void onDisableAdsEvent()
    {
        disableAds();
    }

    // Use this for initialization
    void Start()
    {
        // Repeats the duplicate check at Start.
        if (instance != null && instance != this)
        {
            LogLog.Log("Kill ad manager from start");
            Destroy(gameObject);
            return;
        }
    }

    public void disableAds()
    {

    }

    void OnLevelWasLoaded(int level)
    {

    }

    void adViewDidLoadAd()
    {
        LogLog.Log("Ad view did load: ");
    }

    void adFailedToLoad()
    {
        LogLog.Log("Ad failed to load:");
    }
}
