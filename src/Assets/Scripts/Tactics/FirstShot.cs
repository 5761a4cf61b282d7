/*
 * Sets up first shot as one waypoint-path choice: built new, copied from an earlier FirstShot, or
 * seeded with a second waypoint cell and rotation.
 */
using UnityEngine;

//direct action: walk his path and fire first at everyone he meets this turn
public class FirstShot : Tactic
{
	public ChooseWaypointPath cwp;
	
	public FirstShot(PlayerCharacter _character) : base(_character)
	{
		cwp = new ChooseWaypointPath(_character);
		setChoice(cwp);
	}
	
	public FirstShot(FirstShot oldTactic) : base(oldTactic.character)
	{
		cwp = new ChooseWaypointPath(oldTactic.cwp);
		setChoice(cwp);
	}
	
	public FirstShot(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation) : base(_character)
	{
		cwp = new ChooseWaypointPath(_character, secondWaypointCell, secondRotation);
		setChoice(cwp);
	}
	
	public override void assignAI()
	{
		TacticMoveAI ai = moveAI(cwp.path);
		// Besides firstShot, the move AI is marked as using the soldier's final tactic.
		ai.firstShot = true;
		ai.usesFinalTactic = true;
		character.myAI = ai;
	}
}
