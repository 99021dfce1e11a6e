using System;
using System.Collections.Generic;
using System.IO;
using DarkTonic.MasterAudio;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's progress, settings and purchases, saved as JSON in Constants.kSavesFileName under
/// Application.persistentDataPath. Public fields and [JsonProperty] members are the save keys.
/// </summary>
public class GameData
{
    private const int kStartCarrots = 3;

    private static GameData instance;
    private static string instancePath;

    public static int CurrentLevelId { get; set; }
    public static int CurrentWorldId { get; set; }
    public static bool TryThemeMode { get; set; }

    public int launches;
    public DateTime firstLaunchDate = DateTime.Now;
    public LivesManager PlayerLives = new LivesManager();

    public int lastUnlockLevelId;
    public int lastOpenedLevelId;
    public int totalPlayedTime;
    [JsonProperty] private Dictionary<int, LevelStat> levelStats = new Dictionary<int, LevelStat>();

    [JsonProperty] public double Carrots { get; private set; } = kStartCarrots;
    public int ExtraMovesBank;
    public int boostersBoughtCnt;
    /// <summary>
    /// Sum of the scores of every win; each time it reaches bonusCarrotScore a carrot is given.
    /// </summary>
    [JsonProperty] private int winBonus;
    [JsonProperty] private int bonusCarrotScore = Constants.kFirstBonusCarrotScore;
    /// <summary>
    /// Levels that already gave their three-star carrot.
    /// </summary>
    [JsonProperty] private List<int> carrotLevels = new List<int>();
    /// <summary>
    /// A win not yet counted in the win bonus. The results popup sets itself up again each time a
    /// popup over it closes, and the win must count once.
    /// </summary>
    private bool winBonusPending;

    // Sound settings: 0 is on.
    public int musicEnabled;
    public int sfxEnabled;
    public bool disabledAds;
    public bool pushRegistered;
    public int LastLocalNotificationId;
    public int levelsVersion;
    public bool firstTimeFBBonusReceived;
    public FBUserProfile lastUserFbProfile;

    /// <summary>
    /// Completed tutorial steps; Finished among them means the tutorial is passed.
    /// </summary>
    public List<TutorialStep> tutorialSteps = new List<TutorialStep>();
    public Dictionary<EBoosterType, bool> UnlockedBoosters = new Dictionary<EBoosterType, bool>();
    public Dictionary<EnemyType, bool> TutorialUsedEnemies = new Dictionary<EnemyType, bool>();
    public Dictionary<MapLineEffectors, bool> TutorialUsedEffectors = new Dictionary<MapLineEffectors, bool>();

    public event Action OnDisabledAd;

    private GameDataRes worldsConfig;
    private GameMap currentMap;
    private int currentMapId;
    private bool livesTimerResumed;

    [JsonIgnore] public bool IsScoreCarrotEarned { get; private set; }
    [JsonIgnore] public bool IsTutorialPassed { get { return tutorialSteps.Contains(TutorialStep.Finished); } }
    [JsonIgnore] public int levelsCleared { get { return levelStats.Count; } }

    /// <summary>
    /// The no-ads purchase; turning it on raises OnDisabledAd.
    /// </summary>
    [JsonIgnore]
    public bool isNoAds
    {
        get { return disabledAds; }
        set
        {
            disabledAds = value;
            if (value && OnDisabledAd != null)
                OnDisabledAd();
        }
    }

    private static string SavePath { get { return Path.Combine(Application.persistentDataPath, Constants.kSavesFileName); } }

    /// <summary>
    /// The first call of a run (or after the save folder changed) loads the save or starts a new
    /// one, counts the launch and applies the sound settings. The lives refill timer resumes once
    /// RemoteConfig, which gives the refill time, is up.
    /// </summary>
    public static GameData Get()
    {
        string path = SavePath;
        if (instance == null || instancePath != path)
        {
            instancePath = path;
            instance = Load(path) ?? new GameData();
            instance.launches++;
            instance.ApplyAudio();
            instance.Save();
        }
        if (!instance.livesTimerResumed && RemoteConfig.Instance != null)
        {
            instance.livesTimerResumed = true;
            instance.PlayerLives.SetRefillTimer();
        }
        return instance;
    }

