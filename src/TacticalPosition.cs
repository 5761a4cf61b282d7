using UnityEngine;

// A spot the level designer marked as a good place to hold a room from (listed by each Room).
public class TacticalPosition : MonoBehaviour
{
	public GridCell cell()
	{
		return GridManager.gridManager.closestCell(transform.position);
	}
}
