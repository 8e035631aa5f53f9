/*
 * Drives fade transitions by switching the animator's FadeOut flag on or off.
 */
using UnityEngine;

public class FadeInOutManager : MonoBehaviour
{
    public Animator anim;

    public void FadeIn()
	{
        anim.SetBool("FadeOut", false);
	}

    public void FadeOut()
	{
        anim.SetBool("FadeOut", true);
	}
}
