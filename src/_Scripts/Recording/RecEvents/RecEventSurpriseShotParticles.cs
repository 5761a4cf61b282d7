using UnityEngine;

public class RecEventSurpriseShotParticles : RecEvent
{
	private Character shooter;
	private Character victim;
	public RecEventSurpriseShotParticles(Character _shooter, Character _victim)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		shooter = _shooter;
		victim = _victim;
	}

	public override void execute()
	{
		Vector3 sparkSpawnPoint = victim.ParticleSpawnPoint(false, shooter.myGun.muzzleFlash.transform.position);

		// Direction from muzzle to the victim's spark point. The cast reaches 3 units past the
		// victim so it covers what lies behind them.
		Vector3 effectPosition = sparkSpawnPoint - shooter.myGun.muzzleFlash.transform.position;
		float castDist = shooter.distanceFromCharacter(victim) + 3;
		RaycastHit[] hits;

		// randomization is also added to shake the projectile
		effectPosition.x *= Random.Range (0.99f, 1.01f);
		effectPosition.y *= Random.Range (0.99f, 1.01f);
		effectPosition.z *= Random.Range (0.99f, 1.01f);
		// Only environment and obstruction layers are hit, never characters.
		hits = Physics.RaycastAll(shooter.myGun.muzzleFlash.transform.position, effectPosition, castDist, LayerMasks.environmentAndObstructions);

		if (hits != null) 
		{
			// Physics.RaycastAll doesn't return the hits in order from closest to farthest, unlike other Raycast functions
			// thus the foreach loop
			foreach (RaycastHit aHit in hits)
			{
				if (aHit.transform != null)
				{
					// Spawn spark particle effects at the position where the surprise shot collides with the stair railing
					EnvironmentObject hitsEnvironment = aHit.transform.gameObject.GetComponent<EnvironmentObject>();
					if (hitsEnvironment != null)
					{
						string effectName = hitsEnvironment.myImpactEffect();
						GameObject sparkClone = GameManager.m.particlePlayer.playParticleEffect(effectName, aHit.point);
						
						// Registered so destroyOnReplay removes the effect before the next
						// playback.
						GameManager.m.gameRecording.addObjectToDestroyOnReplay(sparkClone);
					}
					else
					{
						// Hits without an EnvironmentObject fall back to the "default" effect.
						GameObject sparkClone = GameManager.m.particlePlayer.playParticleEffect("default", aHit.point);

						GameManager.m.gameRecording.addObjectToDestroyOnReplay(sparkClone);
					}
				}
			}
		}
	}
}
