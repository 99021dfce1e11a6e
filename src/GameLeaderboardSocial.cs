/*
 * Links the game's Facebook login to App42 cloud services and reads and writes its leaderboards.
 * One persistent Unity component is created on demand. In Awake it raises the .NET HTTP connection
 * limits, and in Start it initializes App42 and builds its service clients. Each Facebook login
 * links the account, fetches the profile and saves a player document with Facebook id, name,
 * picture and progress into a storage collection. Score submissions and leaderboard queries first
 * check login and reachability, then call the score board service asynchronously; global boards
 * get names and pictures by looking up those stored documents by Facebook id.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

using com.shephertz.app42.paas.sdk.csharp.social;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;
using com.shephertz.app42.paas.sdk.csharp.session;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp;
using Newtonsoft.Json;
using Social = com.shephertz.app42.paas.sdk.csharp.social.Social;

public class GameLeaderboardSocial : MonoBehaviour {

    /// <summary>
    /// Backing field for the singleton, set by Awake for the first instance and again by the
    /// Instance getter.
    /// </summary>
    private static GameLeaderboardSocial _instance;

    private SocialService socService;
    /// <summary>
    /// The App42 social record of the linked player. It is null until LinkUserFacebookAccount
    /// succeeds and is reset to null at the start of every login, which is what IsReady reports.
    /// </summary>
    private Social socialUser;

    /// <summary>
    /// These clients stay null until Start builds them, so the public methods below require Start
    /// to have run first.
    /// </summary>
    private ScoreBoardService scoreBoardService;
    private GameService gameService;
    private ScoreService scoreService;
    private UserService userService;
    private SessionService sessionService;
    private StorageService storageService;

    /// <summary>
    /// Creates a new GameObject carrying this component when none exists. AddComponent runs Awake
    /// at once, which registers the instance and marks it DontDestroyOnLoad, so later scenes reuse
    /// the same object.
    /// </summary>
    public static GameLeaderboardSocial Instance {
        get {
            if (_instance == null) {
                GameObject obj = new GameObject(typeof(GameLeaderboardSocial).Name);
                _instance = obj.AddComponent(typeof(GameLeaderboardSocial)) as GameLeaderboardSocial;
            }
            return _instance;
        }
    }

    /// <summary>
    /// True only after a Facebook link has completed; the total-board methods compare scores
    /// against this record's user name.
    /// </summary>
    public bool IsReady {
        get {
            return socialUser != null;
        }
    }

    /// <summary>
    /// Installed process-wide in Awake. It accepts a server certificate only when the platform
    /// reported no SSL policy errors, and rejects name mismatches, chain errors and missing
    /// certificates.
    /// </summary>
    public static bool Validator(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    void Awake() {
        // A second copy, such as one already placed in a later scene, destroys its own GameObject,
        // so the first registered instance stays the one in use.
        if (_instance != null && _instance != this) {
            Destroy(this.gameObject);
            return;
        }
        if (_instance == null)
            _instance = this;

        // Renaming keeps the object's name equal to the class name even when the component was
        // placed in a scene by hand.
        name = typeof(GameLeaderboardSocial).Name;
        DontDestroyOnLoad(gameObject);

        // ServicePointManager settings are global, so they affect every request made through
        // System.Net in the process and not only this class's calls.
        ServicePointManager.ServerCertificateValidationCallback = Validator;

        LogLog.Log("Raising connection limit to 10");
        ServicePointManager.DefaultConnectionLimit = 100;
        ServicePointManager.MaxServicePoints = 200;

        socialUser = null;
    }

    // Use this for initialization
    void Start() {
        LogLog.Log("INit GameLeaderboardSocial");
        // App42API is initialized with the game's keys before any service client is built from it.
        App42API.Initialize(GameSettings.App42ClientApiKey, GameSettings.App42ClientSecretKey);
        App42Log.SetDebug(GameSettings.App42EnableDebugLog);

        socService = App42API.BuildSocialService();
        scoreBoardService = App42API.BuildScoreBoardService();
        gameService = App42API.BuildGameService();
        scoreService = App42API.BuildScoreService();
        userService = App42API.BuildUserService();
        sessionService = App42API.BuildSessionService();
        storageService = App42API.BuildStorageService();

        LogLog.Log("Storage service != null : " + (storageService != null));

        // This covers both orders: a player already logged in before Start, and every login that
        // happens later.
        if (BasicFacebookSocial.Instance.IsLoggedIn) {
            fbUserAuthenticated();
        }
        BasicFacebookSocial.Instance.OnUserLoggedIn += fbUserAuthenticated;
    }

    /// <summary>
    /// Any reachability other than NotReachable counts as online, whether carrier data or local
    /// network.
    /// </summary>
    bool isConnectedToInternet() {
        return (Application.internetReachability != NetworkReachability.NotReachable);
    }

    /// <summary>
    /// Runs on every Facebook login as a chain of callbacks: link the account, then fetch the
    /// profile, then save the player document. Each step starts only inside the previous step's
    /// success callback, so a failure stops the rest. A profile failure also logs the player out of
    /// Facebook, while a link failure is only logged.
    /// </summary>
    public void fbUserAuthenticated() {
        // Clearing first makes IsReady false while the new link is in flight, so a previous
        // player's record is not reported as ready.
        socialUser = null;

        LogLog.Log("Authorizing with fbuserid:" + BasicFacebookSocial.Instance.FbUserId);

        socService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
        socService.LinkUserFacebookAccount(BasicFacebookSocial.Instance.FbUserId, BasicFacebookSocial.Instance.FbAccessToken, new App42GameCb((o) => {
            socialUser = (Social)o;
            LogLog.Warning("Linked success: Username=" + socialUser.GetUserName() + " fbname=" + (socialUser.facebookProfile == null));

            socService.GetFacebookProfile(BasicFacebookSocial.Instance.FbAccessToken, new App42GameCb((s) => {
                var profileSocial = (Social)s;
                // Copies the fetched profile into socialUser so its id, name and picture are
                // available to the save below.
                socialUser.SetFacebookProfile(profileSocial.facebookProfile);

                LogLog.Log("Facebook profile success: UserId=" + socialUser.userName + " Username=" + socialUser.GetUserName() + " fbname=" + socialUser.facebookProfile.name + " token match=" + (BasicFacebookSocial.Instance.FbAccessToken == socialUser.facebookAccessToken));


                storageService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
                // The document is matched by its "fb" field. SaveOrUpdateDocumentByKeyValue
                // updates the document holding this profile id or saves a new one, so repeated
                // logins refresh one record per player.
                string key = "fb";
                string fbVal = socialUser.facebookProfile.id;

                Dictionary<string, object> update = new Dictionary<string, object>();
                update.Add("fb", socialUser.facebookProfile.id);
                update.Add("name", socialUser.facebookProfile.name);
                update.Add("picture", socialUser.facebookProfile.picture);
                // last_update is the current UTC time with milliseconds and a literal Z suffix.
                // total_levels and total_time are read from local game data at the moment of
                // login.
                update.Add("last_update", String.Format("{0:yyyy-MM-dd'T'HH:mm:ss.fff'Z'}", DateTime.UtcNow));
                update.Add("total_levels", GameData.Get().levelsCleared);
                update.Add("total_time", GameData.Get().totalPlayedTime);

                LogLog.Log("Save data to server....");
                storageService.SaveOrUpdateDocumentByKeyValue(GameSettings.App42GameScoreDbName, GameSettings.App42UsersCollection, key, fbVal, update,
                    new App42GameCb(
                        (a) => {
                            LogLog.Warning("User info (" + fbVal + ") saved successfully");
                        },
                        (b) => {
                            LogLog.Error("*UUERROR* Unable to save facebook user info for id:" + fbVal + " reason:" + b);
                        })
                );
            }, (e) => {
                LogLog.Error("Unable to obtain facebook profile for userid:" + BasicFacebookSocial.Instance.FbUserId + " reason:" + e.Message);
                BasicFacebookSocial.Instance.Logout();
            }));
        }, e => { LogLog.Error("Unable to link facebook user:" + e.Message); }));
    }

    /// <summary>
    /// Silently does nothing when the player is not logged in or is offline, like every method
    /// below.
    /// </summary>
    public void app42SubmitMoves(int worldId, int levelId, int moves) {
        LogLog.Log("submit moves enter");
        if (!BasicFacebookSocial.Instance.IsLoggedIn || !isConnectedToInternet())
            return;

        LogLog.Log("Is about to send");
        LogLog.Log("submit moves: scoreBoardService != null: " + (scoreBoardService != null));

        scoreBoardService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
        // The board name combines world and level, and the move count is negated. For world 2,
        // level 7 and 14 moves, it saves -14 to "g_2_7", so a higher stored value means fewer
        // moves. The Facebook user id is sent as the score's user name.
        scoreBoardService.SaveUserScore(string.Format("g_{0}_{1}", worldId, levelId), BasicFacebookSocial.Instance.FbUserId, -moves, new App42GameCb((o) => {
            Game game = (Game)o;
            LogLog.Log("Success submiteed moves: total record = " + game.GetTotalRecords());
        }, (e) => { LogLog.Error("Unable to submit score: " + e.Message); }));;

    }

    public void app42SubmitTotalPassedLevels(int totalPassedLevels) {
        LogLog.Log("submit total passed levels: " + totalPassedLevels);

        if (!BasicFacebookSocial.Instance.IsLoggedIn || !isConnectedToInternet())
            return;

        scoreBoardService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
        // Saves the count of cleared levels under "default_game", the board read by both
        // total-passed methods.
        scoreBoardService.SaveUserScore("default_game", BasicFacebookSocial.Instance.FbUserId, totalPassedLevels, new App42GameCb((o) => {
            Game game = (Game)o;
            LogLog.Log("Success submit total moves");
        }, (e) => { LogLog.Error("Unable to submit total moves to global table: " + e.Message); }));;

    }

    /// <summary>
    /// On any error it still calls successCb, passing a Game with an empty score list, so the
    /// caller can show an empty board.
    /// </summary>
    public void app42GetFriendsLeaderBoard(int worldId, int levelId, Action<Game> successCb = null, Action<Exception> errorCb = null) {

        if (!BasicFacebookSocial.Instance.IsLoggedIn || !isConnectedToInternet())
            return;

        scoreBoardService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
        // Five is fixed here, unlike the total boards, which take a count.
        scoreBoardService.GetTopNRankersFromFacebook(string.Format("g_{0}_{1}", worldId, levelId), BasicFacebookSocial.Instance.FbAccessToken, 5, new App42GameCb((o) => {
            Game game = (Game)o;

            LogLog.Log("Success retrieved to rankers");

            for (int i = 0; i < game.GetScoreList().Count; ++i) {
                Game.Score s = game.GetScoreList()[i];

                LogLog.Log(String.Format("#{0}: user:{1}/{2} score:{3}",i,  s.userName, s.facebookProfile.name, s.value));
            }

            if (successCb != null) {
                successCb(game);
            }
        }, (e) => {
            Debug.LogWarning("Error getting leaderbaord: " + e.Message);

            Game game = new Game();
            game.scoreList = new List<global::com.shephertz.app42.paas.sdk.csharp.game.Game.Score>();

            if (successCb != null) {
                successCb(game);
            }
        }));
    }

    /// <summary>
    /// Scores from GetTopNRankers carry no profile, so it collects their user names and queries
    /// storage for player documents whose fb matches, then fills names and pictures. If the storage
    /// lookup fails, successCb still gets the game without profiles; only a failure of the rankers
    /// call reaches errorCb.
    /// </summary>
    public void app42GetGlobalLeaderBoard(int worldId, int levelId, Action<Game> successCb = null, Action<Exception> errorCb = null) {
        if (!BasicFacebookSocial.Instance.IsLoggedIn || !isConnectedToInternet())
            return;

        scoreBoardService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
        scoreBoardService.GetTopNRankers(string.Format("g_{0}_{1}", worldId, levelId), 5, new App42GameCb((o) => {
            Game game = (Game)o;

            LogLog.Log("Success retrieved global rankers");

            List<string> ids = new List<string>();

            for (int idx = 0; idx < game.GetScoreList().Count; ++idx) {
                Game.Score s = game.GetScoreList()[idx];
                ids.Add(s.GetUserName());

                LogLog.Log(string.Format("#{0}: user:{1}/{2} score:{3}", idx, s.userName, "nulled", "nulled"));
            }

            LogLog.Log("Lets check and fetch profiles via ids");
            storageService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
            // INLIST selects the documents whose fb field equals any of the collected user names.
            Query q = QueryBuilder.Build("fb", ids, Operator.INLIST);

            storageService.FindDocumentsByQuery(GameSettings.App42GameScoreDbName, GameSettings.App42UsersCollection, q,
                new App42GameCb(
                    (sr1) => {
                        Storage st = (Storage)sr1;

                        updateGameWithUserProfiles(game, st);

                        if (successCb != null) {
                            successCb(game);
                        }
                    },
                    (se1) => {
                        if (successCb != null) {
                            successCb(game);
                        }
                    }
                )
            );

        }, (e) => {
            Debug.LogWarning("Error getting leaderbaord: " + e.Message);
            if (errorCb != null) {
                errorCb(e);
            }
        }));
    }

    /// <summary>
    /// Builds the global total-levels board and writes 1-based ranks into each score. When the
    /// player is not among the top entries, it creates a separate score object for them, whose
    /// value and rank come from two more requests. The player's name is added to ids so their
    /// profile is fetched too.
    /// </summary>
    public void app42GetTotalPassedGlobalBoard(int count = 5, Action<Game> successCb = null, Action<Exception> errorCb = null) {
        if (!BasicFacebookSocial.Instance.IsLoggedIn || !isConnectedToInternet()) {
            return;
        }

        scoreBoardService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
        scoreBoardService.GetTopNRankers("default_game", count, new App42GameCb((o) => {
            Game game = (Game)o;

            List<string> ids = new List<string>();

            bool found = false;

            for (int idx = 0; idx < game.GetScoreList().Count; ++idx) {
                Game.Score s = game.GetScoreList()[idx];
                // Ranks are positions in the returned list: the first entry becomes "1" and the
                // fifth becomes "5".
                s.SetRank(String.Format("{0}", (idx + 1)));
                ids.Add(s.GetUserName());

                // Needs a completed link, because the comparison uses socialUser's user name.
                if (s.GetUserName() == socialUser.GetUserName()) {
                    found = true;
                    LogLog.Log("We are in list");
                }
            }

            if (!found) {
                LogLog.Log("We were not in list!");
                Game.Score newScore = new Game.Score(game);
                newScore.SetUserName(socialUser.GetUserName());
                // "..." is shown until GetUserRanking answers.
                newScore.SetRank("...");

                // Both requests start without waiting, so they finish independently of the storage
                // lookup below and of successCb. newScore's value and rank may still be unset when
                // the caller receives the game.
                scoreBoardService.GetHighestScoreByUser("default_game", socialUser.GetUserName(), new App42GameCb(
                    (g) => {
                        Game gp = (Game)g;
                        if (gp.GetScoreList().Count > 0) {
                            newScore.SetValue(gp.GetScoreList()[0].value);
                        }
                    },
                    null));

                scoreBoardService.GetUserRanking("default_game", socialUser.GetUserName(), new App42GameCb(
                    (g) => {
                        Game gp = (Game)g;
                        if (gp.GetScoreList().Count > 0) {
                            string rank = gp.GetScoreList()[0].rank;
                            int value;
                            if (Int32.TryParse(rank, out value)) {
                                // Ranks above 1000 are shown as ">999": "1500" becomes ">999",
                                // while "1000" and ranks that are not numbers are kept as
                                // returned.
                                if (value > 1000) {
                                    rank = ">999";
                                }
                            }
                            newScore.SetRank(rank);
                        }
                    },
                    null));

                ids.Add(newScore.GetUserName());

            }

            // Same profile lookup as the per-level global board. A lookup failure still hands the
            // rankers to successCb.
            storageService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
            Query q = QueryBuilder.Build("fb", ids, Operator.INLIST);


            storageService.FindDocumentsByQuery(GameSettings.App42GameScoreDbName, GameSettings.App42UsersCollection, q,
                new App42GameCb(
                    (sr1) => {
                        Storage st = (Storage)sr1;

                        updateGameWithUserProfiles(game, st);

                        if (successCb != null) {
                            successCb(game);
                        }
                    },
                    (se1) => {
                        if (successCb != null) {
                            successCb(game);
                        }
                    }
                )
            );

        }, (e) => {
            LogLog.Error("Error getting total leaderbaord: " + e.Message);
            if (errorCb != null) {
                errorCb(e);
            }
        }));
    }

    /// <summary>
    /// Like the global total board, it numbers ranks from 1, but its scores come from the player's
    /// Facebook friends. On error it passes an empty Game to successCb.
    /// </summary>
    public void app42GetTotalPassedFriendsBoard(int count = 5, Action<Game> successCb = null, Action<Exception> errorCb = null) {
        if (!BasicFacebookSocial.Instance.IsLoggedIn || !isConnectedToInternet()) {
            return;
        }

        scoreBoardService.SetFbAccessToken(BasicFacebookSocial.Instance.FbAccessToken);
        scoreBoardService.GetTopNRankersFromFacebook("default_game", BasicFacebookSocial.Instance.FbAccessToken, count, new App42GameCb((o) => {
            Game game = (Game)o;

            LogLog.Log("Success retrieved total friends rankers");

            bool found = false;
            for (int idx = 0; idx < game.GetScoreList().Count; ++idx) {
                Game.Score s = game.GetScoreList()[idx];
                s.SetRank(String.Format("{0}", (idx + 1)));

                LogLog.Log(String.Format("#{0}: user:{1}/{2} score:{3}",idx, s.userName, s.facebookProfile.name, s.value));

                if (s.GetUserName() == socialUser.GetUserName()) {
                    found = true;
                    LogLog.Log("We are in list for total friends");
                }
            }

            if (successCb != null) {
                successCb(game);
            }
        }, (e) => {
            Debug.LogWarning("Error getting leaderbaord: " + e.Message);
            Game game = new Game();
            game.scoreList = new List<global::com.shephertz.app42.paas.sdk.csharp.game.Game.Score>();
            if (successCb != null) {
                successCb(game);
            }
        }));
    }


    /// <summary>
    /// Parses each stored document as JSON. When a document has name, picture and fb, every score
    /// whose user name equals fb gets that id, name and picture. Documents missing any of the three
    /// keys are skipped, and a parse error is logged and skips only that document.
    /// </summary>
    private void updateGameWithUserProfiles(Game g, Storage profiles) {
        LogLog.Log("Update game with user profiles");

        foreach (Storage.JSONDocument doc in profiles.GetJsonDocList()) {
            try {

                string s = doc.GetJsonDoc();
                Dictionary<string,object> d = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);

                if (d.ContainsKey("name") && d.ContainsKey("picture") && d.ContainsKey("fb")) {
                    string fb = d["fb"].ToString();
                    string name = d["name"].ToString();
                    string pic = d["picture"].ToString();
                    LogLog.Log("look for name:" + name);
                    foreach (Game.Score score in g.GetScoreList()) {
                        
                        if (score.GetUserName() == fb) {
                            // Scores from the global boards come back without a profile, so one is
                            // created for the score before its fields are set.
                            if (score.facebookProfile == null) {
                                score.facebookProfile = new Game.Score.FacebookProfile(score);
                            }

                            score.facebookProfile.id = score.GetUserName();
                            score.facebookProfile.name = name;
                            score.facebookProfile.picture = pic;
                            LogLog.Log("set name=" + name + " and pic=" + pic);
                        }
                    }
                }
            } catch (Exception e) {
                LogLog.Error("Unable to parse json:" + e.Message);
            }
        }
    }
}
