/*
 * Moves a set of NavMesh enemies one at a time between random waypoints. One endless coroutine
 * walks the list and sends the first ready enemy whose picked waypoint is more than two units
 * away. It then starts a timer coroutine for that enemy, which later marks it arrived. Update
 * drives the Move animation and the rotation only for the agent sent most recently.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[System.Serializable]
public class Movement
{
    public string enemyName;
    public NavMeshAgent agent;
    public Transform[] movements;
    public float speed;
    public bool isDead;
    public bool hasArrived = true;
}

public class EnemyMovement : MonoBehaviour
{
    public Movement[] enemies;
    public float waitOnStart;
    public float waitOnArrive;
    [Range(-3, 0)]
    [Tooltip("0 be the maximum, and -3 will be the minimum wait (i.e -3 = Moves constantly")]
    public float wait_Offset;

    Coroutine[] e_couroutines;

    NavMeshAgent currentAgent;
    bool moving;
    Animator currentAnim;

    // Start is called before the first frame update
    void Start()
    {
        e_couroutines = new Coroutine[enemies.Length];
        StartCoroutine(StartMovement(waitOnStart));

         Debug.Log("Start Called", gameObject);

    }

    // Update is called once per frame
    void Update()
    {
        if (currentAgent != null && currentAnim!=null)
        {
            // The agent counts as moving while more of its path remains than its own radius, and
            // it turns toward its path only then.
            var isMoving = currentAgent.remainingDistance > currentAgent.radius;
            currentAnim.SetBool("Move", isMoving);
            currentAgent.updateRotation = isMoving;
        }
    }
    IEnumerator StartMovement(float startWait)
    {
       
        yield return new WaitForSeconds(startWait);
        var oldAnim = enemies[0].agent.GetComponent<Animator>();
        while (true)
        {
            // startWait is overwritten below with the last arrival wait, so after the first send
            // the loop pauses that long between passes.
            yield return new WaitForSeconds(startWait);
            
            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i].hasArrived && !enemies[i].isDead)
                {

                    int rand = Random.Range(0, enemies[i].movements.Length);
                    var distance = Vector3.Distance(enemies[i].movements[rand].position, enemies[i].agent.transform.position);

                    // A waypoint within two units is not retried; the loop goes on to the next
                    // enemy in the same pass.
                    if (distance>2)
                    {
                        enemies[i].agent.SetDestination(enemies[i].movements[rand].position);
                        if (oldAnim != null)
                            oldAnim.SetBool("Move", false);
                        currentAgent = enemies[i].agent;
                        currentAnim = oldAnim = enemies[i].agent.GetComponent<Animator>();
                        enemies[i].hasArrived = false;
                        
                        float j_distance = Vector3.Distance(enemies[i].agent.transform.position, enemies[i].movements[rand].position);
                        // The wait scales with distance: a 6-unit trip with offset -1 gives 6 *
                        // 1.5 - 1 = 8 seconds, and the result is clamped to 0..10.
                        waitOnArrive = (j_distance * 1.5f) + wait_Offset;
                        waitOnArrive = Mathf.Clamp(waitOnArrive,0,10);
                        startWait = waitOnArrive;
                        if (e_couroutines[i] != null)
                            StopCoroutine(e_couroutines[i]);
                        e_couroutines[i] = StartCoroutine(WaitTillArrive(waitOnArrive,i,rand));
                        // Only one enemy is sent per pass.
                        break;
                    }
                }
            }
        }
    }
    IEnumerator WaitTillArrive(float wait,int e_Num, int moveNum)
    {
        // If the enemy is still two or more units from the waypoint after the wait, it gets three
        // more seconds and is then marked arrived anyway.
        yield return new WaitForSeconds(wait- 0.1f);
        if (Vector3.Distance(enemies[e_Num].agent.transform.position,enemies[e_Num].movements[moveNum].position)< 2)

            enemies[e_Num].hasArrived = true;

        else
        {
            yield return new WaitForSeconds(3);
            enemies[e_Num].hasArrived = true;
        }
            
    }
}
