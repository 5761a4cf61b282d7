using UnityEngine;

//the weapons sergeant's surprise: at the very start of the turn a sure, critical shot at the enemy he picked
public class SurpriseShotAI : CharacterAI
{
	public Character target;
	
	public SurpriseShotAI(PlayerCharacter _character, Character _target) : base(_character)
	{
		target = _target;
		endPlace = new CharacterPlacement(_character.MyGridCell, _character.MyGridCell.angleToFaceCell(_target.MyGridCell));
	}
	
	public override void beginRound()
	{
		base.beginRound();
		((PlayerCharacter)character).isFinalTacticAvailable = false;
	}
	
	public override void nextFrameTick()
	{
		if (!target.isDead())
		{
			character.directionOfView = endPlace.rot;
			character.desiredDirectionOfView = endPlace.rot;
			character.myGun.timeToNextShot = 0;
			GameManager.m.gameRecording.AddEvent(new RecEventSurpriseShotParticles(character, target));
			character.myGun.overrideFireAtTarget(target, target.health, true);
		}
		endAction();
	}
}
