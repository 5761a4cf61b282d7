/*
 * Drives one grenade through the simulation. start stamps the throw time, turns the thrower to the
 * target, records an inactive copy for playback and spends the item. tick, called repeatedly,
 * explodes it once round time reaches explodeTime. explode sounds and applies affect to each
 * player and enemy character.
 */
using UnityEngine;

//one grenade thrown during the simulated turn: recorded for playback, and a second after it leaves the hand it
//goes off at the target cell (frag: damage, flashbang: stun) for everyone within its radius with a clear line to it
public class GrenadeThrow
{
	public Character thrower;
	public Grenade grenade;
	public GridCell targetCell;
	//from the start of the throw until the grenade leaves the hand, then until it goes off
	public float releaseDelay = 1f;
	public float flightTime = 1f;
	
	public bool thrown;
	public bool exploded;
	float throwTime;
	
	public GrenadeThrow(Character _thrower, Grenade _grenade, GridCell _targetCell)
	{
		thrower = _thrower;
		grenade = _grenade;
		targetCell = _targetCell;
	}
	
	public float explodeTime
	{
		get
		{
			// With the default delays, a throw begun at round time 4 explodes at 4 + 1 + 1 = 6.
			return throwTime + releaseDelay + flightTime;
		}
	}
	
	public void start()
	{
		thrown = true;
		throwTime = GameManager.m.currRoundTime;
		thrower.directionOfView = thrower.MyGridCell.angleToFaceCell(targetCell);
		
		RecEventThrowGrenade throwEvent = new RecEventThrowGrenade();
		throwEvent.thrower = thrower;
		// Playback gets a separate, inactive copy of the grenade object.
		throwEvent.thrownGrenade = Object.Instantiate(grenade) as Grenade;
		throwEvent.thrownGrenade.gameObject.SetActive(false);
		throwEvent.targetCell = targetCell;
		throwEvent.distanceToTarget = GridCell.LinearDistanceBetweenCells(thrower.MyGridCell, targetCell);
		// The arc rises with distance: a target 8 away peaks at 1 + 8 × 0.25 = 3.
		throwEvent.maxHeight = 1f + throwEvent.distanceToTarget * 0.25f;
		throwEvent.releaseTime = throwTime + releaseDelay;
		throwEvent.timeToExplode = explodeTime;
		throwEvent.canActuallyThrowGrenade = true;
		GameManager.m.gameRecording.AddTimerEvent(throwEvent);
		
		UseItemAI.useUp(thrower, grenade);
	}
	
	public void tick()
	{
		// The exploded flag keeps the explosion to one, however often tick runs after explodeTime.
		if (thrown && !exploded && GameManager.m.currRoundTime >= explodeTime)
		{
			explode();
		}
	}
	
	void explode()
	{
		exploded = true;
		// Sound spreads five times the outer radius, so an outer radius of 3 carries it 15.
		GameManager.m.propogateSound(targetCell, grenade.outerEffectRadius * 5);
		
		foreach (PlayerCharacter pc in GameManager.m.playerCharacters)
		{
			affect(pc);
		}
		foreach (EnemyCharacter ec in GameManager.m.enemyCharacters)
		{
			affect(ec);
		}
	}
	
	void affect(Character victim)
	{
		if (victim.isDead())
		{
			return;
		}
		float dist = GridCell.LinearDistanceBetweenCells(victim.MyGridCell, targetCell);
		if (dist > grenade.outerEffectRadius)
		{
			return;
		}
		// A victim on the target cell itself is hit without a line check.
		if (dist > 0 && LineHelper.shotBlocked(targetCell, victim.MyGridCell))
		{
			return;
		}
		bool inner = dist <= grenade.innerEffectRadius;
		
		if (grenade.behavior == Grenade.GrenadeBehavior.Flashbang)
		{
			// In the inner radius the stun lasts 3.5 s instead of 2, and blindness is drawn from
			// 1–2.5 s instead of 0.2–1 s.
			float stunTime = inner ? 3.5f : 2f;
			victim.addStatusEffect(new AccuracyModifier(victim, -15, stunTime));
			victim.addStatusEffect(new EvasionModifier(victim, -15, stunTime));
			victim.addStatusEffect(new ReactionModifier(victim, -15, stunTime));
			victim.addStatusEffect(new TemporaryFuzziness(victim, 20, 30, stunTime));
			victim.addStatusEffect(new TemporaryBlindness(victim, inner ? Random.Range(1f, 2.5f) : Random.Range(0.2f, 1f)));
			EnemyCharacter enemy = victim as EnemyCharacter;
			if (enemy != null)
			{
				enemy.isAlerted = true;
				GameManager.m.gameRecording.AddEvent(new RecEventBecomeConfused(enemy, true));
			}
			return;
		}
		
		// Example: outer base damage 20, inner radius, breacher thrower gives 20 × 3 × 1.5 = 90,
		// then scaled by 0.8–1.2 and rounded, so 72 to 108.
		float damage = grenade.outerBaseDamage * (inner ? 3f : 1f);
		PlayerCharacter throwingPlayer = thrower as PlayerCharacter;
		if (throwingPlayer != null && throwingPlayer.myInfo.isBreacher())
		{
			damage *= 1.5f;
		}
		int explodeDamage = Mathf.RoundToInt(damage * Random.Range(0.8f, 1.2f));
		victim.takeDamage(explodeDamage, Character.damageType.grenade, targetCell.position, thrower);
		GameManager.m.gameRecording.AddEvent(new RecEventGrenadeDamage(victim, explodeDamage, false));
		// Dead victims were skipped above, so this counts only enemies this blast killed.
		if (victim.isDead() && victim.isEnemy())
		{
			thrower.numKills += 1;
		}
	}
}
