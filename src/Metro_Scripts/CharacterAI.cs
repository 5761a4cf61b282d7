using UnityEngine;

// The action a character carries out during one simulated round. Character.runFrameTick calls nextFrameTick
// every tick while takingAction, doneNextFrameTick afterwards.
public class CharacterAI
{
	public Character character;
	
	//where the character means to be at the end of the round
	public CharacterPlacement endPlace;
	
	public bool takingAction = false;
	public bool ableToShoot = true;
	public bool actsWhileDead = false;
	
	public CharacterAI(Character _character)
	{
		this.character = _character;
		this.endPlace = new CharacterPlacement(_character.MyGridCell, _character.directionOfView);
	}
	
	public virtual void beginRound()
	{
		this.takingAction = true;
	}
	
	public virtual void nextFrameTick()
	{
		endAction();
	}
	
	public virtual void doneNextFrameTick()
	{
	}
	
	public virtual void endAction()
	{
		this.takingAction = false;
	}
	
	public virtual void endTurn()
	{
	}
	
	public virtual void onDeath()
	{
		if (this.takingAction)
		{
			endAction();
		}
	}
}
