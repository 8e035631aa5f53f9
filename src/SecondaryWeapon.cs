using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Hit handling for a thrown weapon: kills enemies, knocks hurdles loose and plays effects and
/// sounds.
/// </summary>
public class SecondaryWeapon : MonoBehaviour
{
    //Enemy tag.
    public string tagOfEnemy;
    //Game objects to be instantiated.
    public GameObject effect_HitWithHurdle, effect_HitWithEnemy, effect_HitWithLightning;
    //Bool to check.
    bool hasCollided;
    //Each split shows this weapon again, and it hits anew.
    void OnEnable()
    {
        hasCollided = false;
    }
    //On collision with box.
    void OnCollisionEnter(Collision other)
    {
        //If it has hit with something.
        if (hasCollided)
        {
            //Return from function.
            return;
        }
        //If collided with enemy
        if (other.gameObject.tag == tagOfEnemy)
        {
            //Cache the value, has collided.
            hasCollided = true;
            //If the enemy is already dead, this weapon still ends as on a kill:
            //time back to normal, weapon hidden.
            if (other.transform.GetComponent<EnemyDeathManager>().isDead)
            {
                Time.timeScale = 1;
                gameObject.SetActive(false);
                return;
            }
            //Else call it's death animation.
            other.transform.GetComponent<EnemyDeathManager>().CallDeath();

            //Instantiate the hit.
            GameObject eff0 = Instantiate(effect_HitWithEnemy);
            // The first contact point places the effect where the weapon struck.
            eff0.transform.position = other.contacts[0].point;

            //Play the sound of impact.
            AudioManager.instance.PlaySound("HitOnEnemy");

            //For navmesh & enemy.
            if (other.gameObject.GetComponent<NavMeshAgent>() != null)
            {
                // The agent is matched against the parent's enemy list, so only that entry is
                // marked dead.
                NavMeshAgent agent = other.gameObject.GetComponent<NavMeshAgent>();

                //Get the enemy move script.
                EnemyMovement f = other.transform.parent.GetComponent<EnemyMovement>();

                // The agent is stopped in both branches, whether or not the parent has
                // EnemyMovement.
                if (f != null)
                {
                    //Loop to achieve the enemy which has died.
                    for (int i = 0; i < f.enemies.Length; i++)
                    {
                        //If the agent matches.
                        if (f.enemies[i].agent == agent)
                        {
                            //Cache an enemy which has died or not.
                            f.enemies[i].isDead = true;
                            //Stop the enemy's movement.
                            agent.isStopped = true;
                            //In order to avoid soft lock, as when agent is disabled it's radius is 0.
                            //Forcefully go for pathfinding and go over obstacle.
                            agent.radius = .15f;

                        }
                    }
                }
                else
                {
                    // With no EnemyMovement on the parent, the agent is only stopped and keeps its
                    // radius.
                    agent.isStopped = true;
                }
            }

            //Time.timeScale back to normal.
            Time.timeScale = 1;
            //Disable this weapon's gameobject.
            gameObject.SetActive(false);

            Debug.Log("Collided with : " + other.gameObject, this.gameObject);
        }
        //If it collided with some object.
        else if (other.gameObject.tag == "InteractableHurdle")
        {
            //Instantiate the hit.
            GameObject eff1 = Instantiate(effect_HitWithHurdle);
            // Unparenting lets the hurdle move on its own; the weapon stays active and hasCollided
            // stays false, so later contacts are still handled.
            eff1.transform.position = other.contacts[0].point;
            //Set the parent to null for the hurdle.
            other.gameObject.transform.parent = null;
            //Play the sound of impact on hurdle.
            AudioManager.instance.PlaySound("HitWithHurdle");

            Debug.Log("Collided with : " + other.gameObject, this.gameObject);
        }
        //If it collided with lightning.
        else if (other.gameObject.tag == "Lightning")
        {
            //Instantiate the hit.
            GameObject eff2 = Instantiate(effect_HitWithLightning);
            // The weapon is disabled on lightning as on an enemy hit, but hasCollided is not set.
            eff2.transform.position = other.contacts[0].point;
            //Disable this weapon's gameobject.
            gameObject.SetActive(false);
            //Play the sound of impact.
            AudioManager.instance.PlaySound("HitWithLightning");
            //Time.timeScale back to normal.
            Time.timeScale = 1;
            Debug.Log("Collided with : " + other.gameObject, this.gameObject);
        }
        else
        {
            //Instantiate the hit.
            GameObject eff3 = Instantiate(effect_HitWithHurdle);
            // Any other untagged surface plays the hurdle effect and sound but leaves the weapon
            // active.
            eff3.transform.position = other.contacts[0].point;
            //Play the sound of impact on hurdle.
            AudioManager.instance.PlaySound("HitWithHurdle");
            //Time.timeScale back to normal.
            Time.timeScale = 1;
            Debug.Log("Collided with : " + other.gameObject, this.gameObject);
        }
        // Collision with bird
        if (other.gameObject.tag == "Bird")
        {
            // Runs after the chain above, so a bird hit has already played the generic hurdle
            // effect and sound.
            other.transform.GetComponent<HurdleMovement>().Death_ForBird();
            //Time.timeScale back to normal.
            Time.timeScale = 1;
            Debug.Log("Collided with : " + other.gameObject, this.gameObject);
        }
    }
}
