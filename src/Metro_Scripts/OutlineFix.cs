using UnityEngine;

// The outline drawn over a character so he shows through walls; it goes off when he dies.
public class OutlineFix : MonoBehaviour
{
	public void DisableOverlay()
	{
		foreach (Renderer render in GetComponentsInChildren<Renderer>())
		{
			render.enabled = false;
		}
	}
}
