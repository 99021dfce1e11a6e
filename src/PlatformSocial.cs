/*
 * Wraps Unity's Social API in a lazily created singleton. Initialize points the leaderboard and
 * achievement arrays at the ID lists and signs the player in. The other methods report scores and
 * achievements through Social by indexing those arrays. An in-memory list of completed achievement
 * ids lets the tracking methods skip ones already done; report callbacks and syncAchievements fill
 * that list. Play counts and day-streak timestamps live in PlayerPrefs under keys that start with
 * the player id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Sample.Data;

public class PlatformSocial
{
    public delegate void PlatformSocialActivated(bool result);

    protected static PlatformSocial _instance;

    private int leaderBoardMode5x5 = 1, numberMap;

    /// <summary>
    /// These defaults hold until Initialize swaps in the ID lists. The tracking methods read
    /// achievements[0] to [8], and RegisterGameFinishStat reads leaderboard[0] and [1].
    /// </summary>
    protected string[] leaderboard = new string[1];
    protected string[] achievements = new string[9];

    private int defaultLeaderboardId;

    /// <summary>
    /// Ids known to be completed in this session, checked before reporting. It starts empty on
    /// every run.
    /// </summary>
    private List<string> completedAchievements;

    /// <summary>
    /// Filled only by syncAchievements, which keeps the first entry seen for each id.
    /// </summary>
    private Dictionary<string, IAchievement> achievementsCache;

    protected PlatformSocial()
    {
        completedAchievements = new List<string>();
        achievementsCache = new Dictionary<string, IAchievement>();
    }

    public bool getAuthinticate
    {
        get { return Social.localUser.authenticated;
            }
    }

    /// <summary>
    /// Created on the first call; every later call returns the same object.
    /// </summary>
    public static PlatformSocial Instance()
    {
        if (_instance == null)
        {
            _instance = new PlatformSocial();
        }
        return _instance;
    }

    private string[] LEADERBOARD_ANDROID = new string[] 
    {
        "LEADERBOARD_ID_1",
        "LEADERBOARD_ID_2",
        "LEADERBOARD_ID_3",
        "LEADERBOARD_ID_4",
        "LEADERBOARD_ID_5",
        "LEADERBOARD_ID_6",
        "LEADERBOARD_ID_7",
        "LEADERBOARD_ID_8"
    };

    private string[] ACHIEVEMENTS_ANDROID = new string[] 
    {
        "ACHIEVEMENT_ID_1",
        "ACHIEVEMENT_ID_2",
		"ACHIEVEMENT_ID_3",
        "ACHIEVEMENT_ID_4",
        "ACHIEVEMENT_ID_5",
        "ACHIEVEMENT_ID_6",
        "ACHIEVEMENT_ID_7",
        "ACHIEVEMENT_ID_8",
        "ACHIEVEMENT_ID_9"
    };

    public void Initialize(PlatformSocialActivated callback)
    {
        leaderboard = LEADERBOARD_ANDROID;
        achievements = ACHIEVEMENTS_ANDROID;

        Social.localUser.Authenticate((bool r) =>
        {
            LogLog.Log("Result of user authenticate = " + r);
            // The caller learns the sign-in result before achievements are loaded. The load that
            // follows only logs how many came back.
            if (callback != null) callback(r);

            if (r)
            {
                LogLog.Log("Auth user id=" + Social.localUser.id);
                Social.LoadAchievements(achiev =>
                {
                    LogLog.Log("GPGUI: Loaded Achievements: " + achiev.Length);
                });
            }
        });
    }

    private void syncScores()
    {
    }

    public void RegisterGameFinishStat(int levelsCleared, int totalPlayTime)
    {
        if (Social.localUser.authenticated)
        {
			// leaderboard[0] gets levels cleared and leaderboard[1] gets total play time. Neither
			// is sent when the player is not signed in.
			Social.ReportScore (levelsCleared, leaderboard [0], (bool r) => {
				LogLog.Log("Result of post levels cleared = " + r);
			});

			Social.ReportScore (totalPlayTime, leaderboard [1], (bool r) => {
				LogLog.Log("Result of post total time = " + r);
			});
        }
    }

    public void ShowLeaderboardUI()
    {
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI ();
		} 
    }

    public void ShowAchivementsUI()
    {
		if (Social.localUser.authenticated) {
			Social.ShowAchievementsUI ();
		}
    }

    private void syncAchievements()
    {
        Social.LoadAchievements((IAchievement[] cache) =>
        {
            LogLog.Log("Got " + cache.Length + " achievements");
            foreach (IAchievement a in cache)
            {
                if (a.completed && !completedAchievements.Contains(a.id))
                {
                    LogLog.Log("Add completed achievement with id: " + a.id);
                    completedAchievements.Add(a.id);
                }
                if (!achievementsCache.ContainsKey(a.id))
                {
                    achievementsCache.Add(a.id, a);
                }
            }
        });
    }

    private bool isAchievementCompleted(string id)
    {
        return completedAchievements.Exists(e => e == id);
    }

    public void trackFinishPlay()
    {
        if (!Social.localUser.authenticated) return;

		string id = Social.localUser.id;
		// The count key includes the player id, so different accounts on one device keep separate
		// counts.
		string playKey = id + "_finishplay";
		int finishPlay = PlayerPrefs.GetInt (playKey, 0);

		finishPlay++;

		PlayerPrefs.SetInt (playKey, finishPlay);
		PlayerPrefs.Save ();

        // The thresholds 10, 100 and 500 are checked on their own, so a count of 500 satisfies all
        // three unless an id is already in the list.
        if (finishPlay >= 10 && !isAchievementCompleted(achievements[0]))
        {
            Social.ReportProgress(achievements[0], 100, (bool r) =>
            {
                completedAchievements.Add(achievements[0]);
                LogLog.Log("GPGUI: trackFinishPlay " + r);
            });
        }

        if (finishPlay >= 100 && !isAchievementCompleted(achievements[1]))
        {
			Social.ReportProgress(achievements[1], 100, (bool r) =>
            {
                completedAchievements.Add(achievements[1]);
                LogLog.Log("GPGUI: trackFinishPlay " + r);
            });
        }

        if (finishPlay >= 500 && !isAchievementCompleted(achievements[2]))
        {
			Social.ReportProgress(achievements[2], 100, (bool r) =>
            {
                completedAchievements.Add(achievements[2]);
                LogLog.Log("GPGUI: trackFinishPlay " + r);
            });
        }

        // Streak targets: achievements 3 to 6 need a streak longer than 1, 9, 99 and 364 days.
        trackDaysPlaying(achievements[3], 1);
        trackDaysPlaying(achievements[4], 9);
        trackDaysPlaying(achievements[5], 99);
        trackDaysPlaying(achievements[6], 364);
    }

    private void trackDaysPlaying(string achId, int days)
    {
        if (isAchievementCompleted(achId)) return;
        try
        {
            string playerId = Social.localUser.id;
            string startTimeKey = playerId + "_tdst_" + achId;
            string lastTimeKey = playerId + "_tdlst_" + achId;
            
            // Seconds since the Unix epoch, in UTC; PlayerPrefs stores the value as a string.
            TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
            double currentTime = t.TotalSeconds;

			string startTimeStr = PlayerPrefs.GetString(startTimeKey, string.Empty);
            double startTime = 0;

			string lastTimeStr = PlayerPrefs.GetString(lastTimeKey, string.Empty);
            double lastTime = 0;

            if (startTimeStr != string.Empty)
            {
                startTime = double.Parse(startTimeStr);
            }
            if (lastTimeStr != string.Empty)
            {
                lastTime = double.Parse(lastTimeStr);
            }

            // On the first call for this player and achievement, the streak starts now, and
            // nothing can be reported yet.
            if (startTime == 0 || lastTime == 0)
            {
				PlayerPrefs.SetString(startTimeKey, currentTime.ToString());
				PlayerPrefs.SetString(lastTimeKey, currentTime.ToString());
				PlayerPrefs.Save();
                return;
            }

            // A gap of more than two days (172800 seconds) since the last play restarts the streak
            // from now.
            if (currentTime - lastTime > 2 * 24 * 60 * 60)
            {
				PlayerPrefs.SetString(startTimeKey, currentTime.ToString());
				PlayerPrefs.SetString(lastTimeKey, currentTime.ToString());
				PlayerPrefs.Save();
                return;
            }

            // Otherwise the streak goes on, and this play is its last time.
			PlayerPrefs.SetString(lastTimeKey, currentTime.ToString());
			PlayerPrefs.Save();

            // Example for days = 1: the streak starts at S and the player returns at least every
            // two days. The first call with now - S greater than 86400 reports the achievement.
            // The id is added to the list only if the report succeeds, so a failed report is
            // retried on a later play.
            if (currentTime - startTime > days * 24 * 60 * 60)
            {
				Social.ReportProgress(achId, 100, (bool r) =>
                {
                    LogLog.Log("Report completed id=" + achId + " = " + r);
                    if (r)
                    {
                        completedAchievements.Add(achId);
                    }
                });
            }
        }
        catch (Exception e)
        {
            // A parse failure or any other error is logged and swallowed, so trackFinishPlay goes
            // on to the next streak target.
            LogLog.Error("Unable to track dayslong achievement id=" + achId + " for a reason: " + e.ToString());
        }
    }

    public void trackTile2048()
    {
		// Unlike the other report methods, this one has no sign-in or completed check. The id is
		// added to the list whatever the result.
		Social.ReportProgress(achievements[7], 100, (bool r) =>
        {
            completedAchievements.Add(achievements[7]);
            LogLog.Log("PlatformSocial: track 2048 tile = " + r);
        });
    }

    public void trackTile4096()
    {
		Social.ReportProgress(achievements[8], 100, (bool r) =>
        {
            completedAchievements.Add(achievements[8]);
            LogLog.Log("PlatformSocial: track 4096 tile = " + r);
        });
    }
}
