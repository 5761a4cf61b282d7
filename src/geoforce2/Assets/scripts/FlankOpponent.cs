using UnityEngine;
using System.Collections.Generic;

// Moves to where a soldier who is behind cover from here stands in the open, cover or not.
public class FlankOpponent : AIBehavior
{
	public FlankOpponent(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		this.chosenCell = null;
		GridCell myCell = this.enemy.MyGridCell;
		List<GridCell> threats = threatCells();
		List<GridCell> reachable = this.enemy.cellsICanReach();
		
		GridCell best = null;
		GridCell bestTarget = null;
		float bestCost = float.MaxValue;
		foreach (GridCell target in threats)
		{
			if (!LineHelper.shotBlocked(myCell, target) && !target.hasHalfCoverFromCell(myCell))
			{
				continue;
			}
			foreach (GridCell cell in reachable)
			{
				if (cell == myCell || !cell.flanksCell(target))
				{
					continue;
				}
				float cost = cellCost(myCell, cell, target, threats);
				if (cost < bestCost)
				{
					best = cell;
					bestTarget = target;
					bestCost = cost;
				}
			}
		}
		if (best == null)
		{
			return 0;
		}
		choose(best, bestTarget);
		
		return desire();
	}
	
	// how far off a flanking cell is; float.MaxValue where it won't do
	protected virtual float cellCost(GridCell myCell, GridCell cell, GridCell target, List<GridCell> threats)
	{
		return GridCell.LinearDistanceBetweenCells(myCell, cell) + exposure(cell, threats) - 2f * this.enemy.cellPreference(cell);
	}
	
	protected virtual float desire()
	{
		return 0.3f + 0.6f * this.enemy.personality.aggression - 0.2f * this.enemy.personality.caution;
	}
}
