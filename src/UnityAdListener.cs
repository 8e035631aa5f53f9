using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows video ads and reports a rewarded video's result through EventManager. Kept across scenes
/// like AudioManager; later copies destroy themselves.
/// </summary>
public class UnityAdListener : MonoBehaviour
{
    public static UnityAdListener instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ShowRewardedVideoAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = OnRewardedVideoResult;
        Advertisement.Show(AdConstants.rewardedVideoPlacement, options);
    }

    /// <summary>
    /// A plain video with no reward (More games). Buying no ads stops these.
    /// </summary>
    public void ShowVideoAd()
    {
        if (GameConstants.isItemUnlocked(AdConstants.noAdsString))
        {
            return;
        }
        AdConstants.isRewardedAd = false;
        Advertisement.Show(AdConstants.videoPlacement, new ShowOptions());
    }

    void OnRewardedVideoResult(ShowResult result)
    {
        // Only a video watched to its end gives the reward; skipped or failed ones tell the
        // listeners there was no video.
        if (result == ShowResult.Finished && AdConstants.isRewardedAd)
        {
            EventManager.TriggerEvent(EventManager.instance.OnRewardedAd_Completed);
        }
        else
        {
            EventManager.TriggerEvent(EventManager.instance.OnRewardedAd_NoVideo);
        }
        AdConstants.isRewardedAd = false;
    }
}
