/*
 * Drives the main menu. On wake it unlocks level 0, starts the menu music, restores normal time
 * and sends a player camera into a texture shown on a RawImage. OnEnable and Update run a
 * free-spin countdown: once the saved next-spin time has passed, they grant a spin and run
 * OnEnable again to swap the locked and unlocked spin buttons. OnShow shows the stored player and
 * can open a sub-menu chosen by GameConstants.selectedMenu. Every level start sets GameConstants
 * fields, fades out and loads a scene one second later through Invoke of LoadScene, which reads
 * the shared sceneToLoad field.
 */
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class MainMenuListener : MonoBehaviour
{
    /// <summary>
    /// Player index read from GameConstants in ShowSelectedPlayer; it picks which entry of
    /// menuPlayers stays active.
    /// </summary>
    int selectedPlayer;
    bool isPlayerInScene = false;

    /// <summary>
    /// Holds the last player made by InstantiatePlayer; DelPlayerFromScene destroys only this one
    /// object.
    /// </summary>
    GameObject scenePlayer;
    /// <summary>
    /// Kept so OnDestroy can release the texture created in CreateRenderTexture.
    /// </summary>
    RenderTexture generatedTexture;

    [Space(5)]
    [Header("Spin References")]
    public GameObject spinUnlockedButton;
    public GameObject spinLockedButton;
    public TextMeshProUGUI spinTimerText;
    /// <summary>
    /// Recomputed every frame in Update while spins are locked.
    /// </summary>
    TimeSpan spinRemainingTime;
    /// <summary>
    /// Parsed from the stored spin time in SpinNotAllowed; Update counts down to it.
    /// </summary>
    DateTime spinNextTime;
    string spin_T;
    /// <summary>
    /// Cached in OnEnable; while false, Update runs the countdown.
    /// </summary>
    bool isSpinAllowed;

    [Space(7)]
    [Header("Menus References")]
    public Menu levelSelection;
    public Menu playerSelection;
    public Menu spinMenu;
    public Menu saleMenu;

    [Space(7)]
    [Header("Other")]
    [SerializeField] GameObject playerContainer;
    [SerializeField] Camera playerCamera;
    int prevSelectedPlayer;
    public RawImage playerImage;
    /// <summary>
    /// Filled by InstantiatePlayer in prefab order, so entry i matches player index i.
    /// </summary>
    public List<GameObject> menuPlayers = new List<GameObject>();

    void Awake()
    {
        int level_0 = 0;
        // Unlocks level 0 on every load. The key is levelString followed by the index, the same
        // form GetTheLastUnlockedLevel checks.
        GameConstants.UnlockItem(GameConstants.levelString + level_0);

        // Music is played only when an AudioManager instance exists; without one the menu still
        // loads, silent.
        if (AudioManager.instance)
        {
            PlayMainMenuSound();
        }

        // Restores normal time so timers, fades and animations in the menu run.
        Time.timeScale = 1f;

        // Needs playerCamera and playerImage to be assigned before Awake runs.
        CreateRenderTexture();
    }

    private void Start()
    {
        //If All Prefabs are not Instantiated then Instantiate them then
        if (PrefabsContainer.instance.UIAds != null)
        {
        }
        else
        {
            // Requested only when UIAds is null, so later menu loads reuse the existing ads UI.
            PrefabsContainer.instance.GetUIAds();
        }
    }

    private void OnEnable()
    {
        // Read again on every enable. Update also calls OnEnable after granting a spin, so the
        // buttons refresh.
        isSpinAllowed = GameConstants.IsSpinAllowed();

        if (!isSpinAllowed)
        {
            SpinNotAllowed();
        }
        else
        {
            SpinAllowed();
        }
    }

    private void OnDestroy()
    {
        Destroy(generatedTexture);
    }

    void SpinNotAllowed()
    {
        spin_T = GameConstants.GetSpinTime();

        // An empty stored time means no next-spin time exists yet. One is set and read back before
        // parsing, so spinNextTime is always filled.
        if (spin_T == String.Empty)
        {
            GameConstants.SetNextSpinTime();
            spin_T = GameConstants.GetSpinTime();
            spinNextTime = DateTime.Parse(spin_T);
        }
        else
        {
            spinNextTime = DateTime.Parse(spin_T);
        }

        spinLockedButton.SetActive(true);
        spinUnlockedButton.SetActive(false);
    }

    void SpinAllowed()
    {
        spinLockedButton.SetActive(false);
        spinUnlockedButton.SetActive(true);
    }

    [ContextMenu("Show Current Spins")]
    public void ShowCurrentSpins()
    {
        Debug.Log("IsSpinAllowed = " + GameConstants.IsSpinAllowed());
        Debug.Log("Remaining Spins = " + GameConstants.GetSpins());
    }

    private void Update()
    {
        if (!isSpinAllowed)
        {
            // Goes negative once the saved time has passed.
            spinRemainingTime = spinNextTime.Subtract(DateTime.Now);
            // Days are checked too, so a gap of 1 day 0:00:00 still counts down.
            if (spinRemainingTime.Days <= 0 && spinRemainingTime.Hours <= 0 && spinRemainingTime.Minutes <= 0 && spinRemainingTime.Seconds <= 0)
            {
                spinTimerText.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
                // Grants a spin, then calls OnEnable to read IsSpinAllowed again. If that is now
                // true, the countdown stops; otherwise SpinNotAllowed parses the stored time
                // again. The return skips the countdown text for this frame.
                GameConstants.SetSpin(1);
                Debug.Log("Added a new Spin", this.gameObject);
                OnEnable();
                return;
            }
            // TotalHours cast to int puts whole days into the hour field. For example, 1 day
            // 2:05:09 prints 26:05:09.
            spinTimerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)spinRemainingTime.TotalHours, spinRemainingTime.Minutes, spinRemainingTime.Seconds);
        }
    }
    public void OnShow()
    {
        ShowSelectedPlayer();

        GameConstants.isSaveUsed = false;

        // Looked up on each call; a ZUIManager must exist in the scene.
        ZUIManager zui = FindObjectOfType<ZUIManager>();

        // Routing value set by other screens, for example PauseMenuListener sets LEVELMENU before
        // going home. It is reset to MAINMENU so the sub-menu opens only once.
        switch (GameConstants.selectedMenu)
        {
            case GameConstants.MENU.LEVELMENU:
                zui.OpenMenu(levelSelection);
                GameConstants.selectedMenu = GameConstants.MENU.MAINMENU;
                break;
            case GameConstants.MENU.PLAYERSELECTIONMENU:
                zui.OpenMenu(playerSelection);
                GameConstants.selectedMenu = GameConstants.MENU.MAINMENU;
                break;
            default:
                GameConstants.selectedMenu = GameConstants.MENU.MAINMENU;
                break;
        }
    }

    public void OnHide()
    {
    }

    public void OnShowCompleted()
    {
    }

    /// <summary>
    /// Runs after the hide transition; it removes only the last instantiated scenePlayer.
    /// </summary>
    public void OnHideCompleted()
    {
        //if all players are generated then delete them after selection
        DelPlayerFromScene();
    }

    /// <summary>
    /// Shows the previously selected player in 3D Menu
    /// </summary>
    void ShowSelectedPlayer()
    {
        selectedPlayer = GameConstants.GetSelectedPlayer();

        for (int i = 0; i < menuPlayers.Count; i++)
        {
            // Exactly one entry is active, or none if the stored index is outside the list.
            if (selectedPlayer == i)
            {
                menuPlayers[i].SetActive(true);
            }
            else
            {
                menuPlayers[i].SetActive(false);
            }
        }
    }

    void CreateRenderTexture()
    {
        // Twice the screen size in each dimension, with depth value 25 and ARGB32 color. For
        // example, 1920x1080 gives 3840x2160.
        RenderTexture rt = new RenderTexture((int)(Screen.width * 2f), (int)(Screen.height * 2f), 25, RenderTextureFormat.ARGB32);

        playerCamera.targetTexture = rt;

        // The RawImage shows whatever the player camera renders.
        playerImage.texture = playerCamera.targetTexture;
        generatedTexture = rt;
    }

    #region Player In menu
    /// <summary>
    /// Used to instantiate players for 3D canvas before cloning otherwise copies will generate
    /// </summary>
    [ContextMenu("Generate MainMenu Players")]
    public void InstantiatePlayer()
    {
        // Clears earlier copies first, so repeated runs don't stack duplicate players.
        DelMenuPlayers();

        // Finds the container by tag rather than through PrefabsContainer.instance. An object
        // tagged AllPrefabs with a PrefabsContainer is required.
        GameObject allPrefabs = GameObject.FindGameObjectWithTag("AllPrefabs");
        PrefabsContainer prefabsContainer = allPrefabs.GetComponent<PrefabsContainer>();

        for (int i = 0; i < prefabsContainer.Players.Length; i++)
        {
            scenePlayer = Instantiate(prefabsContainer.Players[i], playerContainer.transform) as GameObject;
            scenePlayer.transform.localPosition = Vector3.zero;
            // Rotated 180 degrees about Y and placed at the container origin.
            scenePlayer.transform.localEulerAngles = new Vector3(0, 180f, 0);
            scenePlayer.transform.localScale = Vector3.one;
            // Every copy gets the Menu_AnimController from Resources, replacing the prefab's own
            // controller.
            scenePlayer.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Menu_AnimController");
            menuPlayers.Add(scenePlayer);
        }
    }

    public void DelMenuPlayers()
    {
        if (menuPlayers.Count <= 0) return;

        for (int i = 0; i < menuPlayers.Count; i++)
        {
            // DestroyImmediate removes the objects at once, which also works in edit mode, where
            // Destroy is not allowed.
            DestroyImmediate(menuPlayers[i]);
        }

        menuPlayers.Clear();
    }

    void DelPlayerFromScene()
    {
        if (scenePlayer == null) return;
        Destroy(scenePlayer);
    }
    #endregion

    #region GameSceneCinfigurations
    public void PlayMainMenuSound()
    {
        AudioManager.instance.PlaySound("MainMenu");
    }

    public void MoreGames()
    {
        // Shows a video ad through UnityAdListener.
        UnityAdListener.instance.ShowVideoAd();
    }

    //Let it be public
    public void ShowAd()
    {
    }

    #region Open Scenes
    /// <summary>
    /// Shared by CheckForTutorial, OpenLevel and LoadScene; it is set before Invoke so the delayed
    /// call reads the right value.
    /// </summary>
    int sceneToLoad;

    public void CheckForTutorial()
    {
        GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;
        // The tutorial runs while its key is not unlocked. It is unlocked before loading, so the
        // next press goes to the levels.
        if (!GameConstants.isItemUnlocked(GameConstants.tutorialString))
        {
            GameConstants.gameMode = GameConstants.GAMEMODE.TUTORIAL;
            FadeInOutManager fadeManager = FindObjectOfType<FadeInOutManager>();
            fadeManager.FadeOut();
            GameConstants.UnlockItem(GameConstants.tutorialString);
            // The tutorial is the last scene in the build settings.
            sceneToLoad = SceneManager.sceneCountInBuildSettings - 1;
            // The one-second delay gives the fade-out time to play before the scene loads.
            Invoke("LoadScene", 1f);
        }
        else
        {
            GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;
            GameConstants.levelMode = GameConstants.LEVELMODE.DEFAULT;

            OpenLevel(GetTheLastUnlockedLevel());
        }
    }

    public void PlaySurvivalMode()
    {
        GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;
        GameConstants.levelMode = GameConstants.LEVELMODE.SURVIVAL;
        int lastUnlockedLevel = GetTheLastUnlockedLevel();
        // The integer Random.Range excludes its upper bound, so +1 includes the last unlocked
        // level. For example, start index 2 and last level 5 give 2 to 5.
        int level = UnityEngine.Random.Range(GameConstants.levelStartIndex, lastUnlockedLevel + 1);
        // If only one level can be picked, it is kept even when it equals currentLevel.
        while (level == GameConstants.currentLevel && lastUnlockedLevel > GameConstants.levelStartIndex)
        {
            level = UnityEngine.Random.Range(GameConstants.levelStartIndex, lastUnlockedLevel + 1);
        }

        // Survival state is reset before the level opens.
        GameConstants.ResetSurvivalMode();
        OpenLevel(level);
    }

    public void OpenLevel(int lastUnlockedLevel)
    {
        // Values below levelStartIndex are raised to it before use as an index.
        if (lastUnlockedLevel < GameConstants.levelStartIndex)
        {
            lastUnlockedLevel = GameConstants.levelStartIndex;
        }

        GameConstants.currentLevel = lastUnlockedLevel;
        // difficulties_Level is indexed by the level number, not the build index.
        GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)GameConstants.difficulties_Level[lastUnlockedLevel];

        FadeInOutManager fadeManager = FindObjectOfType<FadeInOutManager>();
        fadeManager.FadeOut();

        // sceneNumber keeps the level number, while sceneToLoad gets the build index below.
        GameConstants.sceneNumber = lastUnlockedLevel;
        // Converts the level number to a build index. For example, levelStartIndex 2 and level 3
        // give build index 4.
        lastUnlockedLevel = lastUnlockedLevel + GameConstants.levelStartIndex - 1;

        sceneToLoad = lastUnlockedLevel;
        Invoke("LoadScene", 1f);
    }

    int GetTheLastUnlockedLevel()
    {
        int _last = 0;

        // The bound excludes the non-level scenes. For example, 10 scenes with start index 2 check
        // i from 0 to 6, and the highest unlocked i wins.
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings - GameConstants.levelStartIndex - 1; i++)
        {
            if (GameConstants.isItemUnlocked(GameConstants.levelString + i))
            {
                _last = i;
            }
        }

        // Returns the highest unlocked index plus one. If only level 0 is unlocked, the result is
        // 1.
        return _last + 1;
    }

    void LoadScene()
    {
        // Loads asynchronously; the fade started earlier stays on screen meanwhile.
        SceneManager.LoadSceneAsync(sceneToLoad);
    }

    #endregion

    /// <summary>
    /// This is just for my testing, it resets the tutorial mode so I can play the tutorial
    /// </summary>
    public void ResetTutorialMode()
    {
        // Writes 0 under the tutorial key and saves at once.
        PlayerPrefs.SetInt(GameConstants.tutorialString, 0);
        PlayerPrefs.Save();
    }

    #endregion
}
