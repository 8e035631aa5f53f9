/*
 * Fills the level-complete screen. On enable it works out the coin or golden punch reward and the
 * stars. Its buttons then collect the reward, double it through a rewarded video, or fade out and
 * load another scene. Default levels pay coins from a 1..3 star score, while survival pays by
 * levels completed in the run. CollectCoins disables the other buttons until CoinCollectedEndEvent
 * arrives, and the ad callbacks added in WatchVideo are removed once either result comes in.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelCompleteListener : MonoBehaviour
{

    public Color disabledStarColor;

    public StarWonController _starsController;



    public TextMeshProUGUI coinsEarnedText;

    public GameObject collectButton;

    public GameObject doubleUpButton;

    [Space(7)]
    [Header("Disable on Collecting Coins")]
    public Button addPunchButton;

    public Button[] deactivateonCoins;

    /// <summary>
    /// Star score for the default reward, clamped to 1..3 on each enable.
    /// </summary>
    private int starsCollected;

    private int level;

    private int coins;

    [Space(7)]
    [Header("For Survival Mode")]
    public Image coinImage;

    public Sprite coinSprite;

    public Sprite goldenPunchSprite;

    [Space(4)]
    public GameObject survivedLevelBG;

    public TextMeshProUGUI levelsCompletedText;

    private int survivalReward;

    private int sceneToLoad;

    private int currCoins;

    private int prevCoins;

    private Coroutine coinsText_Coroutine;

    private bool doubleupClicked;

    [Space(7)]
    [Header("On Rewarded Video Opening")]
    public string rewardDescription = string.Empty;

    public string videoFailed = "Sorry. Try again later.";

    /// <summary>
    /// False when the survival reward is golden punches; CollectCoins then pays into that store
    /// instead of coins.
    /// </summary>
    private bool isCoins = true;

    [Space(7)]
    [Header("Type Writer effect")]
    public float typeWriterSpeed = 0.125f;

    private void OnEnable()
    {
        AudioManager.instance.StopAllSounds();
        survivedLevelBG.SetActive(false);
        if (GameConstants.levelMode == GameConstants.LEVELMODE.DEFAULT)
        {
            // Adds the global star count and clamps the sum to 1..3 before bonuses.
            starsCollected += GameConstants.starsCollected;
            starsCollected = Mathf.Clamp(starsCollected, 1, 3);
            // Rounds (1 + difficulty) × 0.3: difficulty 0 gives 0, while 1 and 2 give 1.
            int difficultyBonus = Mathf.RoundToInt((1 + (int)GameConstants.levelDifficulty) * 0.3f);
            int enemiesBonus = 0;
            if (GameConstants.gameMode == GameConstants.GAMEMODE.DEFAULT)
            {
                // Outside the tutorial, each enemy beyond two adds a star; a level with two
                // enemies adds nothing.
                enemiesBonus = GameConstants.levelEnemies[GameConstants.currentLevel - 1] - 2;
            }
            int starsWithBonuses = starsCollected + difficultyBonus + enemiesBonus;
            // The result with its bonuses is clamped again to 1..3; it is saved only when it beats
            // the stored value.
            starsCollected = Mathf.Clamp(starsWithBonuses, 1, 3);
            if (GameConstants.LoadStars(GameConstants.currentLevel - 1) < starsWithBonuses)
            {
                level = GameConstants.currentLevel - 1;
                GameConstants.SaveStars(level, starsCollected);
            }
            // Coins follow this result's stars: 1 star gives 40, 2 give 70, 3 give 100.
            coins = 40 + (starsCollected - 1) * 30;
            coinsEarnedText.text = coins.ToString();
        }
        else
        {
            levelsCompletedText.text = string.Empty + GameConstants.survivalLevelsCompleted;
            // The reward tier is levels completed divided by 5: 0–4 levels give tier 0 and 5–9
            // give tier 1, both paid in coins. From 10 levels (tier 2) the reward is golden
            // punches. The tier indexes SurvivalReward.
            survivalReward = GameConstants.survivalLevelsCompleted / 5;
            if (survivalReward < 2)
            {
                coinImage.sprite = coinSprite;
                isCoins = true;
            }
            else
            {
                coinImage.sprite = goldenPunchSprite;
                isCoins = false;
            }
            coins = GameConstants.SurvivalReward[survivalReward];
            coinsEarnedText.text = coins.ToString();
        }
    }

    /// <summary>
    /// Default levels show the saved best stars for this level rather than this result. Survival
    /// shows the reward tier capped at 3.
    /// </summary>
    public void OnShowCompleted()
    {
        if (GameConstants.levelMode == GameConstants.LEVELMODE.DEFAULT)
        {
            level = GameConstants.currentLevel - 1;
            int stars = GameConstants.LoadStars(level);
            _starsController.ShowStars(stars);
        }
        else if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
        {
            int stars = Mathf.Clamp(survivalReward, 0, 3);
            _starsController.ShowStars(stars);
        }
    }

    public void RestartLevel() //Even for the survival mode
    {
        FadeInOutManager fadeInOutManager = FindObjectOfType<FadeInOutManager>();
        if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
        {
            //NEXT LEVEL
            int theLastUnlockedLevel = HudManager.instance.GetTheLastUnlockedLevel();
            // Picks a random unlocked level as HudManager.NextLevel does, rerolling while it
            // equals the current one and more than one level is in range. The run is reset only if
            // HudManager marked it ended.
            int level = Random.Range(GameConstants.levelStartIndex, theLastUnlockedLevel + 1);
            while (level == GameConstants.currentLevel && theLastUnlockedLevel > GameConstants.levelStartIndex)
            {
                level = Random.Range(GameConstants.levelStartIndex, theLastUnlockedLevel + 1);
            }
            GameConstants.currentLevel = level;
            GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)GameConstants.difficulties_Level[level];
            GameConstants.sceneNumber = level;
            sceneToLoad = level;
            HudManager.instance.ResetSurvival();
            GameConstants.isSaveUsed = false;
            fadeInOutManager.FadeOut();
            Invoke("LoadScene", 1f);
        } else {
            fadeInOutManager.FadeOut();
            int buildIndex = SceneManager.GetActiveScene().buildIndex;
            sceneToLoad = buildIndex;
            Invoke("LoadScene", 1f);
        }
    }

    public void Home()
    {
        FadeInOutManager fadeInOutManager = FindObjectOfType<FadeInOutManager>();
        fadeInOutManager.FadeOut();
        // The scene just before levelStartIndex loads as home, 1 s after the fade.
        sceneToLoad = GameConstants.levelStartIndex - 1;
        Invoke("LoadScene", 1f);
    }

    public void LevelSelection()
    {
        // The flag makes the home scene open its level menu.
        GameConstants.selectedMenu = GameConstants.MENU.LEVELMENU;
        Home();
    }

    public void CollectCoins()
    {
        // Other buttons stay disabled until the coin animation ends; the handler then unsubscribes
        // itself.
        EventManager.StartListening(EventManager.instance.CoinCollectedEndEvent, EnablePlus_OnCollectedCoins);
        addPunchButton.interactable = false;
        for (int i = 0; i < deactivateonCoins.Length; i++)
        {
            deactivateonCoins[i].interactable = false;
        }
        if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
        {
            // Survival collects once: collect is disabled and no double-up is offered. Coins go to
            // the balance with the counting text, and golden punches go to their own store without
            // it.
            collectButton.GetComponent<Button>().interactable = false;
            doubleUpButton.SetActive(false);
            survivedLevelBG.SetActive(true);
            if (isCoins)
            {
                GameConstants.SetCoins(GameConstants.GetCoins() + coins, false);
                HeaderMenuListener.instance.GetComponent<CoinCollectFx>().PlayCoinsAnimation(coins);
                PlayCoinsText();
            }
            else
            {
                GameConstants.AddGoldenPunches(coins);
                HeaderMenuListener.instance.GetComponent<CoinCollectFx>().PlayCoinsAnimation(coins);
            }
        }
        else
        {
            // In default levels the first collect swaps to the double-up button; once doubling was
            // chosen, the collect button just hides. Coins are added on every call.
            if (!doubleupClicked)
            {
                OnCoinsCollected();
            }
            else
            {
                collectButton.SetActive(false);
            }
            GameConstants.SetCoins(GameConstants.GetCoins() + coins, false);
            HeaderMenuListener.instance.GetComponent<CoinCollectFx>().PlayCoinsAnimation(coins);
            PlayCoinsText();
        }
    }

    private void PlayCoinsText()
    {
        // Stops a countdown still running, so only one updates the text.
        if (coinsText_Coroutine != null)
        {
            StopCoroutine(coinsText_Coroutine);
        }
        coinsText_Coroutine = StartCoroutine(PlayText());
    }

    private void EnablePlus_OnCollectedCoins()
    {
        addPunchButton.interactable = true;
        for (int i = 0; i < deactivateonCoins.Length; i++)
        {
            deactivateonCoins[i].interactable = true;
        }
        EventManager.StopListening(EventManager.instance.CoinCollectedEndEvent, EnablePlus_OnCollectedCoins);
    }

    private void LoadScene()
    {
        SceneManager.LoadSceneAsync(sceneToLoad);
    }

    private IEnumerator PlayText()
    {
        // Counts the shown amount down from coins to zero, one step per typeWriterSpeed: 40 coins
        // at 0.125 s take 5 s. With zero coins nothing runs.
        prevCoins = coins;
        currCoins = 0;
        int lengthTxt = currCoins - prevCoins;
        if (prevCoins > currCoins)
        {
            int i = 0;
            while (i > lengthTxt)
            {
                prevCoins--;
                coinsEarnedText.text = prevCoins.ToString();
                yield return new WaitForSeconds(typeWriterSpeed);
                i--;
            }
        }
    }

    public void WatchVideo()
    {
        // Listeners are added before the ad is requested, so either result reaches this screen.
        AdConstants.isRewardedAd = true;
        EventManager.StartListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StartListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);
        UnityAdListener.instance.ShowRewardedVideoAd();

    }

    private void ShowVideo()
    {
    }

    public void OnVideoCancelled()
    {
        ZUIManager zUIManager = FindObjectOfType<ZUIManager>();
        // Shows the failure popup and drops both ad listeners.
        zUIManager.OpenPopup("PopUp", videoFailed, "Alert", false);
        StopListeningAds();
    }

    public void OnVideoCompleted()
    {
        // A completed video adds the coins once more, doubling the reward, and closes both
        // buttons.
        GameConstants.SetCoins(GameConstants.GetCoins() + coins, false);
        collectButton.SetActive(false);
        doubleUpButton.GetComponent<Button>().interactable = false;
        StopListeningAds();
    }

    private void OnCoinsCollected()
    {
        collectButton.SetActive(false);
        doubleUpButton.SetActive(true);
        doubleUpButton.GetComponent<UIAnimation>().Play();
    }

    private void StopListeningAds()
    {
        EventManager.StopListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StopListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);
    }
}
