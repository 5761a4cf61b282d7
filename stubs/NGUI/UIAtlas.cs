// Stand-in for NGUI 2.x UIAtlas: the list of named sprites with their inner rectangles in pixels (no texture is packed or drawn).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
		public Rect inner;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		foreach (Sprite s in spriteList)
		{
			if (s.name == name)
			{
				return s;
			}
		}
		return null;
	}
}
