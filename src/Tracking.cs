/*
 * A static analytics front whose methods record nothing. works starts false and this class only
 * ever sets it to false, so each guarded method returns early, and StartTraking and TrackError
 * return at once. Instance creates one object on first read and reuses it afterward.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tracking
{
    public static Tracking Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Tracking();
            }

            return instance;
        }
    }

    private static Tracking instance = null;

    private static bool works = false;

    public static void StartTraking()
    {
        return;
    }

    public static void StopTracking()
    {
        works = false;
    }

    public static void StartTimedEvent(string eventName)
    {
        if (!works)
        {
            return;
        }
    }

    public static void FinishTimedEvent(string eventName)
    {
        if (!works)
        {
            return;
        }
    }

    public static void TrackGameFinish(bool won, string prefix = "")
    {
        if (!works)
        {
            return;
        }
    }

    public static void TrackEvent(string eventName, Dictionary<string, string> dict = null)
    {
        if(!works)
        {
            return;
        }
    }

    public static void TrackEventOneParam(string eventName, string param, string paramVal)
    {
        if(!works)
        {
            return;
        }
    }

    public static void TrackError(string errorName, string errorDesc)
    {
        return;
    }
}
