/*
 * Builds a small 12 by 12 open floor and a bare GameManager, then checks soldiers and terrorists
 * as the game's own methods move, see, aim, shoot, hurt and heal them. Each test calls World
 * first, then Soldier and Enemy, then StartTurn, which hands both lists to the GameManager and
 * opens the turn's recording. PlanningKit and RoomOver add what the tactic screens use. Shot
 * outcomes are steered by seeding gm.rand through SeedWhere, which replays the same
 * MersenneTwister to find a seed whose first rolls fall as needed. Results are read from character
 * fields, grid cells and recorded events, some through Field by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Soldiers and terrorists on a small open floor: spawning, seeing, choosing targets, shooting, damage, effects, items and the
// three target-choosing tactics. The world is the least the characters dereference (GridManager.grids[0], GameManager.m with
// its recording on turn 0, the combat MersenneTwister).
public class CombatTests : GameTest, IDisposable
{
	/// <summary>
	/// The GameManager made by World; each later call to World replaces it.
	/// </summary>
	GameManager gm;
	/// <summary>
	/// A character's index in these lists is its recordingId; only the tests that call Clear start
	/// the numbering again.
	/// </summary>
	List<PlayerCharacter> players = new List<PlayerCharacter>();
	List<EnemyCharacter> enemies = new List<EnemyCharacter>();

	/// <summary>
	/// Rebuilds the statics a fight reads: a grid of passable cells at height -0.5, which is the y
	/// every character stands at, no rooms, and a GameManager whose random source is a
	/// MersenneTwister with the given seed.
	/// </summary>
	void World(int seed = 1)
	{
		GridManager grid = new GameObject("Grid").AddComponent<GridManager>();
		GridManager.Grid g = new GridManager.Grid();
		g.cellsWide = 12;
		g.cellsLong = 12;
		g.heightLevel = -0.5f;
		// Cells are filled through the g[x, z] indexer, so the flat array must hold cellsWide
		// times cellsLong entries; each cell gets its own empty occupant list.
		g.cells = new GridCell[g.cellsWide * g.cellsLong];
		for (int x = 0; x < g.cellsWide; x++)
		{
			for (int z = 0; z < g.cellsLong; z++)
			{
				GridCell cell = new GridCell();
				cell.xCoordinate = x;
				cell.zCoordinate = z;
				cell.passable = true;
				cell.occupants = new List<Character>();
				g[x, z] = cell;
			}
		}
		grid.grids = new GridManager.Grid[] { g };
		Room.allRooms = new Room[0];

		GameObject holder = new GameObject("GameManager");
		// The GameManager lives on an inactive object; every field the tests depend on is set by
		// hand below.
		holder.SetActive(false);
		gm = holder.AddComponent<GameManager>();
		GameManager.m = gm;
		gm.gameRecording = new GameObject("Recording").AddComponent<GameRecording>();
		// Combat rolls are drawn from gm.rand, so SeedWhere's prediction holds only while nothing
		// draws from it between here and the shot under test.
		gm.rand = new MersenneTwister(seed);
		gm.state = GameManager.GameState.PreCalculating;
		gm.playerCharacters = new PlayerCharacter[0];
		gm.enemyCharacters = new EnemyCharacter[0];
		// Statics carried across tests, reset here because kill counts and rounds used are
		// asserted.
		GameManager.enemiesKilledInTurn = 0;
		PostActionPopup.roundsUsed = 0;
	}

	// the statics this class sets are left as the other tests expect them
	public new void Dispose()
	{
		// CombatTests names IDisposable again, so xUnit's call through the interface reaches this
		// method and not GameTest's; base.Dispose still runs last.
		GameManager.m = null;
		// 1 is the difficulty AfterActionTests also sets; the marksman test relies on it too.
		GameManager.difficulty = 1;
		GridManager.gridManager = null;
		Room.allRooms = null;
		NGUI_TacOverlay.tacOverlay = null;
		PoolManager.p = null;
		MetroSaveDataGuns.GunSave = null;
		base.Dispose();
	}

	static GridCell Cell(int x, int z)
	{
		return GridManager.gridManager.getCell(x, z);
	}

	// as GameManager spawns a squad member: gun, consumables, Init, layer, kill/assist slots
	PlayerCharacter Soldier(string name, int x, int z, float facing, string gun = "gunM4",
		CharacterInfo.EnumeratedSpec spec = CharacterInfo.EnumeratedSpec.Breacher, int level = 1,
		string slot0 = "none", string slot1 = "none")
	{
		// The child transforms, info, loadout, gun and both item slots are all in place before
		// Init; the layer and name label follow it, and Place puts him on his cell last.
		GameObject go = new GameObject(name);
		go.AddComponent<Animator>();
		PlayerCharacter pc = go.AddComponent<PlayerCharacter>();
		pc.skinRenderer = new GameObject("Skin").AddComponent<SkinnedMeshRenderer>();
		pc.skinRenderer.transform.parent = go.transform;
		pc.gunHandle = new GameObject("GunHandle").transform;
		pc.gunHandle.parent = go.transform;
		pc.internalCameraPivot = new GameObject("Pivot").transform;
		pc.internalCameraPivot.parent = go.transform;
		pc.headCenter = new GameObject("Head").transform;
		pc.headCenter.parent = go.transform;
		pc.myInfo = new CharacterInfo("John", name);
		pc.myInfo.enumeratedSpec = spec;
		pc.myInfo.level = level;
		pc.myLoadout = new Loadout(true);
		pc.LoadGun(gun);
		pc.AssignInvSlot0(slot0);
		pc.AssignInvSlot1(slot1);
		pc.Init();
		pc.SetLayerRecursive(go, LayerMasks.playerLayer, true);
		pc.myName = new GameObject(name + " name", typeof(OverlayElement), typeof(UILabel)).GetComponent<OverlayElement>();
		Place(pc, x, z, facing);
		// recordingId is the index into players; StartTurn sizes the kill and assist arrays by the
		// enemy count, and an enemy's recordingId indexes them, as enemyKills[0] for the first
		// enemy shows.
		pc.recordingId = players.Count;
		players.Add(pc);
		return pc;
	}

	// as an EnemySpawnPoint sends one in
	EnemyCharacter Enemy(string name, int x, int z, float facing, string gun = "gunM4")
	{
		GameObject go = new GameObject(name);
		go.AddComponent<Animator>();
		// Unlike Soldier, the position is set before EnemyCharacter is added and Init runs, and
		// Place is not called; the facing is set after Init.
		go.transform.position = new Vector3(x, -0.5f, z);
		EnemyCharacter e = go.AddComponent<EnemyCharacter>();
		e.myInfo = new CharacterInfo("Bad", name);
		e.defaultGun = gun;
		e.Init();
		e.directionOfView = facing;
		e.desiredDirectionOfView = facing;
		e.recordingId = enemies.Count;
		enemies.Add(e);
		return e;
	}

	static void Place(Character c, int x, int z, float facing)
	{
		c.transform.position = new Vector3(x, -0.5f, z);
		// The transform, virtuaMan and grid coordinates move together, and both view directions
		// match so he does not turn. Facing is in degrees: 0 looks toward +z and 90 toward +x, as
		// the vision test shows, and 270 toward -x, as the shot-at test shows.
		c.virtuaMan.position = c.transform.position;
		c.setupGridCoordinates();
		c.directionOfView = facing;
		c.desiredDirectionOfView = facing;
	}

	// the squad and the terrorists are known to the GameManager and the turn's recording has begun
	void StartTurn()
	{
		// Must come after the last Soldier or Enemy call: the arrays handed over and the kill and
		// assist flags are sized from the lists as they are now.
		gm.playerCharacters = players.ToArray();
		gm.enemyCharacters = enemies.ToArray();
		foreach (PlayerCharacter pc in players)
		{
			pc.enemyKills = new bool[enemies.Count];
			pc.enemyAssists = new bool[enemies.Count];
		}
		// A fresh turn in the recording, so Events and Single see only what this test records.
		gm.gameRecording.StartNewTurn();
		gm.currentRecordingFrame = 0;
		// Visible cells are computed for everyone after all are placed, so each sees the others
		// where they stand.
		foreach (Character c in players.Cast<Character>().Concat(enemies))
		{
			c.recalculateVisibleCells();
		}
	}

	static void Wall(int x, int z)
	{
		// An impassable cell blocks sight and blast, as the vision and grenade tests expect.
		Cell(x, z).SetPassable(false);
	}

	static void HalfCover(int x, int z)
	{
		// Height 1 gives half cover: the chance to hit someone behind it drops, and cover
		// downgrades a landed shot.
		Cell(x, z).SetHeight(1);
	}

	List<T> Events<T>() where T : RecEvent
	{
		// Only the turn's events; a grenade throw is kept in timerEvents instead and is read
		// there.
		return gm.gameRecording.CurrentTurn.events.OfType<T>().ToList();
	}

	static T Field<T>(object o, string name)
	{
		// GetField with these flags sees public and non-public instance fields of the runtime
		// type, but not private fields declared on a base class; an unknown name gives a null
		// FieldInfo and so a NullReferenceException.
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
	}

	// the label ("crit", "graze", "") of a recorded gunshot
	static string Label(RecEventGunshot shot)
	{
		// Read in two steps because the label sits on the shot's hit, not on the shot itself.
		return Field<string>(Field<RecEventTakeDamage>(shot, "hit"), "missType");
	}

	// a seed whose first three combat rolls pass the test (rolls are drawn in this order by Shot.doShot)
	static int SeedWhere(Func<float[], bool> rollsOk)
	{
		// Seeds are tried from 1 upward and the first whose three rolls pass is returned. Going by
		// the tests, roll 0 below 0.05 misses, roll 1 below 0.05 crits and roll 2 below 0.05
		// grazes, while all above 0.5 give a plain hit.
		for (int seed = 1; ; seed++)
		{
			MersenneTwister twin = new MersenneTwister(seed);
			float[] rolls = { twin.NextSingle(), twin.NextSingle(), twin.NextSingle() };
			if (rollsOk(rolls))
			{
				return seed;
			}
		}
	}

	// one tick of the pre-simulated turn for a character, as GameManager.runFrameTick runs it
	void Tick(Character c, int frame)
	{
		gm.currentRecordingFrame = frame;
		// currRoundTime follows the frame: frame 10 is 10 times recordingDeltaTime into the round,
		// which is the time acquire and fire times are compared with.
		gm.currRoundTime = frame * GameRecording.recordingDeltaTime;
		// Movement and decisions, then firing, then effects, in this order each frame.
		c.runFrameTick();
		c.shootGun();
		c.runStatusEffects();
	}

	[Fact]
	public void SoldierSpawnsWithHealthViewConeMoveBudgetAndItems()
	{
		World();
		// A level 30 Intelligence soldier with a medpack and a flashbang; his cone is checked as
		// outerViewCone plus 10.
		PlayerCharacter pc = Soldier("Smith", 2, 2, 0, "Prefab_SOPMOD", CharacterInfo.EnumeratedSpec.Intelligence, 30,
			"conGenericMedpack", "conGenericFlashGrenade");
		Frames(1);

		Assert.Equal(Character.alignment.player, pc.myAlignment);
		Assert.Equal(Statistics.HealthByRating(50), pc.maxHealth);
		Assert.Equal(pc.maxHealth, pc.health);
		Assert.Equal(pc.maxHealth, pc.visualHealth);
		Assert.Equal(SaveGame.outerViewCone + 10, pc.angleOfView);
		Assert.Equal(SaveGame.innerViewCone, pc.rigidVisionConeAngle);
		// The move budget is the speed 50 budget reduced for a carried weight of 9, compared to
		// three decimals.
		Assert.Equal(Statistics.validMovementDistance(50, Statistics.weightSpeedReducer(9)), pc.maxPathDistance, 3);
		Assert.Equal(50f, pc.maxVisionDistance);
		Assert.Equal("Prefab_SOPMOD", pc.myGun.name);
		Assert.Equal(EquipmentPiece.ConsumableType.Medpack, pc.itemOne.consumableType);
		Assert.Equal(Grenade.GrenadeBehavior.Flashbang, ((Grenade)pc.itemTwo).behavior);
		Assert.True(pc.HasConsumableOfType(EquipmentPiece.ConsumableType.Grenade));
		Assert.True(pc.isFinalTacticAvailable);
		// Place put him in his cell's occupants, and he is its only one.
		Assert.Equal(pc, Cell(2, 2).occupants.Single());
	}

	[Fact]
	public void SavedGunTakesCatalogueStatsAndItsAttachments()
	{
		World();
		// One saved gun under key 1 with three attachments in its list; GunSave is cleared next so
		// that the string just set is what LoadGunFromMetroDatabase reads.
		PlayerPrefs.SetString("GunDatabase", "{\"1\":\"Prefab_AR15_Base,Prefab_Mk17_Gold,Gold,0,0,0,0,0,-1,attGripVertical,-1,attSuppressor,-1,,-1,,-1,,-1,attGasPiston,\"}");
		MetroSaveDataGuns.GunSave = null;
		PlayerCharacter pc = Soldier("Smith", 2, 2, 0);

		pc.LoadGunFromMetroDatabase(1, false);

		Gun gun = pc.myGun;
		Assert.Equal(1, gun.gunIndex);
		Assert.Equal(10, gun.accuracy);
		Assert.Equal(140f, gun.power);
		Assert.Equal(60f, gun.range);
		Assert.Equal("attSuppressor", gun.attachments[0].name);
		Assert.Equal("attGripVertical", gun.attachments[2].name);
		Assert.Equal("attGasPiston", gun.attachments[6].name);
		// Each modified value is the catalogue value plus the attachment terms: accuracy 10 gives
		// 13, power 140 stays 140, weight 11 gives 15.
		Assert.Equal(10 + 2 + 1, gun.ModifiedAccuracy);
		Assert.Equal(140f - 5 + 5, gun.ModifiedPower);
		Assert.Equal(11f + 2 + 1 + 1, gun.ModifiedWeight);
		Assert.Equal(0.3f, gun.ModifiedTimeBetweenShots, 3);
		// Noise is Gun.baseNoise scaled by 1.2 less 0.5 and rounded, and the gun then plays the
		// suppressed sound.
		Assert.Equal(Mathf.RoundToInt((1.2f - 0.5f) * Gun.baseNoise), gun.ModifiedNoise);
		Assert.Equal("SuppressedShot", gun.GunSound);
		// His vision reach follows the loaded gun's range: 60 here, against 50 with the default
		// gun.
		Assert.Equal(60f, pc.maxVisionDistance);
	}

	[Fact]
	public void GearAddsItsHealthAndWeightToTheSoldier()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 2, 2, 0);
		pc.myLoadout.uniform = "Prefab_Uniform_SpecForcesRaidBDU";
		pc.myLoadout.vest = "Prefab_Vest_SPEAR";
		pc.myLoadout.helmet = "Prefab_Helmet_SpecForcesMICH2000";
		float bareBudget = pc.maxPathDistance;
		int uniformHealth = ((GameObject)Resources.Load("Equipment/Gear/Prefab_Uniform_SpecForcesRaidBDU")).GetComponent<TorsoWear>().health;

		pc.loadMyGear();

		Assert.Equal(Statistics.HealthByRating(50) + uniformHealth + 20 + 10, pc.maxHealth);
		Assert.Equal(pc.maxHealth, pc.health);
		// Weights 8, 5 and 2 sum to 15, and the move budget is recomputed for weight 15, so it
		// falls below the bare budget.
		Assert.Equal(8 + 5 + 2, pc.TotalWeight);
		Assert.True(pc.maxPathDistance < bareBudget);
		Assert.Equal(Statistics.validMovementDistance(50, Statistics.weightSpeedReducer(15)), pc.maxPathDistance, 3);

		// swapped gear trades the old pieces' health for the new
		int withSpear = pc.maxHealth;
		pc.myLoadout.uniform = "Prefab_Uniform_SAS";
		pc.myLoadout.vest = "Prefab_Vest_SAS_NoPatch";
		pc.myLoadout.helmet = "Prefab_Helmet_SealMICH2000_SAS_FlippedUp";
		pc.loadMyGear();
		pc.myLoadout.uniform = "Prefab_Uniform_SpecForcesRaidBDU";
		pc.myLoadout.vest = "Prefab_Vest_SPEAR";
		pc.myLoadout.helmet = "Prefab_Helmet_SpecForcesMICH2000";
		pc.loadMyGear();
		// Loading the SAS set and then the first set again must give the same totals: the old
		// pieces' health is taken back, not stacked.
		Assert.Equal(withSpear, pc.maxHealth);
		Assert.Equal(withSpear, pc.health);
	}

	[Fact]
	public void EnteringACellMovesTheSoldierAndLetsEnemiesSpotHim()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 1, 0);
		EnemyCharacter watcher = Enemy("Watcher", 5, 9, 180);
		EnemyCharacter blindSide = Enemy("Away", 9, 9, 0);
		StartTurn();

		// virtuaMan is moved first, and then onNewCell is told of the cell, which empties (5, 1)
		// and lets enemies notice him there.
		pc.virtuaMan.position = new Vector3(5, -0.5f, 2);
		pc.onNewCell(Cell(5, 2));

		Assert.Empty(Cell(5, 1).occupants);
		Assert.Equal(pc, Cell(5, 2).occupants.Single());
		// The watcher at (5, 9) faces 180, toward the soldier; the other at (9, 9) faces 0, away
		// from him, and does not notice.
		Assert.True(watcher.isAlerted);
		Assert.Equal(Cell(5, 2), watcher.knowledge.lastKnownCell(pc));
		Assert.False(blindSide.isAlerted);
	}

	[Fact]
	public void SoldierSeesInsideHisConeUpToWallsAndCouldTurnToWhatIsBehind()
	{
		World();
		for (int x = 3; x <= 7; x++)
		{
			// A wall row from (3, 6) to (7, 6) across his front.
			Wall(x, 6);
		}
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);

		pc.recalculateVisibleCells();

		Assert.True(pc.canSeeTargetCell(Cell(5, 5)));
		Assert.True(pc.canSeeTargetCell(Cell(6, 4)));
		// (5, 8) lies behind the wall row and (10, 2) straight to his side, outside the cone; (4,
		// 1), just behind him, still counts as seen.
		Assert.False(pc.canSeeTargetCell(Cell(5, 8)));
		Assert.False(pc.canSeeTargetCell(Cell(10, 2)));
		Assert.True(pc.canSeeTargetCell(Cell(4, 1)));
		// couldSeeTargetCellByTurning is true only for a cell he does not already see and that no
		// wall hides.
		Assert.True(pc.couldSeeTargetCellByTurning(Cell(10, 2)));
		Assert.False(pc.couldSeeTargetCellByTurning(Cell(5, 5)));
		Assert.False(pc.couldSeeTargetCellByTurning(Cell(5, 8)));

		pc.directionOfView = 90;
		pc.desiredDirectionOfView = 90;
		pc.recalculateVisibleCells();
		Assert.True(pc.canSeeTargetCell(Cell(10, 2)));
		Assert.False(pc.canSeeTargetCell(Cell(5, 5)));
	}

	[Fact]
	public void SoldierTargetsTheEnemyHeIsLikeliestToHit()
	{
		World();
		// Half cover at (4, 7) shields the terrorist at (4, 8) from the soldier at (4, 2); the one
		// at (6, 8) stands in the open.
		HalfCover(4, 7);
		PlayerCharacter pc = Soldier("Smith", 4, 2, 0);
		EnemyCharacter covered = Enemy("Covered", 4, 8, 180);
		EnemyCharacter open = Enemy("Open", 6, 8, 180);
		StartTurn();

		Assert.True(pc.findSomeoneToShoot());

		Assert.Equal(open, pc.personShootingAt);
		Assert.Equal(2, pc.numOpponentsCanSee);
		Assert.False(pc.isTargetInCover);
		Assert.True(pc.chanceToHit(open) > pc.chanceToHit(covered));
	}

	[Fact]
	public void AcquiringIsSlowerForAWiderTurnAndAShotTargetTurnsAfterAPause()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);
		EnemyCharacter ahead = Enemy("Ahead", 5, 7, 180);
		EnemyCharacter aside = Enemy("Aside", 10, 2, 0);
		StartTurn();

		pc.acquireTarget(ahead);
		float aheadTime = pc.acquireTime;
		Assert.Equal(ahead, pc.personShootingAt);
		// The first acquire time is reactionTime from his modified reaction with 5, 0 and the
		// weight 8 reducer, floored at minimumAcquireTime; the target at (10, 2) sits 90 degrees
		// to his side and must take longer.
		Assert.Equal(Mathf.Max(pc.minimumAcquireTime, Statistics.reactionTime(pc.ModifiedReaction(), 5, 0, Statistics.weightReactionReducer(8))), aheadTime, 4);
		pc.acquireTarget(aside);
		Assert.True(pc.acquireTime > aheadTime);

		// the terrorist shot at turns toward the shooter, after his reaction to the shot
		aside.shotAt(pc);
		Assert.True(aside.rotatingToFaceGuy);
		Assert.Equal(Cell(5, 2), aside.cellRotatingToFace);
		// (5, 2) lies due -x of (10, 2), which is 270 degrees.
		Assert.Equal(270f, aside.angleToFace, 3);
		Assert.Equal(Statistics.TimeToReactToShot(aside.ModifiedReaction()), aside.timeWaitingToStartRotating, 4);
	}

	[Fact]
	public void SoldierFiresOnceAcquiredThenAtTheGunsRate()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);
		EnemyCharacter e = Enemy("Tango", 5, 7, 0);
		// Health too large to die, so every shot over the 30 frames is recorded.
		e.maxHealth = e.health = 100000;
		StartTurn();

		List<int> shotFrames = new List<int>();
		for (int frame = 0; frame < 30; frame++)
		{
			int before = Events<RecEventGunshot>().Count;
			Tick(pc, frame);
			if (Events<RecEventGunshot>().Count > before)
			{
				shotFrames.Add(frame);
			}
		}

		Assert.True(pc.isShooting);
		// The first shot falls on the first frame whose time reaches acquireTime: frame n fires
		// when n times recordingDeltaTime is at least acquireTime and n - 1 times it is not.
		Assert.True(shotFrames[0] * GameRecording.recordingDeltaTime >= pc.acquireTime);
		Assert.True((shotFrames[0] - 1) * GameRecording.recordingDeltaTime < pc.acquireTime);
		// The gun's rate spaces the next shot 9 or 10 frames later.
		Assert.InRange(shotFrames[1] - shotFrames[0], 9, 10);
		Assert.Equal(shotFrames.Count, PostActionPopup.roundsUsed);
		// The target stands straight ahead, so shooting does not turn him.
		Assert.Equal(0f, pc.directionOfView, 3);
		// the terrorist heard the shots
		Assert.True(e.isAlerted);
	}

	void Duel(int seed, out PlayerCharacter pc, out EnemyCharacter e)
	{
		World(seed);
		pc = Soldier("Smith", 5, 2, 0);
		e = Enemy("Tango", 5, 7, 180);
		StartTurn();
	}

	[Fact]
	public void ShotMissesGrazesHitsOrCritsByTheRolls()
	{
		PlayerCharacter pc;
		EnemyCharacter e;
		// Plain hit damage at 5 cells: 100 scaled by damageMultiplierForDistance(40, 5) and
		// rounded up; both men start at 150 health.
		int hit = Mathf.CeilToInt(100 * Statistics.damageMultiplierForDistance(40, 5));

		Duel(SeedWhere(r => r[0] < 0.05f), out pc, out e);
		pc.myGun.fireAtTarget(e);
		// A miss leaves 150 and records a gunshot of 0 damage.
		Assert.Equal(150, e.health);
		Assert.Equal(0, Field<int>(Events<RecEventGunshot>().Single(), "damage"));

		Duel(SeedWhere(r => r[0] > 0.5f && r[2] < 0.05f), out pc, out e);
		pc.myGun.fireAtTarget(e);
		// A graze does a tenth of a hit, rounded up; a crit kills outright from 150 and counts as
		// his kill.
		Assert.Equal(150 - Mathf.CeilToInt(hit * 0.1f), e.health);
		Assert.Equal("graze", Label(Events<RecEventGunshot>().Single()));

		Duel(SeedWhere(r => r[0] > 0.5f && r[1] > 0.5f && r[2] > 0.5f), out pc, out e);
		pc.myGun.fireAtTarget(e);
		Assert.Equal(150 - hit, e.health);
		Assert.Equal("", Label(Events<RecEventGunshot>().Single()));

		Duel(SeedWhere(r => r[0] > 0.5f && r[1] < 0.05f && r[2] > 0.5f), out pc, out e);
		pc.myGun.fireAtTarget(e);
		Assert.True(e.isDead());
		Assert.Equal("crit", Label(Events<RecEventGunshot>().Single()));
		Assert.Equal(1, pc.numKills);
	}

	[Fact]
	public void BulletDamageFallsOffWithDistance()
	{
		// One seed whose rolls all exceed 0.9, a plain hit, is used for both worlds, so only the
		// distance differs.
		int openRolls = SeedWhere(r => r[0] > 0.9f && r[1] > 0.9f && r[2] > 0.9f);
		World(openRolls);
		PlayerCharacter pc = Soldier("Smith", 5, 1, 0);
		EnemyCharacter near = Enemy("Near", 5, 3, 180);
		StartTurn();
		pc.myGun.fireAtTarget(near);
		int nearDamage = 150 - near.health;

		World(openRolls);
		// The lists are cleared so the new soldier is recordingId 0 again and StartTurn sees only
		// these two.
		players.Clear();
		enemies.Clear();
		pc = Soldier("Smith", 5, 1, 0);
		EnemyCharacter far = Enemy("Far", 5, 11, 180);
		StartTurn();
		pc.myGun.fireAtTarget(far);
		int farDamage = 150 - far.health;

		// Damage is 100 scaled by the distance multiplier for 2 and for 10 cells, rounded up.
		Assert.Equal(Mathf.CeilToInt(100 * Statistics.damageMultiplierForDistance(40, 2)), nearDamage);
		Assert.Equal(Mathf.CeilToInt(100 * Statistics.damageMultiplierForDistance(40, 10)), farDamage);
		Assert.True(farDamage < nearDamage);
	}

	[Fact]
	public void ShotgunBlastSpreadsOverEveryoneInFrontNearestHardest()
	{
		World();
		// Pump shotgun with seed 1: one man 3 cells ahead, one farther off at (6, 9), and one
		// behind at (5, 0).
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0, "Prefab_M1014");
		EnemyCharacter near = Enemy("Near", 5, 5, 180);
		EnemyCharacter far = Enemy("Far", 6, 9, 180);
		EnemyCharacter behind = Enemy("Behind", 5, 0, 0);
		StartTurn();

		pc.myGun.fireAtTarget(near);

		Assert.True(near.isDead());
		Assert.True(far.health < 150 && !far.isDead());
		Assert.Equal(150, behind.health);
		// One gunshot event, at the chosen target and labelled crit; the pellets that hit the far
		// man show as a separate damage event.
		RecEventGunshot first = Events<RecEventGunshot>().Single();
		Assert.Equal(near, Field<Character>(first, "target"));
		Assert.Equal("crit", Label(first));
		Assert.Equal(far, Field<Character>(Events<RecEventTakeDamage>().Single(), "victim"));
		Assert.Equal(1, pc.numKills);
	}

	[Fact]
	public void AShotgunBlastPlaysThePumpAnimation()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0, "Prefab_M1014");
		StartTurn();
		// The state is set to TurnPlayback before the frame in which the pump flag is expected to
		// reach the animator.
		gm.state = GameManager.GameState.TurnPlayback;

		// as the played-back gunshot of a pump shotgun sets it
		pc.playShotgunPump = true;
		Frames(1);

		// The Animator keeps its bools in a non-public m_Bools dictionary, read here by name.
		Assert.True(Field<Dictionary<string, bool>>(pc.mecanimAnimator, "m_Bools")["shootShotgunPump"]);
	}

	[Fact]
	public void HitChanceIsBestInTheOpenLowerInHalfCoverAndNilUnseen()
	{
		World();
		HalfCover(7, 7);
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);
		EnemyCharacter open = Enemy("Open", 4, 8, 180);
		EnemyCharacter covered = Enemy("Covered", 7, 8, 180);
		EnemyCharacter unseen = Enemy("Unseen", 5, 0, 0);
		StartTurn();

		float openChance = pc.chanceToHit(open);
		float coverChance = pc.chanceToHit(covered);

		// The open target's chance is exactly 1 less ChanceShotMisses for the cell distance; half
		// cover at (7, 7) lowers the chance for (7, 8) without reaching 0, and the unseen man at
		// (5, 0) gets 0.
		Assert.Equal(1 - Statistics.ChanceShotMisses(GridCell.LinearDistanceBetweenCells(Cell(5, 2), Cell(4, 8)), 70), openChance, 4);
		Assert.True(coverChance > 0 && coverChance < openChance);
		Assert.Equal(0f, pc.chanceToHit(unseen));
	}

	[Fact]
	public void AccuracyCountsRatingGunMovementAndALeaderNearby()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0, "Prefab_SOPMOD");
		PlayerCharacter leader = Soldier("Boss", 11, 11, 0, "gunM4", CharacterInfo.EnumeratedSpec.FireteamLeader);
		StartTurn();

		int alone = pc.ModifiedAccuracy();
		// Rating 50 plus 5 plus 20 while standing still; moving drops the 20, and half speed gives
		// 10 of it back.
		Assert.Equal(50 + 5 + 20, alone);
		pc.isMoving = true;
		Assert.Equal(50 + 5, pc.ModifiedAccuracy());
		pc.isHalfSpeed = true;
		Assert.Equal(50 + 5 + 10, pc.ModifiedAccuracy());
		pc.isMoving = pc.isHalfSpeed = false;

		Place(leader, 5, 4, 0);
		// With the fireteam leader 2 cells off, the bonus is leadershipBonus(50, 2) rounded; at
		// (11, 11) he added none.
		Assert.Equal(alone + Mathf.RoundToInt(Statistics.leadershipBonus(50, 2)), pc.ModifiedAccuracy());
	}

	[Fact]
	public void KilledEnemyIsRecordedCreditedAndLeavesHisCell()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);
		PlayerCharacter mate = Soldier("Jones", 6, 2, 0);
		EnemyCharacter e = Enemy("Tango", 5, 7, 180);
		EnemyCharacter other = Enemy("Other", 8, 8, 180);
		StartTurn();

		// 40 damage from the mate takes 150 to 110 and flags the mate as an assist on enemy 0.
		e.takeDamage(40, Character.damageType.bullet, Vector3.zero, mate);
		Assert.Equal(110, e.health);
		Assert.Equal(40, e.totalDamageTaken);
		Assert.True(mate.enemyAssists[0]);

		// Overkill stops health at 0; the kill goes to pc, who had no assist, the cell is emptied
		// and the other terrorist is alerted.
		e.takeDamage(500, Character.damageType.bullet, Vector3.zero, pc);

		Assert.True(e.isDead());
		Assert.Equal(0, e.health);
		Assert.Empty(Cell(5, 7).occupants);
		Assert.Contains(e, gm.deadEnemies);
		Assert.True(pc.enemyKills[0]);
		Assert.False(pc.enemyAssists[0]);
		Assert.Equal(e, Field<Character>(Events<RecEventDeath>().Single(), "victim"));
		Assert.Equal(1, GameManager.enemiesKilledInTurn);
		Assert.True(other.isAlerted);

		// Killing the last live enemy ends all action and records one killcam.
		other.takeDamage(500, Character.damageType.bullet, Vector3.zero, pc);
		Assert.True(gm.allActionOver);
		Assert.Single(Events<RecEventKillcam>());
	}

	[Fact]
	public void MedpackBringsAFallenSoldierBackOntoHisCell()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0, slot0: "conGenericMedpack");
		EnemyCharacter e = Enemy("Tango", 5, 7, 180);
		StartTurn();
		pc.takeDamage(1000, Character.damageType.bullet, Vector3.zero, e);
		Assert.True(pc.isDead());
		Assert.Empty(Cell(5, 2).occupants);

		// Healing a dead soldier revives him: the medpack's 0.25 of max health is restored and he
		// is put back on his cell.
		pc.healDamage(Mathf.RoundToInt(pc.maxHealth * pc.itemOne.medpackStrength));

		Assert.False(pc.isDead());
		Assert.Equal(Mathf.RoundToInt(pc.maxHealth * 0.25f), pc.health);
		Assert.Equal(pc, Cell(5, 2).occupants.Single());
	}

	[Fact]
	public void FlashEffectsWeakenAndBlindForTheirSecondsThenWearOff()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);
		EnemyCharacter e = Enemy("Tango", 5, 7, 180);
		StartTurn();
		int cone = e.angleOfView;

		// Each -15 takes a 50 rating to 35; the fuzziness narrows the cone to 20, and the
		// blindness and friendly fire last half as long as the others.
		e.addStatusEffect(new AccuracyModifier(e, -15, 1f));
		e.addStatusEffect(new EvasionModifier(e, -15, 1f));
		e.addStatusEffect(new ReactionModifier(e, -15, 1f));
		e.addStatusEffect(new TemporaryFuzziness(e, 20, 20, 1f));
		e.addStatusEffect(new TemporaryBlindness(e, 0.5f));
		e.addStatusEffect(new TemporaryFriendlyFire(e, 0.5f));

		Assert.Equal(35, e.myInfo.accuracy.rating);
		Assert.Equal(35, e.myInfo.evasion.rating);
		Assert.Equal(35, e.myInfo.reaction.rating);
		Assert.Equal(20, e.angleOfView);
		Assert.True(e.isFlashed);
		Assert.True(e.isBlind());
		Assert.True(e.doingFriendlyFire());

		// 20 ticks end the 0.5 second effects but not the 1 second ones, which leaves 4; no shot
		// is fired while he is blind.
		for (int frame = 0; frame < 20; frame++)
		{
			Tick(e, frame);
		}
		Assert.Empty(Events<RecEventGunshot>());
		Assert.False(e.isBlind());
		Assert.False(e.doingFriendlyFire());
		Assert.Equal(35, e.myInfo.accuracy.rating);
		Assert.Equal(4, e.statusEffects.Count);

		// 20 more runs end the rest and restore the ratings, the cone and the flashed flag; one
		// confusion event, with confused false, has been recorded.
		for (int frame = 20; frame < 40; frame++)
		{
			e.runStatusEffects();
		}
		Assert.Empty(e.statusEffects);
		Assert.Equal(50, e.myInfo.accuracy.rating);
		Assert.Equal(50, e.myInfo.evasion.rating);
		Assert.Equal(50, e.myInfo.reaction.rating);
		Assert.Equal(cone, e.angleOfView);
		Assert.False(e.isFlashed);
		Assert.False(Field<bool>(Events<RecEventBecomeConfused>().Single(), "confused"));
	}

	[Fact]
	public void FragGrenadeHurtsThoseInItsRadiusWithAClearLine()
	{
		World();
		Wall(7, 6);
		Wall(7, 7);
		Wall(7, 8);
		// A Direct Action thrower at (1, 0) aims at (5, 7); walls on x 7 from z 6 to 8 stand
		// between the blast and (9, 7).
		PlayerCharacter pc = Soldier("Smith", 1, 0, 0, "gunM4", CharacterInfo.EnumeratedSpec.DirectAction, 1, "conGenericFragGrenade");
		EnemyCharacter inner = Enemy("Inner", 5, 8, 180);
		EnemyCharacter outer = Enemy("Outer", 5, 11, 180);
		EnemyCharacter sheltered = Enemy("Sheltered", 9, 7, 180);
		EnemyCharacter away = Enemy("Away", 11, 1, 180);
		StartTurn();
		Grenade frag = (Grenade)pc.itemOne;
		GrenadeThrow toss = new GrenadeThrow(pc, frag, Cell(5, 7));

		toss.start();
		// 61 ticks of round time give the grenade time to fly and go off.
		for (int frame = 0; frame <= 60; frame++)
		{
			gm.currRoundTime = frame * GameRecording.recordingDeltaTime;
			toss.tick();
		}

		Assert.True(toss.exploded);
		Assert.Null(pc.itemOne);
		// One cell from the blast takes about three times outerBaseDamage and four cells about
		// once, both within 20 percent either way; those behind the wall, out of reach, or the
		// thrower take none.
		Assert.InRange(150 - inner.health, Mathf.RoundToInt(frag.outerBaseDamage * 3 * 0.8f), Mathf.RoundToInt(frag.outerBaseDamage * 3 * 1.2f));
		Assert.InRange(150 - outer.health, Mathf.RoundToInt(frag.outerBaseDamage * 0.8f), Mathf.RoundToInt(frag.outerBaseDamage * 1.2f));
		Assert.Equal(150, sheltered.health);
		Assert.Equal(150, away.health);
		Assert.Equal(150, pc.health);
		Assert.Single(gm.gameRecording.CurrentTurn.timerEvents.OfType<RecEventThrowGrenade>());
	}

	[Fact]
	public void MedpackHealsAndEnergyDrinkBoostsForTwoRounds()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0, slot0: "conGenericMedpack", slot1: "conSickNastyEnergyDrink");
		StartTurn();
		pc.health = 20;
		float budget = pc.maxPathDistance;

		// currItemSlot 0 selects itemOne; one tick uses the medpack, heals round(maxHealth times
		// strength), and moves it from itemOne to backupOne.
		pc.currItemSlot = 0;
		EquipmentPiece medpack = pc.SelectedItem;
		new UseItemAI(pc, medpack, null).nextFrameTick();
		Assert.Equal(20 + Mathf.RoundToInt(pc.maxHealth * medpack.medpackStrength), pc.health);
		Assert.Null(pc.itemOne);
		Assert.Equal(medpack, pc.backupOne);

		// currItemSlot 2 selects the drink given as slot1.
		pc.currItemSlot = 2;
		EquipmentPiece drink = pc.SelectedItem;
		Assert.Equal(EquipmentPiece.ConsumableType.EnergyDrink, drink.consumableType);
		new UseItemAI(pc, drink, null).nextFrameTick();
		Assert.True(pc.maxPathDistance > budget);
		// The drink's boost outlasts one end of turn and is gone after the second, with speed back
		// at 50.
		pc.statusEffectsEndTurn();
		Assert.True(pc.maxPathDistance > budget);
		pc.statusEffectsEndTurn();
		Assert.Equal(budget, pc.maxPathDistance, 4);
		Assert.Equal(50, pc.myInfo.speed.rating);
		Assert.Empty(pc.statusEffects);
	}

	void PlanningKit()
	{
		GameObject cam = new GameObject("GameCamera", typeof(Camera));
		// The camera holder stays inactive; the pool holder is made active only after its pools
		// are filled, so the AllowedCell pool is in place when PoolManager starts.
		cam.SetActive(false);
		gm.gameCamera = cam.AddComponent<GameCamera>();
		gm.stabilizeIcon = new GameObject("Stabilize", typeof(OverlayElement), typeof(UISprite)).GetComponent<OverlayElement>();
		gm.targetIcon = new GameObject("Target", typeof(OverlayElement), typeof(UISprite)).GetComponent<OverlayElement>();
		GameObject marker = new GameObject("AllowedCell", typeof(PooledObject));
		marker.SetActive(false);
		GameObject poolHolder = new GameObject("Pools");
		poolHolder.SetActive(false);
		PoolManager pools = poolHolder.AddComponent<PoolManager>();
		PoolManager.Pool pool = new PoolManager.Pool();
		pool.name = "AllowedCell";
		pool.prefab = marker.GetComponent<PooledObject>();
		pools.pools = new PoolManager.Pool[] { pool };
		poolHolder.SetActive(true);
	}

	void RoomOver(int x0, int z0, int x1, int z1)
	{
		Room room = new GameObject("Room").AddComponent<Room>();
		// One room spanning the two corner cells, replacing allRooms.
		room.bottomLeftCellVec = new Vector2[] { new Vector2(x0, z0) };
		room.upperRightCellVec = new Vector2[] { new Vector2(x1, z1) };
		Room.allRooms = new Room[] { room };
	}

	[Fact]
	public void MedicChoosesAFallenMateWithinReachAndGoesToHim()
	{
		World();
		RoomOver(0, 0, 11, 11);
		PlayerCharacter medic = Soldier("Doc", 2, 2, 0, "gunM4", CharacterInfo.EnumeratedSpec.Medic, 1, "conGenericMedpack");
		PlayerCharacter near = Soldier("Near", 2, 5, 0);
		PlayerCharacter far = Soldier("Far", 11, 11, 0);
		PlayerCharacter standing = Soldier("Standing", 3, 2, 0);
		EnemyCharacter e = Enemy("Tango", 11, 0, 0);
		StartTurn();
		PlanningKit();
		near.takeDamage(1000, Character.damageType.bullet, Vector3.zero, e);
		far.takeDamage(1000, Character.damageType.bullet, Vector3.zero, e);
		// The man at (11, 11) is beyond the medic's move reach and the one at (3, 2) is alive, so
		// only the man at (2, 5) is offered.
		Assert.True(medic.maxPathDistance < GridCell.LinearDistanceBetweenCells(Cell(2, 2), Cell(11, 11)));

		UseStabilize tactic = new UseStabilize(medic);
		tactic.useSpecial.findAllowedReviveCells();

		Assert.Equal(new List<Character> { near }, tactic.useSpecial.allowedMans);
		Assert.Equal(near, tactic.useSpecial.targetCharacter);
		Assert.True(tactic.useSpecial.legalToConfirm());

		// Confirming claims the medic's cell and the fallen man's cell and gives the medic a move
		// AI.
		tactic.useSpecial.choiceConfirmed();
		Assert.True(Cell(2, 2).isClaimed());
		Assert.True(Cell(2, 5).isClaimed());
		Assert.IsType<TacticMoveAI>(medic.myAI);
	}

	[Fact]
	public void ABreacherConfirmsStabilizeOnHimselfAndSlotZeroSelectsItemOne()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 2, 2, 0, "gunM4", CharacterInfo.EnumeratedSpec.Breacher, 1, "conGenericMedpack", "conSickNastyEnergyDrink");
		StartTurn();
		PlanningKit();
		pc.currItemSlot = 0;
		EquipmentPiece drink = pc.itemTwo;

		// With slot 0 current, selecting the drink puts it in itemOne.
		pc.SelectedItem = drink;
		Assert.Equal(drink, pc.SelectedItem);
		Assert.Equal(drink, pc.itemOne);

		UseStabilize tactic = new UseStabilize(pc);
		// With no fallen mate, stabilize on himself is legal and is carried out by the item AI.
		Assert.True(tactic.useSpecial.legalToConfirm());
		tactic.useSpecial.choiceConfirmed();
		Assert.True(Cell(2, 2).isClaimed());
		Assert.IsType<UseItemAI>(pc.myAI);
	}

	[Fact]
	public void SurpriseTakesTheFirstVisibleLiveEnemyAndConfirmsOnHim()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 2, 2, 0);
		EnemyCharacter dead = Enemy("Dead", 4, 8, 180);
		EnemyCharacter hidden = Enemy("Hidden", 5, 8, 180);
		EnemyCharacter seen = Enemy("Seen", 6, 8, 180);
		StartTurn();
		PlanningKit();
		dead.takeDamage(1000, Character.damageType.bullet, Vector3.zero, pc);
		hidden.isHidden = true;

		SurpriseTactic tactic = new SurpriseTactic(pc);
		// Nothing is chosen yet, so confirming is not legal; the default pick skips the dead and
		// the hidden terrorist and takes the one at (6, 8).
		Assert.False(tactic.chooseSurprise.legalToConfirm());
		tactic.chooseSurprise.findDefaultGuyToSnipe();

		Assert.Equal(seen, tactic.chooseSurprise.targetCharacter);
		tactic.chooseSurprise.choiceConfirmed();
		Assert.True(Cell(2, 2).isClaimed());
		Assert.IsType<SurpriseShotAI>(pc.myAI);
	}

	[Fact]
	public void ThrowAndGoPicksACellThenMovesAndUndoesBackToTheThrow()
	{
		World();
		RoomOver(0, 0, 11, 11);
		PlayerCharacter pc = Soldier("Smith", 2, 2, 0, "gunM4", CharacterInfo.EnumeratedSpec.Breacher, 1, "conGenericFlashGrenade");
		StartTurn();
		PlanningKit();
		pc.currItemSlot = 1;
		GameObject overlay = new GameObject("Overlay");
		// The overlay stays inactive, and only its undo button is given.
		overlay.SetActive(false);
		NGUI_TacOverlay.tacOverlay = overlay.AddComponent<NGUI_TacOverlay>();
		NGUI_TacOverlay.tacOverlay.undoButton = new GameObject("Undo");

		// 6 seconds for the throw and the move; the move's part is 3.
		ChooseThrowAndGo choice = new ChooseThrowAndGo(pc, 6f);
		choice.initialize();

		Assert.True(choice.chooseThrow.isFlash);
		Assert.Equal(3f, choice.choosePath.timeToMove);
		Assert.False(choice.legalToConfirm());
		choice.chooseThrow.cellToThrowTo = Cell(2, 6);
		Assert.True(choice.legalToConfirm());

		// After switching, the path's tick marks start at 2 seconds; undo goes back to the throw
		// choice and forgets the chosen cell.
		choice.switchToMoveChoice();
		Assert.True(choice.choosingForMove);
		Assert.Equal(2f, choice.choosePath.waypointPath.tickMarkStartTime);

		choice.undo();
		Assert.False(choice.choosingForMove);
		Assert.Null(choice.chooseThrow.cellToThrowTo);
	}

	[Fact]
	public void FirstShotBeatsATargetWhoAcquiredFirst()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);
		EnemyCharacter e = Enemy("Tango", 5, 7, 180);
		// Reaction 10 against 100, so his ordinary shot would come after the terrorist's; the
		// first shot he readied must still fire first.
		pc.myInfo.reaction.rating = 10;
		e.myInfo.reaction.rating = 100;
		e.maxHealth = e.health = 100000;
		StartTurn();
		pc.startFirstShot();
		e.acquireTarget(pc);
		float hisShot = e.timeAcquired + e.acquireTime;
		// reactionTime for his 10 rating, built as in the acquire test, lands later than the
		// terrorist's acquired time plus his acquire time.
		Assert.True(Statistics.reactionTime(10, 5, 0, Statistics.weightReactionReducer(8)) > hisShot);

		int firstFrame = -1;
		for (int frame = 0; frame < 30 && firstFrame < 0; frame++)
		{
			Tick(pc, frame);
			if (Events<RecEventGunshot>().Count > 0)
			{
				firstFrame = frame;
			}
		}

		Assert.True(pc.hasFirstShotted(e));
		Assert.True(firstFrame * GameRecording.recordingDeltaTime < hisShot);
	}

	[Fact]
	public void CoverTurnsCritsIntoHitsOrMissesAndFullCoverIntoMisses()
	{
		PlayerCharacter pc;
		EnemyCharacter e;
		int hit = Mathf.CeilToInt(100 * Statistics.damageMultiplierForDistance(40, 5));

		// seen only round his cover: a soldier who is no weapons sergeant never lands it
		Duel(SeedWhere(r => r[0] > 0.5f && r[1] < 0.05f && r[2] > 0.5f), out pc, out e);
		// Even crit rolls do nothing when the target is only seen round his cover and the shooter
		// is no weapons sergeant.
		pc.isTargetInCover = true;
		pc.myGun.fireAtTarget(e);
		Assert.Equal(150, e.health);

		// behind half cover a shot that beats his evasion hits (or grazes), one that does not misses
		Duel(SeedWhere(r => r[0] > 0.5f && r[1] < 0.05f && r[2] < 0.05f), out pc, out e);
		// Half cover at (5, 6) between them: crit rolls land only as a plain hit, and plain hit
		// rolls miss unless the target is moving.
		HalfCover(5, 6);
		pc.myGun.fireAtTarget(e);
		Assert.Equal(150 - hit, e.health);

		Duel(SeedWhere(r => r[0] > 0.5f && r[1] > 0.5f && r[2] > 0.5f), out pc, out e);
		HalfCover(5, 6);
		pc.myGun.fireAtTarget(e);
		Assert.Equal(150, e.health);

		// a moving target has no cover
		Duel(SeedWhere(r => r[0] > 0.5f && r[1] > 0.5f && r[2] > 0.5f), out pc, out e);
		HalfCover(5, 6);
		e.isMoving = true;
		pc.myGun.fireAtTarget(e);
		Assert.Equal(150 - hit, e.health);
	}

	[Fact]
	public void CritsKillPointBlankSpareTheImmuneAndSpawnPointsRemapOutcomes()
	{
		int critRolls = SeedWhere(r => r[0] > 0.5f && r[1] < 0.05f && r[2] > 0.5f);
		PlayerCharacter pc;
		EnemyCharacter e;

		World(critRolls);
		pc = Soldier("Smith", 5, 2, 0);
		e = Enemy("Armoured", 5, 4, 180);
		// 1000 health at 2 cells; the crit still deals all 1000, recorded as the shot's damage.
		e.maxHealth = e.health = 1000;
		StartTurn();
		pc.myGun.fireAtTarget(e);
		Assert.True(e.isDead());
		Assert.Equal(1000, Field<int>(Events<RecEventGunshot>().Single(), "damage"));

		Duel(critRolls, out pc, out e);
		// Crit rolls on an immune target deal a plain hit.
		e.immuneToCrits = true;
		pc.myGun.fireAtTarget(e);
		Assert.Equal(150 - Mathf.CeilToInt(100 * Statistics.damageMultiplierForDistance(40, 5)), e.health);

		// a marksman's crits are softened on the easiest difficulty
		World(SeedWhere(r => r[0] > 0.5f && r[1] < 0.01f && r[2] > 0.5f));
		pc = Soldier("Smith", 5, 2, 0);
		e = Enemy("Marksman", 5, 5, 180);
		e.isMarksman = true;
		pc.maxHealth = pc.health = 1000;
		StartTurn();
		GameManager.difficulty = 1;
		e.myGun.fireAtTarget(pc);
		// At 3 cells the marksman's crit is the plain hit times 5, times 0.4 on difficulty 1,
		// rounded up.
		Assert.Equal(1000 - Mathf.CeilToInt(100 * Statistics.damageMultiplierForDistance(40, 3) * 5 * 0.4f), pc.health);

		// the spawn point can make a terrorist's misses land
		Duel(SeedWhere(r => r[0] < 0.05f), out pc, out e);
		// With misses treated as hits, a miss roll deals plain hit damage.
		e.missesTreatedAs = Character.shotHitType.hit;
		e.myGun.fireAtTarget(pc);
		Assert.Equal(150 - Mathf.CeilToInt(100 * Statistics.damageMultiplierForDistance(40, 5)), pc.health);
	}

	[Fact]
	public void AnAccurateShotgunnerPutsMorePelletsIntoHisNearestTarget()
	{
		int[] damage = new int[2];
		// Same seed and range, accuracy 50 and then 150, against a target too tough to die.
		int[] accuracy = { 50, 150 };
		for (int i = 0; i < 2; i++)
		{
			World();
			players.Clear();
			enemies.Clear();
			PlayerCharacter pc = Soldier("Smith", 5, 2, 0, "Prefab_M1014");
			pc.myInfo.accuracy.rating = accuracy[i];
			EnemyCharacter e = Enemy("Tank", 5, 5, 180);
			e.maxHealth = e.health = 100000;
			StartTurn();
			pc.myGun.fireAtTarget(e);
			damage[i] = 100000 - e.health;
		}

		Assert.True(damage[1] > damage[0]);
	}

	[Fact]
	public void HitChanceRewardsBackShotsAndLetsASeniorSergeantTryCoveredTargets()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);
		PlayerCharacter sergeant = Soldier("Sarge", 9, 2, 180, "gunM4", CharacterInfo.EnumeratedSpec.WeaponsSergeant, 25);
		PlayerCharacter rookie = Soldier("Rookie", 1, 2, 180);
		EnemyCharacter e = Enemy("Tango", 5, 7, 180);
		StartTurn();

		// The terrorist faces the soldier at 180; turned away at 0, he is easier to hit.
		float facing = pc.chanceToHit(e);
		e.directionOfView = 0;
		Assert.True(pc.chanceToHit(e) > facing);

		// The sergeant at (9, 2) faces 180 and cannot see the target, yet his chance is above 0;
		// the rookie at (1, 2), also facing away, gets 0.
		Assert.False(sergeant.canSeeTargetCell(e.MyGridCell));
		Assert.True(sergeant.chanceToHit(e) > 0);
		Assert.Equal(0f, rookie.chanceToHit(e));
	}

	[Fact]
	public void DamageTakenHonoursInvincibilityTheMinimumAndTheVeteranMedic()
	{
		World();
		PlayerCharacter medic = Soldier("Doc", 5, 2, 0, "gunM4", CharacterInfo.EnumeratedSpec.Medic, 15);
		PlayerCharacter mate = Soldier("Jones", 6, 2, 0);
		EnemyCharacter e = Enemy("Tango", 5, 7, 180);
		StartTurn();

		medic.takeDamage(0, Character.damageType.bullet, Vector3.zero, e);
		// A 0 damage hit still takes 1, 150 to 149.
		Assert.Equal(149, medic.health);

		medic.health = 30;
		medic.takeDamage(20, Character.damageType.bullet, Vector3.zero, e);
		// The level 15 medic takes 18 of the 20: 30 to 12.
		Assert.Equal(12, medic.health);

		// With invincibleMans set, the mate takes nothing.
		gm.invincibleMans = true;
		mate.takeDamage(500, Character.damageType.bullet, Vector3.zero, e);
		Assert.Equal(150, mate.health);
		gm.invincibleMans = false;

		// a fallen soldier is dropped as a target, the mission goes on while someone stands
		e.personShootingAt = mate;
		mate.takeDamage(500, Character.damageType.bullet, Vector3.zero, e);
		Assert.True(mate.isDead());
		Assert.Null(e.personShootingAt);
		// The medic still stands, so the mission goes on and no killcam is recorded.
		Assert.False(gm.allActionOver);
		Assert.Empty(Events<RecEventKillcam>());
	}

	[Fact]
	public void DirectActionKillsCountOnceTowardEachRating()
	{
		World();
		PlayerCharacter pc = Soldier("Rambo", 5, 2, 0, "gunM4", CharacterInfo.EnumeratedSpec.DirectAction, 10);
		Soldier("Mate", 6, 2, 0);
		StartTurn();
		pc.numKills = 4;

		// Four kills add 4 to each rating once; accuracy's middle term is 0 with gunM4, against 5
		// for the SOPMOD earlier.
		Assert.Equal(50 + 4, pc.ModifiedSpecial());
		Assert.Equal(50 + 4, pc.ModifiedSpeed());
		Assert.Equal(50 + 4, pc.ModifiedEvasion());
		Assert.Equal(50 + 4, pc.ModifiedReaction());
		Assert.Equal(50 + 0 + 20 + 4, pc.ModifiedAccuracy());
	}

	[Fact]
	public void OverlappingEffectsLastUntilTheLastOneEndsAndAConfusedTerroristTurnsOnHisOwn()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 1, 1, 180);
		EnemyCharacter e = Enemy("Tango", 5, 2, 0);
		EnemyCharacter buddy = Enemy("Buddy", 5, 7, 0);
		StartTurn();
		// His cone is narrowed to 15 first, and the fuzziness effects leave it at 15.
		e.angleOfView = 15;

		e.addStatusEffect(new TemporaryBlindness(e, 0.2f));
		e.addStatusEffect(new TemporaryBlindness(e, 1f));
		e.addStatusEffect(new TemporaryFuzziness(e, 20, 30, 0.2f));
		e.addStatusEffect(new TemporaryFuzziness(e, 20, 30, 1f));
		Assert.Equal(15, e.angleOfView);
		// After 10 runs the longer blindness and fuzziness still hold; after 35 both have ended,
		// with a single confusion event recorded.
		for (int frame = 0; frame < 10; frame++)
		{
			e.runStatusEffects();
		}
		Assert.True(e.isBlind());
		Assert.True(e.isFlashed);
		for (int frame = 10; frame < 35; frame++)
		{
			e.runStatusEffects();
		}
		Assert.False(e.isBlind());
		Assert.False(e.isFlashed);
		Assert.Equal(15, e.angleOfView);
		Assert.Single(Events<RecEventBecomeConfused>());

		// Friendly fire makes his own comrade at (5, 7) his target.
		e.addStatusEffect(new TemporaryFriendlyFire(e, 2f));
		Assert.True(e.findSomeoneToShoot());
		Assert.Equal(buddy, e.personShootingAt);
	}

	[Fact]
	public void TerroristHearsShotsSpotsCloseSoldiersAndAMarksmanOnlyWhatHeSees()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 2, 0);
		EnemyCharacter e = Enemy("Tango", 5, 8, 0);
		EnemyCharacter marksman = Enemy("Marksman", 9, 9, 0);
		marksman.isMarksman = true;
		StartTurn();

		// A sound of 12 from the soldier's cell turns the terrorist at (5, 8), who faces away, to
		// 180, toward him, but he cannot shoot before he has turned.
		gm.propogateSound(pc.MyGridCell, 12);
		Assert.True(e.isAlerted);
		Assert.True(e.rotatingToFaceGuy);
		Assert.Equal(180f, e.angleToFace, 3);
		Assert.False(e.findSomeoneToShoot());

		// Moved next to him at (5, 7), the soldier is taken as a target though behind him; a
		// marksman at (9, 9) does not take a soldier right behind him.
		Place(pc, 5, 7, 0);
		Assert.True(e.findSomeoneToShoot());
		Assert.Equal(pc, e.personShootingAt);

		Place(pc, 9, 8, 0);
		Assert.False(marksman.findSomeoneToShoot());
	}

	[Fact]
	public void ConfusedSoldierTurnsOnTheMateNextToHimThoughHeCannotSeeHim()
	{
		World();
		PlayerCharacter pc = Soldier("Smith", 5, 5, 0);
		PlayerCharacter mate = Soldier("Jones", 4, 4, 0);
		StartTurn();
		// Leaning toward (6, 5), his view no longer covers the mate at (4, 4).
		pc.startLeaning(Cell(6, 5));
		pc.recalculateVisibleCells();
		Assert.False(pc.canSeeTargetCell(mate.MyGridCell));

		pc.addStatusEffect(new TemporaryFriendlyFire(pc, 2f));

		// Confused, he still takes the adjacent mate he cannot see.
		Assert.True(pc.findSomeoneToShoot());
		Assert.Equal(mate, pc.personShootingAt);
	}

	[Fact]
	public void TerroristKilledByAConfusedComradeIsAnEnemyDeath()
	{
		World();
		EnemyCharacter e = Enemy("Tango", 5, 2, 0);
		EnemyCharacter buddy = Enemy("Buddy", 5, 7, 0);
		EnemyCharacter other = Enemy("Other", 6, 7, 0);
		StartTurn();
		Assert.False(other.isAlerted);

		// A terrorist shot dead by a comrade counts as a killed enemy and alerts the one beside
		// him.
		buddy.takeDamage(500, Character.damageType.bullet, Vector3.zero, e);

		Assert.True(buddy.isDead());
		Assert.Equal(1, GameManager.enemiesKilledInTurn);
		Assert.True(other.isAlerted);
	}
}
