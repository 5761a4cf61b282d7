using UnityEngine;

//the tutorial's moves: a path the player has to draw to the cell the tutorial asks for
public class TutorialPath : Tactic
{
	public ChooseTutorialPath ctp;
	
	public TutorialPath(PlayerCharacter _character, ChooseTutorialPath.TutorialPathSettings settings) : base(_character)
	{
		ctp = new ChooseTutorialPath(_character, settings);
		setChoice(ctp);
	}
	
	public TutorialPath(PlayerCharacter _character, ChooseTutorialPath.TutorialPathSettings settings, GridCell secondWaypointCell, float secondRotation) : base(_character)
	{
		ctp = new ChooseTutorialPath(_character, settings, secondWaypointCell, secondRotation);
		setChoice(ctp);
	}
	
	public override void assignAI()
	{
		character.myAI = moveAI(ctp.path);
	}
}
