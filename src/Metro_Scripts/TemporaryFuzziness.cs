using UnityEngine;

// A dazed character: his view cone narrows to between minAngle and maxAngle degrees each side for some seconds,
// and he is confused (an enemy shows it) until no such effect is left on him.
public class TemporaryFuzziness : StatusEffect
{
	public int angleTakenAway;
	
	public TemporaryFuzziness(Character _character, int minAngle, int maxAngle, float duration) : base(_character, duration)
	{
		int fuzzyAngle = Random.Range(minAngle, maxAngle + 1);
		if (fuzzyAngle < this.character.angleOfView)
		{
			this.angleTakenAway = this.character.angleOfView - fuzzyAngle;
			this.character.angleOfView = fuzzyAngle;
		}
		this.character.observedDoorChange = true;
		this.character.isFlashed = true;
	}
	
	public override void effectComplete()
	{
		this.character.angleOfView += this.angleTakenAway;
		this.character.observedDoorChange = true;
		base.effectComplete();
		
		foreach (StatusEffect se in this.character.statusEffects)
		{
			if (se is TemporaryFuzziness && !se.isComplete)
				return;
		}
		this.character.isFlashed = false;
		//only the enemies are shown confused
		if (this.character.isEnemy())
			GameManager.m.gameRecording.AddEvent(new RecEventBecomeConfused(this.character, false));
	}
}
