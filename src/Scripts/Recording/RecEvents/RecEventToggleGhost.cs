/*
 * Replays a recorded ghost-mode switch for one player character at the frame it was recorded.
 */
using UnityEngine;

public class RecEventToggleGhost : RecEvent
{
	private PlayerCharacter character;
	private bool enable;

	public RecEventToggleGhost(PlayerCharacter c, bool _enable)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		character = c;
		enable = _enable;
	}
	
	public override void execute()
	{
		character.toggleGhostMode(enable);
	}
}
