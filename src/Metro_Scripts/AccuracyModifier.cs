using UnityEngine;

// Changes the character's accuracy rating by an amount for some seconds.
public class AccuracyModifier : StatusEffect
{
	public int amount;
	
	public AccuracyModifier(Character _character, int _amount, float duration) : base(_character, duration)
	{
		this.amount = _amount;
		this.character.myInfo.accuracy.rating += this.amount;
	}
	
	public override void effectComplete()
	{
		this.character.myInfo.accuracy.rating -= this.amount;
		base.effectComplete();
	}
}
