using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Places the player, builds the aiming targets and sweeps the arrow between -angleRotation and
/// +angleRotation degrees; in tutorial mode it also halts the sweep once the arrow points at an
/// enemy.
/// </summary>
public class PlayerEssentials : MonoBehaviour
{
    [HideInInspector] public GameObject player;

    #region WEAPON ATTACKING

    [Header("Weapon Attacking")]
    public Transform targetToThrowTo;
    #endregion

    //The canvas.
    [Header("Cursor To Position")]
    [SerializeField] Canvas canvs;
    //The arrow on the ground to trace along.
    [SerializeField] GameObject arrow;
    //The angle to rotate at.
    [SerializeField] float angleRotation;
    //Speed to rotate at.
    [SerializeField] float speedFactor = 1;
    //This is the transform to rotate, a dummy transform.
    [SerializeField] GameObject rotateShootTarget;
    //A bool to allow rotation.
    public bool rotate = true;
    //Rotation angle.
    float rot;
    //Float to find time.
    float myTimer;
    //Cache the ray execution for efficiency.
    bool executedRay;
    //This will be used to store the dimensions of the canvas.
    float pixelX, pixelY;
    //The position for the ray casted.
    float posX, posY;

    /// <summary>
    /// Countdown before the tutorial ray check runs; Start sets it to 3.5 seconds and a successful
    /// check sets it to 3.
    /// </summary>
    float timespan = 5;

    /// <summary>
    /// Starts true so the tutorial countdown runs from the first frame; it goes false when the
    /// sweep stops on an enemy and true again on the attack event.
    /// </summary>
    [HideInInspector] public bool attackCalled = true;
    private void OnEnable()
    {
        EventManager.StartListening(EventManager.instance.playerWonEvent, OnGameEnd);
        EventManager.StartListening(EventManager.instance.playerLoseEvent , OnGameEnd);
        // The attack listener is added only in tutorial mode, but OnDisable removes it in every
        // mode.
        if (GameConstants.gameMode == GameConstants.GAMEMODE.TUTORIAL)
        {
            EventManager.StartListening(EventManager.instance.attackEvent, PlayerAttacked);
        }
    }

