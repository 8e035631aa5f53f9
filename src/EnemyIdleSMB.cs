using UnityEngine;

public class EnemyIdleSMB : StateMachineBehaviour
{
    public int rangeMin=0;
    public int rangeMax = 3;//this range must be between the range of Idle animator idle_blend

    int rndm;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Integer Random.Range excludes rangeMax, so with the defaults IdleBlend is 0, 1 or 2.
        rndm = Random.Range(rangeMin, rangeMax);

       animator.SetFloat("IdleBlend", rndm);
    }


}
