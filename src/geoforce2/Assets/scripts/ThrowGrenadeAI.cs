/*
 * Each round, beginRound turns the thrower toward the target, schedules a RecEventThrowGrenade
 * timed from the current recording frame, and takes the grenade from him. nextFrameTick counts
 * ticks, frees him to shoot once the grenade is released, and after the flight applies the damage
 * and ends the action. Dying before release marks the scheduled throw as not actually happening.
 */
using UnityEngine;

// Stands and throws a grenade at a cell: records the throw for playback, and when it lands hurts the
// soldiers in its radius. The grenade still goes off if the thrower dies after letting go.
public class ThrowGrenadeAI : CharacterAI
{
	public const float releaseDelay = 1f;
	public const float flightTime = 1f;
	
	public Grenade grenade;
	public GridCell targetCell;
	public RecEventThrowGrenade throwEvent;
	
	int ticksSinceStart;
	
	public ThrowGrenadeAI(Character _character, Grenade _grenade, GridCell _targetCell) : base(_character)
	{
		this.grenade = _grenade;
		this.targetCell = _targetCell;
		// He ends where he stands, turned toward the target cell.
		this.endPlace = new CharacterPlacement(_character.MyGridCell, _character.MyGridCell.angleToFaceCell(_targetCell));
		this.ableToShoot = false;
	}
	
	float secondsSinceStart()
	{
		return (float)this.ticksSinceStart / GameRecording.ticksPerSecond;
	}
	
	public override void beginRound()
	{
		base.beginRound();
		this.ticksSinceStart = 0;
		this.character.directionOfView = this.endPlace.rot;
		this.character.desiredDirectionOfView = this.endPlace.rot;
		
		// The current recording time in seconds; release and explosion times are offsets from it.
		float now = (float)GameManager.m.currentRecordingFrame / GameRecording.ticksPerSecond;
		float distance = GridCell.LinearDistanceBetweenCells(this.character.MyGridCell, this.targetCell);
		
		this.throwEvent = new RecEventThrowGrenade();
		this.throwEvent.thrower = this.character;
		this.throwEvent.thrownGrenade = this.grenade;
		this.throwEvent.targetCell = this.targetCell;
		this.throwEvent.distanceToTarget = distance;
		this.throwEvent.releaseTime = now + releaseDelay;
		this.throwEvent.timeToExplode = now + releaseDelay + flightTime;
		// The arc rises with range: a 5-cell throw peaks at 1 + 0.2 × 5 = 2.
		this.throwEvent.maxHeight = 1f + 0.2f * distance;
		this.throwEvent.canActuallyThrowGrenade = true;
		GameManager.m.gameRecording.AddTimerEvent(this.throwEvent);
		
		//he only carries the one
		if (this.character.itemOne == this.grenade)
		{
			this.character.itemOne = null;
		}
		EnemyCharacter thrower = this.character as EnemyCharacter;
		if (thrower != null)
		{
			thrower.hasGrenade = false;
		}
	}
	
	public override void nextFrameTick()
	{
		this.ticksSinceStart++;
		
		// From releaseDelay on, the grenade has left his hand, so he may shoot again and
		// actsWhileDead is set.
		if (secondsSinceStart() >= releaseDelay)
		{
			this.ableToShoot = true;
			this.actsWhileDead = true;
		}
		
		// At releaseDelay + flightTime, two seconds after the start, the blast is resolved and the
		// action ends.
		if (secondsSinceStart() >= releaseDelay + flightTime)
		{
			explode();
			endAction();
		}
	}
	
	public override void onDeath()
	{
		// After release, base.onDeath is not called and the scheduled throw stays valid.
		if (secondsSinceStart() < releaseDelay)
		{
			//dropped before it left his hand
			this.throwEvent.canActuallyThrowGrenade = false;
			base.onDeath();
		}
	}
	
	void explode()
	{
		GameManager.m.propogateSound(this.targetCell, 30f);
		
		foreach (PlayerCharacter pc in GameManager.m.playerCharacters)
		{
			if (pc.isDead())
			{
				continue;
			}
			GridCell pcCell = pc.MyGridCell;
			float distance = GridCell.LinearDistanceBetweenCells(pcCell, this.targetCell);
			if (distance > this.grenade.outerEffectRadius)
			{
				continue;
			}
			// A soldier on the target cell itself is hit without a line check; anyone else needs
			// an unblocked line from the blast.
			if (distance > 0 && LineHelper.shotBlocked(this.targetCell, pcCell))
			{
				continue;
			}
			
			float damage = this.grenade.outerBaseDamage;
			// Damage doubles inside the inner radius, then the roll varies it by up to 20% either
			// way. An outerBaseDamage of 10 gives 8 to 12 outside the inner radius and 16 to 24
			// inside it.
			if (distance <= this.grenade.innerEffectRadius)
			{
				damage *= 2f;
			}
			int totalDamage = Mathf.RoundToInt(damage * Random.Range(0.8f, 1.2f));
			pc.takeDamage(totalDamage, Character.damageType.grenade, this.targetCell.position, this.character);
			GameManager.m.gameRecording.AddEvent(new RecEventGrenadeDamage(pc, totalDamage, true));
		}
	}
}
