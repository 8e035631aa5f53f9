/*
 * Spawns pooled traffic, train or bird hurdles into lanes. Start sets delays from the global
 * difficulty, adds two default lanes if none are set, builds one queue of inactive instances per
 * vehicle tag under a child folder, and then starts the spawn coroutine. That coroutine picks
 * random lanes whose isAllowed flag is set. HurdleMovement clears the flag while a new vehicle is
 * still near the lane start, and the coroutine waits while the pause events hold the pause flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HurdleData
{
    public GameObject hurdlePrefab;
    public VehicleObject vehicleData;
}

[System.Serializable]
public class Vehicle
{
    public int lane;
    public Vector3 position = Vector3.zero;
    public Vector3 rotation = Vector3.zero;
    public bool isAllowed = true;
}
public class HurdleManager : MonoBehaviour
{
    public enum DifficultyLevels
    {
        EASY,
        MEDIUM,
        HARD
    }
    public DifficultyLevels difficulty;

    public enum VehicleType
    {
        SimpleTraffic,
        Train,
        Bird
    }
    DifficultyLevels defaultDifficulty;
    public VehicleType vehicleType;

    [Space(10)]
    [Tooltip("Must add the Asset data for specific Vehicle. Otherwise it won't be instantiated in scene")]
    public HurdleData[] vehicles;
    /// <summary>
    /// Keyed by each VehicleObject tag; the queue order decides which instance is reused next.
    /// </summary>
    public Dictionary<string, Queue<GameObject>> poolDictionary;
    public Dictionary<string, VehicleObject> vehiclesData;
    /// <summary>
    /// Lanes are indexed by their position in this list: spawned vehicles store that index as
    /// currentLane and toggle isAllowed on it.
    /// </summary>
    [Space(3)]
    [Tooltip(" Must assign atleast 1 lane data. Lane z positions and their Y rotation")]
    public List<Vehicle> vehicleStartPosition;
    [Space(3)]
    public string[] allTags;
   
    [Space(5)]
    public float startDelay;

    [Space(5)]
    public float waveDelay;

    [Space(5)]
    public float objectDelayOffset;

    /// <summary>
    /// Set to the radiusX of the last spawned vehicle, or zero for birds, and added to
    /// objectDelayOffset to give the wait before each spawn.
    /// </summary>
    float objectDelay;
    //The timer for half of vehicle length

    public static HurdleManager instance;
    [HideInInspector]
    public bool pause;
    [HideInInspector]
    public bool keepSpawning = true;

    // Start is called before the first frame update
    void Awake()
    {
        if (instance == null)
            instance = this;
    }
    private void Start()
    {
        // Runs before the two default lanes are made, so for trains it pushes out only the lanes
        // the list already holds, at most two.
        ManageDifficulty();

        // The two default lanes get lane numbers 1 and 2 and a zero position and rotation.
        if (vehicleStartPosition.Count <= 0)
        {
            vehicleStartPosition = new List<Vehicle>(2);
            for (int i = 0; i < 2; i++)
            {
                vehicleStartPosition.Add(new Vehicle());
                vehicleStartPosition[i].lane = i + 1;
                vehicleStartPosition[i].position = Vector3.zero;
                vehicleStartPosition[i].rotation = Vector3.zero;
            }
        }

        poolDictionary = new Dictionary<string, Queue<GameObject>>();
        vehiclesData = new Dictionary<string, VehicleObject>();
        allTags = new string[vehicles.Length];

        for (int a = 0; a < vehicles.Length;a++)
        {
            Queue<GameObject> vehicleQueue = new Queue<GameObject>(); // object for single vehicle type

            allTags[a] = vehicles[a].vehicleData.tag;

            // Dictionary.Add throws on a duplicate key, so each vehicle entry needs a distinct
            // tag.
            vehiclesData.Add(vehicles[a].vehicleData.tag, vehicles[a].vehicleData);

            GameObject folder = new GameObject();
            folder.name = vehicles[a].vehicleData.tag;
            folder.transform.SetParent(transform);
            // SpawnFromPool reuses instances in a cycle without checking whether they are active,
            // so spawn number size + 1 moves the first instance again.
            for (int i = 0; i < vehicles[a].vehicleData.size; i++)
            {
                //Initally all vehicles will be disabled .. When calling the method the object is de-queued and enqueued 
                //Continious this until all speicifc vehicle type are completed.. Then we go with other ones
                GameObject obj = Instantiate(vehicles[a].hurdlePrefab); 
                obj.SetActive(false);
                obj.transform.SetParent(folder.transform);
                vehicleQueue.Enqueue(obj);
            }
            poolDictionary.Add(vehicles[a].vehicleData.tag, vehicleQueue);


        }
        if (vehicles.Length > 0)
        {
            // Six is an upper bound on vehicles per wave; StartSpawning lowers it to the number of
            // vehicle entries.
            StartCoroutine(StartSpawning(6));
        }
        else
            Debug.LogError("You must add the vehicle data to the Hurdle Manager");
    }
    private void OnEnable()
    {
        // If EventManager.instance is not set yet, this method invokes itself again every 0.1
        // seconds until it can subscribe.
        if (EventManager.instance)
        {
            EventManager.StartListening(EventManager.instance.GamePauseEvent, OnGamePause);
            EventManager.StartListening(EventManager.instance.GameUnPaused, OnGameUnPaused);
        }
        else
            Invoke("OnEnable",0.1f); //Keep trying until the event manager is assigned
    }
    private void OnDisable()
    {
        EventManager.StopListening(EventManager.instance.GamePauseEvent, OnGamePause);
        EventManager.StopListening(EventManager.instance.GameUnPaused, OnGameUnPaused);

    }

    void OnGamePause()
    {
        pause = true;

    }
    void OnGameUnPaused()
    {
        pause = false;

    }

    /// <summary>
    /// The difficulty cast relies on GameConstants.levelDifficulty sharing integer values with
    /// DifficultyLevels. Trains add two seconds to the per-object offset on easy and medium. Their
    /// first two lanes have x widened by 1.32 and clamped to ±14, so x = 12 becomes 15.84 and then
    /// 14.
    /// </summary>
    void ManageDifficulty()
    {
        int extra = 0;
        var d = (int)GameConstants.levelDifficulty;
        difficulty = (DifficultyLevels)d;

        switch (vehicleType)
        {
            case VehicleType.SimpleTraffic:
                extra = 0;
                break;
            case VehicleType.Train:
                extra = 2;
                for (int i = 0; i < Mathf.Min(2, vehicleStartPosition.Count); i++)
                {
                    vehicleStartPosition[i].position =
                        new Vector3(
                            vehicleStartPosition[i].position.x*1.32f,
                            vehicleStartPosition[i].position.y,
                            vehicleStartPosition[i].position.z);


                    vehicleStartPosition[i].position =
                        new Vector3(
                            Mathf.Clamp(vehicleStartPosition[i].position.x,-14,14),
                            vehicleStartPosition[i].position.y,
                            vehicleStartPosition[i].position.z);
                }
                break;
            case VehicleType.Bird:
                extra = 0;
                break;
            default:
                extra = 0;
                break;
        }
        switch (difficulty)
        {
            case DifficultyLevels.EASY:
                startDelay = 1;
                waveDelay = 1.8f;
                objectDelayOffset = 3.2f+extra;
                break;
            case DifficultyLevels.MEDIUM:
                startDelay = 0.5f;
                waveDelay = 1.2f;
                objectDelayOffset = 2.8f+extra;
                break;
            case DifficultyLevels.HARD:
                startDelay = 0;
                waveDelay = 1f;
                objectDelayOffset = 1f; //Extra applies as force addition
                break;
            default:
                startDelay = 2;
                waveDelay = 1.8f;
                objectDelayOffset = 4+extra;
                break;
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Returns null for an unknown tag. Otherwise it takes the front instance, activates and places
    /// it, and puts it back at the tail. It sets objectDelay to that vehicle's radiusX, or zero for
    /// objects tagged Bird, so a longer vehicle leaves a longer gap before the next spawn. It also
    /// hands the lane index to HurdleMovement so that the lane can be blocked.
    /// </summary>
    GameObject SpawnFromPool(string tag, Vector3 position, Vector3 _rotation,int lane)
    {
        if (!poolDictionary.ContainsKey(tag))
        {
            return null;
        }

        var objectToSpawn = poolDictionary[tag].Dequeue();
        objectToSpawn.SetActive(true);
        objectToSpawn.transform.position = position;
        objectToSpawn.transform.localEulerAngles = _rotation;
        poolDictionary[tag].Enqueue(objectToSpawn);
        objectToSpawn.GetComponent<HurdleMovement>().SpawnedObject();
        objectDelay = vehiclesData[tag].radiusX;
        if (objectToSpawn.tag == "Bird")
            objectDelay = 0;
        objectToSpawn.GetComponent<HurdleMovement>().currentLane = lane;
        objectToSpawn.GetComponent<HurdleMovement>().canCheckForThisLane =true; 
        return objectToSpawn;

    }
    IEnumerator StartSpawning(int totalObjects)
    {
        float wave_Delay=0;
        // objectDelay is still zero here, so it becomes -objectDelayOffset and the first spawn
        // wait works out to zero.
        objectDelay = objectDelay - objectDelayOffset;
         yield return new WaitForSeconds(startDelay);
        Vector3 spawnPos = Vector3.zero;
        if (vehicles.Length < totalObjects)
            totalObjects = vehicles.Length;
      while (keepSpawning)
      {
            // wave_Delay starts at zero so the first wave has no extra wait, and it becomes
            // waveDelay once a vehicle is attempted; pause is then polled every half second.
            yield return new WaitForSeconds(wave_Delay);
            while (pause)
            {
                yield return new WaitForSeconds(0.5f);
            }
            for (int i = 0; i < totalObjects;i++)
            {
                wave_Delay = waveDelay;
                float wait = objectDelay + objectDelayOffset;

                yield return new WaitForSeconds(wait);
                int r = Random.Range(0, vehicleStartPosition.Count);
                // Blocked lanes are re-rolled every 0.2 seconds, so if every lane stays blocked,
                // spawning waits here.
                while (!vehicleStartPosition[r].isAllowed)
                {
                    yield return new WaitForSeconds(0.2f);
                    r = Random.Range(0, vehicleStartPosition.Count);
                }
                Vector3 pos = vehicleStartPosition[r].position;

                // allTags has one entry per vehicles element, so this index also selects from
                // vehicles directly.
                var rTag = Random.Range(0, allTags.Length);

                var t = SpawnFromPool(vehicles[rTag].vehicleData.tag, pos, vehicleStartPosition[r].rotation,r);
            }
        }
            yield return null;
    }
}
