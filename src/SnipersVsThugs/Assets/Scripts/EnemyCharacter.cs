/*
 * Each enemy keeps a Knowledge of sightings and sounds. lookAround, hearSound, shotAt and the
 * shooting scan feed it and call becomeAlerted. chooseAIForRound reads it at each round start to
 * pick a combat, alerted or patrol AI. Within a round, pursuers and suppressed enemies can swap
 * their AI through replaceAI, which keeps cell claims paired. Init has to run before use, because
 * it resets knowledge, health, gun and grid position.
 */
using UnityEngine;
using System.Collections.Generic;

// The terrorists. Idle or patrol until they see or hear the squad, then pick a behaviour every round
// from their selectors and shoot at whoever they can see.
public class EnemyCharacter : Character
{
	[System.Serializable]
	public class Personality
	{
		//eagerness to close in on and flank the squad
		public float aggression = 0.5f;
		//eagerness to keep behind cover
		public float caution = 0.5f;
		//eagerness to run when things go badly
		public float cowardice = 0.2f;
	}
	
	[System.Serializable]
	public class TacticalPositionPreferences
	{
		//how much the tactical positions of the room are worth over any other cell
		public float tacticalPositionWeight = 1f;
		//only use the tactical positions of the room the enemy is in
		public bool onlyInOwnRoom = true;
	}
	
	[System.Serializable]
	public class OutOfCoverPreferences
	{
		//how badly the enemy wants cover when he stands in the open
		public float seekCoverWhenExposed = 1f;
		//how willing he is to press on in the open instead
		public float advanceWhenExposed = 0.5f;
	}
	
	[System.Serializable]
	public class PatrolInfo
	{
		public bool doesPatrol;
		public PatrolPoint[] patrolPoints;
		/// <summary>
		/// Copied into numTurnsToResumePatrol whenever the enemy becomes alerted, so each new alert
		/// restarts the quiet countdown.
		/// </summary>
		public int turnsBeforeResumingPatrol = 2;
	}
	
	// What the enemy knows about the squad: where he last saw each soldier and what he heard.
	public class Knowledge
	{
		/// <summary>
		/// forgetSounds clears only this list. lastSoundHeard and turnLastHeard survive it, so
		/// leadCell can still fall back on the last noise.
		/// </summary>
		public List<GridCell> soundsHeard = new List<GridCell>();
		public GridCell lastSoundHeard;
		public int turnLastHeard = -1;
		/// <summary>
		/// Both dictionaries are written together in sawOpponent and removed together in
		/// forgetOpponent. So lastSeenAt has an entry for every key in turnLastSeen, which leadCell
		/// relies on.
		/// </summary>
		public Dictionary<Character, GridCell> lastSeenAt = new Dictionary<Character, GridCell>();
		public Dictionary<Character, int> turnLastSeen = new Dictionary<Character, int>();
		public int alliesLost;
		
		//how many turns a sighting stays good
		public int turnsRemembered = 1;
		
		public void heardSound(GridCell source)
		{
			soundsHeard.Add(source);
			lastSoundHeard = source;
			turnLastHeard = GameManager.m.currentTurn;
		}
		
		public void forgetSounds()
		{
			soundsHeard.Clear();
		}
		
		public void sawOpponent(Character guy)
		{
			// The indexer adds or overwrites, so seeing the same soldier again just refreshes his
			// cell and turn.
			lastSeenAt[guy] = guy.MyGridCell;
			turnLastSeen[guy] = GameManager.m.currentTurn;
		}
		
		public void forgetOpponent(Character guy)
		{
			lastSeenAt.Remove(guy);
			turnLastSeen.Remove(guy);
		}
		
		public void forgetDeadOpponents()
		{
			// Dead keys are collected first because removing from a dictionary while enumerating
			// its keys throws.
			List<Character> dead = new List<Character>();
			foreach (Character guy in lastSeenAt.Keys)
			{
				if (guy.isDead())
				{
					dead.Add(guy);
				}
			}
			foreach (Character guy in dead)
			{
				forgetOpponent(guy);
			}
		}
		
