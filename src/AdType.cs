/// <summary>
/// Interstitial has value 0 and RewardedVideo has value 1.
/// </summary>
public enum AdType
{
    Interstitial,
    RewardedVideo
}
