/*
 * Replays grenade or breach damage on a character: a hit ticker at a random spot two to two and a
 * half units above it, plus the matching damage visuals.
 */
using UnityEngine;

public class RecEventGrenadeDamage : RecEvent
{
	private Character victim;
	private int damage;
	private bool isBreach;

	public RecEventGrenadeDamage(Character _victim, int _damage, bool _isBreach)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		victim = _victim;
		damage = _damage;
		isBreach = _isBreach;
	}

	public override void execute()
	{
		// Zero or negative damage plays nothing.
		if (damage > 0)
		{
			OverlayManager.m.SpawnHitTicker(victim.transform.position + new Vector3(Random.Range(-.5f, .5f), Random.Range(2f, 2.5f), Random.Range(-.5f, .5f)), damage);
			victim.takeDamageVisual(damage, isBreach ? Character.damageType.breach : Character.damageType.grenade);
		}
	}
}
