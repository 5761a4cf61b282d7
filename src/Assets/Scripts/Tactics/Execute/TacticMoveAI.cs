using UnityEngine;
using System;

//a soldier walking his planned path for the tactic he was given: at half speed, sprinting, as a ghost, drawing
//fire, with first shot, boosting morale, throwing a grenade before he sets off or when he gets there, or doing
//something once he arrives
public class TacticMoveAI : MoveAlongCurvedPathAI
{
	public bool halfSpeed;
	public bool sprint;
	public bool ghost;
	public bool drawFire;
	public bool firstShot;
	public bool moraleBoost;
	public bool usesFinalTactic;
	
	public static float sprintFactor = 1.5f;
	
	//seconds of the turn spent before walking (throwing first)
	public float startDelay;
	public GrenadeThrow throwFirst;
	public GrenadeThrow throwOnArrival;
	public Action onArrival;
	
	/// <summary>
	/// The part of an extra path step that sprinting has built up. It carries over from frame to
	/// frame within a round.
	/// </summary>
	float extraSteps;
	
	public TacticMoveAI(PlayerCharacter _character, CharacterPlacementPath _placementPath, CurvedPath _curvedPath) : base(_character, _placementPath, _curvedPath)
	{
	}
	
	PlayerCharacter player
	{
		get
		{
			return (PlayerCharacter)character;
		}
	}
	
	public override void beginRound()
	{
		base.beginRound();
		// Cleared each round so a fraction left over does not carry into the next round.
		extraSteps = 0f;
		character.isHalfSpeed = halfSpeed;
		character.isSprinting = sprint;
		if (sprint)
		{
			// He cannot shoot while sprinting. endAction turns shooting back on.
			ableToShoot = false;
		}
		if (ghost)
		{
			character.isGhost = true;
			GameManager.m.gameRecording.AddEvent(new RecEventToggleGhost(player, true));
		}
		if (drawFire)
		{
			character.isDrawingFire = true;
		}
		if (firstShot)
		{
			character.startFirstShot();
		}
		if (moraleBoost)
		{
			boostMorale();
		}
		if (usesFinalTactic)
		{
			// The final tactic is spent as soon as the round starts, whether or not he arrives.
			player.isFinalTacticAvailable = false;
		}
		if (throwFirst != null)
		{
			throwFirst.start();
		}
	}
	
	//every living squad mate fights better for the turn
	void boostMorale()
	{
		foreach (PlayerCharacter mate in GameManager.m.playerCharacters)
		{
			if (mate.isDead())
			{
				continue;
			}
			mate.addStatusEffect(new AccuracyModifier(mate, 15, GameManager.timePerRound));
			mate.addStatusEffect(new EvasionModifier(mate, 15, GameManager.timePerRound));
			mate.addStatusEffect(new ReactionModifier(mate, 15, GameManager.timePerRound));
		}
	}
	
	public override void nextFrameTick()
	{
		tickGrenades();
		// Until startDelay has passed he stands still, but grenades keep ticking so the first
		// throw plays out.
		if (GameManager.m.currRoundTime < startDelay)
		{
			character.isMoving = false;
			return;
		}
		base.nextFrameTick();
		// With sprintFactor 1.5, every second moving frame gets one extra tick: 0.5, then 1.0,
		// which takes a step and leaves 0.
		if (sprint && takingAction)
		{
			extraSteps += sprintFactor - 1f;
			if (extraSteps >= 1f)
			{
				extraSteps -= 1f;
				base.nextFrameTick();
			}
		}
	}
	
	public override void doneNextFrameTick()
	{
		base.doneNextFrameTick();
		tickGrenades();
	}
	
	void tickGrenades()
	{
		if (throwFirst != null)
		{
			throwFirst.tick();
		}
		if (throwOnArrival != null)
		{
			throwOnArrival.tick();
		}
	}
	
	protected override void arrived()
	{
		if (throwOnArrival != null)
		{
			throwOnArrival.start();
		}
		if (onArrival != null)
		{
			onArrival();
		}
		base.arrived();
	}
	
	public override void endAction()
	{
		base.endAction();
		ableToShoot = true;
		// Only turns off the ghost this tactic turned on, and only if it is still on, so the
		// recording gets one off event.
		if (ghost && character.isGhost)
		{
			character.isGhost = false;
			GameManager.m.gameRecording.AddEvent(new RecEventToggleGhost(player, false));
		}
	}
	
	public override void endTurn()
	{
		base.endTurn();
		if (drawFire)
		{
			character.isDrawingFire = false;
		}
		if (firstShot)
		{
			character.endFirstShot();
		}
	}
}
