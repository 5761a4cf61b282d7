/*
 * Scores falling back. Among the reachable cells that are at least two farther from the nearest
 * threat than he is now, and exposed to none, it takes the closest one and faces the threat
 * nearest that cell. The score grows with lost health, allies lost and the number of threats.
 */
using UnityEngine;
using System.Collections.Generic;

// Hurt, outnumbered or losing friends: backs off to covered ground farther from the squad.
public class FallBack : AIBehavior
{
	public FallBack(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		this.chosenCell = null;
		GridCell myCell = this.enemy.MyGridCell;
		List<GridCell> threats = threatCells();
		if (threats.Count == 0)
		{
			return 0;
		}
		
		float distanceNow = distanceToNearest(myCell, threats);
		GridCell best = null;
		float bestCost = float.MaxValue;
		foreach (GridCell cell in this.enemy.cellsICanReach())
		{
			if (distanceToNearest(cell, threats) < distanceNow + 2f || exposure(cell, threats) > 0)
			{
				continue;
			}
			float cost = GridCell.LinearDistanceBetweenCells(myCell, cell) - 2f * this.enemy.cellPreference(cell);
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
		
		// At half health, with one ally lost and two threats, pressure is 0.35 + 0.15 + 0.1 = 0.6.
		float pressure = 0.7f * (1f - healthFraction()) + 0.15f * this.enemy.knowledge.alliesLost + 0.1f * (threats.Count - 1);
		return 0.2f * this.enemy.personality.caution + pressure;
	}
}
