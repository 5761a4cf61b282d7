/*
 * Moves the virtual man toward each placement's cell in turn, spending a per-tick distance budget
 * that can carry him past several placements in one tick. A blocking door ends the action. A
 * living occupant in the next cell makes him wait without ending it. Passing the last placement
 * calls arrived, which turns toward endPlace and ends the action. beginRound restarts the walk
 * from the first placement.
 */
using UnityEngine;

// Walks the character's virtual man along the placements of a path, tick by tick, at the character's
// move speed, and turns it to the last placement's rotation when it gets there.
public class MoveAlongCurvedPathAI : CharacterAI
{
	public CharacterPlacementPath placementPath;
	public CurvedPath curvedPath;
	
	protected int nextPlacementIndex;
	
	public MoveAlongCurvedPathAI(Character _character, CharacterPlacementPath _placementPath, CurvedPath _curvedPath) : base(_character)
	{
		this.placementPath = _placementPath;
		this.curvedPath = _curvedPath;
		this.endPlace = _placementPath.lastPlacement();
	}
	
	public override void beginRound()
	{
		base.beginRound();
		this.nextPlacementIndex = 0;
	}
	
	public override void nextFrameTick()
	{
		if (this.character.cannotMove())
		{
			this.character.isMoving = false;
			return;
		}
		
		// Distance budget for this tick; e.g. speed 4 with a recording delta of 0.05 gives 0.2
		// units, or 0.1 at half speed.
		float step = this.character.moveSpeed() * GameRecording.recordingDeltaTime;
		if (this.character.isHalfSpeed)
		{
			step *= 0.5f;
		}
		
		while (step > 0 && this.nextPlacementIndex < this.placementPath.placements.Count)
		{
			GridCell nextCell = this.placementPath.placements[this.nextPlacementIndex].cell;
			
			// Doors and occupants are checked only when the next placement is in a different cell;
			// his own cell never blocks him.
			if (nextCell != this.character.MyGridCell)
			{
				if (doorBlocks(nextCell))
				{
					// An enemy stopped by a wedged door reports the wedge the first time it is
					// met.
					if (this.character.isEnemy() && nextCell.isDoorWedged() && !GameManager.m.knownToBeWedged(nextCell))
					{
						GameManager.m.wedgeDiscovered(nextCell);
					}
					endAction();
					return;
				}
				
				if (occupiedByOther(nextCell))
				{
					//wait for him to clear the way
					this.character.isMoving = false;
					return;
				}
			}
			
			Vector3 position = this.character.virtuaMan.position;
			Vector3 target = nextCell.position;
			Vector3 toTarget = target - position;
			// Height is dropped so that distance and heading are measured on the floor plane.
			toTarget.y = 0;
			float distance = toTarget.magnitude;
			
			if (distance > 0.0001f)
			{
				// Atan2(x, z) measures from +z; e.g. toTarget (1,0,0) gives 90, and (-1,0,0) gives
				// -90, which becomes 270.
				float moveAngle = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
				if (moveAngle < 0)
				{
					moveAngle += 360;
				}
				
				this.character.isMoving = true;
				this.character.directionOfMove = moveAngle;
				this.character.desiredDirectionOfView = moveAngle;
				// The view follows the walk only when he is neither shooting nor already turning
				// to face someone.
				if (this.character.personShootingAt == null && !this.character.rotatingToFaceGuy)
				{
					this.character.directionOfView = moveAngle;
				}
			}
			
			//what the float steps leave short of the cell counts as there
			if (distance <= step + 0.001f)
			{
				position = new Vector3(target.x, position.y, target.z);
				// Leftover budget carries on to the next placement; e.g. step 0.3 over distance
				// 0.2 leaves 0.1.
				step -= distance;
				this.nextPlacementIndex++;
			}
			else
			{
				position += toTarget / distance * step;
				step = 0;
			}
			
			this.character.virtuaMan.position = position;
			
			GridCell cellNow = this.character.closestGridCell();
			if (cellNow != null && cellNow != this.character.MyGridCell)
			{
				this.character.onNewCell(cellNow);
			}
			
			// Entering a new cell can leave him dead, and then he moves no further this tick.
			if (this.character.isDead())
			{
				return;
			}
		}
		
		// Reached only when the loop ends normally; the early returns for a door, a wait or a
		// death skip arrival.
		if (this.nextPlacementIndex >= this.placementPath.placements.Count)
		{
			arrived();
		}
	}
	
	protected virtual void arrived()
	{
		this.character.desiredDirectionOfView = this.endPlace.rot;
		if (this.character.personShootingAt == null)
		{
			this.character.startRotatingToFaceAngle(this.endPlace.rot, false);
		}
		endAction();
	}
	
	public override void endAction()
	{
		base.endAction();
		this.character.moveDone();
	}
	
	protected bool doorBlocks(GridCell cell)
	{
		if (!cell.isDoor)
		{
			return false;
		}
		if (cell.myDoorState == GridCell.doorState.Locked)
		{
			return true;
		}
		// Locked doors stop everyone, and wedged doors stop only enemies.
		return cell.myDoorState == GridCell.doorState.Wedged && this.character.isEnemy();
	}
	
	protected bool occupiedByOther(GridCell cell)
	{
		foreach (Character guy in cell.occupants)
		{
			if (guy != this.character && !guy.isDead())
			{
				return true;
			}
		}
		return false;
	}
}