		public List<Character> knownOpponents()
		{
			List<Character> known = new List<Character>();
			foreach (KeyValuePair<Character, int> seen in turnLastSeen)
			{
				// With turnsRemembered at 1, a soldier seen in turn 4 is known in turns 4 and 5
				// and dropped in turn 6. Dead soldiers are skipped even if remembered.
				if (!seen.Key.isDead() && GameManager.m.currentTurn - seen.Value <= turnsRemembered)
				{
					known.Add(seen.Key);
				}
			}
			return known;
		}
		
		public GridCell lastKnownCell(Character guy)
		{
			// Dictionary lookup throws KeyNotFoundException for a character that was never seen or
			// has been forgotten.
			return lastSeenAt[guy];
		}
		
		//the best lead on where the squad is: the freshest sighting, else the last noise
		public GridCell leadCell()
		{
			GridCell lead = null;
			int leadTurn = -1;
			foreach (KeyValuePair<Character, int> seen in turnLastSeen)
			{
				// Only a strictly newer turn replaces the lead, so among equally fresh sightings
				// the first one enumerated is kept.
				if (!seen.Key.isDead() && seen.Value > leadTurn)
				{
					leadTurn = seen.Value;
					lead = lastSeenAt[seen.Key];
				}
			}
			// A sound wins ties, so a noise from turn 5 beats a sighting from turn 5. With no
			// living sighting leadTurn stays -1, so any stored sound is taken.
			if (lastSoundHeard != null && turnLastHeard >= leadTurn)
			{
				lead = lastSoundHeard;
			}
			return lead;
		}
	}
	
	public bool isAlerted = false;
	public bool isMarksman = false;
	public float timeToTakeMarksmanShot = 2f;
	public LineRenderer mySightLine;
	
	public bool hasGrenade = false;
	public bool isPursuer = false;
	public float timeBetweenReevaluatingPersual = 0.5f;
	public float timeToNextRePersual = 0.5f;
	
	public Personality personality = new Personality();
	public TacticalPositionPreferences tacPosPrefs = new TacticalPositionPreferences();
	public OutOfCoverPreferences outOfCoverPrefs = new OutOfCoverPreferences();
	public PatrolInfo myPatrolInfo = new PatrolInfo();
	[System.NonSerialized]
	public int numTurnsToResumePatrol;
	[System.NonSerialized]
	public int nextPatrolPoint;
	
	public bool usesAreaOfOperations;
	public bool limitToAreaOfOperations;
	public Zone areaOfOperations;
	public bool usesAreaOfAvoidance;
	public bool cantGoIntoAreaOfAvoidance;
	public Zone areaOfAvoidance;
	
	public EnemySpawnPoint.behaviorType alertedBehavior;
	public EnemySpawnPoint.behaviorType combatBehavior;
	[System.NonSerialized]
	public BehaviorSelector behaviorSelectorForAlerted;
	[System.NonSerialized]
	public BehaviorSelector behaviorSelectorForCombat;
	
	[System.NonSerialized]
	public Knowledge knowledge = new Knowledge();
	
	void Awake()
	{
		mecanimAnimator = GetComponent<Animator>();
	}
	
	void Start()
	{
		lastPosition = transform.position;
		if (ikLimb)
		{
			ikLimb.transform.parent = null;
			ikLimb.IsEnabled = true;
		}
	}
	
