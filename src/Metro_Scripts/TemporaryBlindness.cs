using UnityEngine;

// The character can't shoot for some seconds.
public class TemporaryBlindness : StatusEffect
{
	public TemporaryBlindness(Character _character, float duration) : base(_character, duration)
	{
		this.character.inflictBlindness();
	}
	
	public override void effectComplete()
	{
		this.character.recoverBlindness();
		base.effectComplete();
	}
}
