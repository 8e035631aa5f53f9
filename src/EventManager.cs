/*
 * Keeps one persistent instance that maps event-name strings to UnityEvents, so components can
 * subscribe, unsubscribe and broadcast by name without holding references to each other. Awake
 * makes the first instance the static one and creates its dictionary, and later copies destroy
 * their game object. StartListening creates an event the first time a name is subscribed to, so
 * TriggerEvent on a name nobody has subscribed to does nothing. The public string fields hold the
 * names that callers pass in and can be edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//Contain all string for the events that you want to trigger or are they already trigered
public class EventManager : MonoBehaviour
{
    /// <summary>
    /// One UnityEvent per name, shared by every listener of that name; created in Init.
    /// </summary>
    private Dictionary<string, UnityEvent> eventDictionary;

    public static EventManager instance;

    [Header("Events Strings")]
    [Tooltip("When Attack button is pressed")]
    public string attackEvent = "Attack";
    public string weaponReleasedEvent = "WeaponReleased";
    public string weaponHitWithEnemy = "Weapon Hits Enemy";
    public string weaponMissed = "Weapon Missed";
    public string useGoldenWeaponEvent = "UseGoldenPunch";
    public string splitGoldenPunch = "SplitGoldenPunch";
    public string enemyDestroyedEvent = "EnemyDestroyed";
    public string playerWonEvent = "PlayerWon";
    public string playerLoseEvent = "PlayerLose";
    public string GamePauseEvent = "GamePaused";
    public string GameUnPaused = "GameUnPaused";
    public string CoinCollectedEndEvent = "CoinCollected";

    public string Tutorial_attackButton = "TutorialAttack";
    public string Tutorial_InPossition = "TutorialArrowInPosition";
    public string Tutorial_End = "TutorialAttack";

    public string Popup_OKButton = "OkButtonCalled";
    public string Popup_Cancel = "CancelCalled";

    public string OnRewardedAd_Completed = "Give Reward";
    public string OnRewardedAd_NoVideo = "No Video";


    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            Init();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }


    void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
    }


    //Add a listener to an event
    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        // Keys compare by exact string, so names that differ in case or spacing are separate
        // events.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {//if this event has been listened to before do this
            thisEvent.AddListener(listener);
        }
        else
        {//else create the event in the dictonary and add it to listener
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    //Remove a listener from an event
    public static void StopListening(string eventName, UnityAction listener)
    {
        if (instance == null) return;
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            // Removing a listener that was never added leaves the event unchanged; the event stays
            // in the dictionary even once it has no listeners.
            thisEvent.RemoveListener(listener);
        }
    }

    //call the event
    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            // Runs every listener registered under this name before returning.
            thisEvent.Invoke();
        }
    }
}
