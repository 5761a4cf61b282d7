/*
 * Replays where a marksman's sight line points: from the gun's sight-line point to the target's
 * torso centre.
 */
using UnityEngine;

public class RecEventSightLineTargeting : RecEvent
{
	private EnemyCharacter marksman;
	private Character target;

	public RecEventSightLineTargeting(EnemyCharacter _marksman, Character _target)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		marksman = _marksman;
		target = _target;
	}

	public override void execute()
	{
		Vector3 start = marksman.myGun.sightLinePosition.position;
		Vector3 end;
		if (target != null)
		{
			end = target.torsoCenter.position;
		}
		else
		{
			// With no target, the line runs straight ahead for the marksman's full vision
			// distance.
			end = start + marksman.transform.forward * marksman.maxVisionDistance;
		}
		marksman.mySightLine.SetPosition(0, start);
		marksman.mySightLine.SetPosition(1, end);
	}
}
