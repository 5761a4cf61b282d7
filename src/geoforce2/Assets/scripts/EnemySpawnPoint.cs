/*
 * Creates and configures enemy characters from settings made in the editor. Each Spawn overload
 * instantiates the prefab on a rounded grid position, sets six stat ratings from base plus
 * per-difficulty values, then passes the character to setupGuy. setupGuy copies the flags, hit
 * remaps, personality and zone settings, builds the two behavior selectors, calls Init and
 * schedules the idle animation 0.1 s later through Invoke. The spawn point hides itself at
 * runtime; in the editor its marker visual can be toggled, and its rotation is captured into
 * initialOrientation whenever it is selected.
 */
using UnityEngine;

public class EnemySpawnPoint : CharacterSpawnPoint 
{
	public EnemyCharacter prefab;
	public bool hasGrenade;
	public bool isMarksman;
	public bool isPursuer;
	/// <summary>
	/// When left empty the prefab's own defaultGun is kept; any other value replaces it in
	/// setupGuy.
	/// </summary>
	public string gunToUse = string.Empty;
	public bool immuneToCrits;
	/// <summary>
	/// Copied to the character as both the re-evaluation interval and the first countdown.
	/// </summary>
	public float timeBetweenReevaluatingPersual = 0.5f;
	/// <summary>
	/// Each outcome of a shot at the spawned character is replaced by the matching type here; the
	/// defaults leave grazes, hits and crits unchanged, while misses start at the enum's zero
	/// value.
	/// </summary>
	public Character.shotHitType _missesTreatedAs;
	public Character.shotHitType _grazesTreatedAs = Character.shotHitType.graze;
	public Character.shotHitType _hitsTreatedAs = Character.shotHitType.hit;
	public Character.shotHitType _critsTreatedAs = Character.shotHitType.crit;
	

	/// <summary>
	/// Scales the character's maxPathDistance after Init has run.
	/// </summary>
	public float pathMoveDistanceMultiplier = 1;



	/// <summary>
	/// Final rating = base + perDifficulty * (difficulty - 1); with the defaults, difficulty 3
	/// gives 40 + 5 * 2 = 50, difficulty 1 gives the base 40, and difficulty 0 gives 35.
	/// </summary>
	[System.Serializable]
	public class EnemyStats
	{
		public int healthBaseRating = 40;
		public int speedBaseRating = 40;
		public int accuracyBaseRating = 40;
		public int reactionBaseRating = 40;
		public int evasionBaseRating = 40;
		public int specialBaseRating = 40;
		

		public int modHealthPerDifficulty = 5;
		public int modSpeedPerDifficulty = 5;
		public int modAccuracyPerDifficulty = 5;
		public int modReactionPerDifficulty = 5;
		public int modEvasionPerDifficulty = 5;
		public int modSpecialPerDifficulty = 5;
	}
	
	/// <summary>
	/// Only decides the order in which setupBehavior adds behaviors to each selector.
	/// </summary>
	public enum behaviorType
	{
		Aggressive,
		Cowardly,
		Defensive,
		Tactical
	}
	public behaviorType combatBehavior;
	public behaviorType alertedBehavior;



	/// <summary>
	/// Random members pick a range of terrIdle values; fixed members map to their ordinal minus 2,
	/// so IdleLookAround (3) gives 1 and Walk2 (9) gives 7.
	/// </summary>
	public enum IdleAnimationType
	{
		RandomIdle,
		RandomAny,
		RandomTalk,
		IdleLookAround,
		IdleSmoke,
		IdleChill,
		Talk1,
		Talk2,
		Walk1,
		Walk2,
		RandomWalk
	}
	
	
	
	public EnemyStats myStats;
	public IdleAnimationType idleAnimation;
	
	
	public EnemyCharacter.Personality myPersonality;
	public EnemyCharacter.TacticalPositionPreferences tacPosPrefs;
	public EnemyCharacter.OutOfCoverPreferences outOfCoverPrefs;
	public EnemyCharacter.PatrolInfo myPatrolInfo;
	public Zone areaOfOperations;
	public bool usesAreaOfOperations;
	public bool limitToAreaOfOperations;
	public Zone areaOfAvoidance;
	public bool usesAreaOfAvoidance;
	public bool cantGoIntoAreaOfAvoidance;
	
