/*
 * A recorded event that, on playback, shows or hides a character's confused marker as it was at
 * the frame it was recorded.
 */
using UnityEngine;

public class RecEventBecomeConfused : RecEvent
{
	private Character character;
	private bool confused;

	public RecEventBecomeConfused(Character _character, bool _confused)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		character = _character;
		confused = _confused;
	}

	public override void execute()
	{
		if (confused)
		{
			character.showConfused();
		}
		else
		{
			character.unshowConfused();
		}
	}
}