	public void Init()
	{
		statusEffects = new List<StatusEffect>();
		// Init replaces knowledge, status effects and visible cells, so anything they held before
		// is dropped.
		knowledge = new Knowledge();
		visibleCells = new List<GridCell>();
		myAlignment = alignment.enemy;
		
		LoadGun(defaultGun);
		
		maxHealth = Statistics.HealthByRating(myInfo.health.rating);
		visualHealth = health = maxHealth;
		// maxPathDistance later bounds the cells offered by cellsICanReach.
		maxPathDistance = Statistics.validMovementDistance(ModifiedSpeed(), Statistics.weightSpeedReducer(TotalWeight));
		stopLeaning();
		lastPosition = transform.position;
		
		bloodPosition = new GameObject(name + " blood position").transform;
		bloodPosition.parent = this.transform;
		
		virtuaMan = new GameObject("virtua " + name).transform;
		virtuaMan.position = transform.position;
		
		if (isPooled)
		{
			//kept off the grid until he is sent in
			gridX = Mathf.RoundToInt(virtuaMan.position.x - GridManager.gridManager.grids[0].firstCellPosition.x);
			gridZ = Mathf.RoundToInt(virtuaMan.position.z - GridManager.gridManager.grids[0].firstCellPosition.z);
		}
		else
		{
			setupGridCoordinates();
		}
		
		setMyRenderers();
		initialized = true;
	}
	
	void Update()
	{
		if (timeDiedVisual != -1f)
		{
			AvoidDeathClipping();
		}
	}
	
	void LateUpdate()
	{
		if (GameManager.m == null)
		{
			return;
		}
		// Animation work is skipped for bodies whose visual health has reached 0 and during the
		// precalculation pass.
		if ((isDead() && visualHealth == 0) || GameManager.m.state == GameManager.GameState.PreCalculating)
		{
			return;
		}
		
		mecanimAnimator.SetInteger("wasShot", 0);
		
		UpdateGunPosition();
		handleLegAnimation();
		
		// The layer weight moves by 4 per second, so a full switch between 0 and 1 takes a quarter
		// second.
		layer3Weight = Mathf.MoveTowards(layer3Weight, layer3On ? 1f : 0f, Time.deltaTime * 4f);
		mecanimAnimator.SetLayerWeight(3, layer3Weight);
		
		// Suppression takes priority over leaning: crouchMode 1 is suppressed, 2 is leaning left,
		// 3 is leaning right and 0 is normal. Only the normal case sets the crouch float, damped
		// over 0.1 s.
		if (MyGridCell.isSuppressed)
		{
			mecanimAnimator.SetInteger("crouchMode", 1);
		}
		else if (isLeaning)
		{
			mecanimAnimator.SetInteger("crouchMode", isLeaningLeft ? 2 : 3);
		}
		else
		{
			mecanimAnimator.SetInteger("crouchMode", 0);
			mecanimAnimator.SetFloat("crouching", isCrouching ? 1f : 0f, 0.1f, Time.deltaTime);
		}
		mecanimAnimator.SetBool("isShooting", isShooting);
		
		if (ikLimb && !isDead())
		{
			ikLimb.Tick();
		}
	}
	
	public override void onNewCell(GridCell cell)
	{
		base.onNewCell(cell);
		// gridX and gridZ decide MyGridCell. So the enemy leaves the old cell's occupants before
		// they change and joins the new cell's occupants after.
		if (cell != MyGridCell)
		{
			MyGridCell.occupants.Remove(this);
			gridX = cell.xCoordinate;
			gridZ = cell.zCoordinate;
			MyGridCell.occupants.Add(this);
		}
		
		// A hidden enemy becomes visible on entering a visible cell. Every new cell also triggers
		// a look for soldiers.
		if (isHidden && cell.isVisible())
		{
			showMe();
		}
		
		lookAround();
	}
	
	//looks for soldiers in view and remembers them
	public void lookAround()
	{
		foreach (PlayerCharacter pc in GameManager.m.playerCharacters)
		{
			if (!pc.isDead())
			{
				checkIfSeeTargetPerson(pc);
			}
		}
	}
	
	public bool checkIfSeeTargetPerson(PlayerCharacter pc)
	{
		if (isDead() || pc.isDead() || pc.isGhost || isBlind())
		{
			return false;
		}
		
		// The view is refreshed first, so the check uses the current cell and facing.
		recalculateVisibleCells();
		if (checkIfCanShootAtPerson(pc))
		{
			knowledge.sawOpponent(pc);
			becomeAlerted();
			return true;
		}
		return false;
	}
	
