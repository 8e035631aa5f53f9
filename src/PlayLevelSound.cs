using UnityEngine;

public class PlayLevelSound : MonoBehaviour
{
    /// <summary>
    /// The name must match a soundName in AudioManager; an unknown name plays nothing.
    /// </summary>
    public string levelSound="None";

    // Start is called before the first frame update
    void Start()
    {
        AudioManager.instance.PlaySound(levelSound);
    }
}
