using UnityEngine;
using System.Collections.Generic;

//which specialist tactics a soldier can use right now
public static class TacticHelper
{
	//a medic with a medpack who can reach a fallen squad mate this turn
	public static bool isStabilizeAvailable(PlayerCharacter pc)
	{
		// Either size of medpack will do.
		if (!pc.HasConsumableOfType(EquipmentPiece.ConsumableType.Medpack) && !pc.HasConsumableOfType(EquipmentPiece.ConsumableType.LargeMedpack))
		{
			return false;
		}
		return pc.MyGridCell.reachableGuysToRevive(pc.currentMaxPathDistance(GameManager.timeForMovement)).Count > 0;
	}
	
	//an enemy in sight to surprise
	public static bool isSurpriseAvailable(PlayerCharacter pc)
	{
		foreach (EnemyCharacter guy in GameManager.m.enemyCharacters)
		{
			// Any living enemy who is not hidden counts, wherever he stands.
			if (!guy.isDead() && !guy.isHidden)
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool isWedgeDoorAvailable(PlayerCharacter pc)
	{
		return wedgeableDoors(pc).Count > 0;
	}
	
	//closed doors between two rooms that he can reach this turn
	public static List<GridCell> wedgeableDoors(PlayerCharacter pc)
	{
		List<GridCell> doors = new List<GridCell>();
		foreach (GridCell cell in pc.MyGridCell.reachableCells(pc.currentMaxPathDistance(GameManager.timeForMovement), true))
		{
			// His own cell is left out even if it is a door.
			if (cell.isDoor && cell != pc.MyGridCell)
			{
				doors.Add(cell);
			}
		}
		return doors;
	}
	
	//the cell on his side of the door where he stands to wedge it
	public static GridCell wedgingCell(PlayerCharacter pc, GridCell door)
	{
		CharacterPlacementPath path = PathHelper.findPathAStar(pc.MyGridCell, door);
		// The cell just before the door on the A* path. The path must hold at least two cells.
		return path.placements[path.Length()-2].cell;
	}
}
