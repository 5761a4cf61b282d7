using UnityEngine;

//a consumable used where the soldier stands at the start of the turn: energy drink, medpack, or a sniper's shot
//at the enemy he picked
public class UseItemAI : CharacterAI
{
	public EquipmentPiece item;
	public Character target;
	
	public UseItemAI(PlayerCharacter _character, EquipmentPiece _item, Character _target) : base(_character)
	{
		item = _item;
		target = _target;
	}
	
	public override void nextFrameTick()
	{
		switch (item.consumableType)
		{
		case EquipmentPiece.ConsumableType.EnergyDrink:
			character.addStatusEffect(new EnergyDrinkStatus(character, item.energyDrinkEffects));
			break;
		case EquipmentPiece.ConsumableType.Medpack:
		case EquipmentPiece.ConsumableType.LargeMedpack:
			character.healDamage(Mathf.RoundToInt(character.maxHealth * item.medpackStrength));
			break;
		case EquipmentPiece.ConsumableType.Sniper:
			if (target != null && !target.isDead())
			{
				int damage = target.health;
				target.takeDamage(damage, Character.damageType.sniper, Vector3.zero, character);
				GameManager.m.gameRecording.AddEvent(new RecEventTakeDamage(character, target, damage, "crit"));
				if (target.isDead())
				{
					character.numKills++;
				}
			}
			break;
		}
		useUp(character, item);
		endAction();
	}
	
	//the used item is kept as a backup so the after action report counts it
	public static void useUp(Character user, EquipmentPiece used)
	{
		if (user.itemOne == used)
		{
			user.backupOne = user.itemOne;
			user.itemOne = null;
		}
		else if (user.itemTwo == used)
		{
			user.backupTwo = user.itemTwo;
			user.itemTwo = null;
		}
	}
}
