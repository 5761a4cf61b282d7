// Stand-in for NGUI 2.x UIWidget: the base of the drawn widgets; keeps colour, alpha and depth so the game can read them back (nothing is drawn).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth = 0;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}
