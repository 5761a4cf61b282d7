/*
 * Replays one gunshot: the shooter's muzzle flash and gun sound, the shotgun animation flag for
 * shotguns, and for a hit the damage visuals of an inner RecEventTakeDamage.
 */
using UnityEngine;

public class RecEventGunshot : RecEvent
{
	private Character shooter;
	private Character target;
	private int damage;
	private RecEventTakeDamage hit;

	public RecEventGunshot(Character _shooter, Character _target, int _damage, string _missType)
	{
		startFrame = GameManager.m.currentRecordingFrame;
		shooter = _shooter;
		target = _target;
		damage = _damage;
		// Built when the shot is recorded; the miss type is only passed on to this inner event.
		hit = new RecEventTakeDamage(_shooter, _target, _damage, _missType);
	}

	public override void execute()
	{
		shooter.myGun.fakeMuzzleFlash();
		AudioController.Play(shooter.myGun.GunSound, shooter.transform, 1f, 0f);

		if (shooter.myGun.myType == Gun.gunType.shotgun)
		{
			if (shooter.myGun.myShotAnim == Gun.shotAnim.pump)
			{
				shooter.playShotgunPump = true;
			}
			else
			{
				shooter.playShotgun = true;
			}
		}

		// a hit shows the same damage visuals as any other bullet damage; damage 0 is a miss
		if (damage > 0)
		{
			hit.execute();
		}
	}
}
