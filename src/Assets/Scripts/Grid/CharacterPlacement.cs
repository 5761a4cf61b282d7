using UnityEngine;

public class CharacterPlacement
{
	public GridCell cell;
	public float rot;
	
	//frame points keep the rotation they were given when the path's rotations are recalculated
	public bool isFramePoint;
	//a frame point that holds its rotation keeps the character looking that way until the next frame point
	public bool holdsRotation;
	
	public CharacterPlacement(GridCell _cell, float _rot)
	{
		cell = _cell;
		rot = _rot;
	}
	
	public CharacterPlacement copy()
	{
		CharacterPlacement place = new CharacterPlacement(cell, rot);
		place.isFramePoint = isFramePoint;
		place.holdsRotation = holdsRotation;
		return place;
	}
}
