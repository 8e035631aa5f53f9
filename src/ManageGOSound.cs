/*
 * Ties an object's sound to the game pause events. In AssignSound mode it loads a named clip from
 * AudioManager at start onto a new source, then mutes it on pause and unmutes it on resume. In
 * DisableOnEnd mode it mutes any existing source and deactivates the object on pause, then
 * reverses both on resume.
 */
using UnityEngine;

public class ManageGOSound : MonoBehaviour
{

    [Header("Assign onStart or simple Disable on End")]
    public ManageSound GOSoundManage;
    public enum ManageSound
    {
        AssignSound,
        DisableOnEnd
    }

    public string soundToAssign;
    AudioClip myClip;
    AudioSource audioSource;

    void Start()
    {
        // An unknown name creates nothing and leaves audioSource null, so the AssignSound handlers
        // then do nothing.
        if (AudioManager.instance.IsSoundAvailable(soundToAssign))
        {
            myClip = AudioManager.instance.GetSoundClip(soundToAssign);
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.clip = myClip;
            // The clip is set after the source woke, so it is started here when sounds are on.
            if (GameConstants.isSoundEnabled())
                audioSource.Play();
        }
    }

    /// <summary>
    /// Listeners are removed in OnDestroy rather than OnDisable, so the resume handler can still
    /// reach an object that DisableOnEnd deactivated.
    /// </summary>
    private void OnEnable()
    {
        EventManager.StartListening(EventManager.instance.GamePauseEvent, OnGameEnd);
        EventManager.StartListening(EventManager.instance.GameUnPaused,OnGameResume);
    }
    private void OnDestroy()
    {
        EventManager.StopListening(EventManager.instance.GamePauseEvent, OnGameEnd);
        EventManager.StopListening(EventManager.instance.GameUnPaused, OnGameResume);
    }
    private void OnGameEnd()
    {
        switch (GOSoundManage)
        {
            case ManageSound.AssignSound:
                if (audioSource != null)
                {
                    audioSource.mute = true;
                }
                break;
            case ManageSound.DisableOnEnd:
                // DisableOnEnd works on any AudioSource already on the object, not on one created
                // here.
                if (gameObject.GetComponent<AudioSource>())
                {
                    gameObject.GetComponent<AudioSource>().mute = true;
                }
                transform.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    private void OnGameResume()
    {
        switch (GOSoundManage)
        {
            case ManageSound.AssignSound:
                if (audioSource != null)
                {
                    audioSource.mute = false;
                }
                break;
            case ManageSound.DisableOnEnd:
                if (gameObject.GetComponent<AudioSource>())
                {
                    gameObject.GetComponent<AudioSource>().mute = false;
                }
                transform.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

}
