/*
 * Tracks a player's regular, bonus and unlimited lives, and stores them through the Json.NET
 * property names on its fields. Changes to the regular count pass through UpdateLives. UpdateLives
 * clamps the count, re-evaluates the refill countdown in SetRefillTimer, and then notifies
 * listeners and the stats panel, with Save on the shared game data usually following. A one-second
 * TimerManager listener, OnTimer, counts down both the unlimited-lives period and the refill
 * timer. The ad-based free life is gated by a cooldown in minutes from remote config, measured
 * against a UTC timestamp.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using Scorpion;

[Serializable]
public class LivesManager
{
    /// <summary>
    /// The JsonProperty names, not the field names, are the keys in saved data, so renaming a
    /// string breaks loading of existing saves.
    /// </summary>
    [JsonProperty("LivesCount")] int m_LivesCount;
    [JsonProperty("BonusLives")]	int m_BonusLivesCount;
    [JsonProperty("TempLivesCount")]	int m_TempLivesCount;
    [JsonProperty("MaxLivesCount")]	int m_MaxLivesCount;
    [JsonProperty("MaxBonusLivesCount")]	int m_MaxBonusLivesCount;

    [JsonProperty("GodmodeTimer")]	double m_UnlimitedLivesTimer;
    [JsonProperty("TempLivesTimer")]	double m_TempLivesTimer;
    [JsonProperty("LifeRefillTimer")]	double m_LifeRefillTimer;

    /// <summary>
    /// Remaining unlimited-lives time, set to 86400 by ResetUnlimitedLivesTimer and reduced by each
    /// OnTimer delta.
    /// </summary>
    [JsonProperty("TimeUnlimitedLivesLeft")]	double m_TimeUnlimitedLivesLeft;
    /// <summary>
    /// When never set, this is DateTime.MinValue, so the elapsed time is huge, the time left is
    /// negative and a free life is available.
    /// </summary>
    [JsonProperty("LastTimeFreeLifeForAdGot")]	DateTime m_lastTimeFreeLifeForAdGot;

    // Events

    [JsonIgnore]	Action<int, int> onLivesCountChanged;
    [JsonIgnore]	Action<bool> onUnlimLivesChanged;

    public LivesManager()
    {
        m_MaxLivesCount = Constants.kMaximumConstantLivesCount;
        m_MaxBonusLivesCount = Constants.kMaximumConstantBonusLivesCount;
        m_TempLivesCount = 0;
        // MaxLivesCount reads m_MaxLivesCount, so this must stay after that field is assigned.
        m_LivesCount = MaxLivesCount;
        m_BonusLivesCount = 0;
        m_UnlimitedLivesTimer = 0;

        m_TempLivesCount = 0;
        m_TempLivesTimer = 0;

        m_LifeRefillTimer = 0;

        m_TimeUnlimitedLivesLeft = 0;
    }

    /// <summary>
    /// The 0.001 threshold treats a tiny leftover from repeated double subtraction as expired.
    /// </summary>
    [JsonIgnore] public bool IsGotLives{ get { return m_TimeUnlimitedLivesLeft > 0.001f || m_LivesCount > 0; } }

    [JsonIgnore] public int LivesCount{ get { return m_LivesCount; } }
    [JsonIgnore] public int BonusLivesCount{ get { return m_BonusLivesCount; } }

    [JsonIgnore] public double LifeRefillTimer { get { return m_LifeRefillTimer; } }
    [JsonIgnore] public bool IsRefillingLife { get { return m_LifeRefillTimer > 0; } }

    [JsonIgnore] public int MaxLivesCount{ get { return GetLivesUpperLimit(); } }
    [JsonIgnore] public int MaxBonusLivesCount{ get { return m_MaxBonusLivesCount; } }
    [JsonIgnore] public int TempLivesCount{ get { return m_TempLivesCount; } }
    /// <summary>
    /// Example: a refill time of 1800 with 450 left gives 1 - 0.25 = 0.75; no running timer gives
    /// 1.
    /// </summary>
    [JsonIgnore] public float NormalizedRefill{ get { return 1 - (float)(m_LifeRefillTimer/GetRefillLifeTime()); } }


    [JsonIgnore] public bool CanGetFreeLife{ get { return CanGetFreeLifeMethod(TimeLeftToFreeLifeForAdGet); } }
    [JsonIgnore] public DateTime LastTimeFreeLifeForAdGot{ get { return m_lastTimeFreeLifeForAdGot; } }
    /// <summary>
    /// Example: with a 30-minute cooldown and an ad taken 10 minutes ago, 20 minutes remain; this
    /// goes negative once the cooldown has passed.
    /// </summary>
    [JsonIgnore] public TimeSpan TimeLeftToFreeLifeForAdGet{ get { return TimeSpan.FromMinutes(FreeLifeAdCooldown) - (DateTime.UtcNow - m_lastTimeFreeLifeForAdGot); } }
    [JsonIgnore] int FreeLifeAdCooldown{ get { return RemoteConfig.Instance.periodFreeLifeForAdMin; } }

    [JsonIgnore] public bool HasMaxLives{ get { return m_LivesCount >= m_MaxLivesCount; } }

    public bool CanGetFreeLifeMethod(TimeSpan timeLeft)
    {
        // Strictly negative, so exactly zero time left still returns false.
        if(timeLeft.TotalMinutes < 0) {return true;}
        else {return false;}
    }



    ~LivesManager()
    {
    }

    [JsonIgnore] public bool IsUserHasUnlimitedLives{ get { return m_TimeUnlimitedLivesLeft > 0.001f; } }

    public void UnlimitedLivesCountdown(double delta)
    {
        if(IsUserHasUnlimitedLives)
        {
            m_TimeUnlimitedLivesLeft -= delta;
            // The outer check means false is raised only on the tick that crosses the threshold.
            if(!IsUserHasUnlimitedLives && onUnlimLivesChanged != null)
                onUnlimLivesChanged(false);
        }
    }
    public void ResetUnlimitedLivesTimer()
    {
        // 24*60*60 = 86400.
        m_TimeUnlimitedLivesLeft = 24*60*60; // UNLIMITED LIVES TIME
        // Starts the timer listener so the unlimited period counts down.
        SetRefillTimer();
        if(StatsPanelView.Instance != null)
            StatsPanelView.Instance.UpdateLivesInfo();
        if(onUnlimLivesChanged != null)
            onUnlimLivesChanged(true);
    }

    [JsonIgnore] public double TimeUnlimitedLivesLeft{ get { return m_TimeUnlimitedLivesLeft; } }


    public static double GetRefillLifeTime() { return RemoteConfig.Instance.LifeRefillTime; }
    int GetLivesUpperLimit() { return m_MaxLivesCount; }
    public void RefillLife(int count = 1)
    {
        // At the maximum, this returns without notifying or saving. Otherwise, an overshoot is
        // clamped by UpdateLives, e.g. 4 of 5 plus 3 gives 7, stored as 5.
        if(m_LivesCount == MaxLivesCount)
            return;
        m_LivesCount += count;
        UpdateLives();
        Save();
    }
    public void SpendLife(int count = 1)
    {
        // No life is spent while unlimited or at zero. A bonus life is used first and drops by one
        // whatever count is.
        if(IsUserHasUnlimitedLives || m_LivesCount == 0)
            return;

        if(m_BonusLivesCount > 0)
            m_BonusLivesCount--;
        else
        {
            m_LivesCount -= count;
            UpdateLives();
        }
        // Runs after both bonus and regular spends.
        InputManager.Instance.ReleaseGameMoves();
        Save();

    }
    public void AddBonusLives()
    {

        // Fills regular lives first, and the rest of the bonus allowance becomes bonus lives.
        // Example with maxima 5/3, 4 lives and 0 bonus: 1 refill, then +2 bonus; with 0 lives,
        // needCommon 5 > 3, so only 3 are refilled.
        int needMoreBonusLives = m_MaxBonusLivesCount - BonusLivesCount;

        int needMoreCommonLives = m_MaxLivesCount - m_LivesCount;
        if (needMoreCommonLives > needMoreBonusLives) { RefillLife(needMoreBonusLives); return; }
        else if (needMoreCommonLives > 0) { RefillLife(needMoreCommonLives); }
        m_BonusLivesCount += needMoreBonusLives - needMoreCommonLives;
        Save();
    }
    public void SetRefillTimer()
    {
        // While unlimited, the listener is kept even at full lives so the unlimited countdown
        // keeps ticking.
        if(IsUserHasUnlimitedLives)
        {
            if(m_LivesCount < MaxLivesCount)
                m_LifeRefillTimer = GetRefillLifeTime();
            TimerManager.Instance.AddListener(1f, OnTimer);
        }
        else
        {
            if(m_LivesCount == MaxLivesCount)
            {
                TimerManager.Instance.RemoveListener(OnTimer);
                m_LifeRefillTimer = 0;
                return;
            }

            // A running countdown is resumed rather than restarted, so partial progress is kept.
            if(m_LifeRefillTimer > 0)
            {
                TimerManager.Instance.AddListener(1f, OnTimer);
                return;
            }

            if(m_LivesCount < MaxLivesCount)
            {
                m_LifeRefillTimer = GetRefillLifeTime();
                TimerManager.Instance.AddListener(1f, OnTimer);
            }
            else
            {
                m_LifeRefillTimer = 0;
                TimerManager.Instance.RemoveListener(OnTimer);
                return;
            }

        }

    }
    public void UpdateLives()
    {
        if(m_LivesCount > MaxLivesCount)
        {
            m_LivesCount = MaxLivesCount;
        }
        else if (m_LivesCount < 0)
        {
            m_LivesCount = 0;
        }
        SetRefillTimer();
        if (onLivesCountChanged != null)
            onLivesCountChanged(m_LivesCount, m_MaxLivesCount);

        if(StatsPanelView.Instance != null)
            StatsPanelView.Instance.UpdateLivesInfo();
    }


    public void Save()
    {
        GameData.Get().Save();
    }
    /// <summary>
    /// When the refill timer reaches zero, RefillLife leads to UpdateLives and SetRefillTimer,
    /// which starts a fresh countdown if lives are still below the maximum.
    /// </summary>
    void OnTimer(float delta)
    {
        UnlimitedLivesCountdown(delta);

        if(!IsRefillingLife)
            return;

        m_LifeRefillTimer -= delta;
        if(m_LifeRefillTimer <= 0)
        {
            RefillLife();
        }
    }

    public void GiveFreeLifeForAd()
    {
        // The time is stamped before RefillLife so that the Save inside it can include the new
        // time.
        m_lastTimeFreeLifeForAdGot = DateTime.UtcNow;
        RefillLife();
    }

    /// <summary>
    /// Listeners receive the current count, then the maximum.
    /// </summary>
    public void AddOnLivesCountChangedListener(Action<int, int> onLivesCountChangedListener){onLivesCountChanged += onLivesCountChangedListener;}
    public void RemoveOnLivesCountChangedListener(Action<int, int> onLifeCountChangedListener){onLivesCountChanged -= onLifeCountChangedListener;}

    public void AddOnUnlimLivesChanged(Action<bool> onUnlimLivesChangedCallback) { onUnlimLivesChanged += onUnlimLivesChangedCallback; }
    public void RemoveOnUnlimLivesChanged(Action<bool> onUnlimLivesChangedCallback) { onUnlimLivesChanged -= onUnlimLivesChangedCallback; }
}
