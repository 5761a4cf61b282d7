/*
 * Finds walking routes across the grid. adjacentCells gives up to eight neighbours; with
 * requirePassable it keeps only walkable cells that a diagonal step reaches without passing a
 * blocked corner. findPathAStar runs A* over those neighbours. Both the step costs and the
 * remaining-distance estimate come from GridCell.LinearDistanceBetweenCells, and open cells wait
 * in openCellHeap ordered by estimated total. Search state lives in these static fields and on the
 * cells, and each call starts it afresh. buildPath turns the parent links into a
 * CharacterPlacementPath.
 */
using UnityEngine;
using System.Collections.Generic;

//paths over the grid: neighbours (8 directions, no cutting past the corner of a blocked cell) and A*
public static class PathHelper
{
	//open cells of the current A* search, kept as a binary heap on pathfindingEstimatedTotalDistance
	public static List<GridCell> openCellHeap;
	public static GridCell startCell;
	public static GridCell targetCell;
	
	//GridCell.pathfindingStatus is compared with these; each search takes new values so no reset is needed
	public static int openStatus = 0;
	public static int closedStatus = 1;
	
	/// <summary>
	/// Moves both markers past every value used before. From open 0 and closed 1, the first search
	/// uses 2 and 3 and the next uses 4 and 5, so a status an earlier search left on a cell matches
	/// neither marker.
	/// </summary>
	public static void newClosedOpenValues()
	{
		openStatus = closedStatus + 1;
		closedStatus = closedStatus + 2;
	}
	
	public static void close(GridCell cell)
	{
		cell.pathfindingStatus = closedStatus;
	}
	
	public static List<GridCell> adjacentCells(GridCell cell, bool requirePassable)
	{
		return adjacentCells(cell, requirePassable, false);
	}
	
	public static List<GridCell> adjacentCells(GridCell cell, bool requirePassable, bool allowHiddenBombs)
	{
		List<GridCell> adjacents = new List<GridCell>();
		// Scans the 3×3 block around the cell, skipping the cell itself and positions off the
		// grid, so an edge cell has at most five neighbours and a corner cell three.
		for (int xOff = -1; xOff <= 1; xOff++)
		{
			for (int zOff = -1; zOff <= 1; zOff++)
			{
				if (xOff == 0 && zOff == 0)
				{
					continue;
				}
				GridCell newCell = GridManager.gridManager.getCell(cell.xCoordinate + xOff, cell.zCoordinate + zOff);
				if (newCell == null)
				{
					continue;
				}
				// Without requirePassable, every existing neighbour is returned, blocked ones
				// included.
				if (requirePassable)
				{
					if (!walkable(newCell, allowHiddenBombs))
					{
						continue;
					}
					if (xOff != 0 && zOff != 0)
					{
						//diagonal steps may not squeeze past a blocked corner
						GridCell sideA = GridManager.gridManager.getCell(cell.xCoordinate + xOff, cell.zCoordinate);
						GridCell sideB = GridManager.gridManager.getCell(cell.xCoordinate, cell.zCoordinate + zOff);
						// Example: a step from (5,5) to (6,6) checks (6,5) and (5,6). If either is
						// missing or not walkable, the diagonal is dropped, while the straight
						// steps may still be taken.
						if (sideA == null || sideB == null || !walkable(sideA, allowHiddenBombs) || !walkable(sideB, allowHiddenBombs))
						{
							continue;
						}
					}
				}
				adjacents.Add(newCell);
			}
		}
		return adjacents;
	}
	
	static bool walkable(GridCell cell, bool allowHiddenBombs)
	{
		if (cell.isPassable())
		{
			return true;
		}
		// With allowHiddenBombs, a bomb cell that isHiddenBombCell reports as hidden also counts
		// as walkable.
		return allowHiddenBombs && cell.isBomb && cell.isHiddenBombCell();
	}
	
	public static CharacterPlacementPath findPathAStar(GridCell start, GridCell target)
	{
		return findPathAStar(start, target, false);
	}
	
