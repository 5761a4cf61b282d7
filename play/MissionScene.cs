// The start's builder of a mission scene: one small level that every mission level name loads (the tutorial's in
// tutorial mode), with the objects that the mission's code looks up or dereferences. Inactive templates stand for
// the prefabs that the code instantiates.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Build does all the work through two makers: Root creates an inactive top-level object and
/// records it in roots, and Child creates a named child under a transform, optionally with one
/// component. The other helpers each build one part and hand back the objects that Build stores in
/// its managers' fields.
/// </summary>
public static class MissionScene
{
	// The level, in grid cells: a walled room (x 1..25, z 1..32) with half cover, entered by door A on its east wall
	// from a hallway, or by door B on its south wall from a corridor. Outside the room and the hallways: walls.
	const int Wide = 28, Long = 33;
	/// <summary>
	/// Door cells by index: 0 is door A on the east wall x = 25, and 1 is door B on the south wall
	/// z = 1. The same index picks squadCells, squadFacing, the insertion point and its EntryA or
	/// EntryB object.
	/// </summary>
	static readonly Vector2[] doors = { new Vector2(25, 11), new Vector2(12, 1) };
	/// <summary>
	/// Four squad spawn cells per door, in door order, all outside the room. Door A's lie in the
	/// east hallway (x 26..27, z 9..13) and door B's in the corridor row z = 0 (x 9..15), so Grid
	/// marks each of them passable.
	/// </summary>
	static readonly Vector2[][] squadCells =
	{
		new[] { new Vector2(26, 11), new Vector2(26, 12), new Vector2(26, 10), new Vector2(27, 11) },
		new[] { new Vector2(12, 0), new Vector2(11, 0), new Vector2(13, 0), new Vector2(10, 0) }
	};
	/// <summary>
	/// The initialOrientation given to all four spawn points of a door, door A's first.
	/// </summary>
	static readonly float[] squadFacing = { 270, 0 };
	/// <summary>
	/// Cells inside the room that Grid turns impassable with height 1, below the walls' 1.5.
	/// </summary>
	static readonly Vector2[] cover = { new Vector2(6, 8), new Vector2(7, 8), new Vector2(8, 8), new Vector2(14, 24), new Vector2(15, 24), new Vector2(16, 24), new Vector2(20, 15), new Vector2(20, 16) };
	// the enemies (x, facing, z): the first three on easy, six on the standard layout, all on hard and very hard
	static readonly Vector3[] enemies = { new Vector3(5, 180, 5), new Vector3(8, 90, 20), new Vector3(12, 90, 10), new Vector3(15, 0, 8), new Vector3(18, 270, 20), new Vector3(20, 180, 26), new Vector3(4, 90, 28), new Vector3(10, 180, 30), new Vector3(23, 270, 29) };
	/// <summary>
	/// Both bomb spots are also cover cells; with numBombsToSpawn = 2 and two spots, each spot gets
	/// a spawn point.
	/// </summary>
	static readonly Vector2[] bombSpots = { new Vector2(7, 8), new Vector2(20, 16) };

	/// <summary>
	/// Top-level objects made by the Build that is running, in order of creation, with Prefabs at
	/// index 0. Root adds to this list, so Root works only once Build has set it.
	/// </summary>
	static List<GameObject> roots;

