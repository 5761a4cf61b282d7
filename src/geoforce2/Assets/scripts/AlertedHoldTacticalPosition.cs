/*
 * Scores holding a tactical position for an alerted enemy. It takes the tactical position that is
 * cheapest by distance less cell preference, among those he stands on or can reach, and faces the
 * lead if there is one. When no position qualifies, he holds his own cell instead. Candidate
 * positions come from his own room or from every room, as tacticalPositions decides.
 */
using UnityEngine;
using System.Collections.Generic;

// Alerted: takes the nearest tactical position of the room, or stays put, and watches where trouble will come from.
public class AlertedHoldTacticalPosition : AIBehavior
{
	public AlertedHoldTacticalPosition(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		GridCell myCell = this.enemy.MyGridCell;
		GridCell lead = this.enemy.knowledge.leadCell();
		
		List<GridCell> reachable = this.enemy.cellsICanReach();
		TacticalPosition bestPosition = null;
		GridCell bestCell = null;
		float bestDistance = float.MaxValue;
		foreach (TacticalPosition position in tacticalPositions())
		{
			GridCell cell = position.cell();
			// His own cell is accepted without checking it against the reachable list.
			if (cell != myCell && !reachable.Contains(cell))
			{
				continue;
			}
			float distance = GridCell.LinearDistanceBetweenCells(myCell, cell) - 2f * this.enemy.cellPreference(cell);
			if (distance < bestDistance)
			{
				bestPosition = position;
				bestCell = cell;
				bestDistance = distance;
			}
		}
		
		// With no usable position he keeps his cell facing the lead; this fallback score ignores
		// tacticalPositionWeight.
		if (bestCell == null)
		{
			choose(myCell, lead);
			return 0.3f + 0.3f * this.enemy.personality.caution;
		}
		
		this.chosenCell = bestCell;
		// He faces the lead unless there is none or it is this very cell; in that case he takes
		// the y angle of the position's transform.
		this.chosenRot = (lead != null && lead != bestCell) ? bestCell.angleToFaceCell(lead) : bestPosition.transform.eulerAngles.y;
		return 0.5f * this.enemy.tacPosPrefs.tacticalPositionWeight + 0.4f * this.enemy.personality.caution;
	}
	
	List<TacticalPosition> tacticalPositions()
	{
		List<TacticalPosition> positions = new List<TacticalPosition>();
		// If he stands in no room, or the room has no list, nothing is added and he holds his
		// cell.
		if (this.enemy.tacPosPrefs.onlyInOwnRoom)
		{
			Room room = this.enemy.MyGridCell.MyRoom();
			if (room != null && room.tacticalPositions != null)
			{
				positions.AddRange(room.tacticalPositions);
			}
		}
		else if (Room.allRooms != null)
		{
			foreach (Room room in Room.allRooms)
			{
				if (room.tacticalPositions != null)
				{
					positions.AddRange(room.tacticalPositions);
				}
			}
		}
		return positions;
	}
}
