using UnityEngine;

// Changes the character's reaction rating by an amount for some seconds.
public class ReactionModifier : StatusEffect
{
	public int amount;
	
	public ReactionModifier(Character _character, int _amount, float duration) : base(_character, duration)
	{
		this.amount = _amount;
		this.character.myInfo.reaction.rating += this.amount;
	}
	
	public override void effectComplete()
	{
		this.character.myInfo.reaction.rating -= this.amount;
		base.effectComplete();
	}
}
