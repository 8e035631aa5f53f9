/*
 * Runs the level selection menu. On enable it marks each button as locked or unlocked, shows
 * earned stars, unlocks survival mode past a fixed progress point, and scrolls to the latest
 * unlocked level after a short delay. Level buttons call OpenLevel. On the very first play this
 * routes to the tutorial, the last scene in the build. Later plays map the 1-based level number to
 * a build index and load it one second after a fade. Game state passes to later scenes only
 * through GameConstants. CreateLevels, AddMoreLevels and DeleteLevels build or remove button
 * instances from a template and LevelObjects assets in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Advertisements;
using System;
using UnityEngine.Analytics;

public class LevelSelectionListener : MonoBehaviour
{
    /// <summary>
    /// Chooses which levelsData entry CreateLevels copies onto each button. Default makes one
    /// button per entry. PairOfEachThree gives each run of three buttons one entry, cycling through
    /// entries 0, 1 and 2. GroupOfThree picks entry 0, 1 or 2 by position within each run of three.
    /// SimpleAll uses entry 0 for totalLevels buttons.
    /// </summary>
    public enum LevelLayout
    {
        Default,
        PairOfEachThree,
        GroupOfThree,
        SimpleAll,
    }

    public ScrollRect scrollRect;

    [Space(10)]
    [Header("Survival Mode")]
    public GameObject survivalModeButton;
    public GameObject survivalLockButton;

    /// <summary>
    /// Set in OnEnable and checked by PlaySurvivalMode before any survival level starts.
    /// </summary>
    private bool isSurvivalUnlocked;
    [Header("Generate Levels in Editor")]
    public GameObject levelsContent;
    [Space(5)]
    [Tooltip("Make a Level template that contains all the item Mentioned below.")]
    public GameObject levelTemplateGO;
    [Tooltip("Default: All levels data; \n PairOfEach: Generates 3 pairs for each of level data(i.e. 3 levels with 1st data, next 3 with 2nd, next 3 with 3rd, next 3 with 1st and so on) ;\n GroupOfThree: Generates group of three as given in level data (i.e. 1st level with 1st data, 2nd with 2nd, 3rd with 3rd, 4rth with 1st) ")]
    public LevelLayout levelsLayout;

    [Tooltip("Necessary for PairOfThree layout type.")]
    public int totalLevels;
    [Tooltip("Levels asset data that contains levels data. If not created right click in project and create \"Level\"  ")]
    public LevelObjects[] levelsData;

    [Space(5)]
    [Header("Levels References")]
    [Tooltip("These will be created on Editor Create Button")]
    public GameObject[] levels;

    [Space(5)]
    public Sprite selectedSprite;
    [Space(10)]
    int lastUnlocked_Number;
    int sceneToLoad;

    [Header("Editor Specific")]
    public int levelstoAdd;

    #region ScrollSnapTo
    [Space(10)]
    [Header("To move scroller on enable")]
    [Range(0, 1)]
    public float delay = .3f;
    [Range(-500, -250)]
    public float offset = -250;

    #endregion

    private void OnEnable()
    {
        // Must run first, because both StartSnap and the survival check below read
        // lastUnlocked_Number, which ManageLocks sets.
        ManageLocks();
        Invoke("StartSnap", delay);

        // Index 20 is the 21st button, so survival opens once key levelString + 20 is unlocked.
        if (lastUnlocked_Number >= 20)
        {
            survivalLockButton.SetActive(false);
            isSurvivalUnlocked = true;
        }
        else
        {
            survivalLockButton.SetActive(true);
            isSurvivalUnlocked = false;
        }
    }

    public void StartSnap()
    {
        // Called by name through Invoke from OnEnable.
        SnapTo(levels[lastUnlocked_Number].GetComponent<RectTransform>());
    }

    void SnapTo(RectTransform target)
    {
        // Forces a layout pass so the positions read below are current.
        Canvas.ForceUpdateCanvases();
        // The offset from the target to the content origin, in the scroll rect's local space.
        // Applying it to the content brings the target to where the content origin was.
        Vector2 snapPosition = (Vector2)scrollRect.transform.InverseTransformPoint(levelsContent.GetComponent<RectTransform>().position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
        // Only the vertical position changes; x keeps the content's current anchored x.
        snapPosition = new Vector2(levelsContent.GetComponent<RectTransform>().anchoredPosition.x, snapPosition.y + offset);

        levelsContent.GetComponent<RectTransform>().anchoredPosition = snapPosition;
    }
    /// <summary>
    /// Each button with an unlocked key hides its lock and shows stars; the rest show the lock. The
    /// saved count is clamped to 0–3, so a count of 2 turns on levelStars[0] and [1] and
    /// levelEmptyStars[0]. This needs three entries in each star array, and it only turns stars on,
    /// never off. The last unlocked button gets selectedSprite.
    /// </summary>
    public void ManageLocks()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            LevelData lvlData = levels[i].GetComponent<LevelData>();
            GameObject lockedGo = lvlData.levelLockedBG.gameObject;
            if (GameConstants.isItemUnlocked(GameConstants.levelString + i))
            {
                lockedGo.SetActive(false);
                int starCount = GameConstants.LoadStars(i);
                starCount = Mathf.Clamp(starCount, 0, 3);
                for (int j = 0; j < starCount; j++)
                {
                    lvlData.levelStars[j].gameObject.SetActive(true);
                }

                int starEmptyAmt = 3 - starCount;
                for (int j = 0; j < starEmptyAmt; j++)
                {
                    lvlData.levelEmptyStars[j].gameObject.SetActive(true);
                }
                lastUnlocked_Number = i;
            }
            else
            {
                lockedGo.SetActive(true);
            }
        }

        levels[lastUnlocked_Number].GetComponent<LevelData>().levelBG.sprite = selectedSprite;
    }

    /// <summary>
    /// Only records the level and default mode; it loads nothing.
    /// </summary>
    public void AssignLevel(int currentLvl)
    {
        GameConstants.currentLevel = currentLvl;
        GameConstants.levelMode = GameConstants.LEVELMODE.DEFAULT;
    }

    /// <summary>
    /// levelNumber is 1-based. Until the tutorial key is set, any call marks the tutorial done and
    /// loads the last build scene as level 0 on Easy, ignoring levelNumber.
    /// </summary>
    public void OpenLevel(int levelNumber)
    {
        GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;

        FadeInOutManager fi = FindObjectOfType<FadeInOutManager>();
        if (!GameConstants.isItemUnlocked(GameConstants.tutorialString))
        {
            GameConstants.gameMode = GameConstants.GAMEMODE.TUTORIAL;
            fi.FadeOut();
            GameConstants.UnlockItem(GameConstants.tutorialString);
            GameConstants.currentLevel = 0;
            GameConstants.levelDifficulty = GameConstants.LevelDifficulty.Easy;
            sceneToLoad = SceneManager.sceneCountInBuildSettings - 1;
            Invoke("LoadScene", 1f);
            return;
        }
        else
        {
            // Logged before the mapping below, so analytics receive the 1-based number.
            AddAnalyticEvent(GameConstants.levelMode, levelNumber);
            // With levelStartIndex 2, level 3 becomes build index 4. An index past the build count
            // loads nothing and starts no fade.
            levelNumber += GameConstants.levelStartIndex - 1;
            if (SceneManager.sceneCountInBuildSettings > levelNumber)
            {
                fi.FadeOut();
                GameConstants.sceneNumber = levelNumber;
                sceneToLoad = levelNumber;
                Invoke("LoadScene", 1f);
            }
        }
    }

    /// <summary>
    /// Uses the same tutorial gate as OpenLevel but leaves currentLevel and difficulty unset. After
    /// the tutorial it plays the latest unlocked level in default mode.
    /// </summary>
    public void CheckForTutorial()
    {
        GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;
        if (!GameConstants.isItemUnlocked(GameConstants.tutorialString))
        {
            GameConstants.gameMode = GameConstants.GAMEMODE.TUTORIAL;
            FadeInOutManager fi = FindObjectOfType<FadeInOutManager>();
            fi.FadeOut();
            GameConstants.UnlockItem(GameConstants.tutorialString);
            sceneToLoad = SceneManager.sceneCountInBuildSettings - 1;
            Invoke("LoadScene", 1f);
            return;
        }
        else
        {
            GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;
            GameConstants.levelMode = GameConstants.LEVELMODE.DEFAULT;
            // GetTheLastUnlockedLevel already returns index + 1, the number of the latest unlocked
            // level, which is set up as a level button would before it opens.
            int lastUnlockedLevel = GetTheLastUnlockedLevel();
            GameConstants.currentLevel = lastUnlockedLevel;
            // difficulties_Level is indexed by the 1-based level number.
            GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)GameConstants.difficulties_Level[lastUnlockedLevel];
            OpenLevel(lastUnlockedLevel);
        }
    }

    /// <summary>
    /// When survival is still locked, only a popup opens.
    /// </summary>
    public void PlaySurvivalMode()
    {
        if (!isSurvivalUnlocked)
        {
            ZUIManager pc = FindObjectOfType<ZUIManager>();
            pc.OpenPopup("PopUp", "Complete atleast 20 levels to Unlock this mode", "Alert", false);
            return;
        }

        GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;
        GameConstants.levelMode = GameConstants.LEVELMODE.SURVIVAL;
        int lastUnlockedLevel = GetTheLastUnlockedLevel();

        // A level number from 1; the max is exclusive, so the +1 includes lastUnlockedLevel. This
        // can loop forever if only currentLevel is possible.
        int levelNumber = UnityEngine.Random.Range(1, lastUnlockedLevel + 1);

        // Keeps drawing until the level differs from the one just played.
        while (levelNumber == GameConstants.currentLevel)
        {
            levelNumber = UnityEngine.Random.Range(1, lastUnlockedLevel + 1);
        }
        // Survival state resets before OpenLevel, which logs this under the survival analytics
        // event because levelMode is already SURVIVAL.
        GameConstants.ResetSurvivalMode();
        GameConstants.currentLevel = levelNumber;
        GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)GameConstants.difficulties_Level[levelNumber];
        OpenLevel(levelNumber);
    }

    /// <summary>
    /// Scans keys 0 up to sceneCountInBuildSettings − levelStartIndex − 2 and returns the highest
    /// unlocked index plus one, or 1 when none is set. With 30 scenes and a start index of 2, it
    /// checks i from 0 to 26.
    /// </summary>
    private int GetTheLastUnlockedLevel()
    {
        int lastUnlockedLevel = 0;
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings - GameConstants.levelStartIndex - 1; i++)
        {
            if (GameConstants.isItemUnlocked(GameConstants.levelString + i))
            {
                lastUnlockedLevel = i;
            }
        }
        return lastUnlockedLevel + 1;
    }
    /// <summary>
    /// Called by name through Invoke one second after the fade starts.
    /// </summary>
    void LoadScene()
    {
        SceneManager.LoadSceneAsync(sceneToLoad);
    }

    /// <summary>
    /// Casts the int straight to LevelDifficulty, so the UI value must match the enum's order.
    /// </summary>
    public void SetDifficulty(int difficultyLevel)
    {
        GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)difficultyLevel;
    }

    public void ClearLevelPlayerPrefs()
    {
        // Deletes each level button's unlock and stars keys.
        for (int i = 0; i < levels.Length; i++)
        {
            PlayerPrefs.DeleteKey(GameConstants.levelString + i);
            PlayerPrefs.DeleteKey(GameConstants.levelStars + i);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Removes every PlayerPrefs key the application stores, not only the level keys.
    /// </summary>
    public void ClearAllPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// In default mode the saved maxima are reloaded first. A level above 14 that beats the high
    /// maximum logs "levelHigh". Any other level above the initial maximum logs "level". With
    /// initial 5 and high 0, level 8 logs "level" and level 16 logs "levelHigh". Survival mode uses
    /// the maxima already held in GameConstants.
    /// </summary>
    private void AddAnalyticEvent(GameConstants.LEVELMODE mode, int level)
    {
        GameConstants.MaximumLevelPlayed = GameConstants.getMaximumLevelPlayed();
        GameConstants.initialMaximumLevelPlayed = GameConstants.getinitialMaximumLevelPlayed();
        switch (mode)
        {
            case GameConstants.LEVELMODE.DEFAULT:
                if (level > 14 && level > GameConstants.MaximumLevelPlayed)
                {
                    GameConstants.saveMaximumLevelPlayed(level);
                    GameConstants.MaximumLevelPlayed = level;
                    Analytics.CustomEvent("LevelNumber", new Dictionary<string, object>
                          {
                              { "levelHigh", level }
                          });
                }
                else if (level > GameConstants.initialMaximumLevelPlayed)
                {
                    GameConstants.saveinitialMaximumLevelPlayed(level);
                    GameConstants.initialMaximumLevelPlayed = level;
                    Analytics.CustomEvent("LevelNumber", new Dictionary<string, object>
                          {
                              { "level", level }
                          });
                }
                break;
            case GameConstants.LEVELMODE.SURVIVAL:
                if (level > 14 && level > GameConstants.MaximumSurvivalLevelPlayed)
                {
                    GameConstants.saveMaximumSurvivalLevelPlayed(level);
                    GameConstants.MaximumSurvivalLevelPlayed = level;
                    Analytics.CustomEvent("SurvivalLevel", new Dictionary<string, object>
                          {
                              { "levelHigh", level }
                          });
                }
                else if (level > GameConstants.initialMaximumSurvivalLevelPlayed)
                {
                    GameConstants.saveinitialMaximumSurvivalLevelPlayed(level);
                    GameConstants.initialMaximumSurvivalLevelPlayed = level;
                    Analytics.CustomEvent("SurvivalLevel", new Dictionary<string, object>
                          {
                              { "level", level }
                          });
                }

                break;
        }
    }

    /// <summary>
    /// Replaces any existing buttons, then instantiates one template per level for the chosen
    /// layout and copies sprites and numbers onto it. Each button is parented under levelsContent
    /// with its scale reset to one. Only the Default layout wires click handlers.
    /// </summary>
    public void CreateLevels()
    {
        int[] combinations = new int[] { 0, 1, 0, 1, 2, 1, 1, 2, 2, 1, 1, 2, 2, 2, 3, 1, 2, 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };
        if (levels.Length > 0)
        {
            DeleteLevels();
        }
        int l = 1;
        switch (levelsLayout)
        {
            case LevelLayout.Default:
                {
                    levels = new GameObject[levelsData.Length];
                    for (int i = 0; i < levelsData.Length; i++)
                    {
                        levels[i] = Instantiate(levelTemplateGO);
                        LevelData lvl = levels[i].GetComponent<LevelData>();
                        {
                            lvl.levelName.name = string.Empty + (i + 1);
                            lvl.levelBG.sprite = levelsData[i].levelBG;
                            lvl.levelImage.sprite = levelsData[i].levelSprite;
                            lvl.levelNumber.text = (i + 1).ToString();
                            for (int k = 0; k < lvl.levelStars.Length; k++)
                            {
                                lvl.levelStars[k].sprite = levelsData[i].starSprite;
                                lvl.levelStars[k].gameObject.SetActive(false);
                                lvl.levelEmptyStars[k].sprite = levelsData[i].starEmptySprite;
                                lvl.levelEmptyStars[k].gameObject.SetActive(false);
                            }
                            lvl.levelLockedBG.sprite = levelsData[i].levelLockedBG;
                            lvl.lockImage.sprite = levelsData[i].lockSprite;
                            levels[i].transform.SetParent(levelsContent.transform);
                            levels[i].transform.localScale = Vector3.one;
                            Button levelButton = lvl.levelBG.GetComponent<Button>();
                            // A per-iteration copy; capturing i would make every button open the
                            // loop's final value.
                            int levelToOpen = i + 1;
                            levelButton.onClick.AddListener(() =>
                            {
                                OpenLevel(levelToOpen);
                            });
                        }
                    }
                }
                break;
            case LevelLayout.PairOfEachThree:
                {
                    levels = new GameObject[totalLevels];

                    // Data index for the current group of three, cycling 0, 1, 2. With totalLevels
                    // 7, buttons 1–3 use entry 0, 4–6 use entry 1 and 7 uses entry 2, so
                    // levelsData needs three entries once there are more than six levels.
                    int h = 0;
                    for (int i = 0; i < totalLevels; i = i + 3, l++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            Debug.Log("1.   i = " + i + " j = " + j + " \t i+j = " + (i + j));
                            Debug.Log("2.   l = " + h);
                            // Stops inside the last group when totalLevels isn't a multiple of
                            // three.
                            if (i + j >= totalLevels)
                                break;
                            levels[j + i] = Instantiate(levelTemplateGO);
                            LevelData lvl = levels[i + j].GetComponent<LevelData>();
                            LevelObjects obj = levelsData[h];
                            {
                                lvl.levelName.name = string.Empty + (i + j + 1);
                                lvl.levelBG.sprite = obj.levelBG;
                                lvl.levelImage.sprite = obj.levelSprite;
                                lvl.levelNumber.text = (i + j + 1).ToString();
                                for (int k = 0; k < lvl.levelStars.Length; k++)
                                {
                                    lvl.levelStars[k].sprite = obj.starSprite;
                                    lvl.levelStars[k].gameObject.SetActive(false);

                                    lvl.levelEmptyStars[k].sprite = obj.starEmptySprite;
                                    lvl.levelEmptyStars[k].gameObject.SetActive(false);

                                }
                                lvl.levelLockedBG.sprite = obj.levelLockedBG;
                                lvl.lockImage.sprite = obj.lockSprite;
                                levels[j + i].transform.SetParent(levelsContent.transform);
                                levels[j + i].transform.localScale = Vector3.one;
                                Button levelButton = lvl.levelBG.GetComponent<Button>();
                            }
                        }
                        if (h >= 2)
                        {
                            h = 0;
                            Debug.Log("L = 0");
                        }
                        else
                        {
                            h++;
                            Debug.Log("L ++  : " + h);
                        }
                    }
                }
                break;
            case LevelLayout.GroupOfThree:
                {
                    levels = new GameObject[totalLevels];

                    for (int i = 0; i < totalLevels; i = i + 3, l++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            Debug.Log("1.   i = " + i + " j = " + j + " \t i+j = " + (i + j));
                            if (i + j >= totalLevels)
                                break;
                            levels[j + i] = Instantiate(levelTemplateGO);
                            LevelData lvl = levels[i + j].GetComponent<LevelData>();
                            // Button 4 uses entry 0 again, so levelsData needs three entries once
                            // totalLevels exceeds two.
                            LevelObjects obj = levelsData[j];
                            {
                                lvl.levelName.name = string.Empty + (i + j + 1);
                                lvl.levelBG.sprite = obj.levelBG;
                                lvl.levelImage.sprite = obj.levelSprite;
                                lvl.levelNumber.text = (i + j + 1).ToString();
                                for (int k = 0; k < lvl.levelStars.Length; k++)
                                {
                                    lvl.levelStars[k].sprite = obj.starSprite;
                                    lvl.levelStars[k].gameObject.SetActive(false);

                                    lvl.levelEmptyStars[k].sprite = obj.starEmptySprite;
                                    lvl.levelEmptyStars[k].gameObject.SetActive(false);
                                }
                                lvl.levelLockedBG.sprite = obj.levelLockedBG;
                                lvl.lockImage.sprite = obj.lockSprite;
                                levels[j + i].transform.SetParent(levelsContent.transform);
                                levels[j + i].transform.localScale = Vector3.one;
                                Button levelButton = lvl.levelBG.GetComponent<Button>();
                            }
                        }
                    }
                }
                break;
            case LevelLayout.SimpleAll:
                {
                    levels = new GameObject[totalLevels];

                    for (int i = 0; i < totalLevels; i++)
                    {
                        levels[i] = Instantiate(levelTemplateGO);
                        LevelData lvl = levels[i].GetComponent<LevelData>();
                        // Every button takes entry 0, and levelImage keeps the template's sprite.
                        LevelObjects obj = levelsData[0];
                        {
                            lvl.levelName.name = string.Empty + (i + 1);
                            lvl.levelBG.sprite = obj.levelBG;
                            lvl.levelNumber.text = (i + 1).ToString();
                            for (int k = 0; k < lvl.levelStars.Length; k++)
                            {
                                lvl.levelStars[k].sprite = obj.starSprite;
                                lvl.levelStars[k].gameObject.SetActive(false);
                                lvl.levelEmptyStars[k].sprite = obj.starEmptySprite;
                                lvl.levelEmptyStars[k].gameObject.SetActive(false);
                            }
                            lvl.levelLockedBG.sprite = obj.levelLockedBG;
                            lvl.lockImage.sprite = obj.lockSprite;
                            levels[i].transform.SetParent(levelsContent.transform);
                            levels[i].transform.localScale = Vector3.one;
                            Button levelButton = lvl.levelBG.GetComponent<Button>();
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Array.Resize keeps the existing buttons; new ones are numbered after them and styled from
    /// entry 0, so 10 buttons plus 5 gives levels 11 to 15.
    /// </summary>
    public void AddMoreLevels()
    {
        int oldLength = levels.Length;
        Array.Resize(ref levels, oldLength + Mathf.Max(0, levelstoAdd));
        for (int i = oldLength; i < levels.Length; i++)
        {
            levels[i] = Instantiate(levelTemplateGO);
            LevelData lvl = levels[i].GetComponent<LevelData>();
            LevelObjects obj = levelsData[0];
            {
                lvl.levelName.name = string.Empty + (i + 1);
                lvl.levelBG.sprite = obj.levelBG;
                lvl.levelNumber.text = (i + 1).ToString();
                for (int k = 0; k < lvl.levelStars.Length; k++)
                {
                    lvl.levelStars[k].sprite = obj.starSprite;
                    lvl.levelStars[k].gameObject.SetActive(false);
                    lvl.levelEmptyStars[k].sprite = obj.starEmptySprite;
                    lvl.levelEmptyStars[k].gameObject.SetActive(false);
                }
                lvl.levelLockedBG.sprite = obj.levelLockedBG;
                lvl.lockImage.sprite = obj.lockSprite;
                levels[i].transform.SetParent(levelsContent.transform);
                levels[i].transform.localScale = Vector3.one;
                Button levelButton = lvl.levelBG.GetComponent<Button>();
            }
        }
    }
    /// <summary>
    /// DestroyImmediate works in the editor, where Destroy is deferred. The array keeps its length,
    /// and CreateLevels replaces it right after calling this.
    /// </summary>
    public void DeleteLevels()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            DestroyImmediate(levels[i]);
        }
    }
}
