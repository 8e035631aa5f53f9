/*
 * Runs the in-level HUD. It counts punches and enemies and listens to EventManager events for
 * released weapons and destroyed enemies. After each punch or kill it decides whether the level is
 * won, lost, or offers a one-time rescue. Start sets the counters from GameConstants, Punched and
 * OnEnemyDestroyed change them, and CheckIf_LevelCompleted_Failed reads them to schedule the end
 * menus through delayed Invoke calls. In tutorial mode TriggerEvent ignores taps until the player
 * is in position. NextLevel, RestartLevel and LevelCompleted pick the next scene index and load it
 * after a fade.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HudManager : MonoBehaviour
{
	public string attackTrigger;


	[Space(5f)]
	public GameObject container;

	[Space(5f)]
	public Image[] imgPunches;

	public Image[] imgEnemies;

	public Sprite activeEnemySprite;

	public Sprite inactinveEnemySprite;

	[Space(3f)]
	public TextMeshProUGUI txtTotalPunches;

	public TextMeshProUGUI txtPunchesMsg;

	public TextMeshProUGUI txtEnemiesRemaining;

	public TextMeshProUGUI goldenPunchesTxt;

	/// <summary>
	/// Regular punches left. Golden punches are not taken from this count, and reaching zero blocks
	/// further punches.
	/// </summary>
	public int totalPunches;

	[HideInInspector]
	public int totalGoldenPunches;

	public int totalEnemies;

	[Space(7f)]
	[Header("For Tutorial")]
	public GameObject attackButton;

	public GameObject tutorialContainer;

	public GameObject tutorialTap;

	public GameObject pauseButton;

	[Space(3f)]
	public GameObject goldenPunch;

	public GameObject goldenPunchTutorial;

	public GameObject gPTapHere;

	[Space(3f)]
	public GameObject enemyPointer;

	public GameObject punchesPointer;

	/// <summary>
	/// Baseline enemy count from level start or the last kill. If punches drop below
	/// tutorial_Punches while enemies still equal this value, a punch missed and the golden punch
	/// hint appears.
	/// </summary>
	private int tutorial_enemies;

	private int tutorial_Punches;

	private bool shownPunchesAndEnemies;


	[Space(7f)]
	[Header("On Level End")]
	public GameObject levelCompleteText;

	public GameObject levelFailedText;

	private bool tutorial_AttackAllowed;

	[Space(7f)]
	[Header("Menu References")]
	public Menu levelCompleteMenu;

	public Menu levelFailedMenu;

	public Menu hudMenu;

	public Menu pauseMenu;

	public Menu spinMenu;

	public Menu saleMenu;

	public Menu saveMeMenu;

	public Menu goldenPunchMenu;

	[Space(7f)]
	[Header("Adding punch in Canvas")]
	public GameObject punchToAdd;

	public GameObject punchDestination;

	public GameObject origin;

	[Space(3f)]
	public iTween.EaseType Easetype;

	[Space(3f)]
	public float time = 0.5f;

	public float rate = 0.2f;

	[Space(7f)]
	[Header("For Survival Levels")]
	public GameObject survivalLevelBG;

	public TextMeshProUGUI survivalLevelsText;//For UI Text

	/// <summary>
	/// Set only by LevelFailed in survival mode with progress. ResetSurvival clears the run only
	/// when this is set.
	/// </summary>
	private bool isGameEnded;

	public static HudManager instance;

	private int enemyDestroyedDebug;

	private int sceneToLoad;


	private void Awake()
	{
		// Only the first HUD becomes the static instance; later ones leave it unchanged.
		if (instance == null)
		{
			instance = this;
		}
		GameConstants.InitializeNecessaryVariable();
		// The end texts are found by tag, so these tagged objects must exist when the HUD wakes,
		// before the SetActive calls below.
		levelCompleteText = GameObject.FindGameObjectWithTag("UIText/OnWin");
		levelFailedText = GameObject.FindGameObjectWithTag("UIText/OnLose");
		levelCompleteText.gameObject.SetActive(false);
		levelFailedText.gameObject.SetActive(false);
		if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
		{
			survivalLevelBG.SetActive(true);
			// Shows the survival level being played: with 4 levels completed it displays 5.
			survivalLevelsText.text = (GameConstants.survivalLevelsCompleted + 1).ToString();
		}
		else
		{
			survivalLevelBG.SetActive(false);
		}
	}

	private void OnEnable()
	{
		// If EventManager is not ready yet, the retry runs this whole method again after 0.2 s,
		// including the setup below, until the manager exists.
		if (EventManager.instance)
		{
			EventManager.StartListening(EventManager.instance.weaponReleasedEvent, Punched);
			EventManager.StartListening(EventManager.instance.enemyDestroyedEvent, OnEnemyDestroyed);
			// Only the tutorial waits for the player to reach position before taps are allowed.
			if (GameConstants.gameMode == GameConstants.GAMEMODE.TUTORIAL)
			{
				EventManager.StartListening(EventManager.instance.Tutorial_InPossition, Tutorial_ShowTap);
			}
		}
		else
		{
			Invoke("OnEnable", 0.2f);
		}
		if (GameConstants.gameMode == GameConstants.GAMEMODE.TUTORIAL)
		{
			Tutorial_HideTap();
			goldenPunch.SetActive(false);
			pauseButton.SetActive(false);
		}
		else if (!GameConstants.IsGoldenPunchUsed())
		{
			// Outside the tutorial, while the golden punch is unused, the baseline is the level's
			// configured enemy count. A scene number above zero indexes by currentLevel - 1;
			// otherwise it uses build index minus levelStartIndex, so build index 5 with
			// levelStartIndex 2 reads entry 3.
			if (GameConstants.sceneNumber > 0)
			{
				tutorial_enemies = GameConstants.levelEnemies[GameConstants.currentLevel - 1];
			}
			else
			{
				tutorial_enemies = GameConstants.levelEnemies[SceneManager.GetActiveScene().buildIndex - GameConstants.levelStartIndex];
			}
		}
		if (EventManager.instance)
		{
			EventManager.TriggerEvent(EventManager.instance.GameUnPaused);
		}
		GameConstants.UnPause();
	}

	private void OnDisable()
	{
		// Removes all three handlers, including the tutorial one that may never have been added,
		// then broadcasts pause as the HUD goes away.
		EventManager.StopListening(EventManager.instance.weaponReleasedEvent, Punched);
		EventManager.StopListening(EventManager.instance.Tutorial_InPossition, Tutorial_ShowTap);
		EventManager.StopListening(EventManager.instance.enemyDestroyedEvent, OnEnemyDestroyed);
		EventManager.TriggerEvent(EventManager.instance.GamePauseEvent);
	}

	private void Start()
	{
		if (AudioManager.instance)
		{
			AudioManager.instance.PlaySound("Gameplay");
		}
		// Difficulty is clamped to 0..2 because it indexes punchesByMode. Survival instead takes
		// the carried count from GetSurvivalPunches.
		int difficulty = (int)GameConstants.levelDifficulty;
		difficulty = Mathf.Clamp(difficulty, 0, 2);
		switch (GameConstants.levelMode)
		{
		case GameConstants.LEVELMODE.DEFAULT:
			totalPunches = GameConstants.punchesByMode[difficulty];
			break;
		default:
			totalPunches = GameConstants.GetSurvivalPunches();
			break;
		}
		totalGoldenPunches = GameConstants.GetGoldenPunches();
		goldenPunchesTxt.text = totalGoldenPunches.ToString();
		if (GameConstants.gameMode != GameConstants.GAMEMODE.TUTORIAL)
		{
			if (GameConstants.sceneNumber > 0)
			{
				totalEnemies = GameConstants.levelEnemies[GameConstants.currentLevel - 1];
			}
			else
			{
				totalEnemies = GameConstants.levelEnemies[SceneManager.GetActiveScene().buildIndex - GameConstants.levelStartIndex];
			}
		}
		else
		{
			// The tutorial level has a fixed two enemies.
			totalEnemies = 2;
		}
		txtTotalPunches.text = totalPunches.ToString();
		txtEnemiesRemaining.text = totalEnemies.ToString();
		// Seeds the missed-punch baseline with the starting punches.
		tutorial_Punches = totalPunches;
		HideMsg();
	}

	private void Update()
	{
	}

	private void Tutorial_ShowTap()
	{
		// Sets the flag TriggerEvent checks, so tutorial taps do nothing until the player is in
		// position.
		tutorial_AttackAllowed = true;
		tutorialContainer.SetActive(true);
		tutorialTap.SetActive(true);
	}

	private void Tutorial_HideTap()
	{
		tutorial_AttackAllowed = false;
		tutorialContainer.SetActive(false);
		tutorialTap.SetActive(false);
	}

	private void GoldenPunch_ShowTutorial()
	{
		goldenPunchTutorial.SetActive(true);
		gPTapHere.SetActive(false);
	}

	public void GoldenPunch_ShowTapToSplit()
	{
		goldenPunchTutorial.SetActive(false);
		gPTapHere.SetActive(true);
	}

	public void GoldenPunch_HideTapToSplit()
	{
		goldenPunchTutorial.SetActive(false);
		gPTapHere.SetActive(false);
	}

	private void GoldenPunch_HideTutorial()
	{
		goldenPunchTutorial.SetActive(false);
		gPTapHere.SetActive(false);
	}

	private void PointEnemiesAndPunches()
	{
		shownPunchesAndEnemies = true;
		enemyPointer.SetActive(true);
		punchesPointer.SetActive(true);
		// The pointers hide themselves after 3 s, and shownPunchesAndEnemies keeps them to one
		// showing per HUD.
		Invoke("HideEnemyAndPunchesPointer", 3f);
	}

	private void HideEnemyAndPunchesPointer()
	{
		enemyPointer.SetActive(false);
		punchesPointer.SetActive(false);
	}

	public void Attack()
	{
		// Cancelling first restarts the 2.5 s timer on repeated taps, so the message is not
		// cleared early.
		CancelInvoke("HideMsg");
		if (totalPunches <= 0)
		{
			txtPunchesMsg.text = "You don't have any punch left";
			Invoke("HideMsg", 2.5f);
		}
	}

	private void HideMsg()
	{
		txtPunchesMsg.text = string.Empty;
	}

	private void Punched()
	{
		if (totalPunches > 0)
		{
			// A golden punch leaves the regular count untouched.
			if (!GameConstants.isGoldenPunch)
			{
				totalPunches--;
				txtTotalPunches.text = totalPunches.ToString();
			}
			if (totalPunches <= 0)
			{
				// At zero the attack controller refuses new punches until SavedByVideo or a punch
				// pickup re-enables it.
				PlayerAttackController.instance.isPunchAllowed = false;
			}
			// The outcome check waits 2 s so the punch can land. A kill cancels this and checks at
			// once.
			Invoke("CheckIf_LevelCompleted_Failed", 2f);
		}
	}

	public void UpdateGoldenPunches()
	{
		totalGoldenPunches = GameConstants.GetGoldenPunches();
		goldenPunchesTxt.text = totalGoldenPunches.ToString();
	}

	public void SavedByVideo()
	{
		// The rescue grants exactly one punch, shows the HUD again, clears any in-flight golden
		// punch and re-arms the player's weapon.
		totalPunches++;
		txtTotalPunches.text = totalPunches.ToString();
		container.gameObject.SetActive(true);
		GameConstants.isGoldenPunchReleased = false;
		PlayerAttackController.instance.isPunchAllowed = true;
		PlayerAttackController.instance.AssignBone();
		ZUIManager zUIManager = FindObjectOfType<ZUIManager>();
		zUIManager.OpenMenu(hudMenu);
	}

	private void CheckIf_LevelCompleted_Failed()
	{
		// Loss needs enemies left and no punches. With exactly one enemy left and the rescue
		// unused, the save-me menu opens after 1.8 s instead of failing. The rescue is then marked
		// used, so a second loss fails.
		if (totalEnemies > 0 && totalPunches <= 0)
		{
			ShowLevelFailed();
			container.gameObject.SetActive(false);
			if (totalEnemies == 1 && totalPunches <= 0 && !GameConstants.isSaveUsed)
			{
				// CancelInvoke with no name stops every pending Invoke on this component,
				// including queued checks and message hiding.
				CancelInvoke();
				Invoke("OpenSaveMe", 1.8f);
				Invoke("HideLevelFailed", 1.8f);
				GameConstants.isSaveUsed = true;
			}
			else
			{
				EventManager.TriggerEvent(EventManager.instance.playerLoseEvent);
				Invoke("LevelFailed", 1.8f);
			}
		}
		else if (totalEnemies <= 0)
		{
			// On a win, pending invokes are cleared and the rescue is marked used so no save-me
			// appears. LevelCompleted runs 3 s after the win text.
			CancelInvoke();
			GameConstants.isSaveUsed = true;
			EventManager.TriggerEvent(EventManager.instance.playerWonEvent);
			container.gameObject.SetActive(false);
			ShowLevelComplete();
			Invoke("LevelCompleted", 3f);
		}
		// Golden punch hint: a punch was spent since the last kill but no enemy fell. Example:
		// starting with 3 enemies and 5 punches, one miss leaves 3 enemies and 4 punches; 5 > 4,
		// so the hint shows.
		if (GameConstants.gameMode != GameConstants.GAMEMODE.TUTORIAL && !GameConstants.IsGoldenPunchUsed() && tutorial_enemies == totalEnemies && tutorial_Punches > totalPunches)
		{
			GoldenPunch_ShowTutorial();
		}
	}

	private void OnEnemyDestroyed()
	{
		enemyDestroyedDebug++;
		Debug.Log("Enemy Destroyed Event Called " + enemyDestroyedDebug);
		totalEnemies--;
		txtEnemiesRemaining.text = totalEnemies.ToString();
		// In the default game mode each kill moves the missed-punch baseline, and in survival a
		// kill also refunds one punch.
		if (GameConstants.gameMode == GameConstants.GAMEMODE.DEFAULT)
		{
			tutorial_Punches = totalPunches;
			tutorial_enemies = totalEnemies;
			if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
			{
				totalPunches++;
				txtTotalPunches.text = totalPunches.ToString();
			}
		}
		// The delayed check from Punched is dropped and the outcome is decided now with the new
		// count.
		CancelInvoke("CheckIf_LevelCompleted_Failed");
		CheckIf_LevelCompleted_Failed();
	}

	public void TriggerEvent(string triggerEvent)
	{
		// In the tutorial, taps pass only after Tutorial_ShowTap; other modes pass every tap.
		if (GameConstants.gameMode != GameConstants.GAMEMODE.TUTORIAL || tutorial_AttackAllowed)
		{
			if (triggerEvent == EventManager.instance.useGoldenWeaponEvent)
			{
				// With no golden punches, the golden punch menu opens and the tap goes no further.
				if (totalGoldenPunches <= 0)
				{
					ZUIManager zUIManager = FindObjectOfType<ZUIManager>();
					zUIManager.OpenMenu(goldenPunchMenu);
					return;
				}
				GoldenPunch_HideTutorial();
			}
			if (GameConstants.gameMode == GameConstants.GAMEMODE.TUTORIAL)
			{
				Tutorial_HideTap();
				if (!shownPunchesAndEnemies)
				{
					PointEnemiesAndPunches();
				}
			}
			// A golden punch already in flight turns this tap into the split. Time scale returns
			// to 1, the golden punch is recorded as used, and the split event fires instead of
			// triggerEvent.
			if (GameConstants.isGoldenPunchReleased)
			{
				Time.timeScale = 1f;
				GoldenPunch_HideTapToSplit();
				GameConstants.GoldenPunchUsed();
				EventManager.TriggerEvent(EventManager.instance.splitGoldenPunch);
				GameConstants.isGoldenPunchReleased = false;
			}
			else
			{
				EventManager.TriggerEvent(triggerEvent);
			}
		}
	}

	public void NextLevel()
	{
		int buildIndex = SceneManager.GetActiveScene().buildIndex;
		FadeInOutManager fadeInOutManager = FindObjectOfType<FadeInOutManager>();
		Debug.Log("Scene Count = " + (SceneManager.sceneCountInBuildSettings - 1) + " Current Scene : " + (buildIndex + 1));
		switch (GameConstants.levelMode)
		{
		case GameConstants.LEVELMODE.DEFAULT:
			// The last build index is not used as a level. With 12 scenes in build settings and
			// this scene at 10, the next index 11 is not below 11, so the sequence ends here.
			if (buildIndex + 1 >= SceneManager.sceneCountInBuildSettings - 1)
			{
				Debug.Log("Returning the control because buildindex is greater than the Scene count || this scene is not added in build Settings ");
				// Finishing the tutorial starts level 1 at levelStartIndex immediately, without a
				// fade. Otherwise the player returns to the level menu scene at levelStartIndex -
				// 1.
				if (GameConstants.gameMode == GameConstants.GAMEMODE.TUTORIAL)
				{
					sceneToLoad = GameConstants.levelStartIndex;
					GameConstants.currentLevel = 1;
					GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)GameConstants.difficulties_Level[1];
					LoadScene();
					GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;
					return;
				}
				GameConstants.selectedMenu = GameConstants.MENU.LEVELMENU;
				sceneToLoad = GameConstants.levelStartIndex - 1;
				fadeInOutManager.FadeOut();
				LoadScene();
				return;
			}
			// Default levels advance one build index, with sceneNumber and currentLevel moving
			// together and the difficulty read for the new level.
			sceneToLoad = SceneManager.GetActiveScene().buildIndex + 1;
			GameConstants.sceneNumber++;
			GameConstants.currentLevel++;
			GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)GameConstants.difficulties_Level[GameConstants.currentLevel];
			break;
		case GameConstants.LEVELMODE.SURVIVAL:
		{
			int theLastUnlockedLevel = GetTheLastUnlockedLevel();
			// The int form of Random.Range excludes the upper bound, so the +1 makes the last
			// unlocked level reachable; the loop rerolls to avoid repeating the current level
			// while the range holds another one.
			int level = Random.Range(GameConstants.levelStartIndex, theLastUnlockedLevel + 1);
			while (level == GameConstants.currentLevel && theLastUnlockedLevel > GameConstants.levelStartIndex)
			{
				level = Random.Range(GameConstants.levelStartIndex, theLastUnlockedLevel + 1);
			}
			GameConstants.currentLevel = level;
			GameConstants.levelDifficulty = (GameConstants.LevelDifficulty)GameConstants.difficulties_Level[level];
			GameConstants.sceneNumber = level;
			sceneToLoad = level;
			ResetSurvival();
			break;
		}
		}
		// A new level gets a fresh rescue, and the scene loads 1 s after the fade starts.
		GameConstants.isSaveUsed = false;
		fadeInOutManager.FadeOut();
		Invoke("LoadScene", 1f);
	}

	public int GetTheLastUnlockedLevel()
	{
		int result = 0;
		// Scans level keys 0 through sceneCount - levelStartIndex - 2 and keeps the highest
		// unlocked one, returning it plus one; with none unlocked the result is 1. Example: 12
		// scenes and levelStartIndex 2 check keys 0..8.
		for (int i = 0; i < SceneManager.sceneCountInBuildSettings - GameConstants.levelStartIndex - 1; i++)
		{
			if (GameConstants.isItemUnlocked(GameConstants.levelString + i))
			{
				result = i;
			}
		}
		return result + 1;
	}

	private void LoadScene()
	{
		// Sounds are stopped before the asynchronous load of sceneToLoad.
		AudioManager.instance.PauseSound("RotatingPunch");
		AudioManager.instance.StopAllSounds();
		SceneManager.LoadSceneAsync(sceneToLoad);
	}

	public void PreviousLevel()
	{
		int buildIndex = SceneManager.GetActiveScene().buildIndex;
		Debug.Log("Scene Count = " + SceneManager.sceneCountInBuildSettings + " Current Scene : " + (buildIndex - 1));
		// Nothing happens at build index 0. Otherwise the previous scene loads synchronously and
		// both level counters step back.
		if (buildIndex > 0)
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
			GameConstants.sceneNumber--;
			// The level before this one, whose enemies the next HUD reads.
			GameConstants.currentLevel--;
		}
	}

	public void RestartLevel()
	{
		int buildIndex = SceneManager.GetActiveScene().buildIndex;
		sceneToLoad = buildIndex;
		// Restarting in survival ends the run: survived levels are saved and survival state is
		// reset before the same scene reloads 1 s later.
		if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
		{
			GameConstants.SaveSurvivedLevels();
			GameConstants.ResetSurvivalMode();
			GameConstants.isSaveUsed = false;
		}
		Invoke("LoadScene", 1f);
	}

	private void LevelCompleted()
	{
		// Stars gained are the remaining punches plus the difficulty value, and the key
		// levelString + currentLevel is unlocked.
		GameConstants.starsCollected += totalPunches + (int)GameConstants.levelDifficulty;
		GameConstants.UnlockItem(GameConstants.levelString + GameConstants.currentLevel);
		if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
		{
			// Survival skips the menu: it counts the level, carries the remaining punches forward
			// and moves on at once.
			GameConstants.survivalLevelsCompleted++;
			GameConstants.SaveSurvivalPunches(totalPunches);
			NextLevel();
		}
		else
		{
			ZUIManager zUIManager = FindObjectOfType<ZUIManager>();
			zUIManager.OpenMenu(levelCompleteMenu);
			// This object's Menu becomes the one the complete menu returns to.
			levelCompleteMenu.PreviousMenu = GetComponent<Menu>();
		}
	}

	public void ResetSurvival()
	{
		// Only a run marked ended by LevelFailed is saved and reset; otherwise survival state
		// carries over.
		if (isGameEnded)
		{
			GameConstants.SaveSurvivedLevels();
			GameConstants.ResetSurvivalMode();
			GameConstants.isSaveUsed = false;
		}
	}

	public void LevelFailed()
	{
		ZUIManager zUIManager = FindObjectOfType<ZUIManager>();
		// A survival run with at least one level done ends on the complete menu, so its reward can
		// be collected, and the run is marked ended.
		if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL && GameConstants.survivalLevelsCompleted > 0)
		{
			zUIManager.OpenMenu(levelCompleteMenu);
			isGameEnded = true;
		}
		else
		{
			zUIManager.OpenMenu(levelFailedMenu);
		}
	}

	private void ShowLevelFailed()
	{
		AudioManager.instance.PlaySound("LevelFailed");
		levelFailedText.SetActive(true);
	}

	private void HideLevelFailed()
	{
		levelFailedText.SetActive(false);
	}

	private void ShowLevelComplete()
	{
		AudioManager.instance.PlaySound("LevelWon");
		levelCompleteText.SetActive(true);
	}

	private void HideLevelComplete()
	{
		levelCompleteText.SetActive(false);
	}

	public void AddPunchFromEnemyToCanvas(Transform target, bool isGoldenPunch)
	{
		// Golden punches add nothing here. For a regular punch, punching is re-enabled and a copy
		// of punchToAdd flies from the enemy's screen position to the punch counter.
		if (!isGoldenPunch)
		{
			if (!PlayerAttackController.instance.isPunchAllowed)
			{
				PlayerAttackController.instance.isPunchAllowed = true;
			}
			// Converts the enemy's world position to screen coordinates for the canvas origin,
			// which requires a main camera.
			origin.transform.position = Camera.main.WorldToScreenPoint(target.position);
			GameObject punch = Instantiate(punchToAdd, origin.transform.position, Quaternion.identity);
			punch.transform.SetParent(origin.transform);
			punch.transform.position = origin.transform.position;
			punch.transform.localScale = Vector3.one * 0.5f;
			// The copy starts at half scale and grows to full while moving over time seconds,
			// ignoring time scale. It is destroyed 0.5 s after the flight.
			iTween.ScaleTo(punch, Vector3.one, time);
			iTween.MoveTo(punch, iTween.Hash("position", punchDestination.transform.position, "easetype", Easetype, "ignoretimescale", true, "time", time, "oncomplete", "PunchAddedToCanvas", "oncompletetarget", gameObject));
			Destroy(punch, time + 0.5f);
		}
	}

	private void PunchAddedToCanvas()
	{
	}

	private void OpenSaveMe()
	{
		ZUIManager zUIManager = FindObjectOfType<ZUIManager>();
		zUIManager.OpenMenu(saveMeMenu);
	}

	[ContextMenu("Get References")]
	public void GetNecessaryReferences()
	{
		levelCompleteText = GameObject.Find("UIText-Great");
		levelFailedText = GameObject.Find("UIText-TryAgain");
	}

	[ContextMenu("Survival Mode")]
	public void UseSurvivalMode()
	{
		GameConstants.levelMode = GameConstants.LEVELMODE.SURVIVAL;
	}
}
