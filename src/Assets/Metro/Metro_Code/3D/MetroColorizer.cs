/*
 * Sets one colour on the direct children's materials, skipping children with no renderer or no
 * _Color property.
 */
using UnityEngine;

public static class MetroColorizer
{
	public static void SetColorImmediateChildren(Transform aParent, Color aColor)
	{
		for(int i = 0; i < aParent.childCount; i++)
		{
			Renderer r = aParent.GetChild(i).renderer;
			if(r != null && r.material.HasProperty("_Color"))
			{
				r.material.SetColor("_Color", aColor);
			}
		}
	}
}
