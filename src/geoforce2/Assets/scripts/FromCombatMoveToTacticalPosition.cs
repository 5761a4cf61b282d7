/*
 * Scores moving to a fighting spot inside the enemy's room during combat. It tries the room's
 * tactical positions first, costed by distance, doubled exposure and cell preference. If none of
 * them is reachable, it falls back to the room's places with cover from the players. He faces the
 * threat nearest the chosen cell, and the behaviour scores zero outside a room.
 */
using UnityEngine;
using System.Collections.Generic;

// In a fight: moves to a tactical position of the room, else to a covered place with a shot at the squad.
public class FromCombatMoveToTacticalPosition : AIBehavior
{
	public FromCombatMoveToTacticalPosition(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		this.chosenCell = null;
		GridCell myCell = this.enemy.MyGridCell;
		Room room = myCell.MyRoom();
		if (room == null)
		{
			return 0;
		}
		List<GridCell> threats = threatCells();
		List<GridCell> reachable = this.enemy.cellsICanReach();
		
		GridCell best = null;
		float bestCost = float.MaxValue;
		if (room.tacticalPositions != null)
		{
			foreach (TacticalPosition position in room.tacticalPositions)
			{
				GridCell cell = position.cell();
				// Standing on any tactical position already means no move is wanted. The score is
				// zero at once, even if a cheaper position comes later in the list.
				if (cell == myCell)
				{
					return 0;
				}
				if (!reachable.Contains(cell))
				{
					continue;
				}
				float cost = GridCell.LinearDistanceBetweenCells(myCell, cell) + 2f * exposure(cell, threats) - 2f * this.enemy.cellPreference(cell);
				if (cost < bestCost)
				{
					best = cell;
					bestCost = cost;
				}
			}
		}
		
		// Cover places are only tried when no tactical position was reachable, so bestCost is
		// still float.MaxValue here.
		if (best == null)
		{
			foreach (CharacterPlacement place in room.placesWithCoverFromPlayers())
			{
				// Standing on a covered place likewise ends the scoring with zero.
				if (place.cell == myCell)
				{
					return 0;
				}
				if (!reachable.Contains(place.cell))
				{
					continue;
				}
				float cost = GridCell.LinearDistanceBetweenCells(myCell, place.cell) - 2f * this.enemy.cellPreference(place.cell);
				if (cost < bestCost)
				{
					best = place.cell;
					bestCost = cost;
				}
			}
		}
		
		if (best == null)
		{
			return 0;
		}
		choose(best, nearest(best, threats));
		
		return 0.4f * this.enemy.tacPosPrefs.tacticalPositionWeight + 0.3f * this.enemy.personality.caution;
	}
}
