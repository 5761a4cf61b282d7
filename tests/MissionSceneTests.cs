/*
 * Plays tactical missions through the tactical overlay. StartMission creates a squad with the
 * game's own squad creation, starts a level and keeps GameManager.m in the game field, which every
 * helper reads. ChooseDoor, BreachAt, RunTurn and Replay drive the play with tap and cell
 * commands, stepping frames until the game reaches an expected state or a frame cap. A second
 * StartMission swaps PlayerLoop.levelLoader so a test can edit the LevelManager before play
 * begins. Tests that change static settings, such as the game mode, difficulty, UAV or tutorial
 * mode, set them before the level starts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A mission played through the start, on a squad created by the game's own squad creation.
public class MissionSceneTests : GameTest
{
	/// <summary>
	/// Set by each start and read by every helper, so a start must come first.
	/// </summary>
	GameManager game;

	void StartMission(string level)
	{
		// The squad is created before the level loads, so the level spawns the squad held in
		// PlayerValues.currSquadInfo.
		MetroSquadCreationData.startCreation(1);
		MetroSquadCreationData.createSquad();
		Play.Start(level);
		// One frame runs before GameManager.m is read.
		Play.Run("frames 1");
		game = GameManager.m;
	}

	// all four soldiers to one door
	void ChooseDoor(string entry)
	{
		// Tapping a door icon and then each of the four portraits assigns all four soldiers to
		// that door.
		Play.Run("tap Level/" + entry + "/DoorIcon");
		for (int i = 0; i < 4; i++)
		{
			Play.Run("tap TacOverlay/DoorEntry/DoorPanel/Portrait" + i);
		}
	}

	// the breach at the chosen doors, then the countdown to the first planning phase
	void BreachAt(string entry)
	{
		ChooseDoor(entry);
		Play.Run("tap TacOverlay/BreachButton");
		// Seventy frames bring the game to ChoosingForTactic, as the door test asserts.
		Play.Run("frames 70");
	}

	// every soldier keeps his tactic or has the path drawn through the given cells, then the turn is simulated and played back
	void RunTurn(params string[] paths)
	{
		// An open generic popup is dismissed first so the taps below reach the soldier bar.
		if (NGUI_TacOverlay.tacOverlay.isGenericPopupUp)
		{
			Play.Run("tap TacOverlay/GenericPopup/OkButton");
		}
		for (int i = 0; i < 4; i++)
		{
			Play.Run("tap TacOverlay/SoldierBar/Soldier" + i + "/Mug");
			// A missing or empty entry leaves that soldier's tactic as it stands. For example,
			// ("", "", "9 5 7 7") draws a path only for soldier 2.
			if (i < paths.Length && paths[i] != "")
			{
				Play.Run("cell " + paths[i]);
			}
		}
		Play.Run("tap TacOverlay/BreachButton");
		// The 1000-frame cap stops a stuck turn from looping forever; the asserts afterwards then
		// catch the wrong state.
		for (int f = 0; f < 1000 && game.state != GameManager.GameState.ChoosingForTactic && game.state != GameManager.GameState.GameOver; f++)
		{
			Play.Run("frames 1");
		}
	}

	[Fact]
	public void AMissionStartsWithTheSquadChoosingDoorsAndTheEnemiesHidden()
	{
		StartMission("Kabul1");

		Assert.Equal(GameManager.GameState.SelectingDoors, game.state);
		Assert.Equal("CHOOSE YOUR BREACH POINTS", Text("TacOverlay/NextTurnIndicator"));
		// The spawned soldiers follow the order of the created squad's members.
		Assert.Equal(PlayerValues.currSquadInfo.teamMembers.Select(m => m.lastName), game.playerCharacters.Select(pc => pc.myInfo.lastName));
		Assert.Equal(6, game.enemyCharacters.Length);
		Assert.All(game.enemyCharacters, e => Assert.True(e.isHidden));
	}

	[Fact]
	public void ChoosingADoorStacksTheSquadThere()
	{
		StartMission("Kabul1");
		ChooseDoor("EntryB");
		// Soldier 2's bar shows the letter of the chosen door.
		Assert.Equal("B", Text("TacOverlay/SoldierBar/Soldier2/DoorLetter"));

		Play.Run("tap TacOverlay/BreachButton");
		Play.Run("frames 70");

		Assert.Equal(GameManager.GameState.ChoosingForTactic, game.state);
		Assert.All(game.playerCharacters, pc => Assert.Equal(0, pc.MyGridCell.zCoordinate));
		// After the countdown the squad stands on row 0, at entry door (12, 1).
		Assert.Equal(new Vector2(12, 1), game.playerCharacters[0].entryDoor.ToVector2());
	}

	[Fact]
	public void PlanningChoosesASoldiersMovement()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");

		Play.Run("tap TacOverlay/SoldierBar/Soldier1/Mug");
		Play.Run("frames 15");
		Play.Run("tap TacOverlay/Sidebar/Move/Slider");
		Play.Run("frames 15");
		Play.Run("tap TacOverlay/Sidebar/Move2/Button");

		// Move2 in the move sidebar sets half speed and switches the current tactic to
		// MoveHalfSpeed.
		Assert.Equal(Character.TacticVariation.HalfSpeed, game.playerCharacters[1].tacticVariation);
		Assert.IsType<MoveHalfSpeed>(game.currentTactic);
	}

	[Fact]
	public void PlanningDrawsASoldiersPathIntoTheRoom()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		ChooseWaypointPath path = ((MoveIndividual)game.currentTactic).cwp;
		// Planning opens on a MoveIndividual path already ending at the door cell (25, 11).
		Assert.Equal(new Vector2(25, 11), path.path.lastCell().ToVector2());

		Play.Run("cell 25 11 23 11 21 11 21 13");

		Assert.Equal(new Vector2(21, 13), path.path.lastCell().ToVector2());
		// Undo drops the drawn cells and leaves the door as the end again.
		Play.Run("tap TacOverlay/UndoButton");
		Assert.Equal(new Vector2(25, 11), path.path.lastCell().ToVector2());
	}

	[Fact]
	public void ATurnIsSimulatedThenPlayedBack()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");

		RunTurn();

		// One turn is recorded and the breached door is open.
		Assert.Single(game.gameRecording.turns);
		Assert.Equal(GridCell.doorState.Open, GridManager.gridManager.getCell(25, 11).myDoorState);
		// the charge goes off at the door
		Assert.Contains(PlayerLoop.SceneRoots(), g => g.name == "frag(Clone)" && Vector3.Distance(g.transform.position, new Vector3(25, 0, 11)) < 1);
		Assert.Equal(GameManager.GameState.ChoosingForTactic, game.state);
		// Play returns to planning for turn 2.
		Assert.Equal(2, game.currentTurn);
	}

	[Fact]
	public void EnemiesHearTheBreachAndMove()
	{
		StartMission("Kabul1");
		// Positions are taken before the breach, in the same order as enemyCharacters, so each
		// enemy is compared with its own spawn cell.
		Vector2[] spawned = game.enemyCharacters.Select(e => e.MyGridCell.ToVector2()).ToArray();
		BreachAt("EntryA");

		RunTurn();

		Assert.All(game.enemyCharacters, e => Assert.True(e.isAlerted));
		Assert.Contains(game.enemyCharacters, e => e.MyGridCell.ToVector2() != spawned[System.Array.IndexOf(game.enemyCharacters, e)]);
	}

	[Fact]
	public void TheEndOfAMissionLeadsToTheAfterActionReport()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		// Up to 15 turns are played until game over, then up to 300 frames for the popup. The
		// title must match the success flag either way.
		for (int turn = 0; turn < 15 && game.state != GameManager.GameState.GameOver; turn++)
		{
			RunTurn();
		}
		for (int f = 0; f < 300 && !NGUI_TacOverlay.tacOverlay.prePostActionPopup.activeSelf; f++)
		{
			Play.Run("frames 1");
		}
		Assert.Equal(AfterActionReport.eMissionSuccess ? "MISSION COMPLETE" : "MISSION FAILURE", Text("TacOverlay/MissionComplete/Text"));

		Play.Run("tap TacOverlay/PostActionPopup/PrePoport");
		Play.Run("frames 2");

		Assert.Equal("AfterActionReportUI", Application.loadedLevelName);
	}

	[Fact]
	public void ABombDefusalIsLostWhenTheBombsGoOff()
	{
		GameManager.currGameMode = GameManager.GameMode.BombDefusal;
		StartMission("BLD_Kabul1");
		// The bomb level has two bombs. Ten turns with no orders let their timer run out.
		Assert.Equal(2, game.bombs.Length);
		BreachAt("EntryA");
		for (int turn = 0; turn < 10 && game.state != GameManager.GameState.GameOver; turn++)
		{
			RunTurn();
		}

		Assert.Equal("MISSION FAILURE", Text("TacOverlay/MissionComplete/Text"));
		Assert.True(game.timeForBombsToGoOff <= 0.005f);
	}

	[Fact]
	public void ABombDefusalIsWonByDefusingEveryBombInTime()
	{
		GameManager.currGameMode = GameManager.GameMode.BombDefusal;
		StartMission("BLD_Kabul1");
		for (int i = 0; i < 4; i++)
		{
			// "AABB" sends soldiers 0 and 1 to EntryA and soldiers 2 and 3 to EntryB.
			Play.Run("tap Level/Entry" + "AABB"[i] + "/DoorIcon");
			Play.Run("tap TacOverlay/DoorEntry/DoorPanel/Portrait" + i);
		}
		Play.Run("tap TacOverlay/BreachButton");
		Play.Run("frames 70");
		RunTurn();
		// These paths, drawn over two turns, bring the squad to what both bombs need. The test
		// then expects both bombs to be defused before the timer ends.
		RunTurn("25 11 21 16", "", "12 1 9 5", "12 0 10 3");
		RunTurn("", "", "9 5 7 7");
		for (int turn = 0; turn < 5 && game.state != GameManager.GameState.GameOver; turn++)
		{
			RunTurn();
		}
		for (int f = 0; f < 300 && !NGUI_TacOverlay.tacOverlay.prePostActionPopup.activeSelf; f++)
		{
			Play.Run("frames 1");
		}

		Assert.Equal("MISSION COMPLETE", Text("TacOverlay/MissionComplete/Text"));
		Assert.All(game.bombs, b => Assert.Equal(Bomb.BombState.Defused, b.myState));
		Assert.True(AfterActionReport.eMissionSuccess && game.timeForBombsToGoOff > 0);
	}

	[Fact]
	public void OneTapOnQuitWhileChoosingDoorsOpensTheQuitPopup()
	{
		StartMission("Kabul1");
		Play.Run("tap TacOverlay/QuitButton");
		Assert.True(NGUI_TacOverlay.tacOverlay.isQuitPopupUp);
	}

	[Fact]
	public void TheUavShowsTheEnemiesBeforeTheDoorsAreChosen()
	{
		// Set before the start, so the level opens in UavReveal; 300 frames later door choice
		// begins with the enemies shown.
		GameManager.useUav = true;
		StartMission("Kabul1");
		Assert.Equal(GameManager.GameState.UavReveal, game.state);

		Play.Run("frames 300");

		Assert.Equal(GameManager.GameState.SelectingDoors, game.state);
		Assert.All(game.enemyCharacters, e => Assert.False(e.isHidden));
	}

	[Fact]
	public void TheTutorialStacksTheSquadAtTheFirstDoor()
	{
		// The tutorial level is started directly, with no squad created here, and waits for a
		// tutorial action.
		PlayerValues.tutorialMode = true;
		Play.Start("TutorialLand2");
		Play.Run("frames 1");
		game = GameManager.m;
		Assert.Equal(GameManager.GameState.WaitForTutAction, game.state);
		Assert.Equal(new Vector2(25, 11), game.playerCharacters[0].entryDoor.ToVector2());

		Play.Run("frames 160");
		// After 160 frames, selecting the first soldier gives the tutorial's own path tactic.
		Play.Run("tap TacOverlay/SoldierBar/Soldier0/Mug");

		Assert.IsType<TutorialPath>(game.currentTactic);
	}

	// the level is built, then changed before the GameManager's Start runs
	void StartMission(string level, System.Action<LevelManager> change)
	{
		MetroSquadCreationData.startCreation(1);
		MetroSquadCreationData.createSquad();
		// The loader still loads the scene, then hands its LevelManager to the change before play
		// continues.
		PlayerLoop.levelLoader = name =>
		{
			Scenes.Load(name);
			change((LevelManager)Object.FindObjectOfType(typeof(LevelManager)));
		};
		// Three frames pass before GameManager.m is read.
		Application.LoadLevel(level);
		Play.Run("frames 3");
		game = GameManager.m;
	}

	void Replay()
	{
		Play.Run("tap TacOverlay/ReplayButton");
		// A replay is done once the state returns to planning, within 1000 frames.
		for (int f = 0; f < 1000 && game.state != GameManager.GameState.ChoosingForTactic; f++)
		{
			Play.Run("frames 1");
		}
	}

	// the frames in which a replay ticks it
	class TickedEvent : RecTimerEvent
	{
		public System.Collections.Generic.List<int> frames = new System.Collections.Generic.List<int>();

		public override void tick()
		{
			// Each tick stores the frame number, so the number of ticks per replay can be
			// compared.
			frames.Add(Time.frameCount);
		}
	}

	[Fact]
	public void ShowingAndHidingTheSpawnPointVisualsKeepsTheEnemyLayout()
	{
		StartMission("Kabul1");
		LevelManager level = game.levelManager;
		// The count is taken before the visuals are toggled. Each spawn point gets a visual object
		// first, so both messages have something to show and destroy.
		int spawnPoints = level.enemyLayouts[0].spawnPoints.Count;
		foreach (EnemySpawnPoint point in Object.FindObjectsOfType(typeof(EnemySpawnPoint)))
		{
			point.visual = new GameObject("Visual");
		}

		level.gameObject.SendMessage("ShowEnemySpawnVisuals");
		Assert.Equal(spawnPoints, level.enemyLayouts[0].spawnPoints.Count);
		level.gameObject.SendMessage("DestroyEnemySpawnVisuals");
		Assert.Equal(spawnPoints, level.enemyLayouts[0].spawnPoints.Count);
		// A nonzero count keeps the equal counts from passing on an empty layout.
		Assert.True(spawnPoints > 0);
	}

	[Fact]
	public void TheChosenEnemyLayoutSaysWhetherTheEnemiesAreShown()
	{
		// Difficulty 4 is set before the start. The hook gives the hard list a single layout that
		// copies layout 0's enemies and spawn points into new lists, has no guaranteed points and
		// shows its enemies.
		GameManager.difficulty = 4;
		StartMission("Kabul1", lm =>
		{
			LevelManager.EnemyLayout hard = new LevelManager.EnemyLayout();
			hard.enemiesToSpawn = lm.enemyLayouts[0].enemiesToSpawn;
			hard.spawnPoints = new System.Collections.Generic.List<EnemySpawnPoint>(lm.enemyLayouts[0].spawnPoints);
			hard.guaranteedSpawnPoints = new System.Collections.Generic.List<EnemySpawnPoint>();
			hard.showEnemies = true;
			lm.enemyLayoutsHard = new System.Collections.Generic.List<LevelManager.EnemyLayout> { hard };
		});

		Assert.Equal(GameManager.GameState.SelectingDoors, game.state);
		Assert.All(game.enemyCharacters, e => Assert.False(e.isHidden));
	}

	[Fact]
	public void TheTurnAfterAReplayStillSlowsDownAtItsEnd()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		RunTurn();
		Replay();
		Assert.Equal(GameManager.GameState.ChoosingForTactic, game.state);

		for (int i = 0; i < 4; i++)
		{
			Play.Run("tap TacOverlay/SoldierBar/Soldier" + i + "/Mug");
		}
		Play.Run("tap TacOverlay/BreachButton");
		// The lowest timeScale seen during the second turn's playback must fall below 0.5.
		float slowest = 1f;
		for (int f = 0; f < 1000 && game.state != GameManager.GameState.ChoosingForTactic && game.state != GameManager.GameState.GameOver; f++)
		{
			Play.Run("frames 1");
			if (game.state == GameManager.GameState.TurnPlayback)
			{
				slowest = Mathf.Min(slowest, Time.timeScale);
			}
		}

		Assert.True(slowest < 0.5f);
	}

	[Fact]
	public void EachReplayTicksATimerEventAsOftenAsTheFirst()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		RunTurn();
		TickedEvent timer = new TickedEvent();
		// The event is added to the recorded turn, so each replay of that turn ticks it.
		game.gameRecording.CurrentTurn.timerEvents.Add(timer);

		Replay();
		int first = timer.frames.Count;
		Replay();

		Assert.NotEqual(0, first);
		// The second replay adds as many ticks as the first gave.
		Assert.Equal(first, timer.frames.Count - first);
	}

	// a soldier stood on a cell of the room, as a turn would have moved him there
	static void PutOn(Character c, int x, int z)
	{
		// He is removed from his old cell first, then moved with his virtuaMan before
		// setupGridCoordinates reads the new position.
		c.MyGridCell.occupants.Remove(c);
		c.transform.position = GridManager.gridManager.getCell(x, z).position;
		c.virtuaMan.position = c.transform.position;
		c.setupGridCoordinates();
	}

	[Fact]
	public void AMedicTapsTheFallenMateHeIsToStabilize()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		PlayerCharacter[] squad = game.playerCharacters;
		// In this squad, soldier 1 is the medic.
		Assert.Equal(CharacterInfo.EnumeratedSpec.Medic, squad[1].myInfo.enumeratedSpec);
		PutOn(squad[1], 23, 11);
		PutOn(squad[2], 21, 11);
		PutOn(squad[3], 24, 12);
		// Two mates are downed, one at (21, 11) and one at (24, 12). The tapped cell must pick the
		// one standing there.
		squad[2].takeDamage(1000, Character.damageType.bullet, Vector3.zero, game.enemyCharacters[0]);
		squad[3].takeDamage(1000, Character.damageType.bullet, Vector3.zero, game.enemyCharacters[0]);
		Play.Run("tap TacOverlay/SoldierBar/Soldier1/Mug");
		Play.Run("frames 15");
		game.startChoosingForStabilize();
		Play.Run("frames 3");

		Play.Run("cell 24 12");

		Assert.Equal(squad[3], ((UseStabilize)game.currentTactic).useSpecial.targetCharacter);
	}

	[Fact]
	public void APathDrawnBackToItsStartOrPastTheSoldiersReachEndsWithinIt()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		RunTurn();
		PutOn(game.playerCharacters[1], 23, 11);
		Play.Run("tap TacOverlay/SoldierBar/Soldier1/Mug");
		Play.Run("frames 15");
		ChooseWaypointPath path = ((MoveIndividual)game.currentTactic).cwp;

		// a cell out and back: he stays, and the drawing ends
		Play.Run("cell 23 11 22 11 23 11");
		Assert.True(path.finishedDrawing);
		// The out-and-back leaves a path of one cell.
		Assert.Equal(1, path.path.Length());
		// The mesh is kept so the test can later see it destroyed. A destroyed Unity object
		// compares equal to null.
		Mesh cleared = Play.Find("DrawnPath").GetComponent<MeshFilter>().sharedMesh;

		// two cells at a time, round and past his reach: the path is cut back within it
		Play.Run("cell 23 11 24 9 22 9 22 13");
		Assert.Equal(new Vector2(22, 13), path.path.lastCell().ToVector2());
		Assert.True(path.path.physicalLength() <= path.maxPathDistance());
		// the mesh left by the last drawing went with the first one drawn after it
		Assert.True(cleared == null);

		Play.Run("tap TacOverlay/UndoButton");
		// After an undo, the same out-and-back followed by a further cell ends the path at (23,
		// 18).
		Play.Run("cell 23 11 22 11 23 11 23 18");
		Assert.Equal(new Vector2(23, 18), path.path.lastCell().ToVector2());
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void QuitAfterADeclinedDefibrillatorQuitsTheMission()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		// a defibrillator in the kit, and a man down who is not revived
		NGUI_TacOverlay.tacOverlay.numDefibsAvailable = 1;
		PlayerCharacter fallen = game.playerCharacters[2];
		fallen.takeDamage(1000, Character.damageType.bullet, Vector3.zero, game.enemyCharacters[0]);
		Play.Run("tap TacOverlay/SoldierBar/Soldier2/Mug");
		Play.Run("tap TacOverlay/QuitPopup/QuitNoButton");

		Play.Run("tap TacOverlay/QuitButton");
		Play.Run("tap TacOverlay/QuitPopup/QuitYesButton");

		// Quitting with Yes leaves the soldier dead and loads the loading scene.
		Assert.True(fallen.isDead());
		Assert.Equal("LoadingLand", Application.loadedLevelName);
	}

	[Fact]
	public void ATapOnAnEnemyNotYetSeenDoesNotMakeHimTheSurpriseTarget()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		EnemyCharacter hidden = game.enemyCharacters[0];
		// his body, which a tap hits, on the enemies' layer
		hidden.gameObject.AddComponent<CharacterController>();
		hidden.gameObject.layer = LayerMasks.enemyLayer;
		Play.Run("tap TacOverlay/SoldierBar/Soldier2/Mug");
		Play.Run("frames 15");
		game.startChoosingForSurprise();
		Play.Run("frames 3");

		// The tap lands on his cell; he stays hidden, and no surprise target is set.
		Play.Run("cell " + hidden.MyGridCell.xCoordinate + " " + hidden.MyGridCell.zCoordinate);

		Assert.True(hidden.isHidden);
		Assert.Null(((SurpriseTactic)game.currentTactic).chooseSurprise.targetCharacter);
	}

	// in the second turn, a soldier picks his first or second item from the sidebar
	void PlanItem(int soldier, int item)
	{
		// Includes the breach and the first turn, so callers only start the mission before it.
		BreachAt("EntryA");
		RunTurn();
		Play.Run("tap TacOverlay/SoldierBar/Soldier" + soldier + "/Mug");
		Play.Run("frames 15");
		Play.Run("tap TacOverlay/Sidebar/Item/Slider");
		Play.Run("frames 15");
		Play.Run("tap TacOverlay/Sidebar/Item" + item + "/Button");
	}

	[Fact]
	public void AMedpackPlannedInTurnTwoIsUsedInThatTurn()
	{
		StartMission("Kabul1");
		PlanItem(1, 1);
		// The command panel names the medpack, and the item slot is empty after the turn.
		Assert.EndsWith("(USING A MEDPACK)", Text("TacOverlay/CommandPanel"));

		RunTurn();

		Assert.Null(game.playerCharacters[1].itemOne);
	}

	[Fact]
	public void AFragGrenadeFliesToItsCellAndGoesOffThere()
	{
		StartMission("Kabul1");
		PlanItem(0, 1);
		Play.Run("cell 18 11");

		RunTurn();

		Assert.Null(game.playerCharacters[0].itemOne);
		// The turn records exactly one throw, starting from the soldier and landing within 0.01 of
		// cell (18, 11).
		RecEventThrowGrenade toss = game.gameRecording.CurrentTurn.timerEvents.OfType<RecEventThrowGrenade>().Single();
		Assert.Equal(game.playerCharacters[0].transform.position, toss.startPos);
		Assert.True(Vector3.Distance(GridManager.gridManager.getCell(18, 11).position, toss.thrownGrenade.transform.position) < 0.01f);
	}

	[Fact]
	public void HalfSpeedIsKeptForAManWhoseWalkToTheDoorIsBeyondItsReach()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		Play.Run("tap TacOverlay/SoldierBar/Soldier2/Mug");
		Play.Run("frames 15");
		Play.Run("tap TacOverlay/Sidebar/Move/Slider");
		Play.Run("frames 15");
		Play.Run("tap TacOverlay/Sidebar/Move2/Button");
		Play.Run("tap TacOverlay/SoldierBar/Soldier3/Mug");
		// Selecting the next soldier keeps soldier 2 at half speed, and the turn still completes
		// to turn 2.
		Assert.Equal(Character.TacticVariation.HalfSpeed, game.playerCharacters[2].tacticVariation);

		RunTurn();

		Assert.Equal(2, game.currentTurn);
	}

	[Fact]
	public void DragTwistAndPinchMoveTurnAndZoomTheCamera()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		Play.Run("frames 60");
		GameCamera cam = game.gameCamera;
		float x = cam.pivot.position.x, zoom = cam.notFov;

		Play.Run("drag -100 0");
		Play.Run("twist 40");
		Play.Run("pinch 20");

		// A drag of −100 moves the pivot more than 3 on x, a twist of 40 turns it to 10 degrees,
		// and a pinch of 20 lowers notFov by more than 10.
		Assert.True(cam.pivot.position.x < x - 3);
		Assert.Equal(10, cam.pivot.eulerAngles.y, 1);
		Assert.True(cam.notFov < zoom - 10);
	}

	[Fact]
	public void TheBreachLiftsTheFogOffTheRoomOnly()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		RunTurn();

		FogOfWar fog = GridManager.gridManager.fogOfWar;
		Color[] cells = ((Texture2D)fog.renderer.material.mainTexture).GetPixels(0);
		// Index 11 × 28 + 20 = 328 reads column 20 of row 11 in rows of 28 pixels, which is inside
		// the breached room. Pixel 0, a corner, stays unseen.
		Assert.Equal(fog.visibleColor, cells[11 * 28 + 20]);
		Assert.Equal(fog.unseenColor, cells[0]);
	}

	[Fact]
	public void TheAmbienceFallsSilentWhileTimeIsStopped()
	{
		StartMission("Kabul1");
		BreachAt("EntryA");
		RunTurn();
		Play.Run("frames 1");
		AudioObject ambience = Object.FindObjectsOfType(typeof(AudioObject)).Cast<AudioObject>().Single(a => a.audioID == "AmbienceKabul");
		// With time stopped after the turn, the ambience is silent. Starting a replay brings it
		// back to full volume within five frames.
		Assert.Equal(0, ambience.volume);

		Play.Run("tap TacOverlay/ReplayButton");
		Play.Run("frames 5");
		Assert.Equal(1, ambience.volume);
	}

	[Fact]
	public void TheLevelsSignScrollsItsTexture()
	{
		StartMission("Kabul1");
		Play.Run("frames 30");

		// After 30 frames the sign's UV offset reads (1.1, 0.0).
		Assert.Equal("(1.1, 0.0)", Play.Run("field Level/ScrollingSign ScrollingUVs uvOffset"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void ASurpriseShotSparksOnTheRailingInItsWay()
	{
		MetroSquadCreationData.startCreation(1);
		MetroSquadCreationData.createSquad();
		// The squad is reloaded before the edit and saved after it, so the level loads the raised
		// level.
		SaveGame.ReloadFromPlayerPrefs();
		// a weapons sergeant of level 30, who has his surprise
		PlayerValues.currSquadInfo.teamMembers[2].level = 30;
		SaveGame.SaveToPlayerPrefs();
		Play.Start("Kabul1");
		Play.Run("frames 1");
		game = GameManager.m;
		BreachAt("EntryA");
		RunTurn();
		Play.Run("tap TacOverlay/SoldierBar/Soldier2/Mug");
		Play.Run("frames 15");
		Play.Run("tap TacOverlay/Sidebar/Tactic/Slider");
		Play.Run("frames 15");
		// Tactic2 in the tactic sidebar is the surprise chosen for soldier 2.
		Play.Run("tap TacOverlay/Sidebar/Tactic2/Button");
		RunTurn();

		// The shot leaves a spark object near z 13, where the railing stands in its way.
		Assert.Contains(PlayerLoop.SceneRoots(), g => g.name == "default(Clone)" && Mathf.Abs(g.transform.position.z - 13) < 0.2f);
	}
}
