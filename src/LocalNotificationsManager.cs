/*
 * Plans local push notifications whenever the app is paused or quits, and clears them when it
 * starts or resumes. Each plan covers lives restored, unlimited lives running out and come-back
 * reminders. Every delay goes through ScheduleNotificationAfter, which keeps it inside allowed
 * hours, gives each push the next id from GameData and saves. ClearAllNotifications cancels every
 * id up to that counter and resets it, so ids stay a dense range starting at 0.
 */
using System;
using FlurryAnalyticsWrapper;
using UnityEngine;

public class LocalNotificationsManager : MonoSingleton<LocalNotificationsManager>
{
    private bool                        justStarted;

    private System.Random               generator;
    public static readonly string[]     kComeBackMsgTerms = new string[]
    {
        "Push_Reminder_var1","Push_Reminder_var2",
        "Push_Reminder_var3","Push_Reminder_var4","Push_Reminder_var5",
    };

    private void Awake()
    {
        // Clearing on start removes pushes planned by the previous session, so none arrive while
        // the player is in the game.
        ClearAllNotifications();
        DontDestroyOnLoad(this);

        generator = new System.Random();
    }

    private void OnApplicationPause(bool paused)
    {
        Debug.Log("Paused: " + paused);
        // Pausing replaces pending pushes with a fresh set built from the current lives and
        // timers; resuming only clears them.
        if (paused)
        {
            if (justStarted == true)
            {
                Debug.Log("Just started");
                justStarted     = false;
                ClearAllNotifications();
                return;
            }

            ClearAllNotifications();
            ScheduleRegularNotifications();
        }
        else
        {
            ClearAllNotifications();
        }
    }

    private void OnApplicationQuit()
    {
        ClearAllNotifications();
        ScheduleRegularNotifications();
    }

    /// <summary>
    /// Any exception while building the plan is logged and dropped, so it never escapes into the
    /// pause or quit handler.
    /// </summary>
    private void ScheduleRegularNotifications()
    {
        try
        {
            // Lives notifications
            if (GameData.Get().PlayerLives.IsUserHasUnlimitedLives)
            {
                SheduleUnlimLivesNotifications();
            }
            else
            {
                // A push for restored lives is planned only when the player is below the maximum.
                if (GameData.Get().PlayerLives.LivesCount < Constants.kMaximumConstantLivesCount)
                {
                    ScheduleNotificationAfter(GetLifeRefillDelay(), Loc.Get("ELEMENTIX"),
                                                Loc.Get("LIVES_RESTORED"), false);
                }
            }

            // Come back
            SheduleComeBackNotifications();

        }
        catch (Exception e)
        {
            Debug.LogWarning("ScheduleRegularNotifications failed due: " + e);
        }
    }

    /// <summary>
    /// For each threshold shorter than the unlimited time left, one push fires when that much time
    /// remains. For example, 7200 s left and a 3600 s threshold gives a push in 3600 s. Pushes that
    /// land outside allowed hours are dropped rather than moved.
    /// </summary>
    private void SheduleUnlimLivesNotifications()
    {
        for (int i = 0; i < Constants.kPushUnlimLivesTimeLeft.Length; i++)
        {
            if (GameData.Get().PlayerLives.TimeUnlimitedLivesLeft > Constants.kPushUnlimLivesTimeLeft[i])
            {
                ScheduleNotificationAfter(GameData.Get().PlayerLives.TimeUnlimitedLivesLeft - Constants.kPushUnlimLivesTimeLeft[i]
                    , Loc.Get("ELEMENTIX")
                    , Loc.Get("UNLIM_LIVES_EXPIRES_IN")
                    , forgetAboutAbortedPush: true);
            }
        }
    }

