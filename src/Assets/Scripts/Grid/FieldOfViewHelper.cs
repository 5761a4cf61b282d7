using UnityEngine;
using System.Collections.Generic;

//the cells a character sees: within his vision distance, inside his view cone and not behind walls or closed doors
public static class FieldOfViewHelper
{
	public static List<GridCell> visibleCells(Character character)
	{
		GridCell leanCell = character.isLeaning ? character.cellLeaningInto : null;
		return visibleCells(character.MyGridCell, leanCell, character.angleOfView, character.directionOfView, character.maxVisionDistance);
	}
	
	//what he will see once he has turned to where he wants to look
	public static List<GridCell> cellsShouldSee(Character character)
	{
		GridCell leanCell = character.isLeaning ? character.cellLeaningInto : null;
		return visibleCells(character.MyGridCell, leanCell, character.angleOfView, character.desiredDirectionOfView, character.maxVisionDistance);
	}
	
	//seen from the origin and, when leaning out, from the lean cell too
	public static List<GridCell> visibleCells(GridCell origin, GridCell leanCell, int angleOfView, float dirOfView, float maxDist)
	{
		List<GridCell> cells = new List<GridCell>();
		HashSet<GridCell> found = new HashSet<GridCell>();
		addVisibleCells(cells, found, origin, angleOfView, dirOfView, maxDist);
		if (leanCell != null)
		{
			addVisibleCells(cells, found, leanCell, angleOfView, dirOfView, maxDist);
		}
		return cells;
	}
	
	static void addVisibleCells(List<GridCell> cells, HashSet<GridCell> found, GridCell eye, int angleOfView, float dirOfView, float maxDist)
	{
		int reach = Mathf.CeilToInt(maxDist);
		for (int x = eye.xCoordinate - reach; x <= eye.xCoordinate + reach; x++)
		{
			for (int z = eye.zCoordinate - reach; z <= eye.zCoordinate + reach; z++)
			{
				GridCell cell = GridManager.gridManager.getCell(x, z);
				if (cell == null || found.Contains(cell))
				{
					continue;
				}
				if (GridCell.LinearDistanceBetweenCells(eye, cell) > maxDist)
				{
					continue;
				}
				if (cell != eye && LineHelper.isAngleOutOfView(eye.angleToFaceCell(cell), dirOfView, angleOfView))
				{
					continue;
				}
				if (LineHelper.shotBlocked(eye, cell))
				{
					continue;
				}
				found.Add(cell);
				cells.Add(cell);
			}
		}
	}
}
