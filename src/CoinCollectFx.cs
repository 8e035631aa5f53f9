using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns icons that fly from an origin to a header destination, then fires CoinCollectedEndEvent
/// when done.
/// </summary>
public class CoinCollectFx : MonoBehaviour
{
    [Header("Coins")]
    public  GameObject origin;
    public GameObject destination;
    public GameObject coin;
    public  int amount = 10;
    public  float time = 0.5f;
    public  float rate = 0.2f;
    public  GameObject CoinFX;
    GameObject defaultCoinOrigin;


    [Header("Golden Punch")]
    public  GameObject punchOrigin;
    public  GameObject punchDestination;
    public  GameObject punch;
    public  GameObject punchFX;
    public  int punchesAmount;

    GameObject defaultOrigin;

    [Header("Generic")]
    public iTween.EaseType Easetype;
    public AudioSource Aud;
    public Vector3 offsetOrigin;
    public Vector3 offsetDestination;

    void Start()
    {
        CoinFX.SetActive(false);
        punchFX.SetActive(false);
    }

    public void PlayCoinsAnimation(int coins)
    {
        amount = coins;
        StartCoroutine(SpawnCoins());
    }

    /// <summary>
    /// Temporarily swaps the origin; SpawnCoins restores the default at the end. The default is
    /// saved once, so overlapping calls keep the original origin.
    /// </summary>
    public void PlayCoinsAnimation(int coins, GameObject newOrigin)
    {
        amount = coins;
        if (defaultCoinOrigin == null)
            defaultCoinOrigin = origin;
        origin = newOrigin;
        StartCoroutine(SpawnCoins());
    }

    IEnumerator SpawnCoins()
    {
        CoinFX.SetActive(true);
        // A new holder object is made each run and destroyed once its last icon is gone.
        GameObject orign = new GameObject("CoinToInstantiate");
        orign.transform.position = origin.transform.position;
        orign.transform.SetParent(coin.transform.parent);
        orign.transform.localScale = Vector3.one;
        float divider = amount;

        // One icon a coin; with amount 100 and rate 0.2 that takes about 20 seconds.
        for (int i = 0; i < amount; i++)
        {

            //generate a new coin Instance of the coin
            GameObject C = Instantiate(coin, orign.transform.position, Quaternion.identity);
            //define the parent of the coin in hierarchy
            C.transform.SetParent(orign.transform);
            //update the position
            C.transform.position = origin.transform.position + offsetOrigin;

            //apply the movement to the position we need
            iTween.MoveTo(C, iTween.Hash("position", destination.transform.position + offsetDestination, "easetype", Easetype, "ignoretimescale", true, "time", time));

            //play the sound
            if (Aud.isPlaying == false)
            {
                // Only starts the sound when it is not already playing, so it does not restart for
                // every icon.
                Aud.Play();
            }

            //reset the scale so we can see the coin
            C.transform.localScale = Vector3.one;

            //destroy the coin after time passed
            Destroy(C, time + 0.5f);

            
            // Realtime wait and ignoretimescale keep the effect running while the game is paused.
            yield return new WaitForSecondsRealtime(rate);

        }

        // Restores this effect's own saved origin, whatever the punch effect changed.
        if (defaultCoinOrigin != null)
        {
            origin = defaultCoinOrigin;
        }

        Destroy(orign, time + 0.5f);
        CoinFX.SetActive(false);
        EventManager.TriggerEvent(EventManager.instance.CoinCollectedEndEvent);
    }

    public void PlayPunchAnimation(int punches)
    {
        punchesAmount = punches;
        StartCoroutine(SpawnPunches());
    }

    public void PlayPunchAnimation(int punches, GameObject newOrigin)
    {
        punchesAmount = punches;
        if (defaultOrigin == null)
            defaultOrigin = punchOrigin;
        punchOrigin = newOrigin;
        StartCoroutine(SpawnPunches());
    }

    IEnumerator SpawnPunches()
    {
        punchFX.SetActive(true);
        GameObject orign = new GameObject("punchToInstantiate");
        orign.transform.position = punchOrigin.transform.position;
        orign.transform.SetParent(punch.transform.parent);
        orign.transform.localScale = Vector3.one;

        // Fewer icons than punches: 150 shows 76 (150/2 + 1), 300 shows 101 (300/3 + 1).
        if (punchesAmount < 200)
        {
            punchesAmount = punchesAmount / 2;
        }
        else
        {
            punchesAmount = punchesAmount / 3;
        }

        // Forces normal game speed while punches fly, overriding any pause.
        Time.timeScale = 1;


        for (int i = 0; i <= punchesAmount; i++)
        {

            //generate a new Instance of the punch
            GameObject C = Instantiate(punch, orign.transform.position, Quaternion.identity);
            //define the parent of the punch in hierarchy
            C.transform.SetParent(orign.transform);
            //update the position
            C.transform.position = punchOrigin.transform.position + offsetOrigin;
            //apply the movement to the position we need

            iTween.MoveTo(C, iTween.Hash("position", punchDestination.transform.position + offsetDestination, "easetype", Easetype, "ignoretimescale", true, "time", time));

            //play the sound
            if (Aud.isPlaying == false)
            {
                Aud.Play();
            }
            //reset the scale so we can see the punch
            C.transform.localScale = Vector3.one * 2;

            //destroy the punch after time passed
            Destroy(C, time + 1);

            yield return new WaitForSecondsRealtime(rate + 0.2f);
        }

        // Restores this effect's own saved origin, whatever the coin effect changed.
        if (defaultOrigin != null)
        {
            punchOrigin = defaultOrigin;
        }

        Destroy(orign, time + 1);
        punchFX.SetActive(false);
        EventManager.TriggerEvent(EventManager.instance.CoinCollectedEndEvent);
    }

}