    // Use this for initialization
    void Start()
    {
        timespan = 3.5f;
        //Assign the pixel's dimension by finding canvas. 
        canvs = GameObject.FindGameObjectWithTag("Hud").GetComponent<Canvas>();
        //Disable the arrow.
        arrow.transform.parent.GetChild(0).transform.gameObject.SetActive(false);
        //Instantiate an object here.
        GameObject obj = new GameObject();
        //Set the name to RotatingObj.
        obj.name = "RotatingObj";
        //The arrow will be looking towards this dummy target.
        rotateShootTarget = obj;
        //Instantiate a gameobject.
        GameObject target = new GameObject();
        //Set the name to "Target To Aim".
        target.name = "Target To Aim";
        //Set the parent for the target to the dummy target and not the player.
        //This is to stop the space distortion by transform of player.
        target.transform.parent = obj.transform;
        //Set the transform of target to the variable 'targetToThrowTo'.
        targetToThrowTo = target.transform;
        //The raycast to be instantiated.
        RaycastHit hit;
        //Assign the pixel dimensions
        pixelX = canvs.pixelRect.width;
        // Canvas pixel size, so the ray below aims at screen pixels; a 1080x1920 canvas gives posX
        // 540 and posY 1600.
        pixelY = canvs.pixelRect.height;
        //Assign the new local position's of pixel dimensions
        posX = pixelX / 2;
        // Dividing by 1.2 puts the aim point at about 83% of the screen height, towards the top of
        // the view.
        posY = pixelY / 1.2f;

        //Fire a ray at the calculated position.
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(posX, posY, 0));
        //If the ray has hit something
        if (Physics.Raycast(ray, out hit))
        {
            //Set the hit point to the rotating target variable.
            target.transform.position = hit.point;
        }
        // The player is spawned after the aim target exists, because PlayerAttackController.Start
        // reads targetToThrowTo from this component.
        Debug.Log("Current Level : " + GameConstants.sceneNumber);
        //Instantiate the player.
        player = Instantiate(PrefabsContainer.instance.Players[GameConstants.GetSelectedPlayer()]);
        //Add player attack component.
        player.AddComponent<PlayerAttackController>();
        //Assign animator controller.
        player.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Player_AnimController");
        //Parent it to this class game object.
        player.transform.parent = this.transform;
    }

    void CheckRay()
    {
    }
    /// <summary>
    /// Returns the ground hit point, or Vector3.zero when the ray misses or hits anything not
    /// tagged "Ground", so a miss looks the same as a hit at the origin.
    /// </summary>
    private Vector3 CastRayToFindPos(Vector3 rayPos)
    {
        RaycastHit hit;
        Vector3 hitPos = new Vector3();
        //ray.
        Ray ray = Camera.main.ScreenPointToRay(rayPos);

        if (Physics.Raycast(ray, out hit) && hit.collider.gameObject.tag == "Ground")
        {
            hitPos = hit.point;
            return hitPos;
        }
        Debug.DrawRay(ray.origin, ray.direction * 10f, Color.yellow);
        return hitPos;
    }

    // Update is called once per frame
    void Update()
    {
        //Get back to raycasting if avaiable to rotate.
        if (rotate)
        {
            myTimer += Time.deltaTime;
            // PingPong runs from 0 to 2*angleRotation and back, and subtracting angleRotation
            // centres the sweep on 0; with angleRotation 30 the angle swings between -30 and +30.
            rot = Mathf.PingPong(myTimer * speedFactor, angleRotation + angleRotation) - angleRotation;
        }
        //The rotating target this will be moving about.
        // The shoot target will be moving about this.
        rotateShootTarget.transform.rotation = Quaternion.AngleAxis(rot, Vector3.up);
        // The target is a child of the rotating dummy, so turning the dummy swings the target
        // around it and the arrow follows.
        arrow.transform.LookAt(targetToThrowTo.transform);
        Debug.DrawLine(transform.position, targetToThrowTo.transform.position, Color.red);

        //Checking for Tutorial.
    if (GameConstants.gameMode == GameConstants.GAMEMODE.TUTORIAL)
    {
            //Always check if time span is 0 and the ray has not been executed.
            if (timespan <= 0 && !executedRay)
        {
            //Get some hit info f  rom the pointer.
            Ray pointer = new Ray(arrow.transform.position, arrow.transform.forward);
            //Declare a raycasthit.
            RaycastHit hit;
            // The ray reaches only 30 units; an enemy further along the arrow does not stop the
            // sweep.
            Physics.Raycast(pointer, out hit, 30f);
            //If it's hit with an enemy.
            if (hit.transform != null && hit.transform.tag == "Enemy")
            {
                    //Stop rotating.
                    rotate = false;
                    //Cache.
                    executedRay = true;
                    //Reset timer.
                    timespan = 3;
                    //Yes, called successfully.
                    attackCalled = false;
                    //Trigger next state.
                    EventManager.TriggerEvent(EventManager.instance.Tutorial_InPossition);
                }
        }
        else
        {
            //If attack was not called start decreasing.
            if (attackCalled)
            {
                    //Decrease at fixed rate.
                    timespan -= 1 * Time.deltaTime;
                    //Reset cache.
                    executedRay = false;
                }
        }
    }
    }
    /// <summary>
    /// Removes all three listeners even if attackEvent was never added, as happens outside tutorial
    /// mode.
    /// </summary>
    private void OnDisable()
    {
        EventManager.StopListening(EventManager.instance.playerWonEvent, OnGameEnd);
        EventManager.StopListening(EventManager.instance.playerLoseEvent, OnGameEnd);
        EventManager.StopListening(EventManager.instance.attackEvent,PlayerAttacked);
    }
    void OnGameEnd()
    {
        arrow.transform.parent.gameObject.SetActive(false);
    }
    void PlayerAttacked()
    {
        attackCalled = true;
    }

}