	/// <summary>
	/// Most recently spawned character, read by the delayed InvokeMe call; if two spawns happen
	/// within 0.1 s, both delayed calls act on the later one.
	/// </summary>
	private EnemyCharacter spawnedMan;
	public GameObject visual;
	
	
	// Use this for initialization
	void Start () 
	{
		// The spawn point is a level marker only, so it is hidden as soon as play starts.
		this.gameObject.SetActive(false);
	}
	

	
	public Character Spawn(int difficulty)
	{
		// x and z are rounded to whole units and y is fixed, so (3.6, 2, -1.4) becomes (4, -0.5,
		// -1); rotation stays identity until setupGuy applies initialOrientation.
		EnemyCharacter ec = (EnemyCharacter) GameObject.Instantiate(prefab, new Vector3(Mathf.RoundToInt(transform.position.x), -0.5f, Mathf.RoundToInt(transform.position.z)),Quaternion.identity);
		spawnedMan = ec;
		ec.myInfo.evasion.rating = myStats.evasionBaseRating;
		ec.myInfo.reaction.rating = myStats.reactionBaseRating;
		ec.myInfo.accuracy.rating = myStats.accuracyBaseRating;
		ec.myInfo.health.rating = myStats.healthBaseRating;
		ec.myInfo.special.rating = myStats.specialBaseRating;
		ec.myInfo.speed.rating = myStats.speedBaseRating;
	
		
		// Difficulty 1 adds nothing; each step above it adds one modifier.
		ec.myInfo.accuracy.rating += myStats.modAccuracyPerDifficulty * (difficulty - 1);
		ec.myInfo.health.rating += myStats.modHealthPerDifficulty * (difficulty -1);
		ec.myInfo.special.rating += myStats.modSpecialPerDifficulty * (difficulty -1);
		ec.myInfo.speed.rating += myStats.modSpeedPerDifficulty * (difficulty - 1);
		ec.myInfo.evasion.rating += myStats.modEvasionPerDifficulty * (difficulty - 1);
		ec.myInfo.reaction.rating += myStats.modReactionPerDifficulty * (difficulty -1);
		setupGuy(ec);
		return ec;
	}

	public Character SpawnInPool(int difficulty)
	{
		// Same as Spawn(int), except that the character is flagged as pooled before setup.
		EnemyCharacter ec = (EnemyCharacter) GameObject.Instantiate(prefab, new Vector3(Mathf.RoundToInt(transform.position.x), -0.5f, Mathf.RoundToInt(transform.position.z)),Quaternion.identity);
		spawnedMan = ec;
		ec.isPooled = true;
		ec.myInfo.evasion.rating = myStats.evasionBaseRating;
		ec.myInfo.reaction.rating = myStats.reactionBaseRating;
		ec.myInfo.accuracy.rating = myStats.accuracyBaseRating;
		ec.myInfo.health.rating = myStats.healthBaseRating;
		ec.myInfo.special.rating = myStats.specialBaseRating;
		ec.myInfo.speed.rating = myStats.speedBaseRating;
	
		
		ec.myInfo.accuracy.rating += myStats.modAccuracyPerDifficulty * (difficulty - 1);
		ec.myInfo.health.rating += myStats.modHealthPerDifficulty * (difficulty -1);
		ec.myInfo.special.rating += myStats.modSpecialPerDifficulty * (difficulty -1);
		ec.myInfo.speed.rating += myStats.modSpeedPerDifficulty * (difficulty - 1);
		ec.myInfo.evasion.rating += myStats.modEvasionPerDifficulty * (difficulty - 1);
		ec.myInfo.reaction.rating += myStats.modReactionPerDifficulty * (difficulty -1);
		setupGuy(ec);
		return ec;
	}	
	