	public void hearSound(GridCell source)
	{
		knowledge.heardSound(source);
		becomeAlerted();
		
		// He turns toward the noise only when he has no target and the sound is not from his own
		// cell.
		if (personShootingAt == null && source != MyGridCell)
		{
			startRotatingToFaceCell(source, true);
		}
	}
	
	public void becomeAlerted()
	{
		isAlerted = true;
		if (patrols())
		{
			numTurnsToResumePatrol = myPatrolInfo.turnsBeforeResumingPatrol;
		}
	}
	
	public bool patrols()
	{
		return myPatrolInfo != null && myPatrolInfo.doesPatrol && myPatrolInfo.patrolPoints != null && myPatrolInfo.patrolPoints.Length > 0;
	}
	
	public void playerDied()
	{
		knowledge.forgetDeadOpponents();
		if (personShootingAt != null && personShootingAt.isDead())
		{
			personShootingAt = null;
		}
	}
	
	public void enemyDied(Character victim)
	{
		if (victim == this)
		{
			return;
		}
		// A death counts toward alliesLost and alerts him only if he can see the victim's cell or
		// shares the victim's room.
		if (canSeeTargetCell(victim.MyGridCell) || victim.MyGridCell.MyRoom() == MyGridCell.MyRoom())
		{
			knowledge.alliesLost++;
			becomeAlerted();
		}
	}
	
	public void enemyShot(Character badGuy)
	{
		if (badGuy == this)
		{
			return;
		}
		if (canSeeTargetCell(badGuy.MyGridCell) || badGuy.MyGridCell.MyRoom() == MyGridCell.MyRoom())
		{
			becomeAlerted();
		}
	}
	
	public override void shotAt(Character shooter)
	{
		base.shotAt(shooter);
		if (shooter.isPlayer())
		{
			knowledge.sawOpponent(shooter);
		}
		becomeAlerted();
		GameManager.m.enemyShot(this);
	}
	
	public override void recalculateVisibleCells()
	{
		// The field of view is recomputed only after a door change, a cell change, or a turn of
		// more than 1 in facing. Otherwise the cached list is kept. A pure turn leaves
		// cellLastRecalculatedAt as it is.
		if (observedDoorChange)
		{
			observedDoorChange = false;
			visibleCells = FieldOfViewHelper.visibleCells(this);
			cellLastRecalculatedAt = MyGridCell;
			lastDirectionOfView = directionOfView;
		}
		else if (cellLastRecalculatedAt != MyGridCell)
		{
			visibleCells = FieldOfViewHelper.visibleCells(this);
			cellLastRecalculatedAt = MyGridCell;
			lastDirectionOfView = directionOfView;
		}
		else if (Mathf.Abs(lastDirectionOfView - directionOfView) > 1f)
		{
			visibleCells = FieldOfViewHelper.visibleCells(this);
			lastDirectionOfView = directionOfView;
		}
	}
	
	public override bool checkIfCanShootAtPerson(Character target)
	{
		if (target.isDead() || target.isGhost)
		{
			return false;
		}
		if (canSeeTargetCell(target.MyGridCell))
		{
			return true;
		}
		else if (target.isLeaning && canSeeTargetCell(target.cellLeaningInto))
		{
			return true;
		}
		else if (!rotatingToFaceGuy && cellRotatingToFace == target.MyGridCell)
		{
			return true;
		}
		return false;
	}
	
