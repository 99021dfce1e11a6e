using UnityEngine;

/// <summary>
/// Asks once, after the win of level kRateUsLevel, to rate the game in its store. While it is up it
/// takes over the debriefing's Next button: each of its buttons goes on to the next level.
/// </summary>
public class RateUsPopUp : MonoBehaviour
{
    private const string kShownKey = "RateUsShown";

    private static RateUsPopUp _instance;

    private void Awake()
    {
        _instance = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// True when the popup opened, in which case the caller must not go on itself.
    /// </summary>
    public static bool AttemptToShow()
    {
        if (_instance == null || GameData.CurrentLevelId + 1 < Constants.kRateUsLevel || PlayerPrefs.GetInt(kShownKey, 0) != 0)
        {
            return false;
        }
        PlayerPrefs.SetInt(kShownKey, 1);
        PlayerPrefs.Save();
        _instance.gameObject.SetActive(true);
        return true;
    }

    public void DoRate()
    {
        bool isApple = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;
        Application.OpenURL(isApple ? RemoteConfig.Instance.appleStoreURL : RemoteConfig.Instance.googleStoreURL);
        DoLater();
    }

    public void DoLater()
    {
        SFX.ClickMenu();
        gameObject.SetActive(false);
        GameData.CurrentLevelId++;
        UIViewManager.Instance.ShowScreen(ScreenType.Briefing);
    }
}
