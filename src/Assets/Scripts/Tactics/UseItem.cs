/*
 * Uses the selected item through UseItemAI; only a sniper consumable adds a target choice, the
 * other items leave choice null so Tactic.confirm assigns the AI at once.
 */
using UnityEngine;

//use the selected consumable where he stands: energy drink, medpack, or calling the sniper on an enemy he picks
public class UseItem : Tactic
{
	public EquipmentPiece item;
	public ChooseSurprise chooseTarget;
	
	public UseItem(PlayerCharacter _character) : base(_character)
	{
		item = _character.SelectedItem;
		if (item.consumableType == EquipmentPiece.ConsumableType.Sniper)
		{
			chooseTarget = new ChooseSurprise(_character);
			setChoice(chooseTarget);
		}
	}
	
	public UseItem(UseItem oldTactic) : base(oldTactic.character)
	{
		// the item is read again from the soldier's current selection, and a target choice is made
		// fresh when the old tactic had none
		item = character.SelectedItem;
		if (item.consumableType == EquipmentPiece.ConsumableType.Sniper)
		{
			if (oldTactic.chooseTarget != null)
			{
				chooseTarget = new ChooseSurprise(oldTactic.chooseTarget);
			}
			else
			{
				chooseTarget = new ChooseSurprise(character);
			}
			setChoice(chooseTarget);
		}
	}
	
	public override void assignAI()
	{
		Character target = null;
		if (chooseTarget != null)
		{
			target = chooseTarget.targetCharacter;
		}
		character.myAI = new UseItemAI(character, item, target);
	}
}
