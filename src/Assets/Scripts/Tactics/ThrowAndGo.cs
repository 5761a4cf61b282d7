using UnityEngine;

//breacher: throw the grenade first, then move for the rest of the turn
public class ThrowAndGo : Tactic
{
	public ChooseThrowAndGo chooseTnG;
	
	//seconds of the turn the throw takes before he sets off
	public static float throwTime = 2f;
	
	public ThrowAndGo(PlayerCharacter _character) : base(_character)
	{
		chooseTnG = new ChooseThrowAndGo(_character, UseGrenade.maxThrowDistance);
		setUp();
	}
	
	public ThrowAndGo(ThrowAndGo oldTactic) : base(oldTactic.character)
	{
		chooseTnG = new ChooseThrowAndGo(oldTactic.chooseTnG);
		setUp();
	}
	
	public ThrowAndGo(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation) : base(_character)
	{
		chooseTnG = new ChooseThrowAndGo(_character, UseGrenade.maxThrowDistance, secondWaypointCell, secondRotation);
		setUp();
	}
	
	void setUp()
	{
		setChoice(chooseTnG);
		chooseTnG.chooseThrow.parentTactic = this;
		chooseTnG.choosePath.parentTactic = this;
	}
	
	public override void assignAI()
	{
		TacticMoveAI ai = moveAI(chooseTnG.choosePath.path);
		ai.startDelay = throwTime;
		ai.throwFirst = new GrenadeThrow(character, character.SelectedItem as Grenade, chooseTnG.chooseThrow.cellToThrowTo);
		character.myAI = ai;
	}
}
