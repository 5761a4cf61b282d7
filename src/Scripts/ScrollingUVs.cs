/*
 * Scrolls a material's texture offset by uvAnimationRate per second; the offset keeps growing
 * while the renderer is disabled.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	
	Vector2 uvOffset = Vector2.zero;
	
	void LateUpdate() 
	{
		this.uvOffset += ( this.uvAnimationRate * Time.deltaTime );
		if (this.renderer.enabled)
		{
			this.renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
		}
	}
}
