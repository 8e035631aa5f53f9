/*
 * Controls a thrown punch, handled by its tag as either Weapon/Simple or Weapon/Golden. OnEnable
 * resets its state and caches components. For a golden punch it also subscribes to the split
 * event, hides the trail and the two side punches, and places a helper object 25 units ahead.
 * ReleasedThisWeapon starts the flight, which means spinning the simple punch, or for the golden
 * punch turning on its trail and 0.7 slow motion, and it hides the punch after 2.3 seconds.
 * OnCollisionEnter branches on the other object's tag to kill enemies, spawn effects, play sounds
 * and vibrate. SplitIntoTwoMore fires the side punches apart, and ReAssignChild puts them back.
 */
using UnityEngine;
using UnityEngine.Events;

public class WeaponController : MonoBehaviour
{
    /// <summary>
    /// Compared against the tag of whatever the punch hits to pick the enemy branch.
    /// </summary>
    public string tagOfEnemy;

	[HideInInspector]
	public bool isReleased;
	Animator anim;

	Rigidbody r_body;

	public GameObject effect_HitWithHurdle;
	public GameObject effect_HitWithEnemy;
	public GameObject effect_HitWithLightning;

	TrailRenderer trail;

	[Header("For Golden Punch")]
	public GameObject g_EffectOnSplit;
	public GameObject[] secPunches;
	/// <summary>
	/// Sized for two; the split loops also read secPunches[0] and secPunches[1], so that array
	/// needs at least two entries.
	/// </summary>
	Rigidbody[] secRigidBodies = new Rigidbody[2];
	/// <summary>
	/// Points 1.5 units to each side of the forward helper, kept at the punch's own height.
	/// </summary>
	Vector3[] tars = new Vector3[2];
	Vector3[] secLocalPositions;
	Quaternion[] secLocalRotations;

	public GameObject frwrdTarget;
	public float diversionSpeed = 10;

	GameObject goldenTrail;

    private void Awake()
    {
        frwrdTarget = new GameObject("Forward");
    }

    private void OnEnable()
	{
		// Cleared on each enable so a re-enabled punch can hit an enemy again.
		hasCollided = false;

		if (transform.tag == "Weapon/Golden")
		{
            EventManager.StartListening(EventManager.instance.splitGoldenPunch, SplitIntoTwoMore);
		}

		if (transform.tag == "Weapon/Simple")
		{
			if (anim == null)
			{
				anim = GetComponent<Animator>();
				anim.SetBool("Rotate", false);
			}
			else
				anim.SetBool("Rotate", false);

			if (trail == null)
			{
				trail = GetComponent<TrailRenderer>();
			}
		}

		if (r_body == null)
		{
			r_body = GetComponent<Rigidbody>();
		}

		isReleased = false;

        // The helper is destroyed 2 seconds after each enable, so a later enable finds it null,
        // because Unity compares destroyed objects equal to null, and builds a new one.
        if (frwrdTarget == null)
        {
            frwrdTarget = new GameObject("Forward");
        }

        if (transform.tag == "Weapon/Golden")
		{
			// Child index 1 is taken as the golden trail, so a golden punch needs at least two
			// children.
			goldenTrail = transform.GetChild(1).gameObject;
			goldenTrail.SetActive(false);

			for (int i = 0; i < 2; i++)
			{
				secRigidBodies[i] = secPunches[i].GetComponent<Rigidbody>();
				secRigidBodies[i].angularVelocity = secRigidBodies[i].velocity = Vector3.one;
				secPunches[i].SetActive(false);
			}

			frwrdTarget.transform.SetParent(transform);
			frwrdTarget.transform.localPosition = Vector3.zero;
			// Because the helper is parented, the 25-unit local offset becomes a point along the
			// punch's own forward axis, scaled by its transform.
			frwrdTarget.transform.localPosition = new Vector3(frwrdTarget.transform.localPosition.x, frwrdTarget.transform.localPosition.y, frwrdTarget.transform.localPosition.z + 25);

			tars[0] = new Vector3(frwrdTarget.transform.position.x + 1.5f,transform.position.y, frwrdTarget.transform.position.z);
			tars[1] = new Vector3(frwrdTarget.transform.position.x - 1.5f, transform.position.y, frwrdTarget.transform.position.z);
        }

        Destroy(frwrdTarget, 2);
	}

