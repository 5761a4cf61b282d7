/*
 * Keeps one sprint path choice, built with TacticMoveAI.sprintFactor, copied from an earlier
 * Sprint or started at a second waypoint; assignAI hands the soldier a move AI over a copy of that
 * path with its sprint flag set.
 */
using UnityEngine;

//direct action: run further and faster, without shooting until he gets there
public class Sprint : Tactic
{
	public ChooseSprintPath csp;
	
	public Sprint(PlayerCharacter _character) : base(_character)
	{
		csp = new ChooseSprintPath(_character, TacticMoveAI.sprintFactor);
		setChoice(csp);
	}
	
	public Sprint(Sprint oldTactic) : base(oldTactic.character)
	{
		csp = new ChooseSprintPath(oldTactic.csp);
		setChoice(csp);
	}
	
	public Sprint(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation) : base(_character)
	{
		csp = new ChooseSprintPath(_character, secondWaypointCell, secondRotation, TacticMoveAI.sprintFactor);
		setChoice(csp);
	}
	
	public override void assignAI()
	{
		TacticMoveAI ai = moveAI(csp.path);
		ai.sprint = true;
		character.myAI = ai;
	}
}
