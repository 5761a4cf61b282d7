using UnityEngine;
using System.Collections.Generic;

//straight lines between cell centres: what blocks sight and fire, what gives cover
public static class LineHelper
{
	//true when a wall, full cover or closed door stands between the two cells; where the line passes exactly
	//through a corner it is blocked only if both cells beside the corner block
	public static bool shotBlocked(GridCell from, GridCell to)
	{
		foreach (GridCell[] step in cellsBetween(from, to))
		{
			if (step.Length == 1)
			{
				if (step[0].isSightBlockingCell())
				{
					return true;
				}
			}
			else if (step[0].isSightBlockingCell() && step[1].isSightBlockingCell())
			{
				return true;
			}
		}
		return false;
	}
	
	//true when the line from the shooter to the target passes over half cover
	public static bool shotThroughCover(GridCell from, GridCell to)
	{
		foreach (GridCell[] step in cellsBetween(from, to))
		{
			foreach (GridCell cell in step)
			{
				if (cell.isHalfCover)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	//the cells the line crosses, without its two ends; a pair where it passes exactly through a corner
	public static List<GridCell[]> cellsBetween(GridCell from, GridCell to)
	{
		List<GridCell[]> steps = new List<GridCell[]>();
		int x = from.xCoordinate;
		int z = from.zCoordinate;
		int dx = to.xCoordinate - x;
		int dz = to.zCoordinate - z;
		int sx = (dx > 0) ? 1 : -1;
		int sz = (dz > 0) ? 1 : -1;
		int nx = Mathf.Abs(dx);
		int nz = Mathf.Abs(dz);
		int ix = 0;
		int iz = 0;
		
		while (ix < nx || iz < nz)
		{
			int decision = (1 + 2 * ix) * nz - (1 + 2 * iz) * nx;
			if (decision == 0)
			{
				GridCell sideA = GridManager.gridManager.getCell(x + sx, z);
				GridCell sideB = GridManager.gridManager.getCell(x, z + sz);
				if (sideA != null && sideB != null)
				{
					steps.Add(new GridCell[] {sideA, sideB});
				}
				x += sx;
				z += sz;
				ix++;
				iz++;
			}
			else if (decision < 0)
			{
				x += sx;
				ix++;
			}
			else
			{
				z += sz;
				iz++;
			}
			
			if (x == to.xCoordinate && z == to.zCoordinate)
			{
				break;
			}
			GridCell cell = GridManager.gridManager.getCell(x, z);
			if (cell != null)
			{
				steps.Add(new GridCell[] {cell});
			}
		}
		return steps;
	}
	
	//same as Character.isAngleOutOfView: outside the cone of halfAngle either side of dirOfView
	public static bool isAngleOutOfView(float testedAngle, float dirOfView, float halfAngle)
	{
		if (testedAngle < 0)
			testedAngle += 360;
		if (dirOfView < 0)
			dirOfView += 360;
		
		float bounds1 = dirOfView - halfAngle;
		if (bounds1 < 0)
			bounds1 += 360;
		float bounds2 = (dirOfView + halfAngle) % 360;
		
		if (bounds1 > bounds2)
		{
			if (testedAngle < bounds1 && testedAngle > bounds2)
			{
				return true;
			}
		}
		else
		{
			if (testedAngle < bounds1 || testedAngle > bounds2)
			{
				return true;
			}
		}
		return false;
	}
	
	//doors swing the other way for someone walking through them southward or westward
	public static bool isSecondaryDoorDirection(float directionOfMove)
	{
		float dir = directionOfMove % 360;
		if (dir < 0)
			dir += 360;
		return dir > 135 && dir <= 315;
	}
}
