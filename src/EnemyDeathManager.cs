/*
 * Runs an enemy's death once: later calls return early, and the first call disables the box
 * collider, fires the animator's Death trigger and raises the enemy-destroyed event.
 */
using UnityEngine;

public class EnemyDeathManager : MonoBehaviour
{
    public bool isDead;

    bool calledTheDeath;
    bool canCheck = true;


    public void CallDeath()
    {
        if(calledTheDeath)
         return;
        Debug.Log("Called Enemy Death, IsDead = " + isDead+ "  By: "+gameObject.name,gameObject);
        isDead = true;
        calledTheDeath = true;
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<Animator>().SetTrigger("Death");
        
        EventManager.TriggerEvent(EventManager.instance.enemyDestroyedEvent);


    }
}
