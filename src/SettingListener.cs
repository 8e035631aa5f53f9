/*
 * Backs the settings panel. OnShowCompleted copies the stored sound, music and vibration flags
 * into private fields and picks each toggle's sprite to match. Each Change method flips its cached
 * flag, stores the new value through GameConstants and swaps the sprite. Because the flags are
 * cached, a toggle pressed before OnShowCompleted runs flips from false. Turning music on also
 * starts a track through AudioManager, and turning vibration on gives a short buzz. Rate us waits
 * on the shared popup's OK and Cancel events, and the last three buttons hand off to ad and
 * purchase helpers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SettingListener : MonoBehaviour
{

    [Header("Sound Management")]
    public Sprite soundEnabled;
    public Sprite soundDisabled;
    public Image soundImage;

    [Header("Music Management")]
    [Space(5)]
    public Sprite musicEnabled;
    public Sprite musicDisabled;
    public Image musicImage; 

    [Header("Vibration Management")]
    [Space(5)]
    public Sprite vibrationEnabled;
    public Sprite vibrationDisabled;
    public Image vibrationImage; 

    /// <summary>
    /// Cached flags that the toggles flip instead of re-reading storage, so they must match what
    /// OnShowCompleted loaded.
    /// </summary>
    private bool isSoundEnabled;
    private bool isMusicEnabled;
    private bool isVibrationEnabled;

    public void OnShowCompleted()
    {
        isSoundEnabled = GameConstants.isSoundEnabled();
        isMusicEnabled = GameConstants.isMusicEnabled();
        isVibrationEnabled = GameConstants.isVibrationEnabled();

        if (isSoundEnabled)
        {
            soundImage.sprite = soundEnabled;
        }
        else
        {
            soundImage.sprite = soundDisabled;
        }

        if (isMusicEnabled)
        {
            musicImage.sprite = musicEnabled;
        }
        else
        {
            musicImage.sprite = musicDisabled;
        }

        if (isVibrationEnabled)
        {
            vibrationImage.sprite = vibrationEnabled;
        }
        else
        {
            vibrationImage.sprite = vibrationDisabled;
        }
    }

    public void ChangeSoundStatuc()
    {
        // The flag flips first, then the new state is stored and shown, so storage, sprite and
        // field end up in agreement.
        isSoundEnabled = !isSoundEnabled;

        if (isSoundEnabled)
        {
            GameConstants.Enable_Sound();
            soundImage.sprite = soundEnabled;
        }
        else
        {
            GameConstants.Disable_Sound();
            soundImage.sprite = soundDisabled;
        }
    }

    public void ChangeMusicStatuc()
    {
        isMusicEnabled = !isMusicEnabled;

        if (isMusicEnabled)
        {
            GameConstants.Enable_Music();
            musicImage.sprite = musicEnabled;
            // Build indices above 1 count as gameplay: index 2 plays Gameplay, while 0 and 1 play
            // MainMenu.
            if(SceneManager.GetActiveScene().buildIndex > 1) {
                AudioManager.instance.PlaySound("Gameplay");
            } else {
                AudioManager.instance.PlaySound("MainMenu");
            }
        }
        else
        {
            GameConstants.Disable_Music();
            musicImage.sprite = musicDisabled;
            // All music stops, whichever track was playing.
            AudioManager.instance.StopAllMusic();
        }
    }

    public void ChangeVibrationStatuc()
    {
        isVibrationEnabled = !isVibrationEnabled;

        if (isVibrationEnabled)
        {
            GameConstants.Enable_Vibration();
            vibrationImage.sprite = vibrationEnabled;
            // Only the switch to on buzzes.
            Vibration.Vibrate(55); 
        }
        else
        {
            GameConstants.Disable_Vibration();
            vibrationImage.sprite = vibrationDisabled;
        }
    }

    public void RateUs()
    {

        // The manager is looked up on each press; a scene without a ZUIManager makes the next line
        // throw.
        ZUIManager uiMngr = FindObjectOfType<ZUIManager>();
        // Both listeners are added on every call; OK or Cancel removes both again.
        uiMngr.OpenPopup("PopUp", string.Empty, "Rate us", true);
        EventManager.StartListening(EventManager.instance.Popup_OKButton, OpenRateUS);
        EventManager.StartListening(EventManager.instance.Popup_Cancel, StopListening);
    
    }

    private void OpenRateUS()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
        // The listeners are removed after opening, so a later popup's OK doesn't open it again.
        StopListening();
    }

    /// <summary>
    /// Removes both Rate us listeners, so the popup's next use opens nothing.
    /// </summary>
    private void StopListening()
    {
        EventManager.StopListening(EventManager.instance.Popup_Cancel, StopListening);
        EventManager.StopListening(EventManager.instance.Popup_OKButton, OpenRateUS);
    }

    public void MoreGames()
    {
        UnityAdListener.instance.ShowVideoAd();
    }

    public void RemoveAds()
    {
        IAPGameConstants.IAP_NoAds();
    }

    public void RestorePurchases()
    {
        IAPGameConstants.IAP_RestorePurchases();
    }

}
