// Stand-in for NGUI 2.x UISprite: keeps its atlas, sprite name, colour and alpha; `sprite` is the atlas entry of that name (nothing is drawn).
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	public UIAtlas.Sprite sprite
	{
		get { return (atlas != null) ? atlas.GetSprite(spriteName) : null; }
	}
}
