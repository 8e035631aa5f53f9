/*
 * Pause screen for a level. Enabling it pauses the game and the RotatingPunch sound. Its buttons
 * resume, restart the current scene, go home or to level selection, or load scene 0. Restart and
 * Home un-pause, fade out and load one second later through Invoke of LoadScene, which stops all
 * sounds before loading sceneToLoad. Invoke counts its delay in scaled time, which a pause that
 * sets Time.timeScale to 0 would hold.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuListener : MonoBehaviour
{
    int sceneToLoad;

    private void OnEnable()
    {
        Pause();
    }

    void Pause()
    {
        GameConstants.PauseGame();
        AudioManager.instance.PauseSound("RotatingPunch");
    }

    public void Resume()
    {
        GameConstants.UnPause();
        // Restarts the RotatingPunch sound that Pause paused.
        AudioManager.instance.PlaySound("RotatingPunch");
    }

    public void Restart()
    {
        GameConstants.UnPause();

        FadeOut();
        // Reloads the active scene by its build index.
        sceneToLoad = SceneManager.GetActiveScene().buildIndex;
        Invoke("LoadScene", 1f);
    }

    public void Home()
    {
        GameConstants.UnPause();

        FadeOut();
        // The menu scene sits just before the first level, matching the offset MainMenuListener
        // uses for levels.
        sceneToLoad = GameConstants.levelStartIndex - 1;
        Invoke("LoadScene", 1f);
    }

    public void LevelSelection()
    {
        GameConstants.selectedMenu = GameConstants.MENU.LEVELMENU;
        // selectedMenu makes the main menu open level selection when it shows.
        Home();
    }

    public void Settings()
    {
        GameConstants.UnPause();
        AudioManager.instance.StopAllSounds();
        // Loads at once, with no fade or delay.
        SceneManager.LoadScene(0);
    }

    private void Update()
    {
        // GetKey is true on every frame the key is held. It only un-pauses and does not hide this
        // menu.
        if (Input.GetKey(KeyCode.Escape))
        {
            GameConstants.UnPause();
        }
    }

    public void OpenLevelsMenu()
    {
        GameConstants.selectedMenu = GameConstants.MENU.LEVELMENU;
        Home();
    }

    void FadeOut()
    {
        FadeInOutManager fadeManager = FindObjectOfType<FadeInOutManager>();
        fadeManager.FadeOut();
    }

    void LoadScene()
    {
        AudioManager.instance.StopAllSounds();
        SceneManager.LoadSceneAsync( sceneToLoad);
    }
}
