/// <summary>
/// Ad placements and the state of the ad being shown. The no-ads key is a storage key, like those
/// in GameConstants.
/// </summary>
public static class AdConstants
{
    // Set by every WatchVideo, so the ad result is taken as a reward.
    public static bool isRewardedAd;

    public static string rewardedVideoPlacement = "rewardedVideo";
    public static string videoPlacement = "video";

    public static string noAdsString = "NoAds";
}
