using UnityEngine;

//one decision a tactic needs from the player (a path, a target, a cell ...); the tactic asks it every frame
//while planning and builds the soldier's AI from it once confirmed
public class Choice
{
	public Tactic parentTactic;
	public bool choiceMade;
	
	public Choice()
	{
	}
	
	public virtual void initialize()
	{
		choiceMade = false;
	}
	
	public virtual void checkChoice()
	{
	}
	
	public virtual bool legalToConfirm()
	{
		return true;
	}
	
	public virtual void choiceConfirmed()
	{
		choiceMade = true;
	}
	
	public virtual void choiceCanceled()
	{
		choiceMade = false;
	}
	
	public virtual void drawGizmos()
	{
	}
}
