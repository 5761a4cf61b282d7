/*
 * Builds the catch from a single ChooseCatch; both its path and its throw sub-choice point back to
 * this tactic, because confirming the throw is what calls assignAI.
 */
using UnityEngine;

//breacher: move first, then throw the grenade from where he ends up
public class CatchTactic : Tactic
{
	public ChooseCatch ct2g;
	public bool isFlash;
	
	public CatchTactic(PlayerCharacter _character, bool _isFlash) : base(_character)
	{
		isFlash = _isFlash;
		ct2g = new ChooseCatch(_character, UseGrenade.maxThrowDistance, isFlash);
		setUp();
	}
	
	public CatchTactic(CatchTactic oldTactic, bool _isFlash) : base(oldTactic.character)
	{
		isFlash = _isFlash;
		ct2g = new ChooseCatch(oldTactic.ct2g, isFlash);
		setUp();
	}
	
	void setUp()
	{
		setChoice(ct2g);
		ct2g.choosePath.parentTactic = this;
		ct2g.chooseThrow.parentTactic = this;
	}
	
	public override void assignAI()
	{
		// The move AI walks the chosen path and, on arrival, throws the selected item as a grenade
		// at the chosen cell.
		TacticMoveAI ai = moveAI(ct2g.choosePath.path);
		ai.throwOnArrival = new GrenadeThrow(character, character.SelectedItem as Grenade, ct2g.chooseThrow.cellToThrowTo);
		ai.usesFinalTactic = true;
		character.myAI = ai;
	}
}
