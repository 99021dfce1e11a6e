/*
 * Wraps the Facebook Unity SDK in one Unity object that persists across scenes. Awake starts SDK
 * initialization, and login runs in a coroutine that waits for it to finish. After a successful
 * login, the player's profile is requested and stored in saved game data. IsInited holds login
 * back until the SDK init callback runs, and IsDoingAuth blocks overlapping login attempts until
 * the login callback clears it. Sharing a level result logs the player in first when needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;

public class BasicFacebookSocial : MonoBehaviour
{
    private static BasicFacebookSocial _instance;
    private static Action apo;

    public static BasicFacebookSocial Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake right away, which finds _instance null and claims it, so
                // the assignment below stores the same component.
                GameObject c = new GameObject(typeof(BasicFacebookSocial).Name);
                _instance = c.AddComponent(typeof(BasicFacebookSocial)) as BasicFacebookSocial;
            }

            return _instance;
        }
    }

    public bool IsLoggedIn { get { return FB.IsLoggedIn; } }

    public FBUserProfile CurrentUser { get { return GameData.Get().lastUserFbProfile; } }
    public string FbUserId { get { return AccessToken.CurrentAccessToken.UserId; } }
    public string FbAccessToken { get { return AccessToken.CurrentAccessToken.TokenString; } }

    private bool IsInited { get; set; }
    private bool IsDoingAuth { get; set; }

    public event Action OnUserLoggedIn;

    private static string profileQuery = "/me?fields=id,name,picture.width(128).height(128)";

    void Awake()
    {
        // A later copy destroys its whole GameObject and returns before FB.Init, so a duplicate
        // never starts a second initialization.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }
        LogLog.Log("init BasicFacebookSocial");

        IsInited = false;
        IsDoingAuth = false;
        name = typeof(BasicFacebookSocial).Name;
        // Keeps the component, its state and its event subscribers alive across scene loads.
        DontDestroyOnLoad(gameObject);

        FB.Init(fbOnInit, fbOnHideUnity);
    }

    private void fbOnInit()
    {
        LogLog.Log("FB init done");
        IsInited = true;
        // Raised when the SDK restores an existing session at startup; listeners added after this
        // point miss it.
        if (FB.IsLoggedIn && OnUserLoggedIn != null)
        {
            OnUserLoggedIn();

            Tracking.TrackEvent("social_fb_logged_in");
        }
    }
    private void fbOnHideUnity(bool flag)
    {
        LogLog.Log("FB Hide flag: " + flag);
    }

    // Post

    public void ShareResult(int worldId, int levelId, int moves, int time)
    {
        // Held as a closure so the share can run either right away or later from the login
        // callback.
        System.Action shareAction = () => {
            FB.ShareLink(new Uri(GameSettings.FacebookGameShareURL), Loc.Get("ELEMENTIX"),
                string.Format("Level {0}: {1} moves, {2} s", levelId, moves, time), new Uri(GameSettings.FacebookGameSharePicture));
        };
        if (!FB.IsLoggedIn)
        {
            // When not logged in, the share runs only if the login callback reports success.
            Authenitcate(
                (bool loggedInState) =>
                {
                    if (loggedInState)
                    {
                        shareAction();
                    }
                    else
                    {
                        LogLog.Error("Unable to feed because auth error");
                    }
                }
            );
        }
        else
        {
            shareAction();
        }
    }

    // Logout
    public void Logout()
    {
        FB.LogOut();
    }

    // Login
    public void Authenitcate(Action<bool> callback = null)
    {
        // A call made while a login is pending returns without queuing, so its callback is never
        // invoked.
        if (IsDoingAuth)
        {
            return;
        }
        IsDoingAuth = true;
        StartCoroutine(AuthenitcateCoroutine(callback));
    }
    public IEnumerator AuthenitcateCoroutine(System.Action<bool> callback = null)
    {
        // Waits one frame at a time until fbOnInit sets IsInited.
        while (!IsInited)
        {
            yield return GlobalActions._waitForEndOfFrame;
        }
        LogLog.Log("Call FB auth");
        if (!FB.IsLoggedIn)
        {
            FB.LogInWithPublishPermissions(null, (ILoginResult result) => {
                // Login counts as failed if the result carries error text, there is no current
                // token, or the token has no user id.
                if ((result.Error != null && result.Error != string.Empty) || AccessToken.CurrentAccessToken == null || AccessToken.CurrentAccessToken == null || AccessToken.CurrentAccessToken.UserId == null)
                {
                    LogLog.Error("Error logging in: " + result.Error);

                    Tracking.TrackEvent("game_menu_fb_logged_fail");

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
                else
                {
                    LogLog.Log("Logged in, no errors found");


                    Tracking.TrackEvent("game_menu_fb_logged");
                    // On success the event fires first, then the callback, then the profile
                    // request, so CurrentUser can still hold the earlier profile while listeners
                    // run.
                    if (OnUserLoggedIn != null)
                    {
                        OnUserLoggedIn();
                    }

                    if (callback != null)
                    {
                        callback(true);
                    }

                    FB.API(profileQuery, HttpMethod.GET, FillProfile);
                 }
                // Cleared after both outcomes so that a later Authenitcate call can start.
                IsDoingAuth = false;
            });
        }
        else
        {
            // Already logged in, so success is reported without calling the SDK.
            if (callback != null)
            {
                callback(true);
            }
            IsDoingAuth = false;
        }
    }

    private void FillProfile(IGraphResult apiResult)
    {
        // A failed request changes nothing: no bonus, and the saved profile stays.
        if (!string.IsNullOrEmpty(apiResult.Error))
        {
            return;
        }

        // The bonus is granted once. The flag is set here and stored by the Save call at the end.
        if (!GameData.Get().firstTimeFBBonusReceived)
        {
            GameData.Get().firstTimeFBBonusReceived = true;

            
            GameData.Get().PlayerLives.AddBonusLives();
        }

        // Replaces the saved profile with a new one, so any field missing from the response stays
        // unset instead of keeping its old value.
        GameData.Get().lastUserFbProfile = new FBUserProfile();
        FBUserProfile userProfile = CurrentUser;


        // The fields requested by profileQuery come back as JSON, with the image URL nested under
        // picture, then data, then url.
        var dict = Json.Deserialize(apiResult.RawResult) as Dictionary<string, object>;

        object name;
        if (dict.TryGetValue("name", out name))
        {
            userProfile.UserName = name.ToString();
        }
        object uid;
        if (dict.TryGetValue("id", out uid))
        {
            userProfile.UserId = uid.ToString();
        }
        object pic;
        if (dict.TryGetValue("picture", out pic))
        {
            var dictPic = (Dictionary<string, object>)pic;
            var dictData = (Dictionary<string, object>)dictPic["data"];
            object url;
            if (dictData.TryGetValue("url", out url))
            {
                if (url != null)
                {
                    // The picture loads in a coroutine on this object, and the Save below does not
                    // wait for it.
                    StartCoroutine(userProfile.SetPicture(url.ToString()));
                }
            }
        }

        GameData.Get().Save();
    }
}
