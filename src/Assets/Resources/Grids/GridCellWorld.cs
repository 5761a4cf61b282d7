/*
 * Maps a scene object back to its cell in the first grid. It uses the cached coordinates when set,
 * and otherwise snaps a world hit point to the nearest cell index.
 */
using UnityEngine;
public class GridCellWorld : MonoBehaviour 
{
	public int xCoordCache = -1;
	public int zCoordCache = -1;
	
	public GridCell AssociatedGridCell 
	{
		get
		{
			if(xCoordCache == -1)
			{
				return null;
			}
			else
			{
				return GridManager.gridManager.grids[0][xCoordCache,zCoordCache];
			}
		}
	}
	
	public GridCell MyGridCell(Vector3 hitPoint)
	{
		if(AssociatedGridCell != null) return AssociatedGridCell;
		
		GridManager.Grid myGrid = null;
		
		if(GridManager.gridManager)
		{
			myGrid = GridManager.gridManager.grids[0];
		}
		
		if(myGrid == null)
		{
			myGrid = ((GridManager)FindObjectOfType(typeof(GridManager))).grids[0];
		}
		
		hitPoint -= myGrid.firstCellPosition;
		
		// Rounding picks the nearest cell. With cellSize 1 and an offset x of 2.6, x becomes 3.
		// Indices outside the grid give null.
		int x =  Mathf.RoundToInt(hitPoint.x/myGrid.cellSize),
		
		z = Mathf.RoundToInt(hitPoint.z/myGrid.cellSize);
		
		if(x < myGrid.cellsWide && z < myGrid.cellsLong && x >= 0 && z >= 0)
		{
			return myGrid[x,z];
		}
		
		return null;
	}
	
	private void OnDrawGizmosSelected()
	{
	}
}
