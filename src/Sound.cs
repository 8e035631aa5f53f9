/*
 * Inspector data for one named sound: a category plus one or more clip variants, each with loop,
 * volume and pitch. AudioManager gives source one slot per variant, fills the slots only when
 * shouldGenerateSource is set, and plays a random one.
 */
using UnityEngine;


[System.Serializable]
public class Sound
{

    public string soundName;
    public SoundCategories soundCategories;

    [Space(5)]
    public soundSpec[] sounds;
    [Space(5)]

    [Tooltip("Whether this sound type will be played by audio manager or not ? True if \"Yes\" ")]
    public bool shouldGenerateSource;
    [HideInInspector]
    public AudioSource[] source;

#region Great Additions
    [System.Serializable]
    public class soundSpec
    {
        public AudioClip clip;
        public bool loop;

        [Range(0f, 1f)]
        public float volume = 1;

        [Range(0.1f, 3f)]
        public float pitch = 1;




    }
    #endregion
    public enum SoundCategories
    {
        Sound,
        Music
    }

}
