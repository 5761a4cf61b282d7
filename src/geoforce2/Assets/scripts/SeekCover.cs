using UnityEngine;
using System.Collections.Generic;

// Standing in the open: gets to the nearest cell with cover from every known soldier, one to fight from if he can.
public class SeekCover : AIBehavior
{
	public SeekCover(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		this.chosenCell = null;
		GridCell myCell = this.enemy.MyGridCell;
		List<GridCell> threats = threatCells();
		if (exposure(myCell, threats) == 0)
		{
			return 0;
		}
		
		GridCell best = null;
		float bestCost = float.MaxValue;
		foreach (GridCell cell in this.enemy.cellsICanReach())
		{
			if (cell == myCell || exposure(cell, threats) > 0)
			{
				continue;
			}
			float cost = GridCell.LinearDistanceBetweenCells(myCell, cell) - 2f * this.enemy.cellPreference(cell);
			if (!canShootAnyFrom(cell, threats))
			{
				cost += 2f;
			}
			if (cost < bestCost)
			{
				best = cell;
				bestCost = cost;
			}
		}
		if (best == null)
		{
			return 0;
		}
		choose(best, nearest(best, threats));
		
		return 0.5f + 0.6f * this.enemy.personality.caution * this.enemy.outOfCoverPrefs.seekCoverWhenExposed;
	}
}
