using UnityEngine;

public class RecEventKillcam : RecEvent
{
	private Character.DeathAction deathAction;

	public RecEventKillcam(Character.DeathAction _deathAction)
	{
		// The event replays at the recording frame on which the death happened.
		startFrame = GameManager.m.currentRecordingFrame;
		deathAction = _deathAction;
	}

	public override void execute()
	{
		// the last death of the turn is watched through the action camera
		GameManager.m.gameCamera.camera.enabled = false;
		GameManager.m.gameCamera.broCamera.enabled = true;
		GameManager.m.gameCamera.actionCam.Init(deathAction);
	}
}
