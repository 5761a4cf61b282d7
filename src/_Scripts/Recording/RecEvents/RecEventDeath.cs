/*
 * Replays a character's death by running its defeat visuals with the death action stored at
 * recording time.
 */
using UnityEngine;

public class RecEventDeath : RecEvent
{
	private Character victim;
	private Character.DeathAction deathAction;

	public RecEventDeath(Character _victim, Character.DeathAction _deathAction)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		victim = _victim;
		deathAction = _deathAction;
	}

	public override void execute()
	{
		victim.defeatVisual(deathAction);
	}
}
