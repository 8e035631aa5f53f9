/*
 * After a random delay between startingDuration.x and startingDuration.y seconds, sets the
 * Parachute blend to enemyNumber and fires the StartParachute trigger.
 */
using UnityEngine;

public class ParachuteEnemy : MonoBehaviour
{
    Animator anim;
    public Vector2 startingDuration;
    public int enemyNumber;
    // Start is called before the first frame update
    void Start()
    {
        var dur = Random.Range(startingDuration.x, startingDuration.y);
        anim =GetComponent<Animator>();
        Invoke("StartParachute",dur);
    }

    void StartParachute()
    {
        anim.SetFloat("Parachute", enemyNumber);
        anim.SetTrigger("StartParachute");
    }
}
