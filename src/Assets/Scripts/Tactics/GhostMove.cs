/*
 * Sets up the ghost move as one sprint-path choice with distance multiplier 1: built new, copied
 * from an earlier GhostMove, or seeded with a second waypoint.
 */
using UnityEngine;

//intelligence: walk his path unseen, appearing again once he gets there
public class GhostMove : Tactic
{
	public ChooseSprintPath csp;
	
	public GhostMove(PlayerCharacter _character) : base(_character)
	{
		csp = new ChooseSprintPath(_character, 1f);
		setChoice(csp);
	}
	
	public GhostMove(GhostMove oldTactic) : base(oldTactic.character)
	{
		csp = new ChooseSprintPath(oldTactic.csp);
		setChoice(csp);
	}
	
	public GhostMove(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation) : base(_character)
	{
		csp = new ChooseSprintPath(_character, secondWaypointCell, secondRotation, 1f);
		setChoice(csp);
	}
	
	public override void assignAI()
	{
		TacticMoveAI ai = moveAI(csp.path);
		// The ghost flag, along with the final-tactic flag, is what sets this move AI apart.
		ai.ghost = true;
		ai.usesFinalTactic = true;
		character.myAI = ai;
	}
}
