/*
 * Replays an enemy being revealed by calling showMe on it.
 */
using UnityEngine;

public class RecEventRevealEnemy : RecEvent
{
	private Character character;

	public RecEventRevealEnemy(Character _character)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		character = _character;
	}

	public override void execute()
	{
		character.showMe();
	}
}
