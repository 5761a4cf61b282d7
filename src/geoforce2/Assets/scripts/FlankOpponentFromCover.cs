using UnityEngine;
using System.Collections.Generic;

// Moves to a cell that has cover itself but sees a soldier who is behind cover from here, in the open.
public class FlankOpponentFromCover : AIBehavior
{
	public FlankOpponentFromCover(EnemyCharacter _enemy) : base(_enemy)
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
			//only soldiers that my current cell can't get at are worth flanking
			if (!LineHelper.shotBlocked(myCell, target) && !target.hasHalfCoverFromCell(myCell))
			{
				continue;
			}
			foreach (GridCell cell in reachable)
			{
				if (cell == myCell || !cell.flanksCell(target) || !cell.hasHalfCoverFromCell(target))
				{
					continue;
				}
				if (exposure(cell, threats) > 0)
				{
					continue;
				}
				float cost = GridCell.LinearDistanceBetweenCells(myCell, cell) - 2f * this.enemy.cellPreference(cell);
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
		
		return 0.5f + 0.6f * this.enemy.personality.aggression + 0.2f * this.enemy.personality.caution;
	}
}
