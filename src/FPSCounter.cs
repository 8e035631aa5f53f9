using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the average frame rate, refreshed every half second.
/// </summary>
public class FPSCounter : MonoBehaviour
{

    public Text fpsText;
    private float updateInterval = 0.5f;

    private float accum;
    // FPS accumulated over the interval
    private float frames; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    private static FPSCounter instance; // The one counter kept across scenes

    void Start()
    {
        if (fpsText == null)
        {
            if(GetComponent<Text>())
            {
                fpsText = GetComponent<Text>();
            }
        }

        timeleft = updateInterval;

        // A counter from an earlier load is kept already, so this copy goes with its root.
        if (instance != null)
        {
            Destroy(transform.parent.root.gameObject);
            return;
        }
        instance = this;
        // Keeps the whole root object alive across scenes. This needs the object to have a parent.
        DontDestroyOnLoad(transform.parent.root.gameObject);
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds this frame's rate, scaled by timeScale. Frames of 0.02 s at timeScale 1 add 50
        // each. While paused (timeScale 0) the reading drops to 0.
        accum += Time.timeScale / Time.unscaledDeltaTime;
        ++frames;

        if (timeleft <= 0)
        {
            fpsText.text = "FPS - " + (accum / frames).ToString("f2");
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
