/*
 * Asset describing one vehicle type: prefab, tag, health, width, pool size and movement speed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Vehicle", menuName = "Vehicle")]
public class VehicleObject : ScriptableObject
{
	public GameObject vehicle;
	public string tag;
	public int health;
	public float radiusX;

	[Tooltip("Size for pooling")]
	public int size = 1;

	public float speed = 2.5f;
}
