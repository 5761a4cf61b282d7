/*
 * Scores how keen an enemy is to close in on the threat cell nearest him and picks a reachable
 * cell to move to. Candidate cells are weighed by distance, exposure scaled by caution, and cell
 * preference. Keenness grows with aggression and with being exposed where he stands, and drops as
 * he loses health.
 */
using UnityEngine;
using System.Collections.Generic;

// Closes in on the nearest soldier, using cover on the way when he cares for it.
public class AdvancePosition : AIBehavior
{
	public AdvancePosition(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		this.chosenCell = null;
		GridCell myCell = this.enemy.MyGridCell;
		List<GridCell> threats = threatCells();
		GridCell target = nearest(myCell, threats);
		if (target == null)
		{
			return 0;
		}
		
		float distanceNow = GridCell.LinearDistanceBetweenCells(myCell, target);
		GridCell best = null;
		float bestCost = float.MaxValue;
		foreach (GridCell cell in this.enemy.cellsICanReach())
		{
			float distance = GridCell.LinearDistanceBetweenCells(cell, target);
			// A move must gain more than one cell and stop at least two away. From 10 away, only
			// cells from 2 up to just under 9 qualify.
			if (distance >= distanceNow - 1f || distance < 2f)
			{
				continue;
			}
			float cost = distance + 3f * this.enemy.personality.caution * exposure(cell, threats) - 2f * this.enemy.cellPreference(cell);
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
		choose(best, target);
		
		float keenness = 0.3f + 0.5f * this.enemy.personality.aggression - 0.4f * (1f - healthFraction());
		if (exposure(myCell, threats) > 0)
		{
			keenness += 0.2f * this.enemy.outOfCoverPrefs.advanceWhenExposed;
		}
		return keenness;
	}
}
