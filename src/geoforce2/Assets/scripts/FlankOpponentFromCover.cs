using UnityEngine;
using System.Collections.Generic;

// Moves to a cell that has cover itself but sees a soldier who is behind cover from here, in the open.
public class FlankOpponentFromCover : FlankOpponent
{
	public FlankOpponentFromCover(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	protected override float cellCost(GridCell myCell, GridCell cell, GridCell target, List<GridCell> threats)
	{
		if (!cell.hasHalfCoverFromCell(target) || exposure(cell, threats) > 0)
		{
			return float.MaxValue;
		}
		return GridCell.LinearDistanceBetweenCells(myCell, cell) - 2f * this.enemy.cellPreference(cell);
	}
	
	protected override float desire()
	{
		return 0.5f + 0.6f * this.enemy.personality.aggression + 0.2f * this.enemy.personality.caution;
	}
}