	public override bool findSomeoneToShoot()
	{
		if (cellLeaningInto != null && cellLeaningInto.isSuppressed)
		{
			stopLeaning();
		}
		
		numOpponentsCanSee = 0;
		// Each soldier falls into one case: a visible target; a point-blank target within 1.5 (not
		// for marksmen), who is shot even unseen; or a shooter who could be seen by turning. The
		// last case only makes him turn and is not remembered.
		List<Character> possibleTargets = new List<Character>();
		List<Character> firingAtMe = new List<Character>();
		Character closeUpShotTarget = null;
		
		recalculateVisibleCells();
		
		foreach (PlayerCharacter pc in GameManager.m.playerCharacters)
		{
			if (pc.isDead() || pc.isGhost)
			{
				continue;
			}
			if (checkIfCanShootAtPerson(pc))
			{
				numOpponentsCanSee++;
				possibleTargets.Add(pc);
				knowledge.sawOpponent(pc);
				becomeAlerted();
			}
			else if (!isMarksman && distanceFromCharacter(pc) < 1.5f)
			{
				numOpponentsCanSee++;
				closeUpShotTarget = pc;
				knowledge.sawOpponent(pc);
				becomeAlerted();
			}
			else if (pc.isShooting && couldSeeTargetCellByTurning(pc.MyGridCell))
			{
				numOpponentsCanSee++;
				firingAtMe.Add(pc);
			}
		}
		
		// With friendly fire on, allies he can see join the targets. An adjacent ally can also
		// replace a soldier chosen earlier as the close-up target.
		if (doingFriendlyFire())
		{
			foreach (EnemyCharacter buddy in GameManager.m.enemyCharacters)
			{
				if (buddy == this || buddy.isDead())
				{
					continue;
				}
				if (checkIfCanShootAtPerson(buddy))
				{
					possibleTargets.Add(buddy);
				}
				else if (distanceFromCharacter(buddy) < 1.5f)
				{
					closeUpShotTarget = buddy;
				}
			}
		}
		
		// A close-up target beats every other case and counts as not in cover. acquireTarget is
		// called only when it differs from the current target.
		if (closeUpShotTarget != null)
		{
			isTargetInCover = false;
			if (personShootingAt != closeUpShotTarget)
			{
				acquireTarget(closeUpShotTarget);
			}
			return true;
		}
		
		if (possibleTargets.Count == 0)
		{
			// With no target he turns to the first unseen shooter. Failing that, a turn toward a
			// cell is dropped unless he is turning to face a guy.
			if (firingAtMe.Count > 0)
			{
				startRotatingToFaceGuy(firingAtMe[0], false);
				return false;
			}
			if (!rotatingToFaceGuy)
			{
				cellRotatingToFace = null;
			}
			return false;
		}
		
		//shoot at the one I am most likely to hit, the nearer one when even
		Character bestTarget = null;
		float bestTargetHitChance = -1;
		foreach (Character c in possibleTargets)
		{
			float currentChance = chanceToHit(c);
			// On a tie the current target keeps its place, otherwise the nearer one wins. For
			// example, two targets at 0.6: the second at 3 units replaces the first at 5, unless
			// the first is the current target.
			if (currentChance > bestTargetHitChance)
			{
				bestTarget = c;
				bestTargetHitChance = currentChance;
			}
			else if (currentChance == bestTargetHitChance)
			{
				if (c == personShootingAt)
				{
					bestTarget = c;
				}
				else if (bestTarget != personShootingAt && distanceFromCharacter(c) < distanceFromCharacter(bestTarget))
				{
					bestTarget = c;
				}
			}
		}
		
		// Cover is judged from the target's own cell, so a target seen only through the cell he
		// leans into counts as in cover.
		isTargetInCover = !canSeeTargetCell(bestTarget.MyGridCell);
		
		if (bestTarget != personShootingAt)
		{
			acquireTarget(bestTarget);
		}
		return true;
	}
	
	public override bool runFrameTick()
	{
		// Pursuit is re-checked every timeBetweenReevaluatingPersual seconds of recording time,
		// and only while he is alerted without a target. The base tick runs on every frame
		// regardless.
		if (isPursuer && isAlerted && personShootingAt == null)
		{
			timeToNextRePersual -= GameRecording.recordingDeltaTime;
			if (timeToNextRePersual <= 0)
			{
				timeToNextRePersual = timeBetweenReevaluatingPersual;
				reevaluatePursuit();
			}
		}
		return base.runFrameTick();
	}
	
