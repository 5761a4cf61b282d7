/*
 * Builds the half-speed move from one waypoint-path choice; the new and seeded constructors set
 * its distance multiplier to 0.5, and assignAI flags the AI.
 */
using UnityEngine;

//walk half as far, steadier: better aim on the move
public class MoveHalfSpeed : Tactic
{
	public ChooseWaypointPath cwp;
	
	public MoveHalfSpeed(PlayerCharacter _character) : base(_character)
	{
		cwp = new ChooseWaypointPath(_character);
		cwp.distanceMultiplier = 0.5f;
		setChoice(cwp);
	}
	
	public MoveHalfSpeed(MoveHalfSpeed oldTactic) : base(oldTactic.character)
	{
		cwp = new ChooseWaypointPath(oldTactic.cwp);
		setChoice(cwp);
	}
	
	public MoveHalfSpeed(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation) : base(_character)
	{
		cwp = new ChooseWaypointPath(_character, secondWaypointCell, secondRotation);
		cwp.distanceMultiplier = 0.5f;
		setChoice(cwp);
	}
	
	public override void assignAI()
	{
		TacticMoveAI ai = moveAI(cwp.path);
		// halfSpeed is the only flag set here; usesFinalTactic is left as moveAI returns it.
		ai.halfSpeed = true;
		character.myAI = ai;
	}
}
