using UnityEngine;

// Scenery that shots can hit; tells which particle effect plays where it is struck
public class EnvironmentObject : MonoBehaviour
{
	public string impactEffect = "default";

	public string myImpactEffect()
	{
		return impactEffect;
	}
}
