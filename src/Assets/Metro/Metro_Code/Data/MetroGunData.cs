/*
 * A data record holding a gun's combat statistics and the prefab for its model.
 */
using UnityEngine;

public class MetroGunData : MetroListDataItem
{
	public float			accuracy;
	public float			weight;
	public float			noise;
	public float			damage;
	public float			rateOfFire;
	public float			range;
	public GameObject		modelPrefab;
}
