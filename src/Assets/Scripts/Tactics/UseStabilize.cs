/*
 * Builds a walk to the patient picked in the stabilize choice and heals him on arrival; with no
 * patient picked, the medpack goes to UseItemAI with no target.
 */
using UnityEngine;

//medic: reach a fallen squad mate this turn and bring him back with the medpack
public class UseStabilize : Tactic
{
	public ChooseStabilize useSpecial;
	
	public UseStabilize(PlayerCharacter _character) : base(_character)
	{
		useSpecial = new ChooseStabilize(_character);
		setChoice(useSpecial);
	}
	
	public UseStabilize(UseStabilize oldTactic) : base(oldTactic.character)
	{
		useSpecial = new ChooseStabilize(oldTactic.useSpecial);
		setChoice(useSpecial);
	}
	
	public override void assignAI()
	{
		Character target = useSpecial.targetCharacter;
		EquipmentPiece medpack = useSpecial.itemToUse;
		if (target == null)
		{
			character.myAI = new UseItemAI(character, medpack, null);
			return;
		}
		
		CharacterPlacementPath path = PathHelper.findPathAStar(character.MyGridCell, useSpecial.cellToTarget, true);
		// the path ends on the patient's cell, so dropping that cell stops him beside the patient,
		// facing him; a one-cell path keeps its only cell
		if (path.Length() > 1)
		{
			path.removeLastCell(false);
		}
		path.lastPlacement().rot = path.lastCell().angleToFaceCell(useSpecial.cellToTarget);
		path.makeFramePoint(path.Length()-1, false);
		TacticMoveAI ai = moveAI(path);
		ai.onArrival = delegate
		{
			// checked on arrival, not when planned; the heal rounds maxHealth times
			// medpackStrength, e.g. 100 × 0.35 gives 35
			if (target.isDead())
			{
				target.healDamage(Mathf.RoundToInt(target.maxHealth * medpack.medpackStrength));
				UseItemAI.useUp(character, medpack);
			}
		};
		character.myAI = ai;
	}
}
