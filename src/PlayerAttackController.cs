/*
 * Keeps pools of throwable weapons, holds the current one on a hand bone and throws it at the aim
 * target when events arrive. Awake fills a normal pool and a golden pool. Start takes the first
 * weapon, and AssignBone parents it to the chosen hand. Attack turns the player and starts the
 * attack animation, while AttackNow unparents the weapon, applies an impulse and schedules
 * ResetWeapon, which readies the next pooled weapon. Throughout, the weapon, weaponRigidbody,
 * canAttack and GameConstants.isGoldenPunch fields carry the state between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Managers/ Player Attack Controller")]
public class PlayerAttackController : MonoBehaviour
{
    //Pools of weapons, stored by their key.
    public Dictionary<string, Queue<GameObject>> poolDictionary;
    //Number of weapons in the weapon pool.
    public int totalWeapons;
    //The hand which holds the weapon.
    public WeaponHand hand;
    //The animator of the player.
    Animator myAnim;
    //The bone the weapon is attached to.
    GameObject foundBone;
    [SerializeField] GameObject weaponPrefab;
    //The weapon currently in use.
    GameObject weapon;
    Rigidbody weaponRigidbody;
    //The target to throw the weapon at.
    Transform targetToThrowTo;
    Vector3 defaultEulerAngles;
    PlayerEssentials ref_PlayerEssentials;
    public static PlayerAttackController instance;
    //The attack blend value.
    int attack;
    Transform LHand, RHand, usedHand;

    [Header("Listen to Events")]
    public string OnAttackButton = "Attack";
    public string OnResetButton = "Reset";

    [Header("Weapon Attacking")]
    [SerializeField] float forceToAttack = 75f;
    //Check if the punch is allowed.
    [HideInInspector] public bool isPunchAllowed = true;
    //Check if player is available to attack.
    bool canAttack = true;

    private void Awake()
    {
        // Only the first controller becomes the shared instance, and later ones do not replace it.
        if (instance == null)
        {
            instance = this;
        }
        // Overwrites any value set on the field, so the normal pool always holds 6 weapons.
        totalWeapons = 6;
        poolDictionary = new Dictionary<string, Queue<GameObject>>();
        Queue<GameObject> weaponPool = new Queue<GameObject>();
        Queue<GameObject> goldenPool = new Queue<GameObject>();
        //Container to hold all the pooled weapons.
        GameObject container = new GameObject("Weapon Container");
        container.transform.SetParent(gameObject.transform);
        container.transform.localPosition = Vector3.zero;
        //Fill the weapon pool.
        for (int i = 0; i < totalWeapons; i++)
        {
            // The prefab index comes from the selected player, and gravity is turned off so a
            // weapon held in the hand does not fall.
            GameObject pooled = Instantiate(PrefabsContainer.instance.Weapons[GameConstants.GetSelectedPlayer()], container.transform);
            pooled.GetComponent<Rigidbody>().useGravity = false;
            pooled.SetActive(false);
            weaponPool.Enqueue(pooled);
        }
        poolDictionary.Add("Weapon", weaponPool);
        //Fill the golden punch pool.
        for (int i = 0; i < 10; i++)
        {
            // The golden pool has a fixed size of 10, independent of totalWeapons.
            GameObject pooled = Instantiate(PrefabsContainer.instance.GoldenPunch, container.transform);
            pooled.GetComponent<Rigidbody>().useGravity = false;
            pooled.SetActive(false);
            goldenPool.Enqueue(pooled);
        }
        poolDictionary.Add("GoldenPunch", goldenPool);
    }

    void Start()
    {
        defaultEulerAngles = transform.localEulerAngles;
        isPunchAllowed = canAttack = true;
        // Needs a PlayerEssentials on the parent, which assigns targetToThrowTo in its Start
        // before it instantiates this player.
        ref_PlayerEssentials = transform.parent.GetComponent<PlayerEssentials>();
        myAnim = GetComponent<Animator>();
        targetToThrowTo = ref_PlayerEssentials.targetToThrowTo;
        // GetWeaponFromPool already calls AssignBone with the current value of hand, and the
        // delayed call 0.1 s later re-attaches the weapon after hand is set to Right.
        GetWeaponFromPool();
        hand = WeaponHand.Right;
        Invoke("AssignBone", 0.1f);
    }

    private void OnEnable()
    {
        EventManager.StartListening(OnAttackButton, Attack);
        EventManager.StartListening(OnResetButton, ResetWeapon);
        // Each subscription here is removed by the matching pair in OnDisable.
        EventManager.StartListening(EventManager.instance.playerWonEvent, OnWin);
        EventManager.StartListening(EventManager.instance.playerLoseEvent, OnLose);
        EventManager.StartListening(EventManager.instance.useGoldenWeaponEvent, ChangeWeaponToGolden);
        EventManager.StartListening(EventManager.instance.GamePauseEvent, OnGamePause);
        EventManager.StartListening(EventManager.instance.GameUnPaused, OnGameUnPaused);
    }

    private void OnDisable()
    {
        EventManager.StopListening(OnAttackButton, Attack);
        EventManager.StopListening(OnResetButton, ResetWeapon);
        EventManager.StopListening(EventManager.instance.playerWonEvent, OnWin);
        EventManager.StopListening(EventManager.instance.playerLoseEvent, OnLose);
        EventManager.StopListening(EventManager.instance.useGoldenWeaponEvent, ChangeWeaponToGolden);
        EventManager.StopListening(EventManager.instance.GamePauseEvent, OnGamePause);
        EventManager.StopListening(EventManager.instance.GameUnPaused, OnGameUnPaused);
    }

    void OnWin()
    {
        //Pick a random celebration.
        int blend = Random.Range(0, 3);
        // Random.Range with int bounds excludes the maximum, so the blend is 0, 1 or 2.
        myAnim.SetFloat("CelebrateBlend", blend);
        myAnim.SetTrigger("Celebrate");
        AudioManager.instance.PauseSound("RotatingPunch");
    }

    void OnLose()
    {
        //Pick a random defeat.
        int blend = Random.Range(0, 3);
        myAnim.SetFloat("DefeatBlend", blend);
        myAnim.SetTrigger("Defeated");
        AudioManager.instance.PauseSound("RotatingPunch");
    }

    void OnGamePause()
    {
        // Of these handlers, only this one tolerates a missing AudioManager.
        if (AudioManager.instance)
        {
            AudioManager.instance.PauseSound("RotatingPunch");
        }
    }

    void OnGameUnPaused()
    {
        AudioManager.instance.PlaySound("RotatingPunch");
    }

    public void AssignBone()
    {
        //Find the bone of the hand holding the weapon.
        switch (hand)
        {
            case WeaponHand.Left:
                foundBone = myAnim.GetBoneTransform(HumanBodyBones.LeftHand).gameObject;
                attack = 0;
                break;
            case WeaponHand.Right:
                attack = 1;
                foundBone = myAnim.GetBoneTransform(HumanBodyBones.RightHand).gameObject;
                break;
        }
        //No punches left, use the empty idle.
        if (HudManager.instance && HudManager.instance.totalPunches <= 0)
        {
            // A blend of 2 selects the empty-handed idle, while 0 and 1 select the left-hand and
            // right-hand idles.
            myAnim.SetFloat("IdleBlend", 2f);
        }
        else
        {
            myAnim.SetFloat("IdleBlend", attack);
            if (HudManager.instance && HudManager.instance.totalEnemies > 0)
            {
                AudioManager.instance.PlaySound("RotatingPunch");
            }
        }
        //Attach the weapon to the hand.
        weapon.transform.parent = foundBone.transform;
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
    }

    void GetWeaponFromPool()
    {
        GameObject pooled;
        // In golden mode the weapon currently held is hidden before the golden one replaces it.
        if (GameConstants.isGoldenPunch)
        {
            if (weapon && weapon.activeInHierarchy)
            {
                weapon.SetActive(false);
            }
            // The weapon is dequeued and then re-enqueued below, so each pool acts as a rotation.
            // With 6 normal weapons, the seventh fetch reuses the first one again.
            pooled = poolDictionary["GoldenPunch"].Dequeue();
        }
        else
        {
            pooled = poolDictionary["Weapon"].Dequeue();
        }
        pooled.SetActive(true);
        weapon = pooled;
        weaponRigidbody = weapon.GetComponent<Rigidbody>();
        // Clears any motion left over from a previous throw before the weapon goes back to the
        // hand.
        weaponRigidbody.velocity = weaponRigidbody.angularVelocity = Vector3.zero;
        //Put it back at the end of its pool.
        if (!GameConstants.isGoldenPunch)
        {
            poolDictionary["Weapon"].Enqueue(pooled);
        }
        else
        {
            poolDictionary["GoldenPunch"].Enqueue(pooled);
        }
        AssignBone();
    }

    [ContextMenu("Use Golden Punch")]
    void ChangeWeaponToGolden()
    {
        // The flag is set before the tag check, so it stays true even when a golden weapon is
        // already held.
        GameConstants.isGoldenPunch = true;
        //Already holding a golden weapon.
        if (weapon.tag == "Weapon/Golden")
        {
            return;
        }
        // The golden count drops only when the weapon is actually swapped.
        GetWeaponFromPool();
        GameConstants.ReduceGoldenPunch();
    }

    void ResetWeapon()
    {
        // CancelInvoke with no argument cancels every pending Invoke on this component, including
        // a pending AssignBone.
        if (IsInvoking("ResetWeapon"))
        {
            CancelInvoke();
        }
        transform.localEulerAngles = defaultEulerAngles;
        // A new weapon is taken when the current one has been thrown or is no longer active.
        if (weapon.activeInHierarchy && weapon.GetComponent<WeaponController>().isReleased)
        {
            GetWeaponFromPool();
        }
        else if (!weapon.activeInHierarchy)
        {
            GetWeaponFromPool();
        }
        ref_PlayerEssentials.rotate = true;
        if (weaponRigidbody != null)
        {
            weaponRigidbody.velocity = weaponRigidbody.angularVelocity = Vector3.zero;
        }
        // Runs even when GetWeaponFromPool has just called it, so the weapon is re-attached and
        // the idle blend is refreshed in every case.
        AssignBone();
    }

    public void Attack()
    {
        // canAttack stays false from here until AttackNow, which blocks a second throw during the
        // animation.
        if (!canAttack || !isPunchAllowed)
        {
            return;
        }
        CancelInvoke();
        // Stops HudManager's pending level-completed or level-failed check while a new throw is
        // under way.
        HudManager.instance.CancelInvoke("CheckIf_LevelCompleted_Failed");
        if (weapon.GetComponent<WeaponController>().isReleased)
        {
            GetWeaponFromPool();
        }
        //Look towards the target.
        Vector3 lookPos = new Vector3(targetToThrowTo.position.x, transform.position.y, targetToThrowTo.position.z);
        // Using the player's own height keeps the turn horizontal.
        transform.LookAt(lookPos);
        canAttack = false;
        myAnim.SetFloat("AttackBlend", attack);
        myAnim.SetTrigger("Attack");
        ref_PlayerEssentials.rotate = false;
        AudioManager.instance.PauseSound("RotatingPunch");
    }

    public void AttackNow()
    {
        // Allows the next Attack as soon as the weapon leaves the hand.
        canAttack = true;
        //Release the weapon from the hand.
        weapon.transform.parent = null;
        // Aims flat at the weapon's height, so the impulse along forward has no vertical part.
        Vector3 lookPos = new Vector3(targetToThrowTo.position.x, weapon.transform.position.y, targetToThrowTo.position.z);
        weapon.transform.LookAt(lookPos);
        // With the default forceToAttack of 75, the weapon receives an instant velocity change
        // scaled by its mass.
        weaponRigidbody.AddForce(weapon.transform.forward * forceToAttack, ForceMode.Impulse);
        weapon.GetComponent<WeaponController>().ReleasedThisWeapon();
        AudioManager.instance.PlaySound("Punched");
        EventManager.TriggerEvent(EventManager.instance.weaponReleasedEvent);
        // A golden weapon lasts for one throw only, and the next fetch draws from the normal pool.
        GameConstants.isGoldenPunch = false;
        // Readies the next weapon 0.5 s after the release.
        Invoke("ResetWeapon", 0.5f);
    }

    public void ResetAttack()
    {
        // Cancels the scheduled ResetWeapon and runs it immediately instead.
        CancelInvoke();
        ResetWeapon();
    }

    private void OnAnimatorIK(int layerIndex)
    {
        float leftWeight = myAnim.GetFloat("LHWeight");
        float rightWeight = myAnim.GetFloat("RHWeight");
        LHand = myAnim.GetBoneTransform(HumanBodyBones.LeftHand);
        RHand = myAnim.GetBoneTransform(HumanBodyBones.RightHand);
        // Left is the default, and when both weights are positive the left hand still wins. Only
        // the height of the chosen hand is used.
        usedHand = LHand;
        if (leftWeight > 0f)
        {
            usedHand = LHand;
        }
        else if (rightWeight > 0f)
        {
            usedHand = RHand;
        }
        Vector3 ikPos = new Vector3(targetToThrowTo.position.x, usedHand.position.y, targetToThrowTo.position.z);
        myAnim.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftWeight);
        myAnim.SetIKPositionWeight(AvatarIKGoal.RightHand, rightWeight);
        myAnim.SetIKPosition(AvatarIKGoal.LeftHand, ikPos);
        // Both IK goals share one target, and each hand's curve weight decides how strongly it is
        // pulled there.
        myAnim.SetIKPosition(AvatarIKGoal.RightHand, ikPos);
    }

    /// <summary>
    /// The values match the attack blend that AssignBone derives from the hand.
    /// </summary>
    public enum WeaponHand
    {
        Left = 0,
        Right = 1,
    }
}
