using UnityEngine;
using UnityEngine.UI;

public class FPSTest : MonoBehaviour
{

    public Text txtFps;
    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float fpsRate = 0;
    private float totalTime = 0;
    private float updateInterval = 0.5F;
    private float timeleft; // Left time for current interval

    void Start()
    {
        // Asks the platform for at most 60 frames per second.
        Application.targetFrameRate = 60;
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds the per-frame rate, scaled by timeScale. Thirty frames of 1/60 s add 1800, and 1800
        // / 30 shows 60.00.
        accum += Time.timeScale / Time.unscaledDeltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0F)
        {
            // display two fractional digits (f2 format)
            fpsRate = accum / frames;
            txtFps.text = "FPS = " + fpsRate.ToString("f2");
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }

    }

}