	//a pursuer heads again for the freshest lead he has, mid-round
	void reevaluatePursuit()
	{
		GridCell lead = knowledge.leadCell();
		if (lead == null || cannotMove())
		{
			return;
		}
		// Without an AI he measures from his own cell. A lead within 1.5 of where he is already
		// heading is close enough, so no new path is made.
		GridCell headingFor = (myAI != null) ? myAI.endPlace.cell : MyGridCell;
		if (GridCell.LinearDistanceBetweenCells(headingFor, lead) < 1.5f)
		{
			return;
		}
		
		GridCell target = lead.nearestUnclaimedCell();
		// The move is dropped when the cell near the lead is off limits or already occupied.
		if (!isCellAllowed(target) || target.occupants.Count > 0)
		{
			return;
		}
		
		CharacterAI newAI = moveToCell(target, MyGridCell.angleToFaceCell(lead));
		if (newAI != null)
		{
			replaceAI(newAI);
		}
	}
	
	//swaps the round's AI for another one in the middle of the round
	public void replaceAI(CharacterAI newAI)
	{
		if (myAI != null)
		{
			// The old action is ended and its end cell unclaimed before the new AI claims its own,
			// so each enemy holds only one claim.
			if (myAI.takingAction)
			{
				myAI.endAction();
			}
			myAI.endPlace.cell.unclaim();
		}
		myAI = newAI;
		myAI.endPlace.cell.claim();
		myAI.beginRound();
	}
	
	public void chooseAIForRound()
	{
		myAI = null;
		if (isDead())
		{
			return;
		}
		
		lookAround();
		
		// lookAround runs first, so a soldier spotted now already counts. Any known soldier forces
		// combat and skips the patrol countdown.
		if (knowledge.knownOpponents().Count > 0)
		{
			isAlerted = true;
			myAI = behaviorSelectorForCombat.chooseAI();
			return;
		}
		
		// The countdown only runs on turns with no sounds. With turnsBeforeResumingPatrol at 2,
		// the first quiet turn takes it to 1 and the second to 0, which ends the alert and picks
		// patrolAI in the same call. An enemy that doesn't patrol never leaves the alert here.
		if (isAlerted && patrols() && knowledge.soundsHeard.Count == 0)
		{
			//a patroller calms down after a few quiet turns
			if (numTurnsToResumePatrol > 0)
			{
				numTurnsToResumePatrol--;
			}
			if (numTurnsToResumePatrol == 0)
			{
				isAlerted = false;
			}
		}
		
		if (isAlerted)
		{
			myAI = behaviorSelectorForAlerted.chooseAI();
		}
		else if (patrols())
		{
			myAI = patrolAI();
		}
	}
	
	CharacterAI patrolAI()
	{
		// The modulo keeps the index in range. Once he reaches a point he moves on to the next,
		// wrapping after the last, so with 3 points the one after index 2 is 0.
		PatrolPoint point = myPatrolInfo.patrolPoints[nextPatrolPoint % myPatrolInfo.patrolPoints.Length];
		if (point.cell() == MyGridCell)
		{
			nextPatrolPoint = (nextPatrolPoint + 1) % myPatrolInfo.patrolPoints.Length;
			point = myPatrolInfo.patrolPoints[nextPatrolPoint];
		}
		
		GridCell target = point.cell().nearestUnclaimedCell();
		// When the nearest free cell is his own, he gets no AI for the round.
		if (target == MyGridCell)
		{
			return null;
		}
		return moveToCell(target, point.directionToFace);
	}
	
