/*
 * Second-chance screen after a level fails. A fill bar follows animateCurve, and once it is full
 * it calls HudManager.LevelFailed a single time. WatchVideo stops the fill, subscribes to the
 * rewarded-ad completed and no-video events, and requests a rewarded ad. Completion saves the
 * player through HudManager. No video shows a popup and then calls LevelFailed. Both paths
 * unsubscribe.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SaveMenuListener : MonoBehaviour
{
    [Header("On Rewarded Video Opening")]
    public string rewardDescription = string.Empty;

    public Image fillArea;
    float t;
    bool openedAnotherMenu;
    bool isWatchVideoClicked;
    public AnimationCurve animateCurve;
    public string videoFailed = "Sorry. Try againg later";
    public float speed = 0.33f;

    private void OnEnable()
    {
        // Each time the screen shows, the fill restarts from empty.
        fillArea.fillAmount = 0f;
        t = 0;
    }

    private void Update()
    {
        if (!isWatchVideoClicked)
        {
            t += Time.deltaTime;
            // The curve is evaluated at elapsed seconds. Lerp clamps to 0..1, so the fill is full
            // only once the curve reaches 1.
            fillArea.fillAmount = Mathf.Lerp(0f, 1f, animateCurve.Evaluate(t));

            // openedAnotherMenu keeps LevelFailed to one call per component.
            if (fillArea.fillAmount == 1f && !openedAnotherMenu)
            {
                HudManager.instance.LevelFailed();
                openedAnotherMenu = true; ;
            }
        }
    }

    public void WatchVideo()
    {
        // Ignores repeated taps while an ad is pending.
        if (isWatchVideoClicked) return;

        isWatchVideoClicked = true;

        AdConstants.isRewardedAd = true;
        // Subscribes before showing the ad so neither result event is missed.
        EventManager.StartListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StartListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);

        UnityAdListener.instance.ShowRewardedVideoAd();
    }

    void ShowVideo()
    {
    }

    public void OnVideoCancelled()
    {
        // Clearing the flag lets the fill run again behind the popup.
        isWatchVideoClicked = false;

        ZUIManager zui = FindObjectOfType<ZUIManager>();
        zui.OpenPopup("PopUp", videoFailed, "Alert", false);
            
        StopListeningAds();
    }

    void OnVideoCompleted()
    {
        // As on a cancelled video, the screen runs its fill and takes a tap again when next shown.
        isWatchVideoClicked = false;
        HudManager.instance.SavedByVideo();
        // One video saves once; a later video on the failed menu must not save again.
        EventManager.StopListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StopListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);
    }

    void StopListeningAds()
    {
        // LevelFailed runs here, so a missing video ends the level as failed.
        HudManager.instance.LevelFailed();
        EventManager.StopListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StopListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);
    }
}