	/// <summary>
	/// Order matters here. Every object is created and wired while its root is inactive, the fields
	/// left unset are then filled, and only after that are the roots activated, so components wake
	/// with all their fields set. With tutorial true, one more root, Tutorial, is added last.
	/// </summary>
	public static void Build(bool tutorial)
	{
		// A fresh list, so the activation loop below touches only the objects of this build.
		roots = new List<GameObject>();

		// Created first so it sits at roots[0], which the activation loop skips; everything under
		// it (soldier, terrorist, bomb, effects, pool and overlay templates) stays inactive.
		Transform prefabs = Root("Prefabs").transform;
		GameObject level = Root("Level");
		GameObject gm = Root("GameManager");
		GameObject ui = Root("TacOverlay");
		GameObject pivot = Root("CameraPivot");
		GameObject pool = Root("PoolManager");

		GridManager grid = level.AddComponent<GridManager>();
		grid.grids = new[] { Grid(level.transform) };
		grid.fogOfWar = Child<FogOfWar>(level.transform, "FogOfWar");
		grid.fogOfWar.gameObject.AddComponent<MeshRenderer>();
		LevelManager lm = level.AddComponent<LevelManager>();
		Room room = Child<Room>(level.transform, "Room");
		// The room's bounds include its walls, one cell wider on each side than the passable
		// interior Grid builds (x 2..24, z 2..31).
		room.bottomLeftCellVec = new[] { new Vector2(1, 1) };
		room.upperRightCellVec = new[] { new Vector2(25, 32) };
		// The static array itself, not a copy, so the room, Grid and InsertionPoint all read the
		// same two door cells.
		room.doorVecs = doors;
		room.roomOverheadPrefab = Child<MeshRenderer>(prefabs, "RoomOverhead");
		lm.room = room;
		// On door A's row, z = 11, five cells in from its wall at x = 25.
		lm.initialCameraPosition = new Vector3(20, 0, 11);
		// the level's props: its ambient loop, a sign with a scrolling texture, a railing by door A that shots hit
		Child<AmbientSound>(level.transform, "Ambience").sfxName = "AmbienceKabul";
		Child<ScrollingUVs>(level.transform, "ScrollingSign").gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material("");
		BoxCollider railing = Child<EnvironmentObject>(level.transform, "Railing").gameObject.AddComponent<BoxCollider>();
		railing.gameObject.layer = LayerMasks.environmentLayer;
		// With size 1.5 x 3 x 0.2, the collider spans x 23.5..25, y -1..2 and z 12.9..13.1: a thin
		// bar just inside the east wall, two rows north of door A.
		railing.center = new Vector3(24.25f, 0.5f, 13);
		railing.size = new Vector3(1.5f, 3, 0.2f);
		BoxCollider floor = Child<BoxCollider>(level.transform, "Floor");
		floor.gameObject.layer = LayerMasks.passableGridLayer;
		// Centred so the box lies under every cell. With Wide 28 and Long 33 the centre is (13.5,
		// -1, 16), so the box spans x -0.5..27.5 and z -0.5..32.5, with its top at y -0.5, the
		// height given to every spawn point.
		floor.center = new Vector3(Wide / 2f - 0.5f, -1f, Long / 2f - 0.5f);
		floor.size = new Vector3(Wide, 1, Long);

		GameManager game = gm.AddComponent<GameManager>();
		gm.AddComponent<GameRecording>();
		DoorEntryManager doorEntry = Child<DoorEntryManager>(ui.transform, "DoorEntry");
		// One insertion point per door, at the same index as in doors.
		lm.insertionPoints = new GameManager.InsertionPoint[doors.Length];
		for (int d = 0; d < doors.Length; d++)
		{
			lm.insertionPoints[d] = InsertionPoint(level.transform, d, doorEntry.gameObject);
		}

		PlayerCharacter soldier = Soldier(prefabs);
		EnemyCharacter terrorist = Terrorist(prefabs);
		List<EnemySpawnPoint> spawns = new List<EnemySpawnPoint>();
		// Each entry is read as (x, facing, z): e.y goes to initialOrientation and e.z becomes the
		// world z. All spawn points share the one terrorist template.
		foreach (Vector3 e in enemies)
		{
			EnemySpawnPoint spawn = Child<EnemySpawnPoint>(level.transform, "EnemySpawn");
			spawn.transform.position = new Vector3(e.x, -0.5f, e.z);
			spawn.initialOrientation = e.y;
			spawn.prefab = terrorist;
			spawns.Add(spawn);
		}
		// GetRange makes new lists of the first 3 and first 6 spawn points. The lists hold the
		// same EnemySpawnPoint objects, so easy is a subset of standard, which is a subset of
		// hard.
		lm.enemyLayoutsEasy = Layouts(spawns.GetRange(0, 3));
		lm.enemyLayouts = Layouts(spawns.GetRange(0, 6));
		// Hard and very hard get the very same list object, whose one layout holds spawns itself.
		lm.enemyLayoutsHard = lm.enemyLayoutsVeryHard = Layouts(spawns);
		// The first point of the standard layout is spawns[0], the enemy at x 5, z 5.
		lm.bombSpawnEnemyTypes = new List<EnemySpawnPoint> { lm.enemyLayouts[0].spawnPoints[0] };
		Bomb bomb = Child<Bomb>(prefabs, "Bomb");
		bomb.gameObject.AddComponent<MeshRenderer>();
		lm.bombLayouts = new List<LevelManager.BombLayout> { new LevelManager.BombLayout() };
		// Two bombs, matching the two bomb spots added below.
		lm.bombLayouts[0].numBombsToSpawn = 2;
		lm.bombLayouts[0].spawnPoints = new List<BombSpawnPoint>();
		foreach (Vector2 spot in bombSpots)
		{
			BombSpawnPoint spawn = Child<BombSpawnPoint>(level.transform, "BombSpawn");
			spawn.transform.position = new Vector3(spot.x, -0.5f, spot.y);
			spawn.bombPrefab = bomb;
			lm.bombLayouts[0].spawnPoints.Add(spawn);
		}

		// One soldier template serves all five prefab fields.
		game.sealPrefab = game.sfPrefab = game.rangersPrefab = game.jtf2Prefab = game.sasPrefab = soldier;
		game.footSquare = Child(gm.transform, "FootSquare");
		game.waypointBeam = Child<ParticleSystem>(gm.transform, "WaypointBeam");
		game.uavBlob = Child(gm.transform, "UavBlob").transform;
		// Four labels, one per soldier, matching the four spawn points of each door.
		game.soldierNames = new TextMesh[4];
		for (int i = 0; i < 4; i++)
		{
			game.soldierNames[i] = Child<TextMesh>(gm.transform, "SoldierName" + i);
		}
		game.particlePlayer = gm.AddComponent<ParticlePlayer>();
		// Each name is used twice: as the effect's name and as the name of its particle template
		// under Prefabs.
		string[] effects = { "person", "default", "frag", "flashbang", "uavMan" };
		game.particlePlayer.effects = new ParticlePlayer.ParticleEffect[effects.Length];
		for (int i = 0; i < effects.Length; i++)
		{
			game.particlePlayer.effects[i] = new ParticlePlayer.ParticleEffect();
			game.particlePlayer.effects[i].name = effects[i];
			game.particlePlayer.effects[i].prefab = Child<ParticleSystem>(prefabs, effects[i]).gameObject;
		}

		game.overlayCam = Child<Camera>(ui.transform, "OverlayCamera");
		game.behindManCam = Child<Camera>(gm.transform, "BehindManCamera");
		game.soldierBar = Overlay(ui, doorEntry, prefabs);
		game.gameCamera = Cameras(pivot);
		// Set after Cameras returns, on the camera object it built.
		game.gameCamera.flybyCam = Flyby(level.transform);

		PoolManager pools = pool.AddComponent<PoolManager>();
		// Each pool's name is also the name of its template child under Prefabs.
		pools.pools = new[] { Pool<CellVisual>(prefabs, "ContainsEnemyCell"), Pool<CellVisual>(prefabs, "AllowedCell"), Pool<CellVisual>(prefabs, "BombCell"), Pool<TracerBullet>(prefabs, "tracerBullet") };

		if (tutorial)
		{
			// Made after every other root, so it is the last entry of roots and is still activated
			// below.
			TutorialManager tut = Root("Tutorial").AddComponent<TutorialManager>();
			tut.textHolder = Child(tut.transform, "TextHolder");
			tut.tutorialText = Child<TextMesh>(tut.textHolder.transform, "Text");
		}

		// what Unity's deserialiser leaves in the serialised fields the level doesn't set, then the scene wakes up
		foreach (GameObject root in roots)
		{
			// Every root is still inactive here, and the hidden parts stay inactive afterwards;
			// passing true makes their components count too.
			foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				Serialization.FillNulls(mb, 0);
			}
		}
		// Starting at 1 leaves roots[0], the Prefabs root, inactive.
		for (int i = 1; i < roots.Count; i++)
		{
			roots[i].SetActive(true);
		}
	}

	/// <summary>
	/// Every cell starts as wall (impassable, height 1.5) unless it lies inside the room or in one
	/// of the two hallways. Cover then makes some interior cells impassable at height 1, and the
	/// door cells get their world objects. For example, (25, 11) is neither inside (x &gt; 24) nor
	/// hallway (x &lt; 26), so door A stays impassable at 1.5, while (26, 11) is passable at height
	/// 0.
	/// </summary>
	static GridManager.Grid Grid(Transform level)
	{
		GridManager.Grid g = new GridManager.Grid();
		g.cellsWide = Wide;
		g.cellsLong = Long;
		// 28 x 33 = 924 cells.
		g.cells = new GridCell[Wide * Long];
		for (int x = 0; x < Wide; x++)
		{
			for (int z = 0; z < Long; z++)
			{
				// Strictly within the walls at x 1 and 25 and z 1 and 32.
				bool inside = x >= 2 && x <= 24 && z >= 2 && z <= 31;
				// The east hallway, x 26..27 at z 9..13, and the south corridor row z = 0 from x 9
				// to 15.
				bool hallway = (x >= 26 && z >= 9 && z <= 13) || (z == 0 && x >= 9 && x <= 15);
				GridCell cell = new GridCell();
				cell.xCoordinate = x;
				cell.zCoordinate = z;
				cell.passable = inside || hallway;
				cell.height = cell.passable ? 0 : 1.5f;
				g[x, z] = cell;
			}
		}
		// Runs after the base pass, so it overrides those cells.
		foreach (Vector2 c in cover)
		{
			g[(int)c.x, (int)c.y].passable = false;
			g[(int)c.x, (int)c.y].height = 1;
		}
		// A door cell keeps the wall values from the base pass and is marked isDoor. It also gets
		// a GridCellWorld object at its position, carrying a renderer, a box collider and a
		// WorldDoor that holds its cell.
		foreach (Vector2 d in doors)
		{
			GridCell door = g[(int)d.x, (int)d.y];
			door.isDoor = true;
			door.gridCellWorld = Child<GridCellWorld>(level, "Door" + d);
			door.gridCellWorld.transform.position = new Vector3(d.x, 0, d.y);
			door.gridCellWorld.gameObject.layer = LayerMasks.impassableGridLayer;
			door.gridCellWorld.gameObject.AddComponent<MeshRenderer>().material = Resources.Load("Material/gridCell", typeof(Material)) as Material;
			door.gridCellWorld.gameObject.AddComponent<BoxCollider>();
			door.gridCellWorld.gameObject.AddComponent<WorldDoor>().doorCellVec = d;
		}
		// Last, once per cell, after cover and doors have changed their cells.
		foreach (GridCell cell in g.cells)
		{
			cell.setDefaultSoundAbsorption();
		}
		return g;
	}

	// one layout of the level's enemies, each spawn point taken
	static List<LevelManager.EnemyLayout> Layouts(List<EnemySpawnPoint> spawns)
	{
		LevelManager.EnemyLayout layout = new LevelManager.EnemyLayout();
		// enemiesToSpawn equals the count, and the list is stored, not copied, so the layout
		// shares it with the caller.
		layout.enemiesToSpawn = spawns.Count;
		layout.spawnPoints = spawns;
		return new List<LevelManager.EnemyLayout> { layout };
	}

	/// <summary>
	/// d is the door's index. It picks the door cell, names the entry object "Entry" plus 'A' + d
	/// (EntryA, EntryB), and gives the door icon the button id "Door,0" or "Door,1" aimed at the
	/// door-entry object. It also picks the squad cells and facing.
	/// </summary>
	static GameManager.InsertionPoint InsertionPoint(Transform level, int d, GameObject doorEntry)
	{
		GameManager.InsertionPoint ip = new GameManager.InsertionPoint();
		ip.doorCell = doors[d];
		Transform entry = Child(level, "Entry" + (char)('A' + d)).transform;
		ip.breachCutscene = entry.gameObject.AddComponent<BreachCutscene>();
		ip.breachCutscene.breachChargePoint = Child(entry, "BreachCharge").transform;
		ip.cameraPoint = Child(entry, "CameraPoint").transform;
		ip.doorIconDrawPoint = Button(entry, "DoorIcon", "Door," + d, doorEntry).transform;
		// the charge, the camera and the door's icon at the door
		entry.position = new Vector3(doors[d].x, 0, doors[d].y);
		ip.spawnPoints = new PlayerSpawnPoint[4];
		for (int i = 0; i < 4; i++)
		{
			ip.spawnPoints[i] = Child<PlayerSpawnPoint>(entry, "Spawn" + i);
			// For example, door A's first soldier stands at (26, -0.5, 11), on the floor's top.
			ip.spawnPoints[i].transform.position = new Vector3(squadCells[d][i].x, -0.5f, squadCells[d][i].y);
			ip.spawnPoints[i].initialOrientation = squadFacing[d];
		}
		return ip;
	}

	// the squad prefab: a soldier with the bones, holders and helpers his code reaches for
	static PlayerCharacter Soldier(Transform prefabs)
	{
		PlayerCharacter pc = Child<PlayerCharacter>(prefabs, "Soldier");
		Transform t = pc.transform;
		pc.gameObject.AddComponent<Animator>();
		pc.gameObject.AddComponent<CharacterController>();
		// Body makes the parts every Character gets; the parts below only the soldier has.
		Body(pc);
		pc.gunHolster = Child(t, "GunHolster").transform;
		pc.elbowNeck = Child(t, "ElbowNeck").transform;
		pc.patchParent = Child(t, "PatchParent").transform;
		pc.skinRenderer = Child<SkinnedMeshRenderer>(t, "Skin");
		// The IK limb's target and elbow target are children of the limb object itself.
		pc.ikLimb = Child<IKLimb>(t, "LeftArmIK");
		pc.ikLimb.target = Child(pc.ikLimb.transform, "Target").transform;
		pc.ikLimb.elbowTarget = Child(pc.ikLimb.transform, "ElbowTarget").transform;
		return pc;
	}

	static EnemyCharacter Terrorist(Transform prefabs)
	{
		// The terrorist template: an animator, a default gun name, a "Body" skinned mesh child,
		// and the shared Body parts.
		EnemyCharacter ec = Child<EnemyCharacter>(prefabs, "Terrorist");
		ec.gameObject.AddComponent<Animator>();
		ec.defaultGun = "Prefab_AR15_Base";
		Child<SkinnedMeshRenderer>(ec.transform, "Body");
		Body(ec);
		return ec;
	}

	/// <summary>
	/// The attachment points both character templates need, each a named child of the character;
	/// the camera pivot sits one level deeper, under "Shoulder".
	/// </summary>
	static void Body(Character c)
	{
		c.gunHandle = Child(c.transform, "GunHandle").transform;
		c.grenadeHandle = Child(c.transform, "GrenadeHandle").transform;
		c.headCenter = Child(c.transform, "HeadCenter").transform;
		c.torsoCenter = Child(c.transform, "TorsoCenter").transform;
		c.internalCameraPivot = Child(Child(c.transform, "Shoulder").transform, "CameraPivot").transform;
		c.confusedParticle = Child<ParticleSystem>(c.transform, "Confused");
		c.confusedParticle.gameObject.AddComponent<MeshRenderer>();
	}

	/// <summary>
	/// T sets the component the template carries; the same name labels both the pool and its
	/// template.
	/// </summary>
	static PoolManager.Pool Pool<T>(Transform prefabs, string name) where T : PooledObject
	{
		PoolManager.Pool p = new PoolManager.Pool();
		p.name = name;
		p.prefab = Child<T>(prefabs, name);
		return p;
	}

	/// <summary>
	/// Builds the camera rig under the pivot root. CameraArm holds the GameCamera, while IsoArm is
	/// lifted 40 units and turned 90 degrees about x to look straight down, serving as both
	/// isoTrans and overTrans. RotatedPivot, FollowCamera and ActionCamera are roots of their own,
	/// so they join roots and wake with the rest.
	/// </summary>
	static GameCamera Cameras(GameObject pivot)
	{
		Transform arm = Child(pivot.transform, "CameraArm").transform;
		GameCamera cam = Child<GameCamera>(arm, "GameCamera");
		cam.gameObject.AddComponent<Camera>();
		cam.fadeThing = cam.gameObject.AddComponent<PlayMakerFSM>();
		cam.pivot = pivot.transform;
		cam.isoTrans = Child(pivot.transform, "IsoArm").transform;
		cam.isoTrans.localPosition = new Vector3(0, 40, 0);
		cam.isoTrans.localEulerAngles = new Vector3(90, 0, 0);
		cam.overTrans = cam.isoTrans;
		cam.worldUnitsPerMousePixel = new Vector2(0.06f, 0.06f);
		cam.rotatedPivot = Root("RotatedPivot").transform;
		cam.followCam = Root("FollowCamera").AddComponent<Camera>();
		cam.broCamera = Root("ActionCamera").AddComponent<Camera>();
		// The action camera starts disabled.
		cam.broCamera.enabled = false;
		cam.broCamera.gameObject.AddComponent<ActionCamera>();
		return cam;
	}

	// the level's intro: its own camera flies over the far end of the room, along it and down to door A
	static LevelFlyby Flyby(Transform level)
	{
		LevelFlyby flyby = Child<LevelFlyby>(level, "Flyby");
		flyby.cam = flyby.gameObject.AddComponent<Camera>();
		// Start beyond the room's north end (z 40 > 32), then above its middle, then east of door
		// A on its row z = 11.
		Vector3[] points = { new Vector3(12, 30, 40), new Vector3(12, 25, 16), new Vector3(32, 12, 11) };
		flyby.nodes = new Transform[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			flyby.nodes[i] = Child(flyby.transform, "Node" + i).transform;
			flyby.nodes[i].position = points[i];
			// Every node faces (13, 0, 16), about the middle of the room's floor.
			flyby.nodes[i].LookAt(new Vector3(13, 0, 16));
		}
		return flyby;
	}

	// NGUI_TacOverlay with its panels, buttons and labels; returns the soldier bar
	static GameObject Overlay(GameObject ui, DoorEntryManager doorEntry, Transform prefabs)
	{
		// The overlay's components sit on the TacOverlay root itself; all its parts are children
		// of it, and only some are hidden at start.
		NGUI_TacOverlay o = ui.AddComponent<NGUI_TacOverlay>();
		Transform t = ui.transform;
		OverlayManager overlays = ui.AddComponent<OverlayManager>();
		overlays.iconPrefab = Child<OverlayElement>(prefabs, "Icon");
		overlays.iconPrefab.gameObject.AddComponent<UISprite>();
		overlays.labelPrefab = Child<OverlayElement>(prefabs, "Label");
		overlays.labelPrefab.gameObject.AddComponent<UILabel>();

		o.doorEntryManager = doorEntry;
		doorEntry.reorderer = doorEntry.gameObject.AddComponent<BreachingReorderer>();
		// Init runs here, while the object is still inactive.
		doorEntry.reorderer.Init();
		doorEntry.doorPanel = Child(doorEntry.transform, "DoorPanel");
		Transform panel = doorEntry.doorPanel.transform;
		doorEntry.doorNameText = Child<TextMesh>(panel, "DoorName");
		doorEntry.entryTypeText = Child<TextMesh>(panel, "EntryType");
		Button(panel, "EntryRegular", "EntryRegular", doorEntry.gameObject);
		Button(panel, "EntryPick", "EntryPick", doorEntry.gameObject);
		Button(panel, "EntryShotgun", "EntryShotgun", doorEntry.gameObject);
		GameObject altBreach = Button(panel, "AltBreachButton", "AltBreachButton", doorEntry.gameObject);
		doorEntry.altBreachBg = altBreach.GetComponent<UISprite>();
		doorEntry.altBreachText = Child<TextMesh>(altBreach.transform, "Text");
		doorEntry.pieceOfShitXThings = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// Four portraits with ids "Portrait,0" to "Portrait,3", aimed at the door-entry
			// object; each portrait's XOut child is stored.
			doorEntry.pieceOfShitXThings[i] = Child(Button(panel, "Portrait" + i, "Portrait," + i, doorEntry.gameObject).transform, "XOut");
		}

		o.genericPopUpStuff = Hidden(Child(t, "GenericPopup"));
		o.genericPopUpTitle = Child<TextMesh>(o.genericPopUpStuff.transform, "Title");
		o.genericPopUpDescription = Child<TextMesh>(o.genericPopUpStuff.transform, "Description");
		o.popupFlag = Child<UISprite>(o.genericPopUpStuff.transform, "Flag");
		Button(o.genericPopUpStuff.transform, "OkButton", "OkButton");
		// Unlike the other popups, the quit popup is left with its own active flag on.
		o.quitPopup = Child(t, "QuitPopup");
		o.questionText = Child<TextMesh>(o.quitPopup.transform, "Question");
		o.yesDescription = Child<TextMesh>(o.quitPopup.transform, "YesDescription");
		o.noDescription = Child<TextMesh>(o.quitPopup.transform, "NoDescription");
		o.quitFlag = Child<UISprite>(o.quitPopup.transform, "Flag");
		Button(o.quitPopup.transform, "QuitYesButton", "QuitYesButton");
		Button(o.quitPopup.transform, "QuitNoButton", "QuitNoButton");
		o.prePostActionPopup = Hidden(Child(t, "PostActionPopup"));
		Button(o.prePostActionPopup.transform, "PrePoport", "PrePoport");
		Button(o.prePostActionPopup.transform, "RestartMission", "RestartMission");
		Child<TextMesh>(o.prePostActionPopup.transform, "AViewAARText");
		o.missionCompleteTextHolder = Hidden(Child(t, "MissionComplete"));
		o.missionCompleteText = Child<TextMesh>(o.missionCompleteTextHolder.transform, "Text");

		o.whiteFlash = Hidden(Child(t, "WhiteFlash")).AddComponent<UISprite>();
		o.timeRemainingStuff = Child(t, "TimeRemaining");
		Transform time = o.timeRemainingStuff.transform;
		o.txtTimeRemainingMinutes = Child<TextMesh>(time, "Minutes");
		o.txtTimeRemainingSeconds = Child<TextMesh>(time, "Seconds");
		o.txtTimeRemainingMillisecs = Child<TextMesh>(time, "Centisecs");
		o.txtTimeRemainingColon1 = Child<TextMesh>(time, "Colon1");
		o.txtTimeRemainingColon2 = Child<TextMesh>(time, "Colon2");
		o.TimeMinutes = Child<UILabel>(time, "MinutesLabel");
		o.TimeSeconds = Child<UILabel>(time, "SecondsLabel");
		o.TimeCentisecs = Child<UILabel>(time, "CentisecsLabel");
		o.colon1 = Child<UILabel>(time, "Colon1Label");
		o.colon2 = Child<UILabel>(time, "Colon2Label");
		o.bombHealthStuff = Child(t, "BombHealth");
		o.bombHealthBars = new UISprite[3];
		o.bombHealthTicks = new Transform[3];
		o.bombDefusedTexts = new TextMesh[3];
		// Three boxes, Bomb0 to Bomb2, each with a bar, a tick and a defused text stored at the
		// same index in the three arrays.
		for (int i = 0; i < 3; i++)
		{
			Transform box = Child(o.bombHealthStuff.transform, "Bomb" + i).transform;
			o.bombHealthBars[i] = Child<UISprite>(box, "Bar");
			o.bombHealthTicks[i] = Child(box, "Tick").transform;
			o.bombDefusedTexts[i] = Child<TextMesh>(box, "Defused");
		}

		o.replayButton = Button(t, "ReplayButton", "ReplayButton");
		o.replayButtonRec = Button(t, "ReplayRecordButton", "ReplayRecordButton");
		o.replayUpload = Button(t, "ReplayUpload", "ReplayUpload");
		o.amountSilverText = Child<TextMesh>(t, "Silver");
		o.amountStarsText = Child<TextMesh>(t, "Stars");
		o.preCalculating = Hidden(Child(t, "PreCalculating"));
		o.nextTurnIndicator = Child<TextMesh>(t, "NextTurnIndicator");
		o.turnTimer = Child<TextMesh>(t, "TurnTimer");
		o.commandPanelText = Child<TextMesh>(t, "CommandPanel");
		GameObject breach = Button(t, "BreachButton", "BreachButton");
		o.breachButtonBackground = breach.GetComponent<UISprite>();
		o.breachButtonText = Child<TextMesh>(breach.transform, "Text");
		o.quitButtonText = Child<TextMesh>(Button(t, "QuitButton", "QuitButton").transform, "Text");
		o.quitButtonText.text = "QUIT";
		o.undoButton = Button(t, "UndoButton", "UndoButton");
		// Hidden at start; a tap sends "IsoSwitchButton".
		o.cameraButton = Hidden(Button(t, "CameraButton", "IsoSwitchButton"));
		o.isoBox = Child<UISprite>(o.cameraButton.transform, "Iso");
		o.topDownBox = Child<UISprite>(o.cameraButton.transform, "TopDown");
		o.funFinger = Child(t, "FunFinger");

		// the soldier bar: a box per soldier, his portrait button, letters, marks and health
		GameObject bar = Child(t, "SoldierBar");
		o.squadTabs = new[] { Child(Hidden(Child(bar.transform, "SquadTabs")).transform, "ActiveTab") };
		// Five heights 176.6 apart, from 250 down to -456.4.
		o.squadTabYs = new float[] { 250, 73.4f, -103.2f, -279.8f, -456.4f };
		o.soldierBoxes = new Transform[4];
		o.soldierXOuts = new GameObject[4];
		o.soldierXTexts = new TextMesh[4];
		o.soldierDoorLetters = new TextMesh[4];
		o.soldierDefibIcons = new GameObject[4];
		o.statusIcons = new UISprite[4];
		o.squadAssignmentIcons = new UISprite[4];
		o.squadHealthBars = new UISprite[4];
		o.squadHealthTicks = new Transform[4];
		o.squadHealthSexyLines = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			Transform box = Child(bar.transform, "Soldier" + i).transform;
			// Soldier 3 is at the top: i = 0 gives 250 - 3 x 176.6 = -279.8, i = 1 gives -103.2, i
			// = 2 gives 73.4 and i = 3 gives 250. These are the first four squadTabYs in reverse
			// order.
			box.localPosition = new Vector3(0, 250 - (3 - i) * 176.6f, 0);
			o.soldierBoxes[i] = box;
			// No target, so a tap on a portrait goes to the overlay, with its soldier's index
			// after the comma.
			Button(box, "Mug", "SoldierMugButton," + i);
			o.soldierXOuts[i] = Child(box, "XOut");
			o.soldierXTexts[i] = Child<TextMesh>(box, "XText");
			o.soldierDoorLetters[i] = Child<TextMesh>(box, "DoorLetter");
			o.soldierDefibIcons[i] = Child(box, "DefibIcon");
			o.statusIcons[i] = Child<UISprite>(box, "StatusIcon");
			o.squadAssignmentIcons[i] = Child<UISprite>(box, "Tactic");
			o.squadHealthBars[i] = Child<UISprite>(box, "HealthBar");
			o.squadHealthTicks[i] = Child(box, "HealthTick").transform;
			o.squadHealthSexyLines[i] = Child(box, "HealthLine").transform;
		}

		// the sidebar of choices that slides out: movement, tactics and items, each a slider with its options
		o.sidebar = Child(t, "Sidebar");
		Transform side = o.sidebar.transform;
		o.choicesToggleButton = Button(side, "ChoicesToggle", "ChoicesSlideButton");
		// Same id as the toggle button above, so both send the same press.
		o.slideInButton = Hidden(Button(side, "SlideIn", "ChoicesSlideButton"));
		// Each slider is a hidden button named "Slider" inside a row (Move, Tactic, Item) that
		// stays shown.
		o.moveSlideOutButton = Hidden(Button(Child(side, "Move").transform, "Slider", "ChoiceButtonMoveSlider"));
		o.moveSlideOutSprite = Child<UISprite>(o.moveSlideOutButton.transform, "Icon");
		o.moveSliderText = Child<TextMesh>(o.moveSlideOutButton.transform, "Text");
		o.moveSlideOutTabs = Child(side, "MoveTabs");
		o.moveButton1 = Option(side, "Move1", "ChoiceButtonMove1");
		o.moveButton2 = Option(side, "Move2", "ChoiceButtonMove2");
		o.moveButton3 = Option(side, "Move3", "ChoiceButtonMove3");
		o.tacSlideOutButton = Hidden(Button(Child(side, "Tactic").transform, "Slider", "ChoiceButtonTacticSlider"));
		o.tacSlideOutSprite = Child<UISprite>(o.tacSlideOutButton.transform, "Icon");
		o.tacSliderText = Child<TextMesh>(o.tacSlideOutButton.transform, "Text");
		o.tacSlideXOut = Child(o.tacSlideOutButton.transform, "XOut");
		o.tacSliderNotAvailableText = Child<TextMesh>(o.tacSlideOutButton.transform, "NotAvailable");
		o.tacSlideOutTabs = Child(side, "TacticTabs");
		o.tacButton1 = Option(side, "Tactic1", "ChoiceButtonTactic1");
		o.tactic1ButtonIcon = Child<UISprite>(o.tacButton1.transform, "Icon");
		o.tac1Text = Child<TextMesh>(o.tacButton1.transform, "Text");
		o.tacXOut1 = Child(o.tacButton1.transform, "XOut");
		o.tac1NotAvailableText = Child<TextMesh>(o.tacButton1.transform, "NotAvailable");
		o.tacButton2 = Option(side, "Tactic2", "ChoiceButtonTactic2");
		o.tactic2ButtonIcon = Child<UISprite>(o.tacButton2.transform, "Icon");
		o.tac2Text = Child<TextMesh>(o.tacButton2.transform, "Text");
		o.tacXOut2 = Child(o.tacButton2.transform, "XOut");
		o.invSlideOutButton = Hidden(Button(Child(side, "Item").transform, "Slider", "ChoiceButtonInvSlider"));
		o.invSlideOutSprite = Child<UISprite>(o.invSlideOutButton.transform, "Icon");
		o.invSliderText = Child<TextMesh>(o.invSlideOutButton.transform, "Text");
		o.invSlideXOut = Child(o.invSlideOutButton.transform, "XOut");
		o.invSlideOutTabs = Child(side, "ItemTabs");
		o.invButton1 = Option(side, "Item1", "ChoiceButtonInv1");
		o.inv1ButtonIcon = Child<UISprite>(o.invButton1.transform, "Icon");
		o.inv1Text = Child<TextMesh>(o.invButton1.transform, "Text");
		o.invXOut1 = Child(o.invButton1.transform, "XOut");
		o.invButton2 = Option(side, "Item2", "ChoiceButtonInv2");
		o.inv2ButtonIcon = Child<UISprite>(o.invButton2.transform, "Icon");
		o.inv2Text = Child<TextMesh>(o.invButton2.transform, "Text");
		o.invXOut2 = Child(o.invButton2.transform, "XOut");
		return bar;
	}

	// an option button on its own row, which the sidebar shows and slides out
	static GameObject Option(Transform side, string name, string id)
	{
		// The row is hidden and the button inside it is not; the button, not the row, is returned.
		return Button(Hidden(Child(side, name)).transform, "Button", id);
	}

	// a part of the overlay that the scene starts without showing
	static GameObject Hidden(GameObject go)
	{
		// Returns the same object so calls can be chained.
		go.SetActive(false);
		return go;
	}

	// a button of the overlay: a tap sends ButtonPressed(id) to the overlay, or to target
	static GameObject Button(Transform parent, string name, string id, GameObject target = null)
	{
		NGUI_TacOverlayButton button = Child<NGUI_TacOverlayButton>(parent, name);
		// Ids that carry an index put it after a comma, as in "Door,1".
		button.buttonId = id;
		button.target = target;
		// Every button gets its own UISprite background, which callers read back with
		// GetComponent<UISprite>.
		button.background = button.gameObject.AddComponent<UISprite>();
		return button.gameObject;
	}

	// a top-level object, kept asleep until the whole scene is built, as a scene being loaded
	static GameObject Root(string name)
	{
		// Inactive from the start, and recorded in roots so Build can activate it at the end.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		// Parented straight away, so each builder nests objects by passing the parent's transform.
		go.transform.parent = parent;
		return go;
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		// The new object gets one component of type T, which is returned in place of the object.
		return Child(parent, name).AddComponent<T>();
	}
}
