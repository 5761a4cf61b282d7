/*
 * Finds a named effect prefab by linear search and spawns it unrotated at the given position; the
 * first matching name wins, and an unknown name logs a message and returns null.
 */
using UnityEngine;

public class ParticlePlayer : MonoBehaviour
{
	[System.Serializable]
	public class ParticleEffect
	{
		public string name;
		public GameObject prefab;
	}

	// named effects: "person" (blood), "default" (sparks), "frag", "flashbang", "uavMan" ...
	public ParticleEffect[] effects;

	public GameObject playParticleEffect(string effectName, Vector3 position)
	{
		foreach (ParticleEffect effect in effects)
		{
			if (effect.name == effectName)
			{
				return Instantiate(effect.prefab, position, Quaternion.identity) as GameObject;
			}
		}
		Debug.Log("No particle effect named " + effectName);
		return null;
	}
}
