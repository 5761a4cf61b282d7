/*
 * Lets the player pick the door a soldier will wedge and books the cell he will stand on to do it.
 * initialize reloads the allowed doors, keeps a carried-over pick only while it is still allowed
 * and otherwise takes the nearest; checkChoice moves the pick to an allowed door the player taps;
 * choiceConfirmed claims the stand cell and gives the tactic its AI. initialize, a new confirm and
 * cancel all release the earlier claim first.
 */
using UnityEngine;
using System.Collections.Generic;

//the door to wedge: one of the closed doors between rooms that he can reach this turn; the nearest to begin with
public class ChooseWedgeDoor : Choice
{
	public PlayerCharacter character;
	public GridCell doorToWedge;
	public List<GridCell> allowedDoors;
	public Camera gameCam;
	public GridCell claimedCell;
	
	public ChooseWedgeDoor(PlayerCharacter _character):base()
	{
		character = _character;
	}
	
	/// <summary>
	/// copies the character and the door but not the claimed cell, so initialize checks the door
	/// again
	/// </summary>
	public ChooseWedgeDoor(ChooseWedgeDoor oldChoice):base()
	{
		character = oldChoice.character;
		doorToWedge = oldChoice.doorToWedge;
	}
	
	public override void initialize()
	{
		base.initialize();
		gameCam = GameManager.m.gameCamera.camera;
		unclaimStandCell();
		allowedDoors = TacticHelper.wedgeableDoors(character);
		if (doorToWedge != null && !allowedDoors.Contains(doorToWedge))
		{
			doorToWedge = null;
		}
		if (doorToWedge == null)
		{
			// ties keep the first door found; with no allowed doors the pick stays null and
			// legalToConfirm is false
			float nearest = float.MaxValue;
			foreach (GridCell door in allowedDoors)
			{
				float dist = GridCell.LinearDistanceBetweenCells(character.MyGridCell, door);
				if (dist < nearest)
				{
					nearest = dist;
					doorToWedge = door;
				}
			}
		}
	}
	
	public override void checkChoice()
	{
		base.checkChoice();
		GarnotixInput.Tick();
		if (choiceMade)
			return;
		
		if (GameManager.m.gameCamera.isCameraMoving())
			return;
		
		if (Input.touchCount > 1)
			return;
		
		// a tap is a release with the finger not moved since it went down and no UI under it
		if (GarnotixInput.GetMouseButtonUp() && !GarnotixInput.FingerMovedSinceFirstDown() && !UICamera.hoveredObject)
		{
			RaycastHit hit;
			if (Physics.Raycast(gameCam.ScreenPointToRay(GarnotixInput.lastPosition), out hit, 1000f, LayerMasks.allGrid))
			{
				GridCell potentialCell = DrawnPath.Vec3ToGridCell(hit.point);
				if (potentialCell != null && allowedDoors.Contains(potentialCell))
				{
					doorToWedge = potentialCell;
				}
			}
		}
	}
	
	public override bool legalToConfirm()
	{
		return doorToWedge != null;
	}
	
	public override void choiceConfirmed()
	{
		if (legalToConfirm())
		{
			base.choiceConfirmed();
			AudioController.Play(character.voiceType + "Confirm", 0.7f, 0.1f);
			unclaimStandCell();
			claimedCell = TacticHelper.wedgingCell(character, doorToWedge);
			claimedCell.claim();
			parentTactic.assignAI();
		}
	}
	
	public override void choiceCanceled()
	{
		unclaimStandCell();
		base.choiceCanceled();
	}
	
	void unclaimStandCell()
	{
		if (claimedCell != null)
		{
			claimedCell.unclaim();
			claimedCell = null;
		}
	}
}