	//shortest walk from start to target (both included), null if there is none
	public static CharacterPlacementPath findPathAStar(GridCell start, GridCell target, bool allowHiddenBombs)
	{
		// Only the target is tested for walkability, not the start; a null end or an unwalkable
		// target returns before any shared state changes.
		if (start == null || target == null || !walkable(target, allowHiddenBombs))
		{
			return null;
		}
		
		startCell = start;
		targetCell = target;
		// Fresh status values replace clearing every cell left over from the last search.
		newClosedOpenValues();
		openCellHeap = new List<GridCell>();
		
		start.pathfindingParent = null;
		start.pathfindingDistanceSoFar = 0f;
		start.pathfindingEstimatedDistance = GridCell.LinearDistanceBetweenCells(start, target);
		start.pathfindingEstimatedTotalDistance = start.pathfindingEstimatedDistance;
		start.pathfindingStatus = openStatus;
		pushHeap(start);
		
		while (openCellHeap.Count > 0)
		{
			GridCell current = popHeap();
			close(current);
			
			// The target is tested when it leaves the heap, not when it is first reached, so a
			// cheaper route found later still replaces its parent.
			if (current == target)
			{
				return buildPath(start, target);
			}
			
			foreach (GridCell next in adjacentCells(current, true, allowHiddenBombs))
			{
				if (next.pathfindingStatus == closedStatus)
				{
					continue;
				}
				float distanceSoFar = current.pathfindingDistanceSoFar + GridCell.LinearDistanceBetweenCells(current, next);
				// A neighbour already open at an equal or lower cost keeps its parent, so ties
				// keep the first route found.
				if (next.pathfindingStatus == openStatus && next.pathfindingDistanceSoFar <= distanceSoFar)
				{
					continue;
				}
				// Read before the status is overwritten below, to know whether the cell is already
				// in the heap.
				bool wasOpen = next.pathfindingStatus == openStatus;
				next.pathfindingParent = current;
				next.pathfindingDistanceSoFar = distanceSoFar;
				next.pathfindingEstimatedDistance = GridCell.LinearDistanceBetweenCells(next, target);
				next.pathfindingEstimatedTotalDistance = distanceSoFar + next.pathfindingEstimatedDistance;
				next.pathfindingStatus = openStatus;
				if (wasOpen)
				{
					// Its total has only dropped, so moving it toward the root is enough; IndexOf
					// finds its slot by scanning the list.
					siftUp(openCellHeap.IndexOf(next));
				}
				else
				{
					pushHeap(next);
				}
			}
		}
		return null;
	}
	
	static CharacterPlacementPath buildPath(GridCell start, GridCell target)
	{
		List<GridCell> cells = new List<GridCell>();
		GridCell cell = target;
		// Follows parent links back from the target, inserting each cell at the front so the list
		// runs from start to target.
		while (cell != null)
		{
			cells.Insert(0, cell);
			if (cell == start)
			{
				break;
			}
			cell = cell.pathfindingParent;
		}
		
		CharacterPlacementPath path = new CharacterPlacementPath();
		for (int i = 0; i < cells.Count; i++)
		{
			// Each cell faces the next one and the last faces along the final step; a one-cell
			// path, where start equals target, keeps 0.
			float rot = 0f;
			if (i < cells.Count-1)
			{
				rot = cells[i].angleToFaceCell(cells[i+1]);
			}
			else if (i > 0)
			{
				rot = cells[i-1].angleToFaceCell(cells[i]);
			}
			path.AddPlace(new CharacterPlacement(cells[i], rot));
		}
		return path;
	}
	
	static void pushHeap(GridCell cell)
	{
		openCellHeap.Add(cell);
		siftUp(openCellHeap.Count-1);
	}
	
	static void siftUp(int child)
	{
		while (child > 0)
		{
			// The parent of slot i is (i-1)/2, so slot 4's parent is slot 1; an equal total stops
			// the climb.
			int parent = (child-1) / 2;
			if (openCellHeap[parent].pathfindingEstimatedTotalDistance <= openCellHeap[child].pathfindingEstimatedTotalDistance)
			{
				break;
			}
			GridCell temp = openCellHeap[parent];
			openCellHeap[parent] = openCellHeap[child];
			openCellHeap[child] = temp;
			child = parent;
		}
	}
	
	static GridCell popHeap()
	{
		GridCell top = openCellHeap[0];
		int last = openCellHeap.Count-1;
		// The last cell fills the root and sinks, swapping with its smaller child (slots 2p+1 and
		// 2p+2) until neither child is smaller. With one cell left, the list just empties.
		openCellHeap[0] = openCellHeap[last];
		openCellHeap.RemoveAt(last);
		int parent = 0;
		while (true)
		{
			int left = parent * 2 + 1;
			int right = left + 1;
			int smallest = parent;
			if (left < openCellHeap.Count && openCellHeap[left].pathfindingEstimatedTotalDistance < openCellHeap[smallest].pathfindingEstimatedTotalDistance)
			{
				smallest = left;
			}
			if (right < openCellHeap.Count && openCellHeap[right].pathfindingEstimatedTotalDistance < openCellHeap[smallest].pathfindingEstimatedTotalDistance)
			{
				smallest = right;
			}
			if (smallest == parent)
			{
				break;
			}
			GridCell temp = openCellHeap[parent];
			openCellHeap[parent] = openCellHeap[smallest];
			openCellHeap[smallest] = temp;
			parent = smallest;
		}
		return top;
	}
}
