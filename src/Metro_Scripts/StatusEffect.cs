using UnityEngine;

// Something that lasts on a character for a while: either seconds of simulated time (turnDuration 0, ticked by
// Character.runStatusEffects) or a number of rounds (turnDuration > 0, counted down by Character.statusEffectsEndTurn).
// An effect takes hold when it is made and undoes itself in effectComplete.
public abstract class StatusEffect
{
	public Character character;
	public int turnDuration;
	public float timeLeft;
	public bool isComplete = false;
	
	//lasts for seconds of simulated time
	public StatusEffect(Character _character, float duration)
	{
		this.character = _character;
		this.turnDuration = 0;
		this.timeLeft = duration;
	}
	
	//lasts for a number of rounds
	public StatusEffect(Character _character, int turns)
	{
		this.character = _character;
		this.turnDuration = turns;
	}
	
	public virtual void runFrameTick()
	{
		if (isComplete)
			return;
		
		timeLeft -= GameRecording.recordingDeltaTime;
		if (timeLeft <= 0)
		{
			effectComplete();
		}
	}
	
	public virtual void effectComplete()
	{
		isComplete = true;
	}
}
