/*
 * Replays a breach charge blast: a frag particle effect and an explosion sound at the charge
 * point. The spawned effect is handed to the recording's destroy-on-replay list.
 */
using UnityEngine;

public class RecEventBreachChargeEffect : RecEvent
{
	private Transform breachChargePoint;

	public RecEventBreachChargeEffect(Transform _breachChargePoint)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		breachChargePoint = _breachChargePoint;
	}

	public override void execute()
	{
		GameObject explosion = GameManager.m.particlePlayer.playParticleEffect("frag", breachChargePoint.position);
		GameManager.m.gameRecording.addObjectToDestroyOnReplay(explosion);
		AudioController.Play("FragExplosion", breachChargePoint.position);
	}
}
