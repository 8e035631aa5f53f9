/*
 * Drives the level-failed screen: enabling it raises the player-lose event and stops all audio,
 * and its button handlers choose where to go next. Restart, home and level selection each store a
 * build index in sceneToLoad, start a fade-out and load that scene one second later through a
 * named Invoke. The rewarded-video path subscribes to the ad-completed and no-video events.
 * Whichever handler fires removes both subscriptions, then either grants coins or opens an alert
 * popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using UnityEngine.Events;
using UnityEngine.Analytics;

public class LevelFailedListener : MonoBehaviour
{
    private int sceneToLoad;
    [Header("On Rewarded Video Opening")]
    public string rewardDescription = string.Empty;
    public string videoFailed = "Sorry. Try againg later";

    public int coinsToAdd = 50;
    private void OnEnable()
    {
        EventManager.TriggerEvent(EventManager.instance.playerLoseEvent);
        AudioManager.instance.StopAllSounds();
    }

    public void RestartLevel()
    {

        // In survival mode a random level from levelStartIndex to the last unlocked level,
        // inclusive, becomes the build index to load; otherwise the active scene reloads.
        if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
        {
            int lastUnlockedLevel = HudManager.instance.GetTheLastUnlockedLevel();
            int levelNumber = UnityEngine.Random.Range(GameConstants.levelStartIndex, lastUnlockedLevel + 1);

            // Rerolls until the level differs from the current one, unless the range holds a
            // single level.
            while (levelNumber == GameConstants.currentLevel && lastUnlockedLevel > GameConstants.levelStartIndex)
            {
                levelNumber = UnityEngine.Random.Range(GameConstants.levelStartIndex, lastUnlockedLevel + 1);
            }
            GameConstants.currentLevel = levelNumber;
            GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)GameConstants.difficulties_Level[levelNumber];
            GameConstants.sceneNumber = levelNumber;
            sceneToLoad = levelNumber;
            HudManager.instance.ResetSurvival();
            GameConstants.isSaveUsed = false;
            FadeOut();
            Invoke("LoadScene", 1f);
        }
        else
        {
            FadeOut();
            int currScene = SceneManager.GetActiveScene().buildIndex;
            sceneToLoad = currScene;
            Invoke("LoadScene", 1f);
        }
    }
    public void Home()
    {
        FadeOut();
        // The build index just before levelStartIndex.
        sceneToLoad = GameConstants.levelStartIndex - 1;
        Invoke("LoadScene", 1f);
    }

    public void LevelSelection()
    {
        // Stores the level menu as the selected menu, then goes home the same way Home does.
        GameConstants.selectedMenu = GameConstants.MENU.LEVELMENU;
        Home();
    }

    public void WatchVideo()
    {
        AdConstants.isRewardedAd = true;

        EventManager.StartListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StartListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);
        UnityAdListener.instance.ShowRewardedVideoAd();
    }

    void ShowVideo()
    {
    }

    public void OnVideoCancelled()
    {
        ZUIManager pc = FindObjectOfType<ZUIManager>();
        pc.OpenPopup("PopUp", videoFailed, "Alert", false);
        StopListeningAds();
    }

    void OnVideoCompleted()
    {
        // Grants coinsToAdd, so 120 coins become 170 with the default of 50.
        GameConstants.SetCoins(GameConstants.GetCoins() + coinsToAdd, false);
        StopListeningAds();
    }

    /// <summary>
    /// Removing both handlers means one ad result is handled once, and the next WatchVideo starts
    /// with a single subscription to each event.
    /// </summary>
    void StopListeningAds()
    {
        EventManager.StopListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StopListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);
    }
    void FadeOut()
    {
        // Needs a FadeInOutManager in the scene.
        FadeInOutManager fi = FindObjectOfType<FadeInOutManager>();
        fi.FadeOut();
    }
    /// <summary>
    /// Called by name through Invoke, so renaming it stops every delayed load.
    /// </summary>
    void LoadScene()
    {
        SceneManager.LoadSceneAsync(sceneToLoad);
    }
}
