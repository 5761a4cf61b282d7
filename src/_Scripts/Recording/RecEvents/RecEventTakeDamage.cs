/*
 * Replays a recorded bullet hit: a damage ticker, the victim's hit visuals, a particle effect kept
 * for replay cleanup and an impact sound, fired once playback reaches the recording frame.
 */
using UnityEngine;

public class RecEventTakeDamage : RecEvent
{
	private Character shooter;
	private Character victim;
	private int damage;
	private string missType;
	public RecEventTakeDamage(Character _shooter, Character _victim, int _damage, string _missType = "")
	{
		startFrame = GameManager.m.currentRecordingFrame;
		shooter = _shooter;
		victim = _victim;
		damage = _damage;
		missType = _missType;
	}
	
	public override void execute()
	{
		// Hits of zero or less damage replay nothing.
		if (damage > 0)
		{
			// missType picks the ticker style: crit, graze, or plain for any other value including
			// the empty default; each spawns 2 to 2.5 units above the victim with up to half a
			// unit of sideways jitter.
			if (missType == "crit")
			{
				OverlayManager.m.SpawnCritHitTicker(victim.transform.position + new Vector3(Random.Range(-.5f, .5f), Random.Range(2f, 2.5f), Random.Range(-.5f, .5f)), damage);
			}
			else if (missType == "graze")
			{
				OverlayManager.m.SpawnGrazeHitTicker(victim.transform.position + new Vector3(Random.Range(-.5f, .5f), Random.Range(2f, 2.5f), Random.Range(-.5f, .5f)), damage);
			}
			else
			{
				OverlayManager.m.SpawnHitTicker(victim.transform.position + new Vector3(Random.Range(-.5f, .5f), Random.Range(2f, 2.5f), Random.Range(-.5f, .5f)), damage);
			}

			victim.takeDamageVisual (damage, Character.damageType.bullet);

			Vector3 sparkSpawnPoint = victim.ParticleSpawnPoint(false, shooter.myGun.muzzleFlash.transform.position);
			GameObject hitExplosion = GameManager.m.particlePlayer.playParticleEffect("person", victim.ParticleSpawnPoint(false, sparkSpawnPoint));
			GameManager.m.gameRecording.addObjectToDestroyOnReplay(hitExplosion);
			AudioController.Play("BulletImpact", victim.transform, .6f, .2f);
		}
	}
}
