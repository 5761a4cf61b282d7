/*
 * Scores fleeing: it picks the reachable cell that best trades distance from the nearest threat
 * against exposure and cell preference. It then scales a despair value by the enemy's cowardice.
 */
using UnityEngine;
using System.Collections.Generic;

// Runs as far from the squad as the round allows when things look bad.
public class FleeOpponents : AIBehavior
{
	public FleeOpponents(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		this.chosenCell = null;
		List<GridCell> threats = threatCells();
		if (threats.Count == 0)
		{
			return 0;
		}
		
		GridCell best = null;
		float bestValue = float.MinValue;
		foreach (GridCell cell in this.enemy.cellsICanReach())
		{
			float value = distanceToNearest(cell, threats) - 2f * exposure(cell, threats) + 2f * this.enemy.cellPreference(cell);
			if (value > bestValue)
			{
				best = cell;
				bestValue = value;
			}
		}
		// Staying on his own cell is not fleeing, so that scores zero.
		if (best == null || best == this.enemy.MyGridCell)
		{
			return 0;
		}
		choose(best, nearest(best, threats));
		
		// Despair is 0.2 at full health with no allies lost, and 1.8 at zero health with two
		// allies lost.
		float despair = 1.2f - healthFraction() + 0.3f * this.enemy.knowledge.alliesLost;
		return this.enemy.personality.cowardice * despair;
	}
}
