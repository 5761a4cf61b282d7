// Stand-in for the InputTouches gesture library's DragInfo: the drag's movement this frame, the finger or mouse button index, and whether it is the mouse.
using UnityEngine;

public class DragInfo
{
	public Vector2 delta;
	public int index;
	public bool isMouse;
}
