using UnityEngine;

//intelligence: go to a closed door he can reach this turn and wedge it, so enemies cannot come through
public class WedgeDoor : Tactic
{
	public ChooseWedgeDoor chooseDoor;
	
	public WedgeDoor(PlayerCharacter _character) : base(_character)
	{
		chooseDoor = new ChooseWedgeDoor(_character);
		setChoice(chooseDoor);
	}
	
	public WedgeDoor(WedgeDoor oldTactic) : base(oldTactic.character)
	{
		chooseDoor = new ChooseWedgeDoor(oldTactic.chooseDoor);
		setChoice(chooseDoor);
	}
	
	public override void assignAI()
	{
		GridCell door = chooseDoor.doorToWedge;
		CharacterPlacementPath path = PathHelper.findPathAStar(character.MyGridCell, door);
		path.removeLastCell(false);
		path.lastPlacement().rot = path.lastCell().angleToFaceCell(door);
		path.makeFramePoint(path.Length()-1, false);
		TacticMoveAI ai = moveAI(path);
		ai.onArrival = delegate
		{
			door.wedgeDoor();
			door.wasWedged = true;
		};
		character.myAI = ai;
	}
}