	private void ShowTutorialToSplit()
	{
		// Pausing also freezes physics and the scaled-time Invoke timers until something sets the
		// time scale back.
		Time.timeScale = 0;
		HudManager.instance.GoldenPunch_ShowTapToSplit();
	}

	[ContextMenu("Split Now")]
	public void SplitIntoTwoMore()
	{
		// Stops Update from adding to secondsAfterSplit.
		hasSplit = true;

		// The side punches fly under a temporary container rather than under the punch.
		// ReAssignChild moves them back at 1.9 seconds, before the container is destroyed at 2.2
		// seconds; if that order were reversed they would be destroyed with it.
		GameObject containerParent = new GameObject("PunchesContainer");

		GameObject effOnSplit = Instantiate(g_EffectOnSplit, transform.position, Quaternion.identity);
		Destroy(effOnSplit, 1.5f);

		secLocalPositions = new Vector3[secPunches.Length];
		secLocalRotations = new Quaternion[secPunches.Length];

		for (int i = 0; i < 2; i++)
		{
			secLocalPositions[i] = secPunches[i].transform.localPosition;
			secLocalRotations[i] = secPunches[i].transform.localRotation;
			secPunches[i].SetActive(true);
			secPunches[i].transform.SetParent(containerParent.transform);

			if (i == 0)
			{
				// The two copies turn 10 degrees in opposite directions, so the forward impulses
				// below send them apart.
				secPunches[i].transform.Rotate(transform.up * 10);
			}
			else
			{
				secPunches[i].transform.Rotate(transform.up * -10);
			}

			secRigidBodies[i].velocity = Vector3.zero;
			secRigidBodies[i].AddForce(secPunches[i].transform.forward * 60, ForceMode.Impulse);

			// Scheduled once per loop pass; each run restores both punches, so a second run gives
			// the same result.
			Invoke("ReAssignChild", 1.9f);
		}

		Destroy(containerParent, 2.2f);
	}

	void ReAssignChild()
	{
        // Also undoes the 0.7 slow motion from release and the pause from the tutorial; the side
        // punches go back to their places and turns.
        Time.timeScale = 1;

		for (int i = 0; i < 2; i++)
		{
			secPunches[i].transform.SetParent(transform);
			secPunches[i].transform.localPosition = secLocalPositions[i];
			secPunches[i].transform.localRotation = secLocalRotations[i];
			secRigidBodies[i].velocity = Vector3.zero;
		}
	}

	private void OnDisable()
	{
		if (transform.tag == "Weapon/Golden")
		{
            EventManager.StopListening(EventManager.instance.splitGoldenPunch, SplitIntoTwoMore);
			GameConstants.isGoldenPunchReleased = false;
			// A golden punch that is gone ends its slow motion, whatever it hit.
			Time.timeScale = 1;
		}

		isReleased = false;
	}
    
    bool hasSplit;

    public float secondsAfterSplit;

    bool hasCollided;

	// Update is called once per frame
	void Update()
    {
        // Adds up scaled time while the punch is in flight and has not split.
        if (isReleased && !hasSplit)
        {
            secondsAfterSplit += Time.deltaTime;
        }
	}

	public void ReleasedThisWeapon()
	{
		isReleased = true;
		// Cancels any pending Invoke on this component, so a second release restarts the 2.3
		// second timer.
		CancelInvoke();

		if (transform.tag == "Weapon/Simple")
		{
			anim.SetBool("Rotate", true);
		}
		else
		{
			goldenTrail.SetActive(true);
		}

		if (transform.tag == "Weapon/Golden")
		{
			GameConstants.isGoldenPunchReleased = true;
			transform.GetChild(1).gameObject.SetActive(true);

			// Slow motion while the golden punch is in flight; most collision branches set the time
			// scale back to 1, and so does hiding the punch.
			Time.timeScale = .7f;

			// The split tutorial shows only until the golden punch has been used. At a 0.7 time
			// scale the 0.07 second delay is about 0.1 real seconds.
			if (!GameConstants.IsGoldenPunchUsed())
			{
				Invoke("ShowTutorialToSplit", .07f);
			}
		}

		// This delay is in scaled time, so under 0.7 slow motion it lasts about 3.3 real seconds.
		Invoke("DisableAfterSeconds", 2.3f);
	}