	/// <summary>
	/// Takes its position from the given cell instead of this transform and returns the concrete
	/// EnemyCharacter.
	/// </summary>
	public EnemyCharacter Spawn(int difficulty, GridCell spawnCell)
	{
		EnemyCharacter ec = (EnemyCharacter) GameObject.Instantiate(prefab, new Vector3(Mathf.RoundToInt(spawnCell.position.x), -0.5f, Mathf.RoundToInt(spawnCell.position.z)),Quaternion.identity);
		spawnedMan = ec;
		ec.myInfo.evasion.rating = myStats.evasionBaseRating;
		ec.myInfo.reaction.rating = myStats.reactionBaseRating;
		ec.myInfo.accuracy.rating = myStats.accuracyBaseRating;
		ec.myInfo.health.rating = myStats.healthBaseRating;
		ec.myInfo.special.rating = myStats.specialBaseRating;
		ec.myInfo.speed.rating = myStats.speedBaseRating;
	
		ec.myInfo.accuracy.rating += myStats.modAccuracyPerDifficulty * (difficulty - 1);
		ec.myInfo.health.rating += myStats.modHealthPerDifficulty * (difficulty -1);
		ec.myInfo.special.rating += myStats.modSpecialPerDifficulty * (difficulty -1);
		ec.myInfo.speed.rating += myStats.modSpeedPerDifficulty * (difficulty - 1);
		ec.myInfo.evasion.rating += myStats.modEvasionPerDifficulty * (difficulty - 1);
		ec.myInfo.reaction.rating += myStats.modReactionPerDifficulty * (difficulty -1);
		setupGuy(ec);
		return ec;
	
	}	
	
	/// <summary>
	/// Flags are copied before setupBehavior because it reads ec.hasGrenade, and Init runs only
	/// after all configuration is in place.
	/// </summary>
	private void setupGuy(EnemyCharacter ec)
	{
	

		ec.hasGrenade = hasGrenade;
		ec.isMarksman = isMarksman;
		ec.isPursuer = isPursuer;
		ec.timeBetweenReevaluatingPersual	= timeBetweenReevaluatingPersual;
		// The countdown starts at the full interval.
		ec.timeToNextRePersual				= timeBetweenReevaluatingPersual;
		ec.immuneToCrits 					= immuneToCrits;
		
		
		
		// gun stuff
		if(gunToUse != string.Empty)
		{
			ec.defaultGun = gunToUse;
		}
		

		ec.missesTreatedAs 		= _missesTreatedAs;
		ec.grazesTreatedAs = _grazesTreatedAs;
		ec.hitsTreatedAs 		= _hitsTreatedAs;
		ec.critsTreatedAs 		= _critsTreatedAs;

		// Marksmen get a pooled "SniperSight" line parented to them, disabled and collapsed to
		// zero at both ends.
		if(isMarksman)
		{
			ec.mySightLine = PoolManager.p.SpawnPooledObject("SniperSight").GetComponent<LineRenderer>();
			if(ec.mySightLine != null)
			{
				ec.mySightLine.transform.parent = ec.transform;
				ec.mySightLine.enabled = false;
				ec.mySightLine.SetPosition(0,Vector3.zero);
				ec.mySightLine.SetPosition(1,Vector3.zero);
			}
		}

	
		// initialOrientation is the yaw recorded by OnDrawGizmosSelected while the spawn point was
		// selected in the editor.
		ec.transform.eulerAngles  = new Vector3(0,initialOrientation,0);
					
		// Current and desired view direction both start at the spawn yaw.
		ec.directionOfView = ec.transform.eulerAngles.y;
		ec.desiredDirectionOfView = ec.directionOfView;
	
	
				
				
		ec.personality				= myPersonality;
		ec.tacPosPrefs				= tacPosPrefs;
		ec.outOfCoverPrefs 			= outOfCoverPrefs;
		ec.myPatrolInfo				= myPatrolInfo;
		ec.usesAreaOfOperations 	= usesAreaOfOperations;
		ec.limitToAreaOfOperations 	= limitToAreaOfOperations;
		ec.areaOfOperations 		= areaOfOperations;
		ec.usesAreaOfAvoidance 		= usesAreaOfAvoidance;
		ec.cantGoIntoAreaOfAvoidance = cantGoIntoAreaOfAvoidance;
		ec.areaOfAvoidance 			= areaOfAvoidance;
	
		setupBehavior(ec);
	
	
		ec.Init();
		// Applied after Init, so it scales whatever value ec holds once Init returns.
		ec.maxPathDistance *= pathMoveDistanceMultiplier;
		if(hasGrenade)
		{

			// The grenade is loaded from Resources and stored in itemOne.
			ec.itemOne = (EquipmentPiece) GameObject.Instantiate(Resources.Load("Equipment/Consumables/GenericFragGrenade", typeof(EquipmentPiece)),Vector3.one * Random.Range(29429, 48503), Quaternion.identity);
		}
		
		
		// Deferred so the idle animation is set 0.1 s after spawning; InvokeMe is found by its
		// name string, so renaming it breaks this call.
		this.Invoke("InvokeMe",0.1f);
	}
	
