using UnityEngine;

// Stays on the current cell for the round and turns to face the given direction.
public class HoldPositionAI : CharacterAI
{
	public HoldPositionAI(Character _character, float rot) : base(_character)
	{
		this.endPlace = new CharacterPlacement(_character.MyGridCell, rot);
	}
	
	public override void beginRound()
	{
		base.beginRound();
		this.character.desiredDirectionOfView = this.endPlace.rot;
		if (this.character.personShootingAt == null && Mathf.Abs(Mathf.DeltaAngle(this.character.directionOfView, this.endPlace.rot)) > 1f)
		{
			this.character.startRotatingToFaceAngle(this.endPlace.rot, false);
		}
	}
}