    private static GameData Load(string path)
    {
        if (!File.Exists(path))
            return null;
        try
        {
            return JsonConvert.DeserializeObject<GameData>(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            Debug.LogError("Save file unreadable, starting a new one: " + e.Message);
            return null;
        }
    }

    public void Save()
    {
        File.WriteAllText(SavePath, JsonConvert.SerializeObject(this));
    }

    /// <summary>
    /// Clears the level progress and the tutorial; lives, carrots, purchases and settings stay.
    /// The caller saves.
    /// </summary>
    public static void Reset()
    {
        GameData data = Get();
        data.levelStats.Clear();
        data.carrotLevels.Clear();
        data.tutorialSteps.Clear();
        data.UnlockedBoosters.Clear();
        data.TutorialUsedEnemies.Clear();
        data.TutorialUsedEffectors.Clear();
        data.lastUnlockLevelId = 0;
        data.lastOpenedLevelId = 0;
        data.totalPlayedTime = 0;
        data.winBonus = 0;
        data.bonusCarrotScore = Constants.kFirstBonusCarrotScore;
        CurrentLevelId = 0;
    }

    // ---------------------------------------------------------------------------------------------
    // Levels

    /// <summary>
    /// A level downloaded by RemoteLevelsConfig, else the built-in one; null past the last level.
    /// </summary>
    public GameMap GetLevelMap(int levelId)
    {
        GameMap map = RemoteLevelsConfig.Instance != null ? RemoteLevelsConfig.Instance.GetLevel(levelId) : null;
        if (map != null)
            return map;
        List<TextAsset> maps = GetWorldsConfig().worlds[CurrentWorldId].maps;
        return levelId >= 0 && levelId < maps.Count ? JsonConvert.DeserializeObject<GameMap>(maps[levelId].text) : null;
    }

    /// <summary>
    /// The map of CurrentLevelId, kept until the level changes; reload gives a fresh copy.
    /// </summary>
    public GameMap GetCurrentMap(bool reload = false)
    {
        if (reload || currentMap == null || currentMapId != CurrentLevelId)
        {
            currentMap = GetLevelMap(CurrentLevelId);
            currentMapId = CurrentLevelId;
        }
        return currentMap;
    }

    /// <summary>
    /// A registered "GameDataRes" asset, else one world of the files Assets/Levels/level_001.json,
    /// level_002.json... up to the first missing number.
    /// </summary>
    public GameDataRes GetWorldsConfig()
    {
        if (worldsConfig == null)
            worldsConfig = Resources.Load("GameDataRes") as GameDataRes;
        if (worldsConfig == null)
        {
            var world = new WorldOfMaps { name = "World 1", maps = new List<TextAsset>() };
            TextAsset level;
            while ((level = Resources.Load("Levels/level_" + (world.maps.Count + 1).ToString("D3")) as TextAsset) != null)
                world.maps.Add(level);
            worldsConfig = new GameDataRes { name = "Levels", worlds = new List<WorldOfMaps> { world } };
        }
        return worldsConfig;
    }

    // ---------------------------------------------------------------------------------------------
    // Progress

    public void UnlockLevel(int worldId, int levelId, bool save)
    {
        lastUnlockLevelId = Math.Max(lastUnlockLevelId, levelId);
        if (save)
            Save();
    }

    /// <summary>
    /// Null for a level never passed.
    /// </summary>
    public LevelStat GetLevelStat(int levelId)
    {
        LevelStat stat;
        return levelStats.TryGetValue(levelId, out stat) ? stat : null;
    }

    private LevelStat GetOrAddLevelStat(int levelId)
    {
        LevelStat stat = GetLevelStat(levelId);
        if (stat == null)
            levelStats[levelId] = stat = new LevelStat();
        return stat;
    }

    /// <summary>
    /// Records a win: best stars and score, and unlocks the next level. True when the level had no
    /// stat or the score beats the best. Best moves are left to SetLevelStats, so that the caller
    /// can compare this game's moves with the previous best.
    /// </summary>
    public bool SetLevelPassedStat(int levelId, int stars, int score, int moves, bool save)
    {
        LevelStat stat = GetLevelStat(levelId);
        bool isNewBest = stat == null || score > stat.BestScore;
        stat = GetOrAddLevelStat(levelId);
        stat.BestStars = Math.Max(stat.BestStars, stars);
        stat.BestScore = Math.Max(stat.BestScore, score);
        UnlockLevel(CurrentWorldId, levelId + 1, false);
        winBonusPending = true;
        if (save)
            Save();
        return isNewBest;
    }

    /// <summary>
    /// Keeps the fewest moves of the level and adds the game's seconds to totalPlayedTime.
    /// </summary>
    public void SetLevelStats(int worldId, int levelId, int moves, int time, bool save = true)
    {
        LevelStat stat = GetOrAddLevelStat(levelId);
        if (stat.BestMoves == 0 || moves < stat.BestMoves)
            stat.BestMoves = moves;
        totalPlayedTime += time;
        if (save)
            Save();
    }

    /// <summary>
    /// Stars of the current map for the moves made.
    /// </summary>
    public int GetLevelStars()
    {
        return GetCurrentMap().StarsEarned(GameGrid.Instance.MovesSinceStart);
    }

    /// <summary>
    /// 100 a star and 10 a move left; each extra move bought takes kExtraMoveScoreDecreaseRatio
    /// off. For example 3 stars with 8 moves left give 380, or 285 with 5 moves bought.
    /// </summary>
    public int GetLevelScore()
    {
        GameMap map = GetCurrentMap();
        int movesLeft = Math.Max(0, map.MovesLimit + ExtraMovesBank - GameGrid.Instance.MovesSinceStart);
        double ratio = Math.Max(0.0, 1.0 - ExtraMovesBank * Constants.kExtraMoveScoreDecreaseRatio);
        return (int)Math.Round((GetLevelStars() * 100 + movesLeft * 10) * ratio);
    }

    /// <summary>
    /// Adds the won level's score to the win bonus, once a win; reaching the bonus-carrot score earns
    /// a carrot.
    /// </summary>
    public void UpdateWinBonus()
    {
        if (!winBonusPending)
            return;
        winBonus += GetLevelScore();
        IsScoreCarrotEarned = bonusCarrotScore != Constants.kNoBonusCarrotScore && winBonus >= bonusCarrotScore;
    }

    /// <summary>
    /// A level gives a carrot the first time it is won with three stars.
    /// </summary>
    public bool IsCarrotEarned(int levelId)
    {
        return GetLevelStars() == Constants.kThreeStarIndex + 1 && !carrotLevels.Contains(levelId);
    }

    /// <summary>
    /// Gives the current level's carrot and the score carrot when earned. The bonus-carrot score
    /// then doubles, and after kLastBonusCarrotScore no more are given. Once a win.
    /// </summary>
    public void TryToGiveBonusCarrot()
    {
        if (!winBonusPending)
            return;
        winBonusPending = false;
        int count = 0;
        if (IsCarrotEarned(CurrentLevelId))
        {
            carrotLevels.Add(CurrentLevelId);
            count += Constants.kBonusCarrotsCount;
        }
        if (IsScoreCarrotEarned)
        {
            bonusCarrotScore = bonusCarrotScore >= Constants.kLastBonusCarrotScore ? Constants.kNoBonusCarrotScore : bonusCarrotScore * 2;
            count += Constants.kBonusCarrotsCount;
        }
        ReceiveCarrots(count);
    }

    // ---------------------------------------------------------------------------------------------
    // Carrots and settings

    public void ReceiveCarrots(int count)
    {
        Carrots = Math.Min(Carrots + count, Constants.kMaximumCarrots);
        OnCarrotsChanged();
    }

    public void SpendCarrots(int count)
    {
        Carrots = Math.Max(0, Carrots - count);
        OnCarrotsChanged();
    }

    private void OnCarrotsChanged()
    {
        Save();
        if (StatsPanelView.Instance != null)
            StatsPanelView.Instance.UpdateCarrotsInfo();
    }

    public void SetMusicEnabled(bool value)
    {
        musicEnabled = value ? 0 : 1;
        ApplyAudio();
        Save();
    }

    public void SetSFXEnabled(bool value)
    {
        sfxEnabled = value ? 0 : 1;
        ApplyAudio();
        Save();
    }

    private void ApplyAudio()
    {
        MasterAudio.PlaylistsMuted = musicEnabled != 0;
        MasterAudio.MixerMuted = sfxEnabled != 0;
    }

    // ---------------------------------------------------------------------------------------------
    // Tutorial

    public bool HasUnlockedBooster(EBoosterType type)
    {
        bool unlocked;
        return UnlockedBoosters.TryGetValue(type, out unlocked) && unlocked;
    }

    public bool HasTutorialUsedEnemy(EnemyType type)
    {
        bool used;
        return TutorialUsedEnemies.TryGetValue(type, out used) && used;
    }

    public bool HasTutorialUsedEffector(MapLineEffectors effector)
    {
        bool used;
        return TutorialUsedEffectors.TryGetValue(effector, out used) && used;
    }
}
