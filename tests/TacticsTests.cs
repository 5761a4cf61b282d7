/*
 * Builds small tactical levels in code and runs the mission's rules on them directly. Level resets
 * the GameManager statics and creates an inactive GameManager, grid, overlay and camera. The other
 * helpers add rooms, doors and characters, each character appended to the GameManager's arrays
 * with its index as recordingId. Movement is stepped by Ticks rather than engine frames, and
 * states are recorded only after a turn has been started.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The tactical rules under the mission, on small levels built here: paths, sight and cover, doors, sound and fog,
// planning and walking a move, the enemies' choice of behaviour, and a turn recorded and played back.
public class TacticsTests : GameTest
{
	GameManager game;
	GameObject templates;
	EnemyCharacter terroristTemplate;

	// rows[z][x] (the first row is z = 0): '.' floor, '#' wall, 'h' half cover, 'D' closed door
	void Level(params string[] rows)
	{
		GameManager.clearStaticVariables();
		GameManager.currGameMode = GameManager.GameMode.TerroristHunt;
		templates = new GameObject("Templates");
		// Templates is inactive, so prefabs parented under it stay inactive in the hierarchy.
		templates.SetActive(false);

		GridManager.Grid grid = new GridManager.Grid();
		grid.cellsWide = rows[0].Length;
		grid.cellsLong = rows.Length;
		// Cells sit in one flat array of cellsWide × cellsLong entries, set through the [x, z]
		// indexer.
		grid.cells = new GridCell[grid.cellsWide * grid.cellsLong];
		for (int z = 0; z < grid.cellsLong; z++)
		{
			for (int x = 0; x < grid.cellsWide; x++)
			{
				GridCell cell = new GridCell();
				cell.xCoordinate = x;
				cell.zCoordinate = z;
				cell.occupants = new List<Character>();
				char c = rows[z][x];
				// Only '.' is passable; heights are 0 for floor, 1 for half cover and 1.5 for
				// walls and doors.
				cell.passable = c == '.';
				cell.height = c == 'h' ? 1f : (c == '.' ? 0f : 1.5f);
				if (c == 'D')
				{
					cell.isDoor = true;
					// Each door cell gets a world block with a renderer and collider on the
					// impassable layer; opening the door moves the block to the passable one.
					GameObject block = new GameObject("DoorCell", typeof(MeshRenderer), typeof(BoxCollider));
					block.layer = LayerMasks.impassableGridLayer;
					cell.gridCellWorld = block.AddComponent<GridCellWorld>();
				}
				cell.setDefaultSoundAbsorption();
				grid[x, z] = cell;
			}
		}
		new GameObject("Grid").AddComponent<GridManager>().grids = new GridManager.Grid[] { grid };

		GameObject gm = new GameObject("GameManager");
		// The object is inactive, so adding GameManager does not run its Awake; the fields it
		// needs are filled in by hand below.
		gm.SetActive(false);
		game = gm.AddComponent<GameManager>();
		GameManager.m = game;
		game.gameRecording = new GameObject("Recording").AddComponent<GameRecording>();
		game.revealedRooms = new List<Room>();
		game.knownWedges = new List<GridCell>();
		game.playerCharacters = new PlayerCharacter[0];
		game.enemyCharacters = new EnemyCharacter[0];
		game.state = GameManager.GameState.PreCalculating;

		GameObject overlay = new GameObject("TacOverlay");
		overlay.SetActive(false);
		NGUI_TacOverlay.tacOverlay = overlay.AddComponent<NGUI_TacOverlay>();
		NGUI_TacOverlay.tacOverlay.undoButton = new GameObject("UndoButton");

		GameObject cam = new GameObject("GameCamera", typeof(Camera));
		cam.SetActive(false);
		game.gameCamera = cam.AddComponent<GameCamera>();
	}

	Room Room(int x0, int z0, int x1, int z1, params Vector2[] doors)
	{
		// A room is one rectangle from (x0, z0) to (x1, z1), held as single-entry corner arrays,
		// with its door cells in doors.
		Room room = new GameObject("Room").AddComponent<Room>();
		room.bottomLeftCellVec = new Vector2[] { new Vector2(x0, z0) };
		room.upperRightCellVec = new Vector2[] { new Vector2(x1, z1) };
		room.doorVecs = doors;
		room.roomOverheadOffsets = new Room.RoomOverheadOffset[0];
		GameObject overhead = new GameObject("Overhead", typeof(MeshRenderer));
		overhead.transform.parent = templates.transform;
		// The room makes its overheads from this prefab, kept under the inactive templates object.
		room.roomOverheadPrefab = overhead.GetComponent<MeshRenderer>();
		return room;
	}

	WorldDoor Door(int x, int z)
	{
		WorldDoor door = new GameObject("Door", typeof(MeshRenderer)).AddComponent<WorldDoor>();
		door.doorCellVec = new Vector2(x, z);
		return door;
	}

	static GridCell Cell(int x, int z)
	{
		return GridManager.gridManager.getCell(x, z);
	}

	PlayerCharacter Soldier(int x, int z, float facing, float pathDistance)
	{
		GameObject go = new GameObject("Soldier " + game.playerCharacters.Length);
		// The soldier is built inactive and set up by hand: a gun goes in the handle, and a
		// virtuaMan sits at the cell's x and z with y at -0.5, the height spawn points and patrol
		// posts use here.
		go.SetActive(false);
		PlayerCharacter pc = go.AddComponent<PlayerCharacter>();
		pc.myAlignment = Character.alignment.player;
		pc.myInfo = new CharacterInfo("Test", "Soldier");
		pc.gunHandle = new GameObject("GunHandle").transform;
		pc.gunHandle.parent = pc.transform;
		pc.LoadGun("Prefab_AR15_Base");
		pc.visibleCells = new List<GridCell>();
		pc.virtuaMan = new GameObject("virtua " + go.name).transform;
		pc.virtuaMan.position = new Vector3(x, -0.5f, z);
		// setupGridCoordinates comes after virtuaMan is placed, so the soldier's cell matches the
		// given x and z.
		pc.setupGridCoordinates();
		pc.directionOfView = pc.desiredDirectionOfView = facing;
		pc.maxPathDistance = pathDistance;
		// The id is read before the append, so it equals the soldier's index; recorded paths are
		// looked up by it.
		pc.recordingId = game.playerCharacters.Length;
		game.playerCharacters = Append(game.playerCharacters, pc);
		return pc;
	}

	// spawned by an EnemySpawnPoint, as the level does
	EnemyCharacter Terrorist(int x, int z, float facing, EnemySpawnPoint.behaviorType alerted, float aggression)
	{
		// The inactive template is made once per test and serves as the prefab of every spawn
		// point.
		if (terroristTemplate == null)
		{
			GameObject t = new GameObject("Terrorist", typeof(Animator));
			t.SetActive(false);
			terroristTemplate = t.AddComponent<EnemyCharacter>();
			terroristTemplate.defaultGun = "Prefab_AR15_Base";
			terroristTemplate.myInfo = new CharacterInfo("Test", "Terrorist");
			terroristTemplate.gunHandle = new GameObject("GunHandle").transform;
			terroristTemplate.gunHandle.parent = t.transform;
		}
		EnemySpawnPoint spawn = new GameObject("EnemySpawn").AddComponent<EnemySpawnPoint>();
		spawn.transform.position = new Vector3(x, -0.5f, z);
		spawn.initialOrientation = facing;
		spawn.prefab = terroristTemplate;
		spawn.alertedBehavior = alerted;
		spawn.combatBehavior = alerted;
		spawn.myStats = new EnemySpawnPoint.EnemyStats();
		spawn.tacPosPrefs = new EnemyCharacter.TacticalPositionPreferences();
		spawn.outOfCoverPrefs = new EnemyCharacter.OutOfCoverPreferences();
		spawn.myPatrolInfo = new EnemyCharacter.PatrolInfo();
		spawn.myPersonality = new EnemyCharacter.Personality();
		spawn.myPersonality.aggression = aggression;
		EnemyCharacter ec = (EnemyCharacter)spawn.Spawn(3);
		ec.mecanimAnimator = ec.GetComponent<Animator>();
		ec.recordingId = game.enemyCharacters.Length;
		game.enemyCharacters = Append(game.enemyCharacters, ec);
		return ec;
	}

	static T[] Append<T>(T[] array, T item)
	{
		// Arrays are replaced, not grown: each append builds a new array one longer.
		List<T> list = new List<T>(array);
		list.Add(item);
		return list.ToArray();
	}

	// a walk along the shortest path, as the enemies' AIs and the scripted tutorial moves are made
	static MoveAlongCurvedPathAI Walk(Character guy, GridCell to, float endRot)
	{
		CharacterPlacementPath path = PathHelper.findPathAStar(guy.MyGridCell, to);
		// findPathAStar gives null for an unreachable cell, so Walk would throw there; the end
		// rotation overwrites the last placement's.
		path.lastPlacement().rot = endRot;
		return new MoveAlongCurvedPathAI(guy, path, new CurvedPath(path.placements, false, true));
	}

	// the simulation's ticks as GameManager.runFrameTick runs them: the characters act, then their states are recorded
	void Ticks(int count)
	{
		for (int i = 0; i < count; i++)
		{
			game.currRoundTime += GameRecording.recordingDeltaTime;
			foreach (PlayerCharacter pc in game.playerCharacters)
			{
				pc.runFrameTick();
			}
			foreach (EnemyCharacter ec in game.enemyCharacters)
			{
				ec.runFrameTick();
			}
			// Without a started turn nothing is recorded, though currentRecordingFrame still
			// advances.
			if (game.gameRecording.turns.Count > 0)
			{
				foreach (PlayerCharacter pc in game.playerCharacters)
				{
					game.gameRecording.UpdateCharacterState(Character.alignment.player, pc.recordingId, pc.MyGridCell, pc.virtuaMan.position.x, pc.virtuaMan.position.z, pc.directionOfMove, pc.directionOfView, pc.MyAnimState);
				}
				foreach (EnemyCharacter ec in game.enemyCharacters)
				{
					game.gameRecording.UpdateCharacterState(Character.alignment.enemy, ec.recordingId, ec.MyGridCell, ec.virtuaMan.position.x, ec.virtuaMan.position.z, ec.directionOfMove, ec.directionOfView, ec.MyAnimState);
				}
				// One recorded frame per tick, so a turn of 150 ticks reports 150.
				game.gameRecording.CurrentTurn.totalFramesRecorded++;
			}
			game.currentRecordingFrame++;
		}
	}

	[Fact]
	public void PathGoesAroundAWall()
	{
		Level(
			"...#...",
			"...#...",
			"...#...",
			".......",
			".......");
		// Walls fill x = 3 for z 0 to 2, so the route from (1,1) to (5,1) must cross row z = 3.
		CharacterPlacementPath path = PathHelper.findPathAStar(Cell(1, 1), Cell(5, 1));

		Assert.Equal(Cell(1, 1), path.firstCell());
		Assert.Equal(Cell(5, 1), path.lastCell());
		Assert.True(path.containsCell(Cell(3, 3)));
		// Four diagonals would make 4√2, about 5.66. The asserted 4 + 2√2, about 6.83, is two
		// diagonals and four straight steps, because diagonals past the wall end at (3,2) would
		// cut its corner.
		Assert.Equal(4f + 2f * Mathf.Sqrt(2f), path.physicalLength(), 3);
	}

	[Fact]
	public void WallBlocksSightAndHalfCoverOnlyCovers()
	{
		Level(
			".......",
			"...#...",
			".......",
			"...h...",
			".......");
		// The wall at (3,1) blocks the z = 1 shot, while the half cover at (3,3) lets the z = 3
		// shot through but marks it as through cover.
		Assert.True(LineHelper.shotBlocked(Cell(0, 1), Cell(6, 1)));
		Assert.False(LineHelper.shotBlocked(Cell(0, 3), Cell(6, 3)));
		Assert.True(LineHelper.shotThroughCover(Cell(0, 3), Cell(6, 3)));
		Assert.True(Cell(6, 3).hasHalfCoverFromCell(Cell(0, 3)));

		// From (0,2) the wall hides (6,1), while (6,3) behind half cover and (6,2) stay visible.
		List<GridCell> seen = FieldOfViewHelper.visibleCells(Cell(0, 2), null, 90, 90f, 50f);
		Assert.DoesNotContain(Cell(6, 1), seen);
		Assert.Contains(Cell(6, 3), seen);
		Assert.Contains(Cell(6, 2), seen);
	}

	[Fact]
	public void DoorsOpenCloseAndBreakChangeWhatBlocks()
	{
		Level(
			"..#....",
			"..D....",
			"..#....");
		Room(3, 0, 6, 2, new Vector2(2, 1));
		WorldDoor worldDoor = Door(2, 1);
		Frames(1);
		PlayerCharacter pc = Soldier(0, 1, 90f, 5f);
		GridCell door = Cell(2, 1);
		Assert.True(door.isImpassable());
		Assert.True(LineHelper.shotBlocked(Cell(1, 1), Cell(5, 1)));

		// Opening makes the cell passable and clear to shoot through, moves its block to the
		// passable layer and disables the collider; the WorldDoor's state follows.
		door.openDoor(false, 0f, pc);
		Assert.Equal(GridCell.doorState.Open, worldDoor.myDoorState);
		Assert.False(door.isImpassable());
		Assert.False(LineHelper.shotBlocked(Cell(1, 1), Cell(5, 1)));
		Assert.Equal(LayerMasks.passableGridLayer, door.gridCellWorld.gameObject.layer);
		Assert.False(door.gridCellWorld.collider.enabled);

		door.closeDoor();
		Assert.True(door.isImpassable());
		Assert.True(LineHelper.shotBlocked(Cell(1, 1), Cell(5, 1)));
		Assert.Equal(LayerMasks.impassableGridLayer, door.gridCellWorld.gameObject.layer);

		// Breaking leaves a passable, clear door, and opening it afterwards keeps it Broken.
		door.breakDoor();
		Assert.Equal(GridCell.doorState.Broken, worldDoor.myDoorState);
		Assert.False(door.isImpassable());
		Assert.False(LineHelper.shotBlocked(Cell(1, 1), Cell(5, 1)));
		door.openDoor(false, 0f, pc);
		Assert.Equal(GridCell.doorState.Broken, door.myDoorState);
	}

	[Fact]
	public void ADoorCellWithoutItsWorldBlockOpensClosesAndBreaks()
	{
		Level(
			"..#....",
			"..D....",
			"..#....");
		Room(3, 0, 6, 2, new Vector2(2, 1));
		Frames(1);
		PlayerCharacter pc = Soldier(0, 1, 90f, 5f);
		GridCell door = Cell(2, 1);
		// With the world block gone, the cell's door state still moves through open, closed and
		// broken.
		door.gridCellWorld = null;

		door.openDoor(false, 0f, pc);
		Assert.Equal(GridCell.doorState.Open, door.myDoorState);
		door.closeDoor();
		Assert.Equal(GridCell.doorState.Closed, door.myDoorState);
		door.breakDoor();
		Assert.Equal(GridCell.doorState.Broken, door.myDoorState);
	}

	[Fact]
	public void ARoomsOverheadGlowShowsAndHides()
	{
		Level(
			"....",
			"....");
		Room room = Room(0, 0, 3, 1);
		Frames(1);
		room.ToggleOverheadGlow(true);
		Assert.True(room.roomOverheads[0].gameObject.activeSelf);
		room.ToggleOverheadGlow(false);
		Assert.False(room.roomOverheads[0].gameObject.activeSelf);
	}

	[Fact]
	public void AGridBuiltByRaycastHasEveryCell()
	{
		Level(
			"....",
			"....");
		// A 3 by 2 grid given no cells is filled in by InitializeGrids(true); its far corner (2,1)
		// comes back passable with its own coordinate.
		GridManager.Grid grid = new GridManager.Grid();
		grid.cellsWide = 3;
		grid.cellsLong = 2;
		GridManager.gridManager.grids = new GridManager.Grid[] { grid };
		GridManager.gridManager.InitializeGrids(true);
		GridManager.gridManager.RaiseDoors();
		Assert.True(GridManager.gridManager.getCell(2, 1).passable);
		Assert.Equal(2, GridManager.gridManager.getCell(2, 1).xCoordinate);
	}

	[Fact]
	public void OpeningADoorRevealsTheRoomAndAlertsThoseInEarshot()
	{
		Level(
			"..#.........",
			"..D.........",
			"..#.........");
		Room room = Room(3, 0, 11, 2, new Vector2(2, 1));
		Frames(1);
		PlayerCharacter pc = Soldier(1, 1, 90f, 5f);
		EnemyCharacter near = Terrorist(6, 0, 0f, EnemySpawnPoint.behaviorType.Defensive, 0.5f);
		EnemyCharacter far = Terrorist(11, 2, 0f, EnemySpawnPoint.behaviorType.Defensive, 0.5f);
		near.isHidden = far.isHidden = true;
		// A turn is started so Ticks records the states and the reveal events.
		game.gameRecording.StartNewTurn();

		pc.myAI = Walk(pc, Cell(3, 1), 90f);
		pc.myAI.beginRound();
		// Thirty ticks of walking toward (3,1) open the door at (2,1) and reveal the room with
		// both hidden enemies, giving two reveal events.
		Ticks(30);

		Assert.Equal(GridCell.doorState.Open, Cell(2, 1).myDoorState);
		Assert.Contains(room, game.revealedRooms);
		Assert.True(Cell(8, 2).isVisible());
		Assert.False(near.isHidden);
		Assert.False(far.isHidden);
		Assert.Equal(2, game.gameRecording.CurrentTurn.events.FindAll(e => e is RecEventRevealEnemy).Count);
		// Only the enemy at (6,0) hears the door, with the door cell as its last sound; the one at
		// (11,2) stays unalerted.
		Assert.True(near.isAlerted);
		Assert.Equal(Cell(2, 1), near.knowledge.lastSoundHeard);
		Assert.False(far.isAlerted);
	}

	[Fact]
	public void PlannedMoveIsCutToTheSoldiersDistanceAndWalkedOverTheTurn()
	{
		Level(
			"..........",
			"..........",
			"..........");
		PlayerCharacter pc = Soldier(0, 1, 90f, 4f);
		MoveIndividual move = new MoveIndividual(pc);
		pc.personalTactic = move;
		move.startChoices();
		// The path to (8,1) runs eight cells against a maxPathDistance of 4, so it is not yet
		// legal.
		move.cwp.setPath(PathHelper.findPathAStar(pc.MyGridCell, Cell(8, 1)));
		move.cwp.faceCell(Cell(8, 2));
		Assert.False(move.cwp.legalToConfirm());

		// Confirming cuts the path to (4,1), four cells along, and claims that cell.
		move.confirm();
		Assert.Equal(Cell(4, 1), move.cwp.path.lastCell());
		Assert.Equal(0f, move.cwp.endRotation());
		Assert.True(Cell(4, 1).isClaimed());

		move.execute();
		Assert.IsType<TacticMoveAI>(pc.myAI);
		pc.myAI.beginRound();
		// The soldier is halfway, at (2,1), after 75 ticks, and done at (4,1) after 150, stopped
		// and facing the plan's end rotation.
		Ticks(75);
		Assert.Equal(Cell(2, 1), pc.MyGridCell);
		Ticks(75);
		Assert.Equal(Cell(4, 1), pc.MyGridCell);
		Assert.False(pc.myAI.takingAction);
		Assert.False(pc.isMoving);
		Assert.Equal(0f, pc.desiredDirectionOfView);
	}

	[Fact]
	public void AlertedEnemyTakesTheBehaviourThatScoresHighest()
	{
		Level(
			"............",
			"............",
			"............");
		Room(0, 0, 11, 2);
		Frames(1);
		EnemyCharacter bold = Terrorist(2, 1, 0f, EnemySpawnPoint.behaviorType.Defensive, 1f);
		EnemyCharacter timid = Terrorist(2, 0, 0f, EnemySpawnPoint.behaviorType.Defensive, 0f);
		// Both enemies hear the sound at (11,1); only their aggression differs.
		game.propogateSound(Cell(11, 1), 20f);

		bold.chooseAIForRound();
		timid.chooseAIForRound();

		// Aggression 1 picks the seeking behaviour and moves past x = 2 toward the sound.
		// Aggression 0 holds, its AI ending on its own cell.
		Assert.IsType<AggressiveSeekPlayer>(bold.behaviorSelectorForAlerted.lastChosen);
		Assert.IsType<MoveAlongCurvedPathAI>(bold.myAI);
		Assert.True(bold.myAI.endPlace.cell.xCoordinate > 2);
		Assert.IsType<AlertedHoldTacticalPosition>(timid.behaviorSelectorForAlerted.lastChosen);
		Assert.Equal(timid.MyGridCell, timid.myAI.endPlace.cell);
	}

	[Fact]
	public void RecordedTurnPlaysBack()
	{
		Level(
			"..#....",
			"..D....",
			"..#....");
		Room(3, 0, 6, 2, new Vector2(2, 1));
		WorldDoor worldDoor = Door(2, 1);
		Frames(1);
		PlayerCharacter pc = Soldier(0, 1, 90f, 5f);
		GameRecording rec = game.gameRecording;
		rec.StartNewTurn();
		pc.myAI = Walk(pc, Cell(4, 1), 90f);
		pc.myAI.beginRound();
		Ticks(150);
		rec.FinishedRecordingTurn();
		// All 150 ticks were recorded, and the turn kept the door's Closed state from its start.
		Assert.Equal(150, rec.CurrentTurn.totalFramesRecorded);
		Assert.Equal(GridCell.doorState.Closed, rec.CurrentTurn.doorsStartState[0].myDoorState);

		game.state = GameManager.GameState.TurnPlayback;
		worldDoor.SetStateVisual(rec.CurrentTurn.doorsStartState[0].myDoorState, false);
		float closedAngle = worldDoor.transform.localEulerAngles.y;
		rec.currentPlaybackTime = 10.5f;
		RecWaypoint halfway = rec.CurrentTurn.TweenWaypoint(Character.alignment.player, 0, rec.currentPlaybackTime);
		// There is one waypoint per recorded frame, so time 10.5 tweens to the midpoint of
		// waypoints 10 and 11; the door still shows its closed angle then.
		Assert.Equal((rec.CurrentTurn.playerPaths[0].waypoints[10].locX + rec.CurrentTurn.playerPaths[0].waypoints[11].locX) / 2f, halfway.locX, 4);
		rec.ProcessEvents();
		Frames(10);
		Assert.Equal(closedAngle, worldDoor.transform.localEulerAngles.y, 3);

		rec.currentPlaybackTime = 150f;
		rec.ProcessEvents();
		Frames(10);
		// By time 150 the open event has run. The angle is the closed one plus openAngle, wrapped
		// into 0 to 360, and every event is processed.
		Assert.Equal(Mathf.Repeat(closedAngle + worldDoor.openAngle, 360f), worldDoor.transform.localEulerAngles.y, 3);
		RecWaypoint end = rec.CurrentTurn.TweenWaypoint(Character.alignment.player, 0, rec.currentPlaybackTime);
		Assert.Equal(4f, end.locX, 3);
		Assert.Equal(rec.CurrentTurn.events.Count, rec.currentEventIndex);
	}

	[Fact]
	public void PathsDoNotCutCornersAndGoThroughDoorsButNotWalls()
	{
		Level(
			".#.#...",
			"...D...",
			"...#.#.");
		CharacterPlacementPath corner = PathHelper.findPathAStar(Cell(0, 0), Cell(2, 1));
		// The diagonal from (0,0) to (1,1) would cut the wall corner at (1,0), so the path goes by
		// (0,1).
		Assert.Equal(new[] { Cell(0, 0), Cell(0, 1), Cell(1, 1), Cell(2, 1) }, corner.placements.ConvertAll(p => p.cell));

		CharacterPlacementPath throughDoor = PathHelper.findPathAStar(Cell(1, 1), Cell(5, 1));
		Assert.True(throughDoor.containsCell(Cell(3, 1)));
		// (1,0) is a wall and cannot be reached. With its door flag cleared, (3,1) is a plain
		// impassable cell and the way through is gone.
		Assert.Null(PathHelper.findPathAStar(Cell(0, 0), Cell(1, 0)));
		Cell(3, 1).isDoor = false;
		Assert.Null(PathHelper.findPathAStar(Cell(1, 1), Cell(5, 1)));
		// Given false, adjacentCells lists all eight neighbours of (1,1), the wall at (1,0)
		// included.
		Assert.Equal(8, PathHelper.adjacentCells(Cell(1, 1), false).Count);
	}

	[Fact]
	public void SightThroughCornersConesAndLeaning()
	{
		Level(
			".#...",
			"#....",
			".....",
			".....",
			".....");
		// Walls at (1,0) and (0,1) close the diagonal from (0,0) to (1,1); opening (1,0) clears
		// it.
		Assert.True(LineHelper.shotBlocked(Cell(0, 0), Cell(1, 1)));
		Cell(1, 0).passable = true;
		Cell(1, 0).height = 0;
		Assert.False(LineHelper.shotBlocked(Cell(0, 0), Cell(1, 1)));

		// As the asserted cells show, 0 faces +z. The cone facing 350 from (2,2) takes in (2,4)
		// and (1,4) but not (3,4) or (2,0), and a range of 1.5 drops (2,4).
		List<GridCell> ahead = FieldOfViewHelper.visibleCells(Cell(2, 2), null, 30, 350f, 50f);
		Assert.Contains(Cell(2, 4), ahead);
		Assert.Contains(Cell(1, 4), ahead);
		Assert.DoesNotContain(Cell(3, 4), ahead);
		Assert.DoesNotContain(Cell(2, 0), ahead);
		Assert.DoesNotContain(Cell(2, 4), FieldOfViewHelper.visibleCells(Cell(2, 2), null, 30, 350f, 1.5f));

		// The wall at (0,1) hides (1,3) from (0,0), but leaning out through (1,0) brings it into
		// view.
		Assert.DoesNotContain(Cell(1, 3), FieldOfViewHelper.visibleCells(Cell(0, 0), null, 45, 0f, 50f));
		Assert.Contains(Cell(1, 3), FieldOfViewHelper.visibleCells(Cell(0, 0), Cell(1, 0), 45, 0f, 50f));

		Assert.False(LineHelper.isSecondaryDoorDirection(90f));
		Assert.True(LineHelper.isSecondaryDoorDirection(270f));
		Assert.True(LineHelper.isSecondaryDoorDirection(-90f));
	}

	[Fact]
	public void WedgedLockedAndPickedDoors()
	{
		Level(
			"..#.......",
			"..D.......",
			"..#.......");
		Room(2, 0, 9, 2, new Vector2(2, 1));
		Frames(1);
		GridCell door = Cell(2, 1);
		EnemyCharacter inside = Terrorist(5, 1, 270f, EnemySpawnPoint.behaviorType.Defensive, 0.5f);
		// The door is wedged before the enemy inside walks out toward (1,1).
		door.wedgeDoor();
		inside.myAI = Walk(inside, Cell(1, 1), 270f);
		inside.myAI.beginRound();
		Ticks(150);
		// The enemy ends at (3,1), inside the wedged door. The door becomes known as wedged and
		// stays Wedged, and no room is revealed.
		Assert.Equal(Cell(3, 1), inside.MyGridCell);
		Assert.True(game.knownToBeWedged(door));
		Assert.Equal(GridCell.doorState.Wedged, door.myDoorState);
		Assert.Empty(game.revealedRooms);
		inside.placeOnCell(Cell(8, 1));

		PlayerCharacter pc = Soldier(0, 1, 90f, 5f);
		door.myDoorState = GridCell.doorState.Locked;
		pc.myAI = Walk(pc, Cell(3, 0), 90f);
		pc.myAI.beginRound();
		Ticks(60);
		// After 60 ticks against the locked door, the soldier is at (1,1), in front of it.
		Assert.Equal(Cell(1, 1), pc.MyGridCell);

		door.myDoorState = GridCell.doorState.Wedged;
		// With the lock picked, he passes the wedged door. It ends Open and no longer known as
		// wedged, the room is revealed, and the enemy moved to (8,1) has heard no sound.
		door.lockPicked = true;
		pc.myAI = Walk(pc, Cell(3, 0), 90f);
		pc.myAI.beginRound();
		Ticks(150);
		Assert.Equal(Cell(3, 0), pc.MyGridCell);
		Assert.Equal(GridCell.doorState.Open, door.myDoorState);
		Assert.False(game.knownToBeWedged(door));
		Assert.Single(game.revealedRooms);
		Assert.Null(inside.knowledge.lastSoundHeard);
	}

	[Fact]
	public void EnemyOpeningADoorShowsNothingOfADeadEndRoom()
	{
		Level(
			"..#....",
			"..D....",
			"..#....");
		Room room = Room(2, 0, 6, 2, new Vector2(2, 1));
		Frames(1);
		EnemyCharacter inside = Terrorist(4, 1, 270f, EnemySpawnPoint.behaviorType.Defensive, 0.5f);
		inside.myAI = Walk(inside, Cell(1, 1), 270f);
		inside.myAI.beginRound();
		Ticks(150);
		// The enemy walks out and opens the door, but neither its room nor its starting cell
		// becomes visible.
		Assert.Equal(Cell(1, 1), inside.MyGridCell);
		Assert.Equal(GridCell.doorState.Open, Cell(2, 1).myDoorState);
		Assert.DoesNotContain(room, game.revealedRooms);
		Assert.False(Cell(4, 1).isVisible());
	}

	[Fact]
	public void PlannedPathStepsBackOffTakenCellsAndCanBeUndone()
	{
		Level(
			"..........",
			"..........");
		Room(0, 0, 9, 1);
		Frames(1);
		PlayerCharacter pc = Soldier(0, 0, 90f, 6f);
		PlayerCharacter mate = Soldier(5, 0, 0f, 6f);
		Cell(4, 0).claim();

		MoveIndividual move = new MoveIndividual(pc);
		move.startChoices();
		move.cwp.setPath(PathHelper.findPathAStar(pc.MyGridCell, Cell(5, 0)));
		move.cwp.faceCell(Cell(5, 1));
		// makeWaypointPathLegal steps the end back to (3,0), the last cell before the claimed
		// (4,0), with the mate on (5,0).
		move.cwp.makeWaypointPathLegal();
		Assert.Equal(Cell(3, 0), move.cwp.path.lastCell());
		Assert.Equal(0f, move.cwp.endRotation());

		// Undo brings back the (5,0) end and its rotation of 90; holding position then leaves only
		// the start placement.
		move.cwp.undoLastAction();
		Assert.Equal(Cell(5, 0), move.cwp.path.lastCell());
		Assert.Equal(90f, move.cwp.endRotation());
		move.cwp.setHoldPosition(false);
		Assert.Equal(1, move.cwp.path.Length());
		Assert.True(move.cwp.holdingPosition);
		Assert.Equal(90f, move.cwp.endRotation());

		MoveHalfSpeed slow = new MoveHalfSpeed(mate);
		slow.startChoices();
		slow.cwp.setPath(PathHelper.findPathAStar(mate.MyGridCell, Cell(9, 0)));
		slow.confirm();
		// The half-speed move toward (9,0) is cut to (8,0), three cells from (5,0), though the
		// mate's distance is 6.
		Assert.Equal(Cell(8, 0), slow.cwp.path.lastCell());
		mate.myAI.beginRound();
		Ticks(140);
		// The mate is still moving after 140 ticks and done at (8,0) by 150.
		Assert.True(mate.myAI.takingAction);
		Ticks(10);
		Assert.Equal(Cell(8, 0), mate.MyGridCell);
		Assert.False(mate.myAI.takingAction);
	}

	[Fact]
	public void EnemiesPlanningTogetherEndOnDifferentCells()
	{
		Level(
			"..........",
			"..........",
			"..........");
		Room(0, 0, 9, 2);
		Frames(1);
		EnemyCharacter first = Terrorist(1, 1, 90f, EnemySpawnPoint.behaviorType.Aggressive, 1f);
		EnemyCharacter second = Terrorist(1, 0, 90f, EnemySpawnPoint.behaviorType.Aggressive, 1f);
		game.propogateSound(Cell(4, 1), 10f);

		game.chooseEnemyAIs();

		// Planned together, the two enemies claim different end cells, and the first is already
		// taking action.
		Assert.NotEqual(first.myAI.endPlace.cell, second.myAI.endPlace.cell);
		Assert.True(first.myAI.endPlace.cell.isClaimed());
		Assert.True(second.myAI.endPlace.cell.isClaimed());
		Assert.True(first.myAI.takingAction);
	}

	[Fact]
	public void SuppressedEnemyInTheOpenMovesBehindCover()
	{
		Level(
			"....h.....",
			"..........",
			"..........");
		Room(0, 0, 9, 2);
		Frames(1);
		EnemyCharacter enemy = Terrorist(4, 1, 270f, EnemySpawnPoint.behaviorType.Defensive, 0.5f);
		EnemyCharacter covered = Terrorist(6, 0, 270f, EnemySpawnPoint.behaviorType.Defensive, 0.5f);
		covered.myAI = new HoldPositionAI(covered, 270f);
		CharacterAI coveredAI = covered.myAI;

		// After the suppression, with no chooseAIForRound call, the enemy in the open has an AI
		// ending at (5,0) beside the half cover, and Ticks alone walks it there. The covered enemy
		// keeps its AI object.
		Cell(4, 1).applySuppression(Cell(0, 1));
		Cell(6, 0).applySuppression(Cell(0, 1));

		Assert.Equal(Cell(5, 0), enemy.myAI.endPlace.cell);
		Assert.Same(coveredAI, covered.myAI);
		Ticks(150);
		Assert.Equal(Cell(5, 0), enemy.MyGridCell);
	}

	[Fact]
	public void AlertedPatrollerGoesBackToPatrolAfterQuietTurns()
	{
		Level(
			"..........",
			"..........");
		Room(0, 0, 9, 1);
		Frames(1);
		EnemyCharacter guard = Terrorist(2, 0, 90f, EnemySpawnPoint.behaviorType.Defensive, 0.5f);
		PatrolPoint post = new GameObject("Post").AddComponent<PatrolPoint>();
		post.transform.position = new Vector3(6, -0.5f, 1);
		post.directionToFace = 180f;
		guard.myPatrolInfo.doesPatrol = true;
		guard.myPatrolInfo.patrolPoints = new PatrolPoint[] { post };

		// One sound alerts the guard; each loop forgets sounds and advances currentTurn, so two
		// turns pass.
		game.propogateSound(Cell(0, 0), 5f);
		for (int turn = 1; turn <= 2; turn++)
		{
			guard.chooseAIForRound();
			Assert.True(guard.isAlerted);
			Assert.NotNull(guard.behaviorSelectorForAlerted.lastChosen);
			guard.knowledge.forgetSounds();
			game.currentTurn++;
		}
		// With two quiet turns past, the guard calms and heads for the post, whose position lies
		// on cell (6,1), ending there facing 180.
		guard.chooseAIForRound();
		Assert.False(guard.isAlerted);
		Assert.Equal(Cell(6, 1), guard.myAI.endPlace.cell);
		Assert.Equal(180f, guard.myAI.endPlace.rot);
	}

	class Marker : RecEvent
	{
		public int runs;

		public Marker(int frame)
		{
			startFrame = frame;
		}

		public override void execute()
		{
			runs++;
		}
	}

	[Fact]
	public void RecordingRollsBackAndPlaysEachEventOnceAtItsFrame()
	{
		Level(
			"....",
			"....");
		RecWaypointPath walk = new RecWaypointPath();
		float[] xs = { 0f, 0.4f, 0.8f, 1.2f, 1.4f };
		foreach (float x in xs)
		{
			walk.waypoints.Add(new RecWaypoint(Cell(Mathf.RoundToInt(x), 0), x, 0f, 90f, 90f, new Character.CharAnimState()));
		}
		// The x values round to cells 0, 0, 1, 1, 1. Rolling back to (0,0) leaves the path alone,
		// while rolling back to (1,0) holds each later waypoint at 0.8, the first in that cell,
		// keeping five.
		walk.RollBackToCell(Cell(0, 0));
		Assert.Equal(1.4f, walk.waypoints[4].locX);
		walk.RollBackToCell(Cell(1, 0));
		Assert.Equal(new[] { 0f, 0.4f, 0.8f, 0.8f, 0.8f }, walk.waypoints.ConvertAll(w => w.locX));

		GameRecording rec = game.gameRecording;
		rec.StartNewTurn();
		Marker[] marks = { new Marker(0), new Marker(5), new Marker(5), new Marker(9) };
		foreach (Marker mark in marks)
		{
			rec.AddEvent(mark);
		}
		rec.FinishedRecordingTurn();
		// At 5.7 the events at frames 0 and 5 run, and a second call at the same time runs none of
		// them again.
		rec.currentPlaybackTime = 5.7f;
		rec.ProcessEvents();
		rec.ProcessEvents();
		Assert.Equal(new[] { 1, 1, 1, 0 }, System.Array.ConvertAll(marks, m => m.runs));
		// At 9 the frame-9 event runs too.
		rec.currentPlaybackTime = 9f;
		rec.ProcessEvents();
		Assert.Equal(new[] { 1, 1, 1, 1 }, System.Array.ConvertAll(marks, m => m.runs));
	}
}
