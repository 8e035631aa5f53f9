/*
 * Keeps one persistent instance that holds prefab references for players, weapons, UI and the
 * golden punch, and seeds first-run defaults in Awake. On the first launch it sets the sale timer,
 * 100 coins, one golden punch and one spin, then turns vibration, sound and music on.
 */
using UnityEngine;

/// <summary>
/// This class contain all the reference of Prefabs that needs to be instantiate by unity on scene start 
/// </summary>
public class PrefabsContainer : MonoBehaviour
{
    public GameObject[] Players;
    public GameObject[] Weapons;

    [Space(7)]
    [Header("UI Prefabs")]
    public GameObject UIAds;
    public GameObject fadeInFadeOut;

    [Space(7)]
    [Header("Special Punch")]
    public GameObject GoldenPunch;

    public static PrefabsContainer instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // Also runs in copies that are being destroyed, but only until the first-run marker is
        // written.
        if(GameConstants.IsGameStartedForFirstTime())
        {
            GameConstants.SetNextSaleTime();
            GameConstants.SetCoins(100, false);
            GameConstants.AddGoldenPunches(1);

            GameConstants.SetSpin(1);

            GameConstants.Enable_Vibration();

            GameConstants.GameStartedForFirstTime();

            GameConstants.Enable_Sound();
            GameConstants.Enable_Music();
            
        }

    }

    public void GetUIAds()
    {
        GameObject temp = GameObject.FindGameObjectWithTag("UI");
    }


}
