using UnityEngine;

// The energy drink: one of the character's ratings is boosted for a number of rounds. A boost to speed
// lengthens the path he can plan at once.
public class EnergyDrinkStatus : StatusEffect
{
	public enum EnergyDrinkEffects {Speed, Reaction, Accuracy, Evasion}
	
	public static int ratingBoost = 20;
	public static int roundsOfEffect = 2;
	
	public EnergyDrinkEffects effects;
	
	public EnergyDrinkStatus(Character _character, EnergyDrinkEffects _effects) : base(_character, roundsOfEffect)
	{
		this.effects = _effects;
		boostedAttribute().rating += ratingBoost;
		if (this.effects == EnergyDrinkEffects.Speed)
			this.character.recalculateMoveDistance();
	}
	
	CharacterInfo.Attribute boostedAttribute()
	{
		switch (this.effects)
		{
		case EnergyDrinkEffects.Reaction:
			return this.character.myInfo.reaction;
		case EnergyDrinkEffects.Accuracy:
			return this.character.myInfo.accuracy;
		case EnergyDrinkEffects.Evasion:
			return this.character.myInfo.evasion;
		default:
			return this.character.myInfo.speed;
		}
	}
	
	public override void effectComplete()
	{
		boostedAttribute().rating -= ratingBoost;
		if (this.effects == EnergyDrinkEffects.Speed)
			this.character.recalculateMoveDistance();
		base.effectComplete();
	}
}
