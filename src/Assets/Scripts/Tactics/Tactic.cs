using UnityEngine;

//what a soldier does in the coming turn. While planning the tactic asks its choice every frame; confirming it
//gives the soldier the AI that carries it out, and executing it at the start of the action phase builds that AI
//again from the choices as they stand then (other soldiers' claims may have cut his path since)
public class Tactic
{
	public PlayerCharacter character;
	public Choice choice;
	public bool allChoicesMade;
	
	public Tactic(PlayerCharacter _character)
	{
		character = _character;
	}
	
	protected void setChoice(Choice _choice)
	{
		choice = _choice;
		choice.parentTactic = this;
	}
	
	public virtual void startChoices()
	{
		if (choice == null)
		{
			allChoicesMade = true;
			return;
		}
		allChoicesMade = false;
		choice.parentTactic = this;
		choice.initialize();
	}
	
	public virtual void makeChoices()
	{
		choice.checkChoice();
	}
	
	public virtual void confirm()
	{
		if (choice == null)
		{
			assignAI();
		}
		else
		{
			choice.choiceConfirmed();
		}
		allChoicesMade = true;
	}
	
	public virtual void cancel()
	{
		if (choice != null)
		{
			choice.choiceCanceled();
		}
		character.myAI = null;
		allChoicesMade = false;
	}
	
	public virtual void execute()
	{
		assignAI();
	}
	
	//gives the soldier the AI for this tactic; standing still facing the way he does by default
	public virtual void assignAI()
	{
		character.myAI = new CharacterAI(character);
	}
	
	//walking a planned path: a copy, so changing the plan later leaves the AI alone
	protected TacticMoveAI moveAI(CharacterPlacementPath path)
	{
		CharacterPlacementPath walk = path.copy();
		walk.recalculateRotations();
		return new TacticMoveAI(character, walk, new CurvedPath(walk.placements, true, true));
	}
}
