/*
 * Shows either a Facebook login button or a friends-and-global rankings panel for the current
 * world and level. Awake hides both and caches the social singletons. checkAndShowLeaderboard
 * chooses between them from the login state. A successful login through btnClickLogin fades the
 * button out, deactivates it after one second and then reveals the rankings.
 * makeRequestsAndFillRankings sends two leaderboard requests whose callbacks write wait flags and
 * results into the shared UsersRankings component.
 */
using UnityEngine;
using System.Collections;

public class FacebookLeaderboard : MonoBehaviour
{

    public GameObject facebookListBtn;

    public UsersRankings userRankings;

    /// <summary>
    /// Set in Awake and OnEnable and cleared in OnDisable, so get returns null while this component
    /// is disabled or before it has awakened.
    /// </summary>
    static FacebookLeaderboard instance;

    BasicFacebookSocial facebook;
    GameLeaderboardSocial leaderBoardSocial;

    void Awake()
    {
        instance = this;

        facebookListBtn.SetActive(false);
        userRankings.gameObject.SetActive(false);

        facebook = BasicFacebookSocial.Instance;
        leaderBoardSocial = GameLeaderboardSocial.Instance;
    }

    void OnEnable()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

    public void checkAndShowLeaderboard()
    {
        if (!facebook.IsLoggedIn)
        {
            facebookListBtn.SetActive(true);
            // The collider is re-enabled because prepareAndShowRankings turns it off when it fades
            // the button out.
            facebookListBtn.GetComponent<Collider>().enabled = true;
            facebookListBtn.GetComponent<Animation>().Play("button_appear");
        }
        else
        {
            makeRequestsAndFillRankings();
            userRankings.gameObject.SetActive(true);
        }
    }

    public void fadeoutView()
    {

        // Only the fade animation plays here; the button itself stays active.
        if (facebookListBtn.activeSelf)
        {
            facebookListBtn.GetComponent<Animation>().Play("button_fadeout");
        }

        if (userRankings.gameObject.activeSelf)
        {
            userRankings.gameObject.SetActive(false);
        }

    }

    void Start()
    {

    }

    void Update()
    {

    }

    public static FacebookLeaderboard get()
    {
        return instance;
    }

    public void btnClickLogin()
    {
        LogLog.Log("Login to facebook to see results");
        Tracking.TrackEvent("game_menu_click_fb_login");
        facebook.Authenitcate((r) =>
            {
                if (r)
                {
                    // Success runs as a coroutine so it can wait for the fade; a failed login does
                    // nothing and leaves the button showing.
                    StartCoroutine(prepareAndShowRankings());
                }
                else
                {
                }
            }
        );
    }

    IEnumerator prepareAndShowRankings()
    {
        // The requests start before the fade, so their results can arrive during the one-second
        // wait.
        makeRequestsAndFillRankings();

        facebookListBtn.GetComponent<Animation>().Play("button_fadeout");
        facebookListBtn.GetComponent<Collider>().enabled = false;
        // Yielding on the nested coroutine holds back the rankings panel until the button has been
        // deactivated.
        yield return StartCoroutine(disableAfterTime(1.0f, facebookListBtn));

        userRankings.gameObject.SetActive(true);
    }

    void makeRequestsAndFillRankings()
    {
        // Each request first sets its wait flag and clears old results. Success stores the
        // returned Game and failure stores null, and both clear the flag, so the panel can tell
        // loading apart from a finished request. The two requests are independent and can finish
        // in either order.
        userRankings.WaitForFriends = true;
        userRankings.GameFriends = null;
        leaderBoardSocial.app42GetFriendsLeaderBoard(GameData.CurrentWorldId, GameData.CurrentLevelId,
                                            (com.shephertz.app42.paas.sdk.csharp.game.Game g) =>
                                            {
                                                userRankings.WaitForFriends = false;
                                                userRankings.GameFriends = g;
                                            },
                                            (e) =>
                                            {
                                                userRankings.WaitForFriends = false;
                                                userRankings.GameFriends = null;
                                            }
                                            );

        userRankings.WaitForGlobals = true;
        userRankings.GameWorld = null;
        leaderBoardSocial.app42GetGlobalLeaderBoard(GameData.CurrentWorldId, GameData.CurrentLevelId,
                                            (com.shephertz.app42.paas.sdk.csharp.game.Game g) =>
                                            {
                                                userRankings.WaitForGlobals = false;
                                                userRankings.GameWorld = g;
                                            },
                                            (e) =>
                                            {
                                                userRankings.WaitForGlobals = false;
                                                userRankings.GameWorld = null;
                                            }
                                            );
    }

    IEnumerator disableAfterTime(float t, GameObject obj)
    {
        yield return new WaitForSeconds(t);

        // Unity objects destroyed during the wait compare equal to null, so this skips
        // deactivating one that is gone.
        if (obj != null)
        {
            obj.SetActive(false);
        }
    }
}
