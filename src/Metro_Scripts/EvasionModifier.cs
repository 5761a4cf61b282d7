using UnityEngine;

// Changes the character's evasion rating by an amount for some seconds.
public class EvasionModifier : StatusEffect
{
	public int amount;
	
	public EvasionModifier(Character _character, int _amount, float duration) : base(_character, duration)
	{
		this.amount = _amount;
		this.character.myInfo.evasion.rating += this.amount;
	}
	
	public override void effectComplete()
	{
		this.character.myInfo.evasion.rating -= this.amount;
		base.effectComplete();
	}
}