	/// <summary>
	/// Both selectors receive the same set of behaviors in every case, and only the order of adding
	/// changes; the Defensive and Tactical orders for alerted behavior are identical.
	/// </summary>
	private void setupBehavior(EnemyCharacter ec)
	{
		ec.alertedBehavior = alertedBehavior;
		ec.combatBehavior = combatBehavior;
		ec.behaviorSelectorForAlerted = new BehaviorSelector(ec);
		switch(alertedBehavior)
		{
		case behaviorType.Aggressive:
			ec.behaviorSelectorForAlerted.addBehavior(new AggressiveSeekPlayer(ec));
			ec.behaviorSelectorForAlerted.addBehavior(new AlertedHoldTacticalPosition(ec));
			ec.behaviorSelectorForAlerted.addBehavior(new FleeOpponents(ec));
			break;
		case behaviorType.Cowardly:
			ec.behaviorSelectorForAlerted.addBehavior(new FleeOpponents(ec));
			ec.behaviorSelectorForAlerted.addBehavior(new AlertedHoldTacticalPosition(ec));
			ec.behaviorSelectorForAlerted.addBehavior(new AggressiveSeekPlayer(ec));
			break;
		case behaviorType.Defensive:
			ec.behaviorSelectorForAlerted.addBehavior(new AlertedHoldTacticalPosition(ec));
			ec.behaviorSelectorForAlerted.addBehavior(new FleeOpponents(ec));
			ec.behaviorSelectorForAlerted.addBehavior(new AggressiveSeekPlayer(ec));
			break;
		case behaviorType.Tactical:
			ec.behaviorSelectorForAlerted.addBehavior(new AlertedHoldTacticalPosition(ec));
			ec.behaviorSelectorForAlerted.addBehavior(new FleeOpponents(ec));
			ec.behaviorSelectorForAlerted.addBehavior(new AggressiveSeekPlayer(ec));
			break;
		}
		
		
		ec.behaviorSelectorForCombat = new BehaviorSelector(ec);
		// The grenade behavior is added ahead of the behaviors chosen by combatBehavior.
		if(ec.hasGrenade)
			ec.behaviorSelectorForCombat.addBehavior(new ThrowGrenadeBehavior(ec));
		switch(combatBehavior)
		{
		case behaviorType.Aggressive:	
			ec.behaviorSelectorForCombat.addBehavior(new FlankOpponentFromCover(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FlankOpponent(ec));
			ec.behaviorSelectorForCombat.addBehavior(new AdvancePosition(ec));
			ec.behaviorSelectorForCombat.addBehavior(new SeekCover(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FromCombatMoveToTacticalPosition(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FallBack(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FleeOpponents(ec));
			// MaintainPosition is added last in every combat ordering.
			ec.behaviorSelectorForCombat.addBehavior(new MaintainPosition(ec));
			break;
		case behaviorType.Cowardly:	
			ec.behaviorSelectorForCombat.addBehavior(new FleeOpponents(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FallBack(ec));
			ec.behaviorSelectorForCombat.addBehavior(new SeekCover(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FromCombatMoveToTacticalPosition(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FlankOpponentFromCover(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FlankOpponent(ec));
			ec.behaviorSelectorForCombat.addBehavior(new AdvancePosition(ec));
			ec.behaviorSelectorForCombat.addBehavior(new MaintainPosition(ec));
			break;
		case behaviorType.Defensive:
			ec.behaviorSelectorForCombat.addBehavior(new SeekCover(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FallBack(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FromCombatMoveToTacticalPosition(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FleeOpponents(ec));
			ec.behaviorSelectorForCombat.addBehavior(new AdvancePosition(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FlankOpponentFromCover(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FlankOpponent(ec));
			ec.behaviorSelectorForCombat.addBehavior(new MaintainPosition(ec));
			break;
		case behaviorType.Tactical:
			ec.behaviorSelectorForCombat.addBehavior(new FlankOpponentFromCover(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FlankOpponent(ec));
			ec.behaviorSelectorForCombat.addBehavior(new SeekCover(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FallBack(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FromCombatMoveToTacticalPosition(ec));
			ec.behaviorSelectorForCombat.addBehavior(new FleeOpponents(ec));
			ec.behaviorSelectorForCombat.addBehavior(new AdvancePosition(ec));
			ec.behaviorSelectorForCombat.addBehavior(new MaintainPosition(ec));
			break;
		}
	}
	

	private void InvokeMe()
	{
		InitIdleAnimation(spawnedMan);
	}
	
	/// <summary>
	/// Integer Random.Range excludes its maximum, so RandomAny gives 1–5, RandomIdle 1–3 (the three
	/// idles), RandomTalk 4–5 (Talk1, Talk2) and RandomWalk 6–7 (Walk1, Walk2); any other member
	/// uses ordinal - 2, e.g. Talk1 (6) gives 4.
	/// </summary>
	private void InitIdleAnimation(EnemyCharacter ec)
	{
		if(idleAnimation == IdleAnimationType.RandomAny)
			{ec.mecanimAnimator.SetInteger("terrIdle",Random.Range(1,6));}
		else if(idleAnimation == IdleAnimationType.RandomIdle)
			{ec.mecanimAnimator.SetInteger("terrIdle",Random.Range(1,4));}
		else if(idleAnimation == IdleAnimationType.RandomTalk)
			{ec.mecanimAnimator.SetInteger("terrIdle",Random.Range(4,6));}
		else if(idleAnimation == IdleAnimationType.RandomWalk)
			{ec.mecanimAnimator.SetInteger("terrIdle",Random.Range(6,8));}
		else
			{ec.mecanimAnimator.SetInteger("terrIdle",(int)idleAnimation - 2);}				
	}
	
	
	
	
	/// <summary>
	/// Creates the marker if none exists, otherwise destroys it; once destroyed, visual compares
	/// equal to null, so the next call creates it again.
	/// </summary>
	public void toggleVisual()
	{
		if(visual == null)
		{
			visual = GameObject.Instantiate(Resources.Load("EnemySpawnVisual")) as GameObject;
			visual.transform.parent = this.transform;
			visual.transform.localEulerAngles = Vector3.zero;
			visual.transform.position = this.transform.position;
		}
		else
		{
			GameObject.DestroyImmediate(visual);
		}
	}
	
	/// <summary>
	/// Does nothing if a marker already exists, so repeated calls never stack copies.
	/// </summary>
	public void turnOnVisual()
	{
		if(visual == null)
		{
			visual = GameObject.Instantiate(Resources.Load("EnemySpawnVisual")) as GameObject;
			visual.transform.parent = this.transform;
			visual.transform.localEulerAngles = Vector3.zero;
			visual.transform.localPosition = Vector3.zero;
		}
	}
	
	public void turnOffVisual()
	{
		if(visual != null)
		{
			GameObject.DestroyImmediate(visual);
		}
	}	
	
	/// <summary>
	/// Runs in the editor while the spawn point is selected, recording its current local yaw so
	/// spawns face that way.
	/// </summary>
	public new void OnDrawGizmosSelected () 
	{
	
		
	
		base.OnDrawGizmosSelected();
		initialOrientation = transform.localEulerAngles.y;
	}
}
