/*
 * Static helpers that search transform hierarchies by name, collect components recursively, merge
 * renderer bounds and set layers.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MetroHelper
{
	/// <summary>
	/// Checks the direct children first, then recurses into each child in order, depth first. It
	/// returns null when nothing matches.
	/// </summary>
	public static Transform GetChild(Transform aParent, string aName)
	{
		Transform result = aParent.FindChild(aName);
		if (result != null) {
			return result;
		}
		for (int n = 0; n < aParent.childCount; n++) {
			result = GetChild(aParent.GetChild(n), aName);
			if (result != null) {
				return result;
			}
		}
		return null;
	}
	
	public static T GetComponent<T>(Transform aRoot, string aName)
		where T : Component
	{
		Transform child = GetChild(aRoot, aName);
		if (!child) {
			return null;
		}
		T componentInChild = child.gameObject.GetComponent<T>();
		return componentInChild;
	}
	
	/// <summary>
	/// The bounds start from the first renderer and grow to enclose every renderer. With no
	/// renderers, the result is an empty Bounds at the origin.
	/// </summary>
	public static Bounds GetChildBounds(Transform aRoot)
	{
		Bounds bounds = new Bounds();
		Renderer[] renderers = aRoot.transform.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			if (r == renderers[0]) {
				bounds = r.bounds;
			}
			bounds.Encapsulate(r.bounds);
		}
		return bounds;
	}
	
	public static void SetChildLayers(Transform aRoot, int aLayer)
	{
		aRoot.gameObject.layer = aLayer;
		for (int n = 0; n < aRoot.childCount; n++) {
			SetChildLayers(aRoot.GetChild(n), aLayer);
		}
	}
	
	/// <summary>
	/// Returns the root's component first, followed by those of its descendants in depth-first
	/// order.
	/// </summary>
	public static List<T> GetComponents<T>(Transform aRoot)
		where T : Component
	{
		List<T> result = new List<T>();
		T componentInChild = aRoot.gameObject.GetComponent<T>();
		if (componentInChild != null) {
			result.Add(componentInChild);
		}
		for (int n = 0; n < aRoot.childCount; n++) {
			result.AddRange(GetComponents<T>(aRoot.GetChild(n)));
		}
		return result;
	}
}
