/*
 * Plans a grenade throw with no movement: the choice picks a target cell within maxThrowDistance,
 * and assignAI builds a one-cell path turned toward that cell so the move AI throws first from
 * where he stands.
 */
using UnityEngine;

//throw the selected grenade (frag or flashbang) at a cell within reach, from where he stands
public class UseGrenade : Tactic
{
	public ChooseThrownLocation chooseThrow;
	public bool isFlash;
	
	//cells a grenade can be thrown
	public static float maxThrowDistance = 10f;
	
	public UseGrenade(PlayerCharacter _character, bool _isFlash) : base(_character)
	{
		isFlash = _isFlash;
		chooseThrow = new ChooseThrownLocation(_character, maxThrowDistance, isFlash);
		setChoice(chooseThrow);
	}
	
	public UseGrenade(UseGrenade oldTactic, bool _isFlash) : base(oldTactic.character)
	{
		isFlash = _isFlash;
		// the copy keeps the old range and target cell but takes the grenade kind from the
		// argument, so switching between frag and flashbang keeps the aim
		chooseThrow = new ChooseThrownLocation(character, oldTactic.chooseThrow.maxThrowDistance, oldTactic.chooseThrow.cellToThrowTo, isFlash);
		setChoice(chooseThrow);
	}
	
	public override void assignAI()
	{
		GridCell target = chooseThrow.cellToThrowTo;
		CharacterPlacementPath stay = new CharacterPlacementPath();
		stay.AddPlace(new CharacterPlacement(character.MyGridCell, character.MyGridCell.angleToFaceCell(target)));
		stay.makeFramePoint(0, false);
		TacticMoveAI ai = moveAI(stay);
		ai.throwFirst = new GrenadeThrow(character, character.SelectedItem as Grenade, target);
		character.myAI = ai;
	}
}
