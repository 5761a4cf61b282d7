// Stand-in for the community SkinnedMeshTools utility: copies each skinned mesh of a source object onto a new object
// under the target (nothing is skinned or drawn here, so there are no bones to rebind).
using System.Collections.Generic;
using UnityEngine;

public static class SkinnedMeshTools
{
	public static List<GameObject> AddSkinnedMeshTo(GameObject source, Transform targetRoot)
	{
		List<GameObject> added = new List<GameObject>();
		foreach (SkinnedMeshRenderer sourceRenderer in source.GetComponentsInChildren<SkinnedMeshRenderer>(true))
		{
			GameObject part = new GameObject(sourceRenderer.gameObject.name);
			part.transform.parent = targetRoot;
			part.transform.localPosition = Vector3.zero;
			part.transform.localRotation = Quaternion.identity;
			part.AddComponent<SkinnedMeshRenderer>().sharedMaterials = sourceRenderer.sharedMaterials;
			added.Add(part);
		}
		return added;
	}
}
