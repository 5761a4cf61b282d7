/*
 * Sets up draw fire as one waypoint-path choice: built new, copied from an earlier DrawFire, or
 * seeded with a second waypoint cell and rotation.
 */
using UnityEngine;

//fireteam leader: walk his path making himself the target for the turn
public class DrawFire : Tactic
{
	public ChooseWaypointPath cwp;
	
	public DrawFire(PlayerCharacter _character) : base(_character)
	{
		cwp = new ChooseWaypointPath(_character);
		setChoice(cwp);
	}
	
	public DrawFire(DrawFire oldTactic) : base(oldTactic.character)
	{
		cwp = new ChooseWaypointPath(oldTactic.cwp);
		setChoice(cwp);
	}
	
	public DrawFire(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation) : base(_character)
	{
		cwp = new ChooseWaypointPath(_character, secondWaypointCell, secondRotation);
		setChoice(cwp);
	}
	
	public override void assignAI()
	{
		TacticMoveAI ai = moveAI(cwp.path);
		// The drawFire flag is all this tactic adds to the move AI that moveAI builds.
		ai.drawFire = true;
		character.myAI = ai;
	}
}
