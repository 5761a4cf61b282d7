using UnityEngine;

// Alerted: goes after the freshest lead on the squad (a sighting or a noise).
public class AggressiveSeekPlayer : AIBehavior
{
	public AggressiveSeekPlayer(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		this.chosenCell = null;
		GridCell lead = this.enemy.knowledge.leadCell();
		if (lead == null)
		{
			return 0;
		}
		
		GridCell best = null;
		float bestCost = float.MaxValue;
		foreach (GridCell cell in this.enemy.cellsICanReach())
		{
			float cost = GridCell.LinearDistanceBetweenCells(cell, lead) - 2f * this.enemy.cellPreference(cell);
			if (cost < bestCost)
			{
				best = cell;
				bestCost = cost;
			}
		}
		choose(best, lead);
		
		return 0.4f + 0.6f * this.enemy.personality.aggression;
	}
}
