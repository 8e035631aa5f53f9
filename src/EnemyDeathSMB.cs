/*
 * Animator behaviour for the death state. On entry it picks a random death blend, marks low picks
 * as dizzy, turns off the box collider and attaches the optional hit effect to the spine bone. On
 * exit it destroys that effect.
 */
using UnityEngine;

public class EnemyDeathSMB : StateMachineBehaviour
{
    bool destroyed;
    public GameObject enemyHitEffect;
    GameObject hitEffect;
    int rangeMin = 0;
    int rangeMax = 4; //this range must be between the range of  animator death animation blend
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Random.Range with ints excludes the maximum, so rndm is 0, 1, 2 or 3, and 0 and 1 also
        // set IsDizzy.
        int rndm = Random.Range(rangeMin, rangeMax);
        if (rndm < 2)
        {
            animator.SetBool("IsDizzy", true);
        }

        animator.SetFloat("DeathBlend", rndm);
        animator.gameObject.GetComponent<BoxCollider>().enabled = false;

        if (enemyHitEffect != null)
        {
            hitEffect = Instantiate(enemyHitEffect, animator.GetBoneTransform(HumanBodyBones.Spine));
            hitEffect.transform.localPosition = Vector3.zero;
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime > 0.98 && !destroyed)
        {
            animator.gameObject.GetComponent<BoxCollider>().enabled = false;
            destroyed = true;
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Destroy(hitEffect);
    }
}
