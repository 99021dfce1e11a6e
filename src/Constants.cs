/// <summary>
/// Holds shared game tuning values as compile-time constants and static readonly arrays: preference
/// keys, life counts and timers, star indices, push-notification windows and hours, booster prices,
/// bonus-carrot score bounds and a scene enum. Other code reads them directly. Being readonly, the
/// arrays keep fixed references, but their elements can still be changed at run time.
/// </summary>
public static class Constants
{
    public const string kMusicStateKey = "MusicState";
    public const string kSoundStateKey = "SoundState";
	public const string kTutorStateKey = "TutorialState";

	public const float kDefaultPopupPopupPosition = 2000;

    public const int kMaximumConstantLivesCount = 5;
    public const int kMaximumConstantBonusLivesCount = 3;
    public const int kMaximumTemporaryLivesCount = 2;
    /// <summary>
    /// 20 * 60.0 evaluates to 1200.0, written as minutes times sixty like the hour-based values
    /// below.
    /// </summary>
    public const double kDefaultLifeRefillTime = 20 * 60.0;
    public const double kDefaultTempLifeDuration = 24 * 60 * 60.0;
    public const double kDefaultUnlimitedLivesDuration = 24 * 60 * 60.0;
    public const double kMaximumCarrots = 999999;
    /// <summary>
    /// 5 permanent plus 2 temporary gives a cap of 7.
    /// </summary>
    public const int kMaximumOverallLivesCount = kMaximumConstantLivesCount + kMaximumTemporaryLivesCount;

    public const int kOneStarIndex = 0;
    public const int kTwoStarIndex = 1;
    public const int kThreeStarIndex = 2;

    public const float kExtraMoveScoreDecreaseRatio = 0.05f;

    /// <summary>
    /// The entries equal k3HoursSeconds, k6HoursSeconds and k12HoursSeconds: 10800, 21600 and
    /// 43200.
    /// </summary>
    public static readonly int[] kPushUnlimLivesTimeLeft = new int[]
    {
        3 * 60 * 60, 6 * 60 * 60, 12 * 60 * 60
    };

    public static readonly int[] kComeBackDays = new int[]
    {
        1, 2, 3, 7, 14
    };

    /// <summary>
    /// Evaluates to 90 and 240.
    /// </summary>
    public static readonly int[] kComeBackMinutes = new int[]
    {
        1 * 90, 4 * 60
    };

    public const float kRefillStep = 1;
    public const float kRefillSavePeriod = 5;

    public const int kLastCalculatedWinBonusStep = 10;

    // IAP bonuses
    public const int kBonusCarrotsCount = 1;

    public const int kExtraMovesCount = 5;

    public const int kFountainChance = 30;

    public enum SceneNames
    {
        /// <summary>
        /// Each member has an explicit value, so reordering the members does not change their
        /// numbers.
        /// </summary>
        Start = 0,
        MapScene = 1,
        InGame = 2
    }

    public const int kPushLowerHourLimit = 8;
    public const int kPushHigherHourLimit = 20;

    public const int kHoursInDay = 24;

	public const int kUndoBoosterPrice = 1;
	public const int kDemolisherBoosterPrice = 1;
	public const int kChameleonBoosterPrice = 1;

    public const float kSplashSeconds = 2.0f;

    public const int kRateUsLevel = 20;

    public const int k3HoursSeconds = 60 * 60 * 3;
    public const int k6HoursSeconds = 60 * 60 * 6;
    public const int k12HoursSeconds = 60 * 60 * 12;

    public const int kFirstBonusCarrotScore = 100;
    /// <summary>
    /// 100 * 32768 = 3,276,800, which is kFirstBonusCarrotScore doubled fifteen times.
    /// </summary>
    public const int kLastBonusCarrotScore = 100 * 32768;
    public const int kNoBonusCarrotScore = -1;

    public const int kUndoMinLevel = 3;

    public const int kFreeLifeAdPeriodMin = 10;

	/// <summary>
	/// 0.5625 is exactly 9 divided by 16.
	/// </summary>
	public const float kAspectRatio_9_16 = 0.5625f;


	public const float kTilesSpeedMultiplier = 10.0f;

    public const string kSavesFileName = "elemSaveFile.ele";

    public const int kFirstLaunch = 2;
}