	void DisableAfterSeconds()
	{
		gameObject.SetActive(false);
	}

    private void OnCollisionEnter(Collision other)
    {
        // Only the enemy branch sets this flag, so hurdles and lightning never block a later enemy
        // hit.
        if (hasCollided)
        {
            return;
        }

        if (other.gameObject.tag == tagOfEnemy)
        {
            hasCollided = true;

            // A hit on an already dead enemy still sets hasCollided, so the punch keeps flying but
            // ignores every later collision.
            if (other.transform.GetComponent<EnemyDeathManager>().isDead)
            {
                return;
            }

            if (GameConstants.levelMode == GameConstants.LEVELMODE.SURVIVAL)
            {
                // The flag tells the HUD whether a golden punch made the kill.
                HudManager.instance.AddPunchFromEnemyToCanvas(other.transform, transform.tag == "Weapon/Golden");
            }

            other.transform.GetComponent<EnemyDeathManager>().CallDeath();

            GameObject clone = Instantiate(effect_HitWithEnemy);
            clone.transform.position = other.contacts[0].point;

            AudioManager.instance.PlaySound("HitOnEnemy");

            if (other.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>() != null)
            {
                UnityEngine.AI.NavMeshAgent agent = other.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
                // EnemyMovement is looked for on the enemy's parent. The matching agent's entry is
                // marked dead, stopped and shrunk to radius 0.15.
                EnemyMovement en = other.transform.parent.GetComponent<EnemyMovement>();

                if (en != null)
                {
                    for (int i = 0; i < en.enemies.Length; i++)
                    {
                        if (en.enemies[i].agent == agent)
                        {
                            en.enemies[i].isDead = true;
                            agent.isStopped = true;
                            agent.radius = .15f;
                        }
                    }
                }
                else
                {
                    agent.isStopped = true;
                }
            }

            Time.timeScale = 1;
            // Hiding the punch runs OnDisable at once, which clears the golden-release flag.
            gameObject.SetActive(false);
            Debug.Log("Collided with : " + other.gameObject, gameObject);

            VibrateDevice();
            Invoke("VibrateDevice", .15f);
        }
        else if (other.gameObject.tag == "InteractableHurdle")
        {
            GameObject clone = Instantiate(effect_HitWithHurdle);
            clone.transform.position = other.contacts[0].point;
            // Detaching the hurdle stops it moving with its former parent. The punch keeps flying
            // and the time scale is left as it is.
            other.gameObject.transform.parent = null;

            AudioManager.instance.PlaySound("HitWithHurdle");

            Debug.Log("Collided with : " + other.gameObject, gameObject);
            VibrateDevice();
        }
        else if (other.gameObject.tag == "Lightning")
        {
            GameObject clone = Instantiate(effect_HitWithLightning);
            clone.transform.position = other.contacts[0].point;

            gameObject.SetActive(false);
            AudioManager.instance.PlaySound("HitWithLightning");

            Time.timeScale = 1;
            Debug.Log("Collided with : " + other.gameObject, gameObject);

            VibrateDevice();
        }
        else
        {
            GameObject clone = Instantiate(effect_HitWithHurdle);
            clone.transform.position = other.contacts[0].point;

            AudioManager.instance.PlaySound("HitWithHurdle");

            Time.timeScale = 1;
            Debug.Log("Collided with : " + other.gameObject, gameObject);

            VibrateDevice();
        }

        // This check sits outside the else-if chain, so a bird has already triggered the default
        // branch's effect, sound and vibration.
        if (other.gameObject.tag == "Bird")
        {
            other.transform.GetComponent<HurdleMovement>().Death_ForBird();

            Time.timeScale = 1;
            Debug.Log("Collided with : " + other.gameObject, gameObject);

            VibrateDevice();
        }
    }

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Divert")
		{
			// Each Divert trigger the punch enters pushes it to the right with diversionSpeed as
			// the force.
			r_body.AddForce(Vector3.right * diversionSpeed);
		}
	}

	void VibrateDevice()
	{
		// Vibration happens only when the player's setting allows it.
		if (GameConstants.isVibrationEnabled())
		{
			Vibration.Vibrate(55);
		}
	}
}
