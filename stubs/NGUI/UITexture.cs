// Stand-in for NGUI 2.x UITexture: keeps its material, uv rectangle and colour so the game's code can read them back (nothing is drawn).
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