	public void chooseAItoMoveOutOfSuppression()
	{
		if (isDead() || cannotMove())
		{
			return;
		}
		
		GridCell best = null;
		float bestDistance = float.MaxValue;
		// Cells still in a suppressor's line of fire get 100 added. So a covered cell 6 away
		// (score 6) beats an exposed cell 2 away (score 102). Suppressed cells and his own cell
		// are skipped.
		foreach (GridCell cell in cellsICanReach())
		{
			if (cell == MyGridCell || cell.isSuppressed)
			{
				continue;
			}
			
			//out of the line of fire is better than merely out of the way
			float distance = distanceFromCell(cell);
			if (!coveredFromSuppressors(cell))
			{
				distance += 100f;
			}
			if (distance < bestDistance)
			{
				best = cell;
				bestDistance = distance;
			}
		}
		
		if (best == null)
		{
			return;
		}
		
		CharacterAI newAI = moveToCell(best, directionOfView);
		if (newAI != null)
		{
			replaceAI(newAI);
		}
	}
	
	bool coveredFromSuppressors(GridCell cell)
	{
		// Without a suppressor list every cell counts as covered.
		if (MyGridCell.suppressedFrom == null)
		{
			return true;
		}
		foreach (Vector2 from in MyGridCell.suppressedFrom)
		{
			GridCell suppressor = GridManager.gridManager.getCell(Mathf.RoundToInt(from.x), Mathf.RoundToInt(from.y));
			// Each suppressor position is rounded to a cell. A cell is covered only if every
			// suppressor's shot is blocked or the cell has half cover from it.
			if (!LineHelper.shotBlocked(suppressor, cell) && !cell.hasHalfCoverFromCell(suppressor))
			{
				return false;
			}
		}
		return true;
	}
	
	//whether the enemy may set foot in the cell: the hard limits of his areas
	public bool isCellAllowed(GridCell cell)
	{
		if (usesAreaOfAvoidance && cantGoIntoAreaOfAvoidance && areaOfAvoidance.IsCellWithinZone(cell))
		{
			return false;
		}
		if (usesAreaOfOperations && limitToAreaOfOperations && !areaOfOperations.IsCellWithinZone(cell))
		{
			return false;
		}
		return true;
	}
	
	//how much the enemy likes the cell for his areas, when they are only preferences
	public float cellPreference(GridCell cell)
	{
		float preference = 0;
		// The scores add: inside the area of operations +0.2, inside the area of avoidance -0.3,
		// in both -0.1, outside both 0.
		if (usesAreaOfOperations && areaOfOperations.IsCellWithinZone(cell))
		{
			preference += 0.2f;
		}
		if (usesAreaOfAvoidance && areaOfAvoidance.IsCellWithinZone(cell))
		{
			preference -= 0.3f;
		}
		return preference;
	}
	
	//the free cells the enemy can walk to this round, his own included
	public List<GridCell> cellsICanReach()
	{
		List<GridCell> cells = new List<GridCell>();
		foreach (GridCell cell in MyGridCell.reachableCells(maxPathDistance))
		{
			// His own cell is kept even though he occupies it, and added at the end if
			// reachableCells left it out, so the list is never empty.
			if (cell == MyGridCell)
			{
				cells.Add(cell);
				continue;
			}
			// Doors, claimed or occupied cells and cells outside his hard limits are left out.
			if (cell.isDoor || cell.isClaimed() || cell.occupants.Count > 0 || !isCellAllowed(cell))
			{
				continue;
			}
			cells.Add(cell);
		}
		if (!cells.Contains(MyGridCell))
		{
			cells.Add(MyGridCell);
		}
		return cells;
	}
	
	//an AI that walks to the cell and faces rot there, or just turns when already there
	public CharacterAI moveToCell(GridCell target, float rot)
	{
		if (target == MyGridCell)
		{
			// Aiming at his own cell gives a hold AI that only turns to rot.
			return new HoldPositionAI(this, rot);
		}
		
		CharacterPlacementPath path = PathHelper.findPathAStar(MyGridCell, target);
		// Returns null when A* finds no path or an empty one. Otherwise the last placement takes
		// the facing before the curved path is built from the placements.
		if (path == null || path.placements.Count == 0)
		{
			return null;
		}
		path.lastPlacement().rot = rot;
		return new MoveAlongCurvedPathAI(this, path, new CurvedPath(path.placements, false, true));
	}
}
