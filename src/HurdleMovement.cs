/*
 * Drives one pooled hurdle along a fixed world direction. A forward raycast from the front of the
 * vehicle checks for something ahead every 0.3 seconds, or every 2 seconds once blocked. While
 * blocked the speed drops by one per second; otherwise it climbs back toward the data speed. After
 * a spawn it keeps its lane in HurdleManager closed until it has moved away from the lane start,
 * and it deactivates itself once it is far enough from the world origin.
 */
using UnityEngine;
public class HurdleMovement : MonoBehaviour, IHurdleMovement
{
    public VehicleObject myVehicleData;
    float speed;
    float defaultSpeed;

    public GameObject hitObject;
    public float currentDistance;
    Vector3 currentPos;
    public int currentLane;

    public float distanceFromInitialPos;

    Animator birdAnim;
    BoxCollider birdCollider;
    float currentTime;
    bool isHitting;
    private RaycastHit hit; // To get the collider encountered
    public Vector3 direction = Vector3.forward;
    public float rayLength = 5f;
    public float distanceToDisable = 10f;
    float timeFrame=2;
    float originUpward_Offset = 0.25f; //IN EDITOR VALUE TO PLUG IN

    public bool canCheckForThisLane = true;
    float spawnedZ; // The z of the last spawn, taken into distanceToDisable

    void OnEnable()
    {
        speed = myVehicleData.speed;
        defaultSpeed = speed;

        if (transform.tag == "Bird")
        {
            if (birdAnim == null || birdCollider == null)
            {
                birdAnim = transform.GetChild(0).GetComponent<Animator>();
                birdCollider = GetComponent<BoxCollider>();
            }
        }

        if (transform.tag == "Bird")
        {


            birdAnim.SetTrigger("Idle");
            birdCollider.enabled = true;
        }
        EventManager.StartListening(EventManager.instance.GamePauseEvent, OnGamePause);
        EventManager.StartListening(EventManager.instance.GameUnPaused, OnGameUnPaused);
    }

    private void OnDisable()
    {
        EventManager.StopListening(EventManager.instance.GamePauseEvent, OnGamePause);
        EventManager.StopListening(EventManager.instance.GameUnPaused, OnGameUnPaused);
    }
    void OnGamePause()
    {
        var audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.mute = true;
        }
    }
    void OnGameUnPaused()
    {
        var audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.mute = false;
        }
    }
    /// <summary>
    /// Called by HurdleManager after it places the object; the ray length becomes radiusX plus two.
    /// </summary>
    public void SpawnedObject()
    {
        rayLength = myVehicleData.radiusX+2f;
        // Adds this spawn's z in place of the last spawn's, so the limit stays the same each time
        // this pooled object is reused.
        distanceToDisable = distanceToDisable - spawnedZ + this.transform.position.z;
        spawnedZ = this.transform.position.z;

    }
    // Update is called once per frame
    void Update()
    {
        if (currentTime > 0)
        {
            currentTime -= Time.deltaTime;
        }
        else
        {
            CheckIfHitting();

            if (isHitting)
                currentTime = timeFrame;
            else
                currentTime = 0.3f;

        }

        if (canCheckForThisLane)
        {
            // The lane reopens once the vehicle is more than 2 + radiusX / 2 from the lane start,
            // so with radiusX 4 it reopens after 4 units. distanceFromInitialPos is refreshed only
            // in CheckIfHitting.
            if (distanceFromInitialPos < 2 + (myVehicleData.radiusX * 0.5f))
            {
                HurdleManager.instance.vehicleStartPosition[currentLane].isAllowed = false;
            }
            else
            {
                HurdleManager.instance.vehicleStartPosition[currentLane].isAllowed = true;
                canCheckForThisLane = false;
            }
        }

        if (isHitting)
        {
            speed -= 1 * Time.deltaTime;
            hitObject = hit.collider.gameObject;
        }
        else
        {
            // This step is not scaled by time: recovery is one unit per frame, and the clamp below
            // caps it at the data speed.
            speed += 1;
            hitObject = null;
        }

        speed = Mathf.Clamp(speed, 0, defaultSpeed);
        Debug.DrawRay(transform.position + (Vector3.up * originUpward_Offset) + (transform.forward * myVehicleData.radiusX), transform.forward * rayLength, Color.red);
        transform.Translate(direction * speed * Time.deltaTime,Space.World);

    }

    private void LateUpdate()
    {
        // Distance is measured from the world origin rather than the spawn point, so
        // distanceToDisable works as a radius around the origin that SpawnedObject shifts by the
        // spawn z.
        currentDistance = Vector3.Distance(transform.position, Vector3.zero);
        if (currentDistance > distanceToDisable)
            transform.gameObject.SetActive(false);
    }

    void CheckIfHitting()
    {
        if (transform.gameObject.tag == "Bird")
        {
            // Birds use a level ray 0.5 long, which overrides the length SpawnedObject set.
            originUpward_Offset = 0;
            rayLength = 0.5f;
        }
        Ray ray = new Ray(transform.position + (Vector3.up * originUpward_Offset) + (transform.forward * myVehicleData.radiusX), transform.forward * rayLength);
        distanceFromInitialPos = Vector3.Distance(transform.position, HurdleManager.instance.vehicleStartPosition[currentLane].position);

        

          isHitting = Physics.Raycast(ray, out hit, rayLength);
    }

    public void Death_ForBird()
    {
        birdAnim.SetTrigger("Death");
        birdCollider.enabled = false;
    }
}
