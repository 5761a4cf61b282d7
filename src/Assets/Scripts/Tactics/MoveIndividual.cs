using UnityEngine;

//walk a drawn path, hold position or lay down suppressing fire; the fireteam leader's morale boost walks the same way
public class MoveIndividual : Tactic
{
	public ChooseWaypointPath cwp;
	public bool isMoraleBoost;
	
	public MoveIndividual(PlayerCharacter _character) : base(_character)
	{
		cwp = new ChooseWaypointPath(_character);
		setChoice(cwp);
	}
	
	public MoveIndividual(MoveIndividual oldTactic) : base(oldTactic.character)
	{
		cwp = new ChooseWaypointPath(oldTactic.cwp);
		isMoraleBoost = oldTactic.isMoraleBoost;
		setChoice(cwp);
	}
	
	public MoveIndividual(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation) : base(_character)
	{
		cwp = new ChooseWaypointPath(_character, secondWaypointCell, secondRotation);
		setChoice(cwp);
	}
	
	public override void assignAI()
	{
		if (cwp.isSuppressing)
		{
			character.myAI = new SuppressAI(character, cwp.endRotation());
			return;
		}
		TacticMoveAI ai = moveAI(cwp.path);
		ai.moraleBoost = isMoraleBoost;
		ai.usesFinalTactic = isMoraleBoost;
		character.myAI = ai;
	}
}
