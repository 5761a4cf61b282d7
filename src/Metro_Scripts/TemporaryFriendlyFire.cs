using UnityEngine;

// The character takes his own side for targets too for some seconds.
public class TemporaryFriendlyFire : StatusEffect
{
	public TemporaryFriendlyFire(Character _character, float duration) : base(_character, duration)
	{
		this.character.inflictFriendlyFire();
	}
	
	public override void effectComplete()
	{
		this.character.recoverFromFriendlyFire();
		base.effectComplete();
	}
}
