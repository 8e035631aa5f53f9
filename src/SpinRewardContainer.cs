/*
 * Tags a wheel slot with the prize the spin awards there.
 */
using UnityEngine;

public class SpinRewardContainer : MonoBehaviour
{
    public SpinReward reward;
}
