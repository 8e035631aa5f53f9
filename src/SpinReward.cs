/*
 * Asset that describes one wheel prize: its kind and its quantity.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Reward", menuName = "Spin Reward")]
public class SpinReward : ScriptableObject
{
    public enum RewardType {Coin, GoldenPunch};
    public RewardType reward;
    public int quantity;
   
}