    private void SheduleComeBackNotifications()
    {
        var now = DateTime.Now;

        // scheduling hours come backs
        for (int i = 0; i < Constants.kComeBackMinutes.Length; i++)
        {
            // Targets count from the first launch, not from now. With a 30-minute target and 600 s
            // already elapsed, the push fires in 1800 - 600 = 1200 s. Targets already passed are
            // skipped.
            var time = Constants.kComeBackMinutes[i] * 60;
            if ((now - GameData.Get().firstLaunchDate).TotalSeconds < time)
            {
                ScheduleNotificationAfter(time - (now - GameData.Get().firstLaunchDate).TotalSeconds,
                                        Loc.Get("ELEMENTIX"), Loc.Get(GetRandomComeBackMsg()), false);
            }
        }

        // scheduling days come backs
        for (int i = 0; i < Constants.kComeBackDays.Length; i++)
        {
            var time = Constants.kComeBackDays[i] * 24 * 60 * 60;
            if ((now - GameData.Get().firstLaunchDate).TotalSeconds < time)
            {
                ScheduleNotificationAfter(time - (now - GameData.Get().firstLaunchDate).TotalSeconds,
                                        Loc.Get("ELEMENTIX"), Loc.Get(GetRandomComeBackMsg()), false);
            }
        }
    }

    private string GetRandomComeBackMsg()
    {
        return kComeBackMsgTerms[generator.Next(kComeBackMsgTerms.Length)];
    }

    /// <summary>
    /// A delay landing outside the allowed hours is pushed to the next allowed hour unless
    /// forgetAboutAbortedPush is set, in which case it is dropped.
    /// </summary>
    private void ScheduleNotificationAfter(double seconds, string header, string message, bool forgetAboutAbortedPush)
    {
        if (!IsAllowedTime(seconds))
        {
            // if we planned notification at not allowed time & we do not wnat to shedule it for later
            if (forgetAboutAbortedPush)
            {
                return;
            }

            // shedule for nearest allowed time
            seconds += GetAllowedDeltaTime(seconds);
        }

        if (String.IsNullOrEmpty(header))
        {
            Debug.LogWarning(header + " is null or empty! No notifications will be sent.");
            return;
        }

        if (String.IsNullOrEmpty(message))
        {
            Debug.LogWarning(message + " is null or empty! No notifications will be sent.");
            return;
        }

        // The delay is truncated to whole seconds. The current counter becomes this push's id, and
        // the counter is advanced and saved so ClearAllNotifications can later cancel it.
        LocalNotification.SendNotification(GameData.Get().LastLocalNotificationId, new TimeSpan(0, 0, (int)seconds), header, message, new Color32(0xff, 0xff, 0xff, 0xff), true, true, true, "app_icon");

        GameData.Get().LastLocalNotificationId++;
        GameData.Get().Save();
    }

    private void ClearAllNotifications()
    {
        try
        {
            LocalNotification.ClearNotifications();

            // Cancels every id from the counter down to 0; the counter itself is one past the last
            // id used, so the loop covers one extra id.
            for (int i = GameData.Get().LastLocalNotificationId; i >= 0; i--)
            {
                LocalNotification.CancelNotification(i);
            }

            GameData.Get().LastLocalNotificationId = 0;
            GameData.Get().Save();
            Debug.LogWarning("ClearAllNotifications.");
        }
        catch (Exception e)
        {
            Debug.LogWarning("ClearAllNotifications failed due: " + e);
        }
    }
    
    private int GetLifeRefillDelay()
    {
        // The refill time is multiplied by the number of missing lives: 1800 with two lives
        // missing gives 3600.
        return RemoteConfig.Instance.LifeRefillTime * (Constants.kMaximumConstantLivesCount - GameData.Get().PlayerLives.LivesCount);
    }

    private bool IsAllowedTime(double delay)
    {
        var time = DateTime.Now.AddSeconds(delay);
        // The lower hour is allowed and the upper hour is not.
        return time.Hour >= Constants.kPushLowerHourLimit && time.Hour < Constants.kPushHigherHourLimit;
    }

    private double GetAllowedDeltaTime(double delay)
    {
        var now = DateTime.Now.AddSeconds(delay);
        // Before the window it adds lower - hour + 1 hours; with a lower limit of 9 and 06:xx,
        // that is 4 hours, giving 10:xx. At or after the upper limit it rolls over to the next
        // day; with 23:xx and a 24-hour day, that is 24 - 23 + 9 + 1 = 11 hours, again giving
        // 10:xx. Minutes are kept.
        var time = now.AddHours(now.Hour < Constants.kPushLowerHourLimit ? Constants.kPushLowerHourLimit - now.Hour + 1 : now.Hour >= Constants.kPushHigherHourLimit ? Constants.kHoursInDay - now.Hour + Constants.kPushLowerHourLimit + 1 : 0);

        return (time - now).TotalSeconds;
    }
}
