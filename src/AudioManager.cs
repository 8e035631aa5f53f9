using System.Collections.Generic;
using UnityEngine;

/// THIS AUDIO MANAGER CAN BE USED TO EXTERNALLY CONTROL THE VOLUME OF MUSIC AND SOUNDS
/// 
public class AudioManager : MonoBehaviour
{
    public Sound[] mySounds; //note that each sound can have multiple sounds or an array of sounds attached to it 

    List<Sound> allMusic = new List<Sound>(); //this was made for recursively managing the music off or on
    List<Sound> allOtherSounds = new List<Sound>();//all other non music/ambience sounds

    public static bool isSoundEnabled; //pretty useful if you want to remotely control the volume of sounds using a button
    Sound allSounds; //in case you want to play all sounds together or something like that.

    public static AudioManager instance; //as usual self instantiate

    private void Awake()
    {
        //Self instantiate on awake
        //so it calls early
        if (instance == null)
        {
            // The first instance survives scene loads; any later copy destroys itself before
            // touching the sound list.
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            //Destroy accidentally created gameobjects !
            //for example From multiple scene loads.
            Destroy(this.gameObject);
            return;
        }



        foreach (Sound s in mySounds)
        {

            // A missing first clip skips only this sound; the sounds after it still get sources
            // and join their category lists.
            if (s.sounds[0].clip == null)
            {
                Debug.LogWarning("Clip Missing for sound : " + s.soundName);
                continue;
            }

            // The array is always sized to the variants, but holds nulls when shouldGenerateSource
            // is false.
            s.source = new AudioSource[s.sounds.Length];
            if (s.shouldGenerateSource)
            {
                for (int i = 0; i < s.sounds.Length; i++)
                {
                    // Every source sits on this persistent object, so sounds keep playing across
                    // scene loads.
                    s.source[i] = gameObject.AddComponent<AudioSource>();
                    s.source[i].clip = s.sounds[i].clip;
                    s.source[i].volume = s.sounds[i].volume;
                    s.source[i].pitch = s.sounds[i].pitch;

                    s.source[i].loop = s.sounds[i].loop;
                }
            }
            if (s.soundCategories == Sound.SoundCategories.Music)
                allMusic.Add(s);
            else
                allOtherSounds.Add(s);
        }

    }
    public void PlaySound(string name)
    {
        // Lookup is by exact name; the first match wins when names repeat.
        Sound s = System.Array.Find(mySounds, sound => sound.soundName == name);
        if (s == null)
            return;

        switch (s.soundCategories)
        {
            case Sound.SoundCategories.Sound:
                if (!GameConstants.isSoundEnabled())
                    return;
                break;
            case Sound.SoundCategories.Music:
                if (!GameConstants.isMusicEnabled())
                    return;
                break;
            
            default:
                break;
        }
        
        // Only the first variant's clip is checked here, even though any variant may be chosen
        // below.
        if (s == null || s.sounds[0].clip == null)
            return;
        // Starting a music track stops every other music track first, so only one plays at a time.
        if (s.soundCategories == Sound.SoundCategories.Music)
            StopAllMusic();
        int rand = Random.Range(0, s.sounds.Length);

        // Needs generated sources; with shouldGenerateSource off this entry is null and nothing plays.
        if (s.source[rand])
            s.source[rand].Play();
        
    }

    public void StopAllMusic()
    {
        for (int i = 0; i < allMusic.Count; i++)
        {
            for (int j = 0; j < allMusic[i].source.Length; j++)
            {
                if (allMusic[i].source[j])
                    allMusic[i].source[j].Stop();
            }
        }
    }

    public void PauseSound(string name)
    {
        Sound s = System.Array.Find(mySounds, sound => sound.soundName == name);
        if (s == null || s.sounds[0].clip == null)
            return;
        for (int i = 0; i < s.sounds.Length; i++)
        {
            if (s.source[i])
                s.source[i].Stop();
        }

    }


    public void StopAllSounds()
    {
        for (int i = 0; i < allOtherSounds.Count; i++)
        {
            for (int j = 0; j < allOtherSounds[i].source.Length; j++)
            {
                // The null test lets sounds without generated sources be skipped.
                if (allOtherSounds[i].source[j])
                    allOtherSounds[i].source[j].Stop();

            }
        }

    }

    public void StopAllLoopSounds()
    {
        for (int i = 0; i < allOtherSounds.Count; i++)
        {
            for (int j = 0; j < allOtherSounds[i].source.Length; j++)
            {
                if (allOtherSounds[i].source[j] && allOtherSounds[i].source[j].loop)
                    allOtherSounds[i].source[j].Stop();
            }
        }
    }
    public AudioClip GetSoundClip(string clipName)
    {
        Sound s = System.Array.Find(mySounds, sound => sound.soundName == clipName);

        // Assumes the name exists; callers check with IsSoundAvailable first.
        return s.sounds[0].clip;
    }

    public bool IsSoundAvailable(string clipName)
    {
        Sound s = System.Array.Find(mySounds, sound => sound.soundName == clipName);

        return s == null ? false : true;
    }

}
