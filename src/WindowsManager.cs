using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Opens up to windowAtATime randomly chosen windows per wave and closes each one openDuration
/// seconds after it opens. The cycle stops when the player wins or loses.
/// </summary>
public class WindowsManager : MonoBehaviour
{
    public Animator[] windows;

    [Space(5)]
    public int windowAtATime = 2;
    [Space(5)]
    public float startWait, waveWait, objectWait, openDuration;


    Coroutine[] windowsClosing;

    bool pause;

    Coroutine windowsCoroutine;

    private void Start()
    {
        // An openDuration shorter than waveWait is raised to just under waveWait. For example,
        // with waveWait 3 a window stays open 2.9 seconds.
        if(openDuration < waveWait)
        {
            openDuration = waveWait - 0.1f;
        }
        // One longer than the time between two openings of a slot is cut to just under it, so a
        // window closes before its slot opens the next one.
        openDuration = Mathf.Min(openDuration, waveWait + windowAtATime * objectWait - 0.1f);
        // Holds one pending-close slot per window opened in a wave.
        windowsClosing = new Coroutine[windowAtATime];
        windowsCoroutine = StartCoroutine(ControlTheWindows());
    }

    private void OnEnable()
    {
        EventManager.StartListening(EventManager.instance.playerLoseEvent, OnGameEnd);
        EventManager.StartListening(EventManager.instance.playerWonEvent, OnGameEnd);
    }

    private void OnDisable()
    {
        EventManager.StopListening(EventManager.instance.playerLoseEvent, OnGameEnd);
        EventManager.StopListening(EventManager.instance.playerWonEvent, OnGameEnd);
    }

    private void Update()
    {
        
    }

    void OnGameEnd()
    {
        if (windowsCoroutine != null)
            StopCoroutine(windowsCoroutine);
    }

    IEnumerator ControlTheWindows()
    {
        yield return new WaitForSeconds(startWait);
        var waveOriginal = waveWait;
        var objectOriginal = objectWait;
        // Set to zero so the first wave and its first window open right after startWait. The saved
        // values are restored after first use.
        waveWait = objectWait = 0;

        // Slot i holds the index of the window last opened by slot i. The value -1 marks an empty
        // slot and never matches a window index.
        List<int> openedWindowsNum = new List<int>(windowAtATime);

        for(int i = 0; i < windowAtATime; i++)
        {
            openedWindowsNum.Add(-1);
        }

        while (true)
        {
            yield return new WaitForSeconds(waveWait);
            waveWait = waveOriginal;
            for (int i = 0; i < windowAtATime; i++)
            {
                yield return new WaitForSeconds(objectWait);
                objectWait = objectOriginal;

                // Rerolls until the pick differs from every slot's window. windows must hold more
                // entries than windowAtATime, or this loop never ends.
                var rndom = UnityEngine.Random.Range(0, windows.Length);

                //take another random interger until none of the currently open window picks it
                while (openedWindowsNum.Contains(rndom))
                {
                    rndom = UnityEngine.Random.Range(0, windows.Length);
                }

                windows[rndom].SetTrigger("Open");
                AudioManager.instance.PlaySound("WindowOpening");

                openedWindowsNum[i] = rndom;


                //if previous coroutine exists then stop it
                if (windowsClosing[i] != null)
                {
                    // The slot's earlier close has run by now, since openDuration is shorter than the
                    // time between two openings of a slot.
                    StopCoroutine(windowsClosing[i]);
                }

                windowsClosing[i] = StartCoroutine(CloseWindow(rndom));
            }
        }
    }

    IEnumerator CloseWindow(int wNumber)
    {
        yield return new WaitForSeconds(openDuration);

        windows[wNumber].SetTrigger("Close");
        AudioManager.instance.PlaySound("WindowClosing");
    }
}
