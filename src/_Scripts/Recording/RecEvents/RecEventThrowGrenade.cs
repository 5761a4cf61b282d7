/*
 * Replays a recorded grenade throw as a timer event: start() plays the thrower's callout and
 * schedules the throw animation, then each tick() releases the grenade, flies it along an arc and
 * finally hides it behind an explosion effect before setting hasEnded. Playback seconds are
 * currentPlaybackTime divided by ticksPerSecond, so tick 45 at 30 per second is 1.5 s. Fields
 * other than startFrame are set from outside before start() runs.
 */
using UnityEngine;

public class RecEventThrowGrenade : RecTimerEvent
{
	public Character thrower;

	public Grenade thrownGrenade;
	public float distanceToTarget;
	public float tossStartTime;
	public float timeToExplode;
	public float maxHeight;
	public bool canActuallyThrowGrenade;
	public bool grenadeSpawned;
	public bool hasAudio = true;
	public Vector3 startPos;
	public Vector3 endPos;
	public GridCell targetCell;
	public float releaseTime = 1.0f;
	private Vector3 randRotation;
	public int animateOnThisFrame;

	private GameObject myParticles;

	public RecEventThrowGrenade()
	{
		this.startFrame = GameManager.m.currentRecordingFrame;
	}

	public override void start()
	{
		this.hasEnded = false;
		this.grenadeSpawned = false;
		AchievementManager.grenade ();
		// Defers the animation trigger to the next rendered frame, where tick() checks for it.
		animateOnThisFrame = Time.frameCount + 1;

		if (hasAudio)
		{
			if (thrownGrenade.behavior == Grenade.GrenadeBehavior.Frag)
			{
				AudioController.Play(thrower.voiceType +"Fragout", 1.0f,Random.Range(0.2f,1.0f));
			}
			else if (thrownGrenade.behavior == Grenade.GrenadeBehavior.Flashbang)
			{
				AudioController.Play(thrower.voiceType + "Flashbang", 1.0f,Random.Range(0.2f,1.0f));
			}
		}
	}

	public override void tick()
	{
		// Animation trigger
		if (animateOnThisFrame == Time.frameCount)
		{
			// Targets more than 6 units away get the full throw animation, nearer ones the quick
			// throw.
			if (distanceToTarget > 6f)
			{
				thrower.mecanimAnimator.SetInteger("overrideMode", (int) PlayerCharacter.overridingMode.throwingGrenade);	
			}
			else
			{
				thrower.mecanimAnimator.SetInteger("overrideMode", (int) PlayerCharacter.overridingMode.quickThrowGrenade);
			}
		}

		// A throw that cannot happen ends at once with the grenade hidden, after the animation
		// trigger has still been checked.
		if (!canActuallyThrowGrenade)
		{
			hasEnded = true;
			thrownGrenade.gameObject.SetActive(false);
			return;
		}

		if (!grenadeSpawned && ((GameManager.m.gameRecording.currentPlaybackTime / GameRecording.ticksPerSecond) >= releaseTime))
		{
			thrownGrenade.gameObject.SetActive(true);
			grenadeSpawned = true;

			tossStartTime = GameManager.m.gameRecording.currentPlaybackTime / GameRecording.ticksPerSecond;

			randRotation = Random.insideUnitSphere * 60;
			startPos = thrower.grenadeHandle.position;
			thrownGrenade.transform.position = startPos;
			endPos = targetCell.position;
		}

		if (tossStartTime != 0)
		{
			float currentTime = (GameManager.m.gameRecording.currentPlaybackTime / GameRecording.ticksPerSecond) - tossStartTime;
			// Vector3.Lerp clamps its factor, so the grenade reaches endPos one second after
			// release and stays there; the sine adds maxHeight at half a second and nothing at 0
			// or 1.
			Vector3 travelPosition = Vector3.Lerp(startPos, endPos, currentTime);
			travelPosition.y += maxHeight * Mathf.Sin(Mathf.Clamp01(currentTime) * Mathf.PI);
			thrownGrenade.transform.position = travelPosition;

			if (currentTime < 1f)
			{
				thrownGrenade.transform.Rotate(randRotation * Time.deltaTime);
			}
		}

		if (timeToExplode <= (GameManager.m.gameRecording.currentPlaybackTime / GameRecording.ticksPerSecond))
		{
			thrownGrenade.gameObject.SetActive(false);

			if (thrownGrenade.behavior == Grenade.GrenadeBehavior.Frag)
			{
				myParticles = GameManager.m.particlePlayer.playParticleEffect("frag", thrownGrenade.transform.position);
				GameManager.m.gameRecording.addObjectToDestroyOnReplay(myParticles);
				AudioController.Play("FragExplosion", thrownGrenade.transform.position);
			}
			else if (thrownGrenade.behavior == Grenade.GrenadeBehavior.Flashbang)
			{
				myParticles = GameManager.m.particlePlayer.playParticleEffect("flashbang", thrownGrenade.transform.position);
				GameManager.m.gameRecording.addObjectToDestroyOnReplay(myParticles);
				AudioController.Play("Flashbang", thrownGrenade.transform.position);
			}
			this.hasEnded = true;
		}

	}
}
