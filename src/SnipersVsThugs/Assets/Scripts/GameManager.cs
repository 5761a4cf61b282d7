/*
 * Runs a single mission of a turn-based squad shooter and keeps its shared state behind the static
 * m reference, which Awake sets for other code to use. Start spawns the bombs in bomb-defusal
 * mode, the enemies along with a hidden reserve for later bomb waves, and the four soldiers, then
 * opens with a UAV sweep, door selection or a scripted tutorial. Update acts on whatever the state
 * field names. During planning each soldier is focused in turn and a Tactic is built, reused or
 * cancelled for him. startActionPhase then makes preCalculateTurn run on the next frame, which
 * simulates the whole round at once by calling runFrameTick in a loop and records it into
 * GameRecording. turnPlayback replays that recording frame by frame, and evaluateWinLose then
 * either returns to planning or calls gameWon or gameLost, which score stars, award XP and silver,
 * and save.
 */
using EveryplayMiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class GameManager : MonoBehaviour
{

	/// <summary>
	/// Entry point listed by the level manager: a door cell on grid 0, the spawn points soldiers
	/// start on, and the cutscene, icon and camera points for breaching through that door. Start
	/// and SetupTutorial index spawnPoints 0 to 3, so any entry used by the squad needs at least
	/// four.
	/// </summary>
	[Serializable]
	public class InsertionPoint
	{
		public InsertionPoint()
		{
		}

		public WorldDoor GetWorldDoor()
		{
			// doorCell holds grid indices as floats, x for the column and y for the z row, so both
			// are rounded before indexing grid 0.
			return GridManager.gridManager.grids[0][Mathf.RoundToInt(this.doorCell.x), Mathf.RoundToInt(this.doorCell.y)].worldDoor;
		}

		public void generateFromDoorCoords(string parentName)
		{
		}

		public string name;
		public Vector2 doorCell;
		public PlayerSpawnPoint[] spawnPoints;
		public BreachCutscene breachCutscene;
		public Transform doorIconDrawPoint;
		public Transform cameraPoint;
		public bool startsOpen;
		public bool noDoor;
		public bool allowNormalBreach=true;
		public bool allowExplosiveBreach=true;
		public bool allowShotgunBreach=true;
		public bool allowLockpickBreach=true;
	}

	[Serializable]
	public class DeathAnimCurves
	{
		public AnimationCurve fallForward;
		public AnimationCurve fallForward2;
		public AnimationCurve fallBackward;
		public AnimationCurve fallOnButt;
	}

    /// <summary>
    /// Update acts on this value each frame. A normal loop goes SelectingDoors, then
    /// SelectingSoldier, FocusedOnSoldier and ChoosingForTactic while planning, PreCalculating for
    /// the one-frame simulation, TurnPlayback while the recording plays, and WaitingToEvaluate
    /// before planning starts again.
    /// </summary>
    public enum GameState
	{
		ChoosingForTactic,
		ExecutingMove,
		GameOver,
		DisplayingTurnTaker,
		SelectingSoldier,
		FocusedOnSoldier,
		WaitingToEvaluate,
		SelectingDoors,
		BreachingCutscene,
		PreCalculating,
		TurnPlayback,
		WaitForTutAction,
		UavReveal,
		BombFailure,
		Paused
	}
	
	/// <summary>
	/// Static, so the mode chosen before the scene loads carries into it. Its default of 0 is
	/// TerroristHunt; doingBombDefusal and runFrameTick read it.
	/// </summary>
	public static GameManager.GameMode currGameMode;
	
	/// <summary>
	/// Length of one simulated round in seconds. preCalculateTurn records at most this many seconds
	/// of ticks, and runFrameTick closes the round one tick after its clock reaches this value.
	/// </summary>
	public const float timePerRound = 5f;
	public const float timeForMovement = 5f;
	/// <summary>
	/// Seconds left before the bombs go off, counted across the whole mission rather than per
	/// round. Start replaces it with the level's limit for the difficulty, and runFrameTick
	/// subtracts from it during simulation, so after a round it already holds the end-of-round
	/// value.
	/// </summary>
	public float timeForBombsToGoOff = 8.0f;
	/// <summary>
	/// Countdown shown on screen. turnPlayback runs it down with real time but never lets it fall
	/// below timeForBombsToGoOff, so the display catches up with the simulated value while the
	/// round plays back.
	/// </summary>
	public float visualTimeForBombsToGoOff = 10.0f;
	private const float totalTimeForFade=1f;
	/// <summary>
	/// Both fade timers start at one second and are reset when bomb failure begins;
	/// handleBombFailure counts white down first, then black.
	/// </summary>
	private float timeToFadeWhite = totalTimeForFade;
	private float timeToFadeBlack = totalTimeForFade;
	/// <summary>
	/// Base XP each soldier gets at mission end; gameWon and gameLost add the per-kill, per-assist
	/// and per-special amounts below to it.
	/// </summary>
	public static int xpGain = 150;
	/// <summary>
	/// Overwritten with the level's silver reward in gameWon and gameLost before any multiplier is
	/// applied, so the value here is only a starting default.
	/// </summary>
	public static int silverGain = 75;
	public static int xpPerKill = 25;
	public static int xpPerAssist = 5;
	public static int xpPerSpecial = 10;
	/// <summary>
	/// Cap on enemy bodies left visible; preCalculateTurn hides the oldest until no more than this
	/// many remain.
	/// </summary>
	public const int maxNumEnemiesDead = 8;
	/// <summary>
	/// Share of defusal that starts the second bomb wave; Start replaces it with the level's value
	/// for the difficulty.
	/// </summary>
	public static float percDefusalFor2ndWave = 0.7f;
	public Camera overlayCam;
	public bool invincibleMans;
	public bool badFpsSimulator;
	
	public bool doFakeDifficulty;
	/// <summary>
	/// Difficulty from 1 to 5. Every switch in this class maps 1 to the level's very-easy values
	/// through 5 to very-hard, and any value outside that range leaves each switch's defaults in
	/// place.
	/// </summary>
	public static int difficulty=1;
	public int fakeDifficultySetting=1;
	public bool fakeBombDefusal;
	
	public GameCamera gameCamera;
    public Camera behindManCam;
	[NonSerialized]
	public GameRecording gameRecording;
	/// <summary>
	/// Cleared when a freshly simulated round starts playing. While it is false, reaching
	/// WaitingToEvaluate evaluates win or loss; once evaluateWinLose sets it, a later replay
	/// returns straight to planning.
	/// </summary>
	public bool playedFirstReplay;
	
	[NonSerialized]
	public float currRoundTime;

	/// <summary>
	/// Scene-wide instance set in Awake. Many methods here reach state through it as well, and
	/// clearStaticVariables sets it back to null.
	/// </summary>
	public static GameManager m;
    /// <summary>
    /// Set before the mission to request the UAV sweep. Start clears it after use, so it applies to
    /// one mission only, and records the use in usedUAV so the consumable is removed at mission
    /// end.
    /// </summary>
    public static bool useUav;
	private bool usedUAV;
	public Transform uavBlob;
	public bool breachCutsceneEnded;
	public bool isFirstTurn;
	/// <summary>
	/// Guards the end-of-round time slowdown so its tweens start only once per playback; it is
	/// reset at playback time 0 and in evaluateWinLose.
	/// </summary>
	private bool turnSlowdownStarted;
	
	/// <summary>
	/// Set by gameOverGeneral. After that, instant replays end in GameOver and instantReplayDone
	/// does nothing.
	/// </summary>
	private bool missionOver;

	public ParticlePlayer particlePlayer;
	
	public GameManager.GameState state = GameState.SelectingDoors;
	/// <summary>
	/// Tactic being edited during planning; null when none is open. The startChoosingFor methods
	/// cancel or convert it before replacing it.
	/// </summary>
	public Tactic currentTactic;

	// characters
	public PlayerCharacter sealPrefab;
	public PlayerCharacter jtf2Prefab;
	public PlayerCharacter sfPrefab;
	public PlayerCharacter rangersPrefab;
	public PlayerCharacter sasPrefab;
	public Squad playerSquad;
	
	//The number we have selected for our surprise entry position
	public int selectedInsertionPoint;

	// game objects we create
	public List<EnemyCharacter> deadEnemies = new List<EnemyCharacter>();
	/// <summary>
	/// Start replaces this list with one holding only the level manager's room.
	/// </summary>
	public List<Room> rooms = new List<Room>();
	public Material[] ghostMats;
	
	// variables for the contained objects and player characters in our area
	public PlayerCharacter[] playerCharacters;
	/// <summary>
	/// Holds, in order, the randomly placed enemies, the guaranteed ones, then the hidden reserve
	/// used for bomb waves. Each enemy's index here is also its recording id.
	/// </summary>
	public EnemyCharacter[] enemyCharacters;
	public Bomb[] bombs;
	public MissionEvent[] missionEvents;
	/// <summary>
	/// Reserve enemies not yet placed on the map; spawnNewEnemyCharacter takes one out each time a
	/// bomb wave brings in a new enemy.
	/// </summary>
	private List<EnemyCharacter> enemySpawnPool;
	
	/// <summary>
	/// Starts at 1 and is raised by actionsDoneStartPlanning when a round ends with no result; the
	/// tutorial's scripted enemy moves key off it.
	/// </summary>
	public int currentTurn = 1;
	public DeathAnimCurves deathAnimCurves;
	
	// going through actions variables
	public int actionsTakenThisTurn;
	/// <summary>
	/// Seconds left before the between-turn banner hides and play carries on; Update lowers it by
	/// GarnotixTimer.deltaTime.
	/// </summary>
	public float betweenTurnCountdown;
	
	/// <summary>
	/// Rooms whose cells are all marked seen. revealRoom adds each room once, and unrevealRooms
	/// clears them all.
	/// </summary>
	public List<Room> revealedRooms;
	
	/// <summary>
	/// Door cells an enemy has found to be wedged; knownToBeWedged looks them up.
	/// </summary>
	public List<GridCell> knownWedges = new List<GridCell>();
	
	public static int selectedEnemyLayout;
	
	[NonSerialized]
	public LevelManager levelManager;
	// gui
	public GameObject soldierBar;
	public TextMesh[] soldierNames;
	/// <summary>
	/// Soldier whose tactic the planning methods build. Every startChoosingFor method reads it, so
	/// FocusOnSoldier or FocusOnSoldierNoCameraMove must have set it first.
	/// </summary>
	public PlayerCharacter currentlyFocusedOnSoldier;
	
	public GameObject footSquare;
	public ParticleSystem waypointBeam;
	public ParticleSystem grenadeRadius;
	
	[NonSerialized]
	public OverlayElement fullCoverIcon;
	[NonSerialized]
	public OverlayElement halfCoverIcon;
	[NonSerialized]
	public OverlayElement targetIcon;
	[NonSerialized]
	public OverlayElement[] healthIcons;
	[NonSerialized]
	public OverlayElement stabilizeIcon;
	[NonSerialized]
	public OverlayElement bombIcon;
	
	[NonSerialized]
	public float actionCamMusicTime;
	[NonSerialized]
	public float planningMusicTime;
	
	/// <summary>
	/// Set when the simulated round ends early: all soldiers dead, all enemies dead outside bomb
	/// mode, or the bomb timer out. preCalculateTurn stops its loop on it, and it decides whether
	/// bomb failure starts.
	/// </summary>
	public bool allActionOver;

	
	/// <summary>
	/// Game random source. Start seeds it with a fixed value in the tutorial, so the same sequence
	/// comes every run, and uses the default constructor otherwise. Unity's Random is still called
	/// directly in many places here.
	/// </summary>
	[NonSerialized]
	public MersenneTwister rand;
	
	//Need a couple of ints to keep track of the number of breaching
	//charges and lockpicks used
	public int numBreachingChargesUsed = 0;
	/// <summary>
	/// Together with numBreachingChargesUsed above, this counts consumables spent on entry in
	/// preCalculateTurn. gameOverGeneral removes one inventory item for each count.
	/// </summary>
	public int numLockpicksUsed = 0;
	
	public Camera everyplayCam;
	public GameObject recordingText;
	
	public bool doingInstantReplay;
	public bool hasRecorded;
	public int timesRecorded;
	
	/// <summary>
	/// Enemies killed in the current turn, reported to achievements on each death; reset when a new
	/// turn begins and in startActionPhase.
	/// </summary>
	public static int enemiesKilledInTurn;
	
	//Only used when the game is failed, to keep track of the visual indications
	//of the bombs near each defuser as time runs out
	List<PooledObject> bombCellVisuals;

	/// <summary>
	/// Starts at minus two so the first UAV reveal always centers the camera, because Time.time
	/// minus this is already more than 0.75 seconds.
	/// </summary>
	private float lastEnemyRevealTime = -2f;

	/// <summary>
	/// Shows a pooled marker tile under each living, visible enemy when enabled, and returns all of
	/// them to the pool when disabled. Enabling twice without disabling adds a second set of tiles;
	/// planning turns them on, and executeTactics and preparePreCalculate turn them off.
	/// </summary>
	public void ToggleEnemyViewCells(bool enable)
	{
		if(enable)
		{
			foreach(EnemyCharacter eC in enemyCharacters)
			{
				if(!eC.isDead() && !eC.isHidden)
				{
					// Each tile sits 0.1 units above the enemy's cell position and goes into
					// enemyCellVisuals so it can be returned later.
					enemyCellVisuals.Add(PoolManager.p.SpawnPooledObject("ContainsEnemyCell", eC.MyGridCell.position+new Vector3(0,0.1f,0), Quaternion.identity) as CellVisual);
				}
			}
		}
		else
		{
			foreach(CellVisual cV in enemyCellVisuals)
			{
				cV.ReturnToPool();
			}
			enemyCellVisuals.Clear();
		}
	}
	
	/// <summary>
	/// Runs before any Start. It loads save data, applies the debug difficulty and mode overrides,
	/// publishes this instance as m, makes sure an audio controller exists, finds the level manager
	/// and starts its music, then sends the mission-start analytics events.
	/// </summary>
	void Awake()
	{
		SaveGame.Init();
		SaveGame.ReloadFromPlayerPrefs();
		AchievementManager.resetCurCheevos();
		
		// Lets a scene force a difficulty for testing. It replaces the static value for the rest
		// of the session, not just this scene.
		if (doFakeDifficulty) {
			difficulty=fakeDifficultySetting;
		}
		
		if (fakeBombDefusal) {
			currGameMode = GameManager.GameMode.BombDefusal;
		}
		
		gameRecording = GetComponent<GameRecording>();
		
		m = this;
		revealedRooms = new List<Room>();
		knownWedges = new List<GridCell>();
		
		PostActionPopup.roundsUsed = 0;
		
		// An audio controller is created from Resources only when none exists yet, and both
		// category pitches are then reset to normal.
		if (SingletonMonoBehaviour<AudioController>.Instance == null)
		{
            UnityEngine.Object.Instantiate(Resources.Load("AudioManager", typeof(GameObject)), Vector3.zero, Quaternion.identity);
			AudioController.SetCategoryPitch("SFX", 1f);
			AudioController.SetCategoryPitch("Music", 1f);
		}
		
		footSquare.SetActive(false);
		waypointBeam.gameObject.SetActive(false);
		// The scene must contain a LevelManager; nearly every later step reads layouts, events,
		// time limits and rewards from it.
		levelManager = ( UnityEngine.Object.FindObjectOfType( typeof( LevelManager ) ) as LevelManager );
		
		//Starts playing background music for the level
		AudioController.SetMusicPlaylist(levelManager.musicPlaylist);
		AudioController.PlayMusicPlaylist();
		
		ghostMats = new Material[2];
		ghostMats[0] = Resources.Load("Material/ghostHomie", typeof(Material)) as Material;
		// Both ghost material slots point to the same loaded material.
		ghostMats[1] = ghostMats[0];
		
        AchievementManager.loadedNewLevel();

        // The mission id is "terr_", then the short location, an underscore and the mission name.
        // The event is sent once with the id as a field, then again under a per-mission event name
        // with that field removed.
        var params1 = new Dictionary<string, object>();
        params1.Add("mode", "terr");
        string id = "terr_" + PlayerValues.currMissionLocationShort() + "_";
        id += PlayerValues.currentMissionName;
        params1.Add("mission_id", id);
        params1.Add("difficulty", difficulty);
        params1.Add("star_count", PlayerValues.totalStars);
        params1.Add("silver", PlayerValues.silver);
        params1.Add("consumables", PlayerValues.getTotalConsumables());
        params1.Add("squad_setup", squadSetupString());
        Apsalar.SendEvent("mission_start", params1);
        params1.Remove("mission_id");
        Apsalar.SendEvent("mission_start_" + id, params1);
	}
	
	// Use this for initialization
	void Start ()
	{
		// Builds the mission: picks and spawns bombs and enemies for the difficulty, spawns and
		// equips the four soldiers, creates the overlay icons, then chooses the opening state.
		// Overlay and level-manager singletons must already exist when this runs.
		NGUI_TacOverlay.tacOverlay.replayButton.SetActive(false);//should already be.. but just in case.	
		NGUI_TacOverlay.tacOverlay.replayButtonRec.SetActive(false);//should already be.. but just in case.	
		NGUI_TacOverlay.tacOverlay.replayUpload.SetActive(false);//should already be.. but just in case.
		
		
		if(TutorialManager.i!=null)
		{
			rand = new MersenneTwister(666);
		}
		else
		{
			rand = new MersenneTwister();
		}
		
		isFirstTurn = true;
		hideOverShoulderObjects();	
		
		//Note: we setup the bombs before the enemies so that the enemies can have the right info for raiding bombs
		if(currGameMode == GameManager.GameMode.BombDefusal)
		{
			// A layout is first drawn from the general list. Difficulties 1, 2, 4 and 5 replace it
			// with one from their own list when that list has entries, while 3 always keeps the
			// general pick. Every case sets the time limit and the second-wave share.
			int randBomb = UnityEngine.Random.Range(0,levelManager.bombLayouts.Count);
			LevelManager.BombLayout bLayout = levelManager.bombLayouts[randBomb];
			switch(difficulty)
			{
			case 1:
				if(levelManager.bombLayoutsVeryEasy.Count > 0)
				{
					randBomb = UnityEngine.Random.Range(0,levelManager.bombLayoutsVeryEasy.Count);
					bLayout = levelManager.bombLayoutsVeryEasy[randBomb];
				}
				timeForBombsToGoOff = levelManager.vryEasyBombTimeLimit;
				GameManager.percDefusalFor2ndWave = levelManager.vryEsyPercForBombWave2;
				break;
			case 2:
				if(levelManager.bombLayoutsEasy.Count > 0)
				{
					randBomb = UnityEngine.Random.Range(0,levelManager.bombLayoutsEasy.Count);
					bLayout = levelManager.bombLayoutsEasy[randBomb];
				}
				timeForBombsToGoOff = levelManager.easyBombTimeLimit;
				GameManager.percDefusalFor2ndWave = levelManager.easyPercForBombWave2;
				break;
			case 3:
				timeForBombsToGoOff = levelManager.medBombTimeLimit;
				GameManager.percDefusalFor2ndWave = levelManager.medPercForBombWave2;
				break;
			case 4:
				if(levelManager.bombLayoutsHard.Count > 0)
				{
					randBomb = UnityEngine.Random.Range(0,levelManager.bombLayoutsHard.Count);
					bLayout = levelManager.bombLayoutsHard[randBomb];
				}
				timeForBombsToGoOff = levelManager.hardBombTimeLimit;
				GameManager.percDefusalFor2ndWave = levelManager.hardPercForBombWave2;
				break;
			case 5:
				if(levelManager.bombLayoutsVeryHard.Count > 0)
				{
					randBomb = UnityEngine.Random.Range(0,levelManager.bombLayoutsVeryHard.Count);
					bLayout = levelManager.bombLayoutsVeryHard[randBomb];
				}
				timeForBombsToGoOff = levelManager.vryHardBombTimeLimit;
				GameManager.percDefusalFor2ndWave = levelManager.vryHrdPercForBombWave2;
				break;
			}
			
			visualTimeForBombsToGoOff = timeForBombsToGoOff;
			
			// Random bombs fill the front of the array and guaranteed ones follow. For example, 3
			// random and 1 guaranteed gives slots 0 to 2 from spawnPoints and slot 3 from
			// guaranteedSpawnPoints.
			bombs = new Bomb[bLayout.numBombsToSpawn+bLayout.guaranteedSpawnPoints.Count];
			for(int i=0;i<bLayout.numBombsToSpawn;i++)
			{
				int spawnIndex=0;
				// When there are exactly as many spawn points as bombs, each point is used in
				// order. Otherwise a point is drawn at random and removed from the layout's list
				// afterwards, so no point is used twice.
				if(bLayout.spawnPoints.Count == bLayout.numBombsToSpawn)
				{
					spawnIndex=i;
				}
				else
				{
					spawnIndex=UnityEngine.Random.Range(0,bLayout.spawnPoints.Count);
				}
				bombs[i]=bLayout.spawnPoints[spawnIndex].Spawn();
				bombs[i].name="Bomb "+i;
				// Each pin's index equals its bomb's index in the array.
				bombs[i].spawnMyPin(i);
				if(bLayout.spawnPoints.Count != bLayout.numBombsToSpawn)
				{
					bLayout.spawnPoints.RemoveAt(spawnIndex);
				}
				
			}
			for(int i=0;i<bLayout.guaranteedSpawnPoints.Count;i++)
			{
				int realIndex = bLayout.numBombsToSpawn+i;
				bombs[realIndex] = bLayout.guaranteedSpawnPoints[i].Spawn();
				bombs[realIndex].name="Bomb "+realIndex;
				bombs[realIndex].spawnMyPin(realIndex);
			}
			
			//the bomb countdown display
			NGUI_TacOverlay.tacOverlay.setTimeRemainingText(visualTimeForBombsToGoOff);
			NGUI_TacOverlay.tacOverlay.timeRemainingStuff.SetActive(true);
		}
		else
		{
			NGUI_TacOverlay.tacOverlay.timeRemainingStuff.SetActive(false);
		}
			
		// Size of the hidden enemy reserve for bomb waves: the level's maximum spawns per wave,
		// times the bomb count, times two. With a maximum of 2 and 3 bombs that is 2 × 3 × 2 = 12
		// reserve enemies; outside bomb mode it stays 0.
		int poolDude=0;
		enemySpawnPool = new List<EnemyCharacter>();
		if(doingBombDefusal())
		{
			//determine how many enemies to keep pooled for spawning in the blank valid spawnpoints around the
			//edges of the map
			switch(difficulty)
			{
			case 1:
				poolDude=(levelManager.vryEsyMaxBmbEnmySpwns)*bombs.Length*2;
				break;
			case 2:
				poolDude=(levelManager.easyMaxBmbEnmySpwns)*bombs.Length*2;
				break;
			case 3:
				poolDude=(levelManager.medMaxBmbEnmySpwns)*bombs.Length*2;
				break;
			case 4:
				poolDude=(levelManager.hardMaxBmbEnmySpwns)*bombs.Length*2;
				break;
			case 5:
				poolDude=(levelManager.vryHrdMaxBmbEnmySpwns)*bombs.Length*2;
				break;
			}
		}
        
		// Uses the same rule as the bomb layout: the general list first, replaced by the
		// difficulty's own list when it has entries. Difficulty 3 keeps the general pick but still
		// gets the medium event list.
		int randLayout = UnityEngine.Random.Range(0,levelManager.enemyLayouts.Count);
		LevelManager.EnemyLayout eLayout = levelManager.enemyLayouts[randLayout];
		
		//pick the enemy layout and the list of events for the difficulty
		switch(difficulty)
		{
		case 1:
			if(levelManager.enemyLayoutsVeryEasy.Count > 0)
			{
				randLayout = UnityEngine.Random.Range(0,levelManager.enemyLayoutsVeryEasy.Count);
				eLayout = levelManager.enemyLayoutsVeryEasy[randLayout];
			}
			missionEvents = levelManager.eventsVeryEasy;
			break;
		case 2:
			if(levelManager.enemyLayoutsEasy.Count > 0)
			{
				randLayout = UnityEngine.Random.Range(0,levelManager.enemyLayoutsEasy.Count);
				eLayout = levelManager.enemyLayoutsEasy[randLayout];
			}
			missionEvents = levelManager.eventsEasy;
			break;
		case 3:
			missionEvents = levelManager.eventsMedium;
			break;
		case 4:
			if(levelManager.enemyLayoutsHard.Count > 0)
			{
				randLayout = UnityEngine.Random.Range(0,levelManager.enemyLayoutsHard.Count);
				eLayout = levelManager.enemyLayoutsHard[randLayout];
			}
			missionEvents = levelManager.eventsHard;
			break;
		case 5:
			if(levelManager.enemyLayoutsVeryHard.Count > 0)
			{
				randLayout = UnityEngine.Random.Range(0,levelManager.enemyLayoutsVeryHard.Count);
				eLayout = levelManager.enemyLayoutsVeryHard[randLayout];
			}
			missionEvents = levelManager.eventsVeryHard;
			break;
		}
		
		// In bomb mode a layout may set its own enemy count, which replaces enemiesToSpawn when it
		// is greater than zero.
		if(doingBombDefusal() && eLayout.enemiesToSpawnBomb>0)
		{
			eLayout.enemiesToSpawn=eLayout.enemiesToSpawnBomb;	
		}
		
		// Array size is random plus guaranteed plus reserve, for example 5 + 2 + 12 = 19. Every
		// slot is filled below, and later loops touch every element.
		enemyCharacters = new EnemyCharacter[eLayout.enemiesToSpawn+eLayout.guaranteedSpawnPoints.Count+poolDude];
		for(int i=0;i<eLayout.enemiesToSpawn;i++)
		{
			int spawnIndex;
			if(eLayout.spawnPoints.Count == eLayout.enemiesToSpawn)
			{
				spawnIndex=i;
			}
			else
			{
				spawnIndex=UnityEngine.Random.Range(0,eLayout.spawnPoints.Count);
			}
			enemyCharacters[i]=eLayout.spawnPoints[spawnIndex].Spawn(difficulty) as EnemyCharacter;
			enemyCharacters[i].name="Bad Man "+i;
			if(eLayout.spawnPoints.Count != eLayout.enemiesToSpawn)
			{
				eLayout.spawnPoints.RemoveAt(spawnIndex);
			}
		}
		// Index of the last filled slot. With no guaranteed spawns it stays at enemiesToSpawn - 1,
		// so the reserve always starts at the next free slot.
		int lastUsedSpot=eLayout.enemiesToSpawn-1;
		for(int i=0;i<eLayout.guaranteedSpawnPoints.Count;i++)
		{
			int realIndex = eLayout.enemiesToSpawn+i;
			enemyCharacters[realIndex]=eLayout.guaranteedSpawnPoints[i].Spawn(difficulty) as EnemyCharacter;
			enemyCharacters[realIndex].name="Bad Man "+realIndex;
			lastUsedSpot=realIndex;
		}
		
		if(doingBombDefusal())
		{	
			// Reserve enemies are spawned straight into the pool from a random entry of
			// bombSpawnEnemyTypes. They stay off the map until spawnNewEnemyCharacter places them.
			for(int i=lastUsedSpot+1;i<enemyCharacters.Length;i++)
			{
				int index = i;
				int randGroup = UnityEngine.Random.Range(0,levelManager.bombSpawnEnemyTypes.Count+0);
				
				EnemySpawnPoint eSpawn = levelManager.bombSpawnEnemyTypes[randGroup];
				
				EnemyCharacter newGuy =eSpawn.SpawnInPool(difficulty) as EnemyCharacter;
				enemyCharacters[index]=newGuy;
				enemyCharacters[index].name="Bad Man "+index;
				enemySpawnPool.Add(newGuy);
			}	
		}
		
		// Recording id must equal the array index: runFrameTick stores paths by recording id,
		// while turnPlayback and playbackFinalFrame read them back by index.
		for(int i=0; i < enemyCharacters.Length; ++i){
			enemyCharacters[i].recordingId = i;
			
			// Parents the IK target to the gun's left-hand grip when it has one, otherwise to the
			// gun itself, and zeroes its local pose so the hand lands on that point.
			if(enemyCharacters[i].ikLimb != null){
				//Magic to attach IK end effector to trigger muscle
				if(enemyCharacters[i].myGun.LeftHandGrip){
					enemyCharacters[i].ikLimb.target.parent = enemyCharacters[i].myGun.LeftHandGrip;
				}else{
					enemyCharacters[i].ikLimb.target.parent = enemyCharacters[i].myGun.transform;
				}
				enemyCharacters[i].ikLimb.target.localPosition = Vector3.zero;
				enemyCharacters[i].ikLimb.target.localEulerAngles = Vector3.zero;
			}
		}
		
		// The squad is always four. Soldier i takes spawn point i of the chosen insertion point,
		// team member i's info, and a Copy() of that member's loadout.
		playerCharacters = new PlayerCharacter[4];
		for(int i=0; i<4; i++) {
			playerCharacters[i] = levelManager.insertionPoints[selectedInsertionPoint].spawnPoints[i].Spawn() as PlayerCharacter;
			playerCharacters[i].myInfo = PlayerValues.currSquadInfo.teamMembers[i];
			playerCharacters[i].myLoadout = PlayerValues.currSquadInfo.teamMembers[i].loadout.Copy();
			
			// Outside the tutorial the gun comes from the saved loadout. The tutorial instead
			// gives every soldier a fixed uniform, vest, helmet and gun, and an accuracy rating of
			// 95.
			if(TutorialManager.i==null)
			{
				playerCharacters[i].LoadGunFromMetroDatabase(playerCharacters[i].myInfo.loadout.metroGunID, false);
			}
			else
			{
				playerCharacters[i].myLoadout.uniform = "Prefab_Uniform_SpecForcesRaidBDU";
				playerCharacters[i].myLoadout.vest = "Prefab_Vest_SPEAR";
				playerCharacters[i].myLoadout.helmet = "Prefab_Helmet_SpecForcesMICH2000";
				playerCharacters[i].LoadGun("Prefab_SOPMOD");
				playerCharacters[i].myInfo.accuracy.rating = 95;
			}
			playerCharacters[i].AssignInvSlot0(playerCharacters[i].myLoadout.invSlot0);
			playerCharacters[i].AssignInvSlot1(playerCharacters[i].myLoadout.invSlot1);

			//Make their IK trigger follow the gun.
			if(playerCharacters[i].myGun.LeftHandGrip){
				playerCharacters[i].ikLimb.target.parent = playerCharacters[i].myGun.LeftHandGrip;
			}else{
				playerCharacters[i].ikLimb.target.parent = playerCharacters[i].myGun.transform;
			}
			playerCharacters[i].ikLimb.target.localPosition = Vector3.zero;
			playerCharacters[i].ikLimb.target.localEulerAngles = Vector3.zero;

			playerCharacters[i].hookUpMyGunAttachments();

			playerCharacters[i].Init();
			playerCharacters[i].SetLayerRecursive(playerCharacters[i].gameObject, 10, true);
			soldierNames[i].text = playerCharacters[i].myInfo.lastName.ToUpper();
			// Kill and assist flags hold one slot per enemy, reserve included, indexed like
			// enemyCharacters; the end-of-mission tallies walk them with the same index.
			playerCharacters[i].enemyKills = new bool[enemyCharacters.Length];
			playerCharacters[i].enemyAssists = new bool[enemyCharacters.Length];
			playerCharacters[i].myName = OverlayManager.m.SpawnName(playerCharacters[i]);
			playerCharacters[i].myName.gameObject.SetActive(false);
			
			//record their recording id
			playerCharacters[i].recordingId = i;
		}
		
		//the two soldiers in the back share the first voice set
		playerCharacters[0].voiceType="PC_Alpha_";
		playerCharacters[2].voiceType="PC_Alpha_";
		//the two soldiers in the front share the second voice set
		playerCharacters[1].voiceType="PC_Bravo_";
		playerCharacters[3].voiceType="PC_Bravo_";
		
		playerSquad = new Squad(playerCharacters, PlayerValues.currSquadInfo, true);
			
		rooms = new List<Room>();
		rooms.Add(levelManager.room);
		
		// Debug option that gives every player and enemy 6000 health and max health.
		if(invincibleMans)
		{
			int newMaxHealth=6000;
            foreach (PlayerCharacter pc in playerCharacters)
            {
				pc.health=newMaxHealth;
				pc.maxHealth=newMaxHealth;
			}
            foreach (Character ec in enemyCharacters)
            {
				ec.health=newMaxHealth;
				ec.maxHealth=newMaxHealth;
			}
		}

		// All enemies start hidden. The layout's showEnemies flag, the UAV sweep or room reveals
		// show them later.
		foreach(Character eC in enemyCharacters)
		{
			eC.hideMe();
		}
                
		fullCoverIcon = OverlayManager.m.SpawnFullCoverIcon();
		halfCoverIcon = OverlayManager.m.SpawnHalfCoverIcon();
		bombIcon = OverlayManager.m.SpawnBombIcon();
		
		targetIcon = OverlayManager.m.SpawnTargetIcon();

		// Four health icons are made, and the stabilize icon is the same object as the first of
		// them, not a fifth icon.
		healthIcons = new OverlayElement[4];
		for(int i=0; i<4; i++)
		{
			healthIcons[i] = OverlayManager.m.SpawnHealthIcon();
		}
		
		stabilizeIcon = healthIcons[0];
		
		NGUI_TacOverlay.tacOverlay.gameManager = this;
		NGUI_TacOverlay.tacOverlay.loadSoldierPortraits();
		NGUI_TacOverlay.tacOverlay.UpdateSoldierHealthOverlays();

	    // There are three openings: a UAV sweep when one was bought and this is not the tutorial,
	    // straight to door selection outside the tutorial, or tutorial setup. Both non-UAV paths
	    // show every enemy, and in bomb mode every bomb, when the layout asks for it.
	    if (useUav && TutorialManager.i == null) {
	        useUav = false;
			usedUAV=true;
	        state = GameState.UavReveal;
	        SetupUavReveal();
	    } else if(TutorialManager.i==null) {
			// go straight to choose strategy
			state = GameManager.GameState.SelectingDoors;
	        // The two-second countdown only hides the banner in Update; the SelectingDoors state
	        // itself is not changed there.
	        betweenTurnCountdown = 2;
	        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(true);
	        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.text = LocStrings.strings["choosingDoors"].ToUpper();
			//Doing some updating for the entry type
	        NGUI_TacOverlay.tacOverlay.doorEntryManager.AfterUav();

			if(eLayout.showEnemies)
			{
				foreach(EnemyCharacter eC in enemyCharacters)
				{
					eC.showMe();
				}
				if(doingBombDefusal())
				{
					foreach(Bomb b in bombs)
					{
						b.showMe();
					}
				}
			}
			
		}else{
			state = GameState.WaitForTutAction;
	        betweenTurnCountdown = 2;
	        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(false);

			if(eLayout.showEnemies)
			{
				foreach(EnemyCharacter eC in enemyCharacters)
				{
					eC.showMe();
				}
				if(doingBombDefusal())
				{
					foreach(Bomb b in bombs)
					{
						b.showMe();
					}
				}
			}
			
			SetupTutorial();
		}

		UIGridParticles uIGP = UIGridParticles.Instance;
		
		NGUI_TacOverlay.tacOverlay.hideAppropriateBombStuff();
	}
	
	/// <summary>
	/// The camera pivot moves to x 0 and the middle of the grid's length. The blob becomes a thin
	/// bar five units left of x 0, stretched over the grid's full length so it crosses every row at
	/// once. The leading newlines push the banner text down the screen.
	/// </summary>
	void SetupUavReveal() {
        int camStartZ = Mathf.RoundToInt(GridManager.gridManager.grids[0].cellsLong / 2f);
        gameCamera.pivot.transform.position = new Vector3(0, gameCamera.pivot.transform.position.y, camStartZ);
        uavBlob.position = new Vector3(-5, 0, gameCamera.pivot.transform.position.z);
        uavBlob.localScale = new Vector3(.2f, .2f, GridManager.gridManager.grids[0].cellsLong);

        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(true);
        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.text = "\n\n\n\n\n\n\n\n\n" + LocStrings.strings["scanningForHostiles"].ToUpper();
	}

	/// <summary>
	/// Moves the sweep bar right at 4 units per second and reveals any hidden enemy or bomb whose x
	/// it has passed. With a 20-cell-wide grid the bar travels from -5 to 21, so the sweep takes 26
	/// / 4 = 6.5 seconds before door selection starts.
	/// </summary>
	void UpdateUavReveal() {
	    uavBlob.Translate(4f * Time.deltaTime, 0, 0);

	    foreach (EnemyCharacter eC in enemyCharacters) {
            // Reserve enemies are not on the map yet, so the sweep skips them.
            if(eC.isPooled){
				continue;
			}
	        if (uavBlob.position.x >= eC.transform.position.x && eC.isHidden) {
	            eC.definitelyShowMe();
	            particlePlayer.playParticleEffect("uavMan", eC.transform.position);
	            AudioController.Play("UAVDude");
	            // The camera jumps to at most one revealed target every 0.75 seconds. Reveals
	            // closer together still play their effect and sound but leave the camera where it
	            // is. Enemies and bombs share this one timer.
	            if (Time.time - lastEnemyRevealTime > 0.75f) {
	                gameCamera.CenterOverGuy(eC.MyGridCell);
	                lastEnemyRevealTime = Time.time;
	            }
	        }
	    }
	    
	    if(doingBombDefusal())
	    {
	    	foreach(Bomb b in bombs)
			{
				if(uavBlob.position.x >= b.transform.position.x && b.isHidden)
				{
					b.definitelyShowMe();
					particlePlayer.playParticleEffect("uavMan", b.transform.position);
					AudioController.Play("UAVDude");
					if (Time.time - lastEnemyRevealTime > 0.75f) {
						gameCamera.CenterOverGuy(b.myGridCells[0]);
						lastEnemyRevealTime = Time.time;
					}
				}
			}
	    }

	    // Once the bar is one unit past the grid's width it is destroyed, and the game moves on to
	    // door selection the same way Start does.
	    if (uavBlob.position.x >= GridManager.gridManager.grids[0].cellsWide + 1) {
	        Destroy(uavBlob.gameObject);
			state = GameState.SelectingDoors;
	        betweenTurnCountdown = 2;
	        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(true);
	        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.text = LocStrings.strings["choosingDoors"].ToUpper();
	        NGUI_TacOverlay.tacOverlay.doorEntryManager.AfterUav();
	    }
	}
	
	/// <summary>
	/// Places the squad at the tutorial's chosen insertion point, with stack places 0 to 3 and
	/// breach animation numbers 1 to 4 taken from each soldier's index. The entry door is opened
	/// first when that point starts open. Door selection is skipped by hiding its UI and setting
	/// the cutscene door directly.
	/// </summary>
	void SetupTutorial(){
		int[] assigned = new int[m.levelManager.insertionPoints.Length];
		
		for(int i=0; i<4; ++i) {
			levelManager.insertionPoints[TutorialManager.i.insertionPoint].spawnPoints[i].PlaceInWorld(playerCharacters[i], null, true);
			playerCharacters[i].loadMyGear();
			playerCharacters[i].placeInStack = assigned[0];
            playerCharacters[i].insertionPoint = m.levelManager.insertionPoints[TutorialManager.i.insertionPoint];
			playerCharacters[i].mecanimAnimator.SetInteger("breachMan",i+1);

			playerCharacters[i].setupGridCoordinates();
			playerCharacters[i].recalculateVisibleCells();
			
			GameManager.InsertionPoint IP = m.levelManager.insertionPoints[TutorialManager.i.insertionPoint];
			
			playerCharacters[i].entryDoor = GridManager.gridManager.grids[0][Mathf.RoundToInt(IP.doorCell.x), Mathf.RoundToInt(IP.doorCell.y)];
			
			if(IP.startsOpen){
				GridCell dC = playerCharacters[i].entryDoor;
				dC.openDoor(false,0f,playerCharacters[i]);
			}
		
			assigned[0]++;
		}
		
		GameManager.m.gameCamera.ToggleOutsideDoor(null, false);
		
		AudioController.Play(m.playerCharacters[0].voiceType+"Stackup", 0.7f, 0.5f);
		
		int maxB = 0;
		int maxIndex = -1;
		for(int i=0; i<assigned.Length; ++i){
			if(assigned[i]>maxB){
				maxIndex = i;
				maxB = assigned[i];
			}
		}
		
		NGUI_TacOverlay.tacOverlay.cutsceneDoor = TutorialManager.i.insertionPoint;
        NGUI_TacOverlay.tacOverlay.doorEntryManager.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		// The shared timer ticks first, so every GarnotixTimer.deltaTime read below sees this
		// frame. Bomb failure takes over the whole frame. Turn playback runs before the tween
		// check so replays keep going while the action camera tweens; every other state waits for
		// the tween to finish.
		GarnotixTimer.Tick();
		if(state == GameState.BombFailure)
		{
			handleBombFailure();
			return;
		}
		if (state == GameState.TurnPlayback)
		{
			turnPlayback();				
		}
		
		if (gameCamera.actionCam.tweening)
		{
			return;
		}
		
		//Debug for fps test
		if (badFpsSimulator)
		{
			for (int i=0; i<50; ++i) {
				Debug.Log("word");				
			}
		}
		
		// The simulation runs only on the exact frame preparePreCalculate scheduled, one frame
		// after that call.
		if (state == GameState.PreCalculating && frameToStartRecording == Time.frameCount)
		{
			preCalculateTurn();
		}
		else if (state == GameState.SelectingDoors)
		{
			// Door selection only counts down here to hide the banner; the state itself is not
			// changed.
			betweenTurnCountdown -= GarnotixTimer.deltaTime;
			if(betweenTurnCountdown>0)
			{
				return;
			}
			NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(false);
		}
		else if (state == GameState.WaitingToEvaluate)
		{
			// Runs after playback ends. The first pass evaluates win or loss and sets
			// playedFirstReplay; later passes, after an instant replay, go straight back to
			// planning. Bomb tiles are shown and the replay button offered unless the mission has
			// ended.
			betweenTurnCountdown -= GarnotixTimer.deltaTime;
			if(betweenTurnCountdown > 0)
			{
				return;
			}
			NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(false);
			
			//need to reset the pitch of the "SFX" for breach charges
			AudioController.SetCategoryPitch("SFX", 1);
			
			if(!playedFirstReplay)
			{
	        	evaluateWinLose();	
			}else{
				actionsDoneStartPlanning();
			}
			if(!missionOver)	
			{
				showBombCellVisuals();
			}

			if(TutorialManager.i==null && !missionOver){
		        NGUI_TacOverlay.tacOverlay.replayButton.SetActive(true);
			}
		}
		// tick action phase by frame
		else if (state == GameState.ExecutingMove)
		{
		    // This is the real-time execution path that executeTactics sets up; the recorded path
		    // goes through preCalculateTurn instead.
		    runFrameTick();
		}
		// tick choosing for tactic, if we don't have any tactic, we're deciding on tactic, so go ahead and choose one
		else if (state == GameState.ChoosingForTactic)
		{
			// Planning input pauses while a popup is up. Otherwise the current tactic keeps asking
			// for choices each frame until all of them are made.
			if(NGUI_TacOverlay.tacOverlay.isGenericPopupUp || NGUI_TacOverlay.tacOverlay.isQuitPopupUp)
			{
				return;
			}
			if (currentTactic != null && !currentTactic.allChoicesMade)
			{
				currentTactic.makeChoices();
			}
		}
		else if (state == GameState.UavReveal) {
		    UpdateUavReveal();
		}
		
		// tick in between turns
		if (isFirstTurn && state == GameState.SelectingSoldier)
		{
			
			// On the first turn only, soldier selection waits for the countdown before the first
			// soldier is focused; in the tutorial this step is left to the tutorial.
			betweenTurnCountdown -= GarnotixTimer.deltaTime;
			if (betweenTurnCountdown > 0)
			{
				return;
			}
			NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(false);
			if(TutorialManager.i==null)
			{
				startMakingChoicesForRound();
			}
		}
	}
	
	/// <summary>
	/// Editor-only drawing of the choice currently being made.
	/// </summary>
	void OnDrawGizmos()
	{
		if (state == GameState.ChoosingForTactic)
		{
			if (currentTactic != null && currentTactic.choice != null)
			{
				currentTactic.choice.drawGizmos();
			}
		}
	}

	/// <summary>
	/// Pooled tiles under visible enemies, managed only by ToggleEnemyViewCells.
	/// </summary>
	List<CellVisual> enemyCellVisuals = new List<CellVisual>();
	/// <summary>
	/// Focuses the soldier as FocusOnSoldierNoCameraMove does, then centers the camera on his cell.
	/// </summary>
	public void FocusOnSoldier(PlayerCharacter soldier)
	{	
		FocusOnSoldierNoCameraMove(soldier);
		gameCamera.CenterOverGuy(soldier.MyGridCell);
	}
	
	/// <summary>
	/// Before switching soldiers, the open tactic is confirmed if it is legal; otherwise it is
	/// cancelled and the soldier marked unassigned. The foot marker then moves under the new
	/// soldier, and choosing restarts for the variation he last had. Unassigned starts a normal
	/// move, Reload starts nothing, and both grenade variations start only when the selected item
	/// is a Grenade, using its flashbang flag.
	/// </summary>
	public void FocusOnSoldierNoCameraMove(PlayerCharacter soldier)
	{
		NGUI_TacOverlay.tacOverlay.slideOutChoices();
		if (currentTactic != null)
		{
			bool confirmed = ConfirmCurrentTactic();
			// cancel current tactic
			if (!confirmed)
			{
				currentTactic.cancel();
				unassignCurrentGuyTactic();
			}
			currentTactic = null;
		}
		
		footSquare.SetActive(true);
		footSquare.transform.position = soldier.MyGridCell.position + new Vector3(0, 0.1f, 0);
		
		currentlyFocusedOnSoldier = soldier;
		state = GameState.FocusedOnSoldier;
		
		Character.TacticVariation temp = currentlyFocusedOnSoldier.tacticVariation;
		switch (temp)
		{
		case Character.TacticVariation.HoldPosition:
			startChoosingForHoldPosition();
			break;
		case Character.TacticVariation.HalfSpeed:
			startChoosingForMoveHalfSpeed();
			break;
		case Character.TacticVariation.Move:
			startChoosingForMoveIndividual();
			break;
		case Character.TacticVariation.MoveMoraleBoost:
			startChoosingForMoveMoraleBoost();
			break;
		case Character.TacticVariation.Sprint:
			startChoosingForSprint();
			break;
		case Character.TacticVariation.Ghost:
		    startChoosingForGhostMove();
			break;
		case Character.TacticVariation.Regeneration:
			startChoosingForRegeneration();
			break;
		case Character.TacticVariation.Reload:
			break;
		case Character.TacticVariation.Stabilize:
			startChoosingForStabilize();
			break;
		case Character.TacticVariation.Suppression:
			startChoosingForSuppressingFire();
			break;
		case Character.TacticVariation.UseConsumable:
			startChoosingForUseItem();
			break;
		case Character.TacticVariation.UseGrenade:
			Grenade g1 = currentlyFocusedOnSoldier.SelectedItem as Grenade;
			if(g1!=null)
			{
				if(g1.behavior==Grenade.GrenadeBehavior.Flashbang){
					startChoosingForUseGrenade(true);
				}else{
					startChoosingForUseGrenade(false);
				}
			}
			
			break;
		case Character.TacticVariation.CatchTactic:
			Grenade g4 = currentlyFocusedOnSoldier.SelectedItem as Grenade;
			if(g4!=null)
			{
				if(g4.behavior==Grenade.GrenadeBehavior.Flashbang){
					startChoosingForCatch(true);
				}else{
					startChoosingForCatch(false);
				}
			}
			break;
		case Character.TacticVariation.ThrowAndGo:
			startChoosingForThrowAndGo();
			break;
		case Character.TacticVariation.WedgeDoor:
			startChoosingForWedgeDoor();
			break;
		case Character.TacticVariation.DrawFire:
			startChoosingForDrawFire();
			break;
		case Character.TacticVariation.FirstShot:
			startChoosingForFirstShot();
			break;
		case Character.TacticVariation.Surprise:
			startChoosingForSurprise();
			break;
		case Character.TacticVariation.Unassigned:
			startChoosingForMoveIndividual();
			break;
		}
	}
	
	/// <summary>
	/// Starts the real-time form of a round: each living soldier with an AI runs his tactic,
	/// enemies get fresh AIs, and Update then calls runFrameTick every frame while in
	/// ExecutingMove. On the first turn the breach animation layer is switched over first.
	/// </summary>
	public void executeTactics()
	{
		// player character execute, perform on their tactic
		gameCamera.movementClaimed = false;
		gameCamera.allowCameraMove();
		
        //need to reset the pitch of the "SFX" for breach charges
        AudioController.SetCategoryPitch("SFX", 1);
		
		footSquare.SetActive(false);
		ToggleEnemyViewCells(false);
		
		NGUI_TacOverlay.tacOverlay.ToggleActiveSoldierMug(-1);
		state = GameState.ExecutingMove;
		
		currRoundTime = 0;
		
		//need to setup for their animation states if its the first turn
		if(isFirstTurn)
		{
			foreach(PlayerCharacter pC in playerCharacters)
			{
				pC.mecanimAnimator.SetLayerWeight(3,1);
				pC.mecanimAnimator.SetInteger("breachMan",0);
			}
		}
		
		foreach (PlayerCharacter pC in playerCharacters)
		{
			if (!pC.isDead())
			{
				pC.shotAtInCoverThisRound = false;
                if (pC.myAI != null)
				{
					pC.personalTactic.execute();
				}
				pC.forgetTacticsRemembered();
			}
		}

		foreach (EnemyCharacter eC in enemyCharacters)
		{
		    eC.shotAtInCoverThisRound = false;
		}
		
		playerSquad.beginRound();
		chooseEnemyAIs();
	}
	
	/// <summary>
	/// Frame number on which Update calls preCalculateTurn; -1 means nothing is scheduled.
	/// </summary>
	int frameToStartRecording = -1;
	/// <summary>
	/// Ticks simulated so far in the current precalculation; preCalculateTurn resets it to 0 and
	/// counts up.
	/// </summary>
	[NonSerialized]
	public int currentRecordingFrame = -1;
	/// <summary>
	/// Prepares a recorded round: rewinds the recording cursors, shows the precalculating overlay,
	/// hides the planning markers and runs each living soldier's tactic. The simulation is
	/// scheduled for the next frame, so this frame can draw the overlay before the blocking loop
	/// starts.
	/// </summary>
	public void preparePreCalculate()
	{
		gameRecording.currentPlaybackTime = 0;
		gameRecording.currentEventIndex = 0;
		gameCamera.movementClaimed = false;
		gameCamera.allowCameraMove();
		
		NGUI_TacOverlay.tacOverlay.preCalculating.SetActive(true);
		frameToStartRecording = Time.frameCount+1;
		
		footSquare.SetActive(false);
		ToggleEnemyViewCells(false);
		
		NGUI_TacOverlay.tacOverlay.ToggleActiveSoldierMug(-1);
		currRoundTime = 0;
		state = GameState.PreCalculating;
		foreach (PlayerCharacter pC in playerCharacters)
		{
			if (!pC.isDead())
			{
				pC.shotAtInCoverThisRound = false;
				if (pC.myAI != null)
				{
					pC.personalTactic.execute();
				}
				pC.forgetTacticsRemembered();
			}
		}
		
		foreach (EnemyCharacter eC in enemyCharacters)
		{
		    eC.shotAtInCoverThisRound = false;
		}
		
	}
	
	/// <summary>
	/// Simulates a whole round in one frame and records it. On the first turn, each insertion point
	/// with a soldier on its first spawn point applies its entry first: a regular breach fires a
	/// charge (radii 5 and 10, 50 outer damage, sound 36), a shotgun fires a weaker one (2, 4, 40,
	/// 12), and a pick marks the door as lockpicked.
	/// </summary>
	public void preCalculateTurn()
	{
		currentRecordingFrame = 0;
		GameRecording.realTurnStartTime = Time.realtimeSinceStartup;
		gameRecording.StartNewTurn();
		
		if(isFirstTurn)
		{
			foreach(InsertionPoint iP in levelManager.insertionPoints)
			{
				if(iP.breachCutscene.entryType==DoorEntryManager.EntryType.Regular)
				{
					if(iP.spawnPoints[0].spawnedCharacter != null)
					{
						numBreachingChargesUsed++;
						m.gameRecording.AddEvent(new RecEventBreachChargeEffect(iP.breachCutscene.breachChargePoint));
						breachChargeEffects(GridManager.gridManager.getCell(iP.doorCell), iP.spawnPoints[0].spawnedCharacter as PlayerCharacter, 5f, 10f, 50f, 36f);
					}
				}
				else if(iP.breachCutscene.entryType==DoorEntryManager.EntryType.Pick)
				{
					if(iP.spawnPoints[0].spawnedCharacter != null)
					{
						GridManager.gridManager.getCell(iP.doorCell).lockPicked=true;
						numLockpicksUsed++;
					}
				}
				else if(iP.breachCutscene.entryType==DoorEntryManager.EntryType.Shotgun)
				{
					if(iP.spawnPoints[0].spawnedCharacter != null)
					{
						m.gameRecording.AddEvent(new RecEventBreachChargeEffect(iP.breachCutscene.breachChargePoint));
					
						breachChargeEffects(GridManager.gridManager.getCell(iP.doorCell), iP.spawnPoints[0].spawnedCharacter as PlayerCharacter, 2f, 4f, 40f, 12f);
					}
				}
			}
		}
		else
		{
			// On later turns, bodies beyond the cap are hidden oldest first; with 10 bodies and a
			// cap of 8, two are hidden.
			while(deadEnemies.Count > maxNumEnemiesDead)
			{
				hideADeadEnemy();
			}	
		}
		
		//toggles state for doors that were queued up last turn (should be nothing for the first turn, where this doesn't
		//really apply)
        if (WorldDoor.worldDoors != null)
        {
			// Door changes queued in the last round take effect now, in both the grid cell and the
			// world door, before any character moves.
			foreach(WorldDoor wd in WorldDoor.worldDoors)
			{
		        if (wd.stateQueued)
		        {
					wd.stateQueued = false;
					wd.myGridCell.myDoorState=wd.queuedState;
		            wd.SetState(wd.queuedState,wd.queuedIsSecondary);
		        }
			}
        }
        

        playerSquad.beginRound();
        chooseEnemyAIs();
		
		// Runs up to timePerRound × ticksPerSecond ticks; at 30 ticks per second that would be
		// 150. runFrameTick can end the round early through allActionOver, after which every
		// character's end state is stored and one extra frame is counted so playback reaches it.
		currentRecordingFrame = 0;
		while (currentRecordingFrame < (timePerRound*GameRecording.ticksPerSecond))
		{
			runFrameTick();
			gameRecording.CurrentTurn.totalFramesRecorded++;
			
			if(allActionOver)
			{
				foreach (PlayerCharacter pc in playerCharacters)
				{
					gameRecording.AddEndGameCharacterState(Character.alignment.player, pc.recordingId);
				}
				foreach (EnemyCharacter eC in enemyCharacters)
				{
					gameRecording.AddEndGameCharacterState(Character.alignment.enemy, eC.recordingId);
				}
				gameRecording.CurrentTurn.totalFramesRecorded++;
				break;
			}
			currentRecordingFrame++;
		}
        
        GC.Collect();
		gameRecording.FinishedRecordingTurn();
		// Ends the simulated round's actions and AIs. The state then switches to TurnPlayback with
		// playedFirstReplay cleared, so the end of this playback triggers win/loss evaluation.
		actionsDone(false);
		
		NGUI_TacOverlay.tacOverlay.preCalculating.SetActive(false);
		
		state = GameState.TurnPlayback;
		playedFirstReplay=false;
		NGUI_TacOverlay.tacOverlay.slideInChoices();
	}
	
	/// <summary>
	/// Replays the last recorded round from planning or from the game-over screen; the first turn
	/// has no replay. It rewinds the recording cursors, clears tick-driven pooled objects, tweens,
	/// visual death times and shell particles, and restores normal time so TurnPlayback plays from
	/// tick 0.
	/// </summary>
	public void instantReplay()
	{
		if(isFirstTurn)
		{
			return;
		}
		// after replay is just turn playback
		if (state == GameState.ChoosingForTactic || state == GameState.GameOver)
		{
			// On game over, the action camera's tick time is reset and allActionOver set. The
			// replay continues only while the pre-report popup is still open, and it closes that
			// popup and the mission text.
			if(state == GameState.GameOver)
			{
				gameCamera.actionCam.tickingTime = 0f;
				allActionOver = true;
				if(!NGUI_TacOverlay.tacOverlay.prePostActionPopup.activeSelf)
				{
					return;
				}
				NGUI_TacOverlay.tacOverlay.prePostActionPopup.SetActive(false);
				NGUI_TacOverlay.tacOverlay.missionCompleteTextHolder.SetActive(false);
			}
			if (currentTactic != null)
			{
				currentTactic.cancel();
			}
			footSquare.SetActive(false);
			playedFirstReplay=true;
			state = GameState.TurnPlayback;
			gameRecording.currentPlaybackTime = 0;
			gameRecording.currentTimerEventIndex = 0;
			gameRecording.currentEventIndex = 0;
			gameRecording.CurrentTurn.activeTimerEvents.Clear();
			
			// Planning holds timeScale near zero, so it must go back to 1 for playback to advance.
			Time.timeScale=1f;
            AudioController.SetCategoryPitch("SFX", 1);
			
			NGUI_TacOverlay.tacOverlay.slideInChoices();
			
			doingInstantReplay = true;
			
			PoolManager.p.clearTickingObjects();
			
			// Turning the pool off recursively and then only its root back on leaves every pooled
			// child inactive while the pool itself stays usable. turnPlayback turns the children
			// back on when the replay ends.
			PoolManager.p.gameObject.SetActiveRecursively(false);
			PoolManager.p.gameObject.SetActive(true);
			
			gameRecording.destroyOnReplay();
			NGUI_TacOverlay.tacOverlay.updateCommandPanelText();
			
			NGUI_TacOverlay.tacOverlay.replayButton.SetActive(false);
			NGUI_TacOverlay.tacOverlay.replayButtonRec.SetActive(false);
			NGUI_TacOverlay.tacOverlay.replayUpload.SetActive(false);
			
			//Erases all tweens so that they don't break when running the timescale - its really sketchy to try call stop button during
			//a loop through the tweens. Read more here: http://www.pixelplacement.com/itween/documentation.php#gotchas
			iTween[] tweens = gameObject.GetComponents<iTween>();
			foreach(iTween twCopy in tweens)
			{
				DestroyImmediate(twCopy);
			}
			
			//Reset the "visual deaths" so they don't all play their death anims when in the replay
			foreach(PlayerCharacter pC in playerCharacters)
			{
				pC.timeDiedVisual=-1;
			}
			foreach(EnemyCharacter eC in enemyCharacters)
			{
				eC.timeDiedVisual=-1;
			}
			
			//makes all gun shell releases clear their particles.
			Gun[] gunsInScene = (Gun[])UnityEngine.Object.FindObjectsOfTypeAll(typeof(Gun));
			foreach(Gun g in gunsInScene)
			{
				if(g.shellRelease!=null)
				{
					g.shellRelease.Clear();
				}
			}
			
			NGUI_TacOverlay.tacOverlay.updateDefibIcons();
			
			//Sets the camera to the regular one that lets the player move around
			GameManager.m.gameCamera.camera.enabled=true;
			GameManager.m.gameCamera.broCamera.enabled=false;
		}
	}
	
	/// <summary>
	/// Starts the Everyplay capture, or resumes it when paused, and shows the capture camera and
	/// recording label either way. hasRecorded stays set for the rest of the mission.
	/// </summary>
	public void EveryplayStart()
	{
		if(Everyplay.SharedInstance.IsPaused()){
			Debug.Log("Recording resumed.");
			everyplayCam.enabled=true;
			recordingText.SetActive(true);
			Everyplay.SharedInstance.ResumeRecording();
		}
		else{
			Debug.Log("Recording started.");
			everyplayCam.enabled=true;
			recordingText.SetActive(true);
			Everyplay.SharedInstance.StartRecording();
		}
		
		Debug.Log("Is Everyplay Paused: " + Everyplay.SharedInstance.IsPaused());
		Debug.Log("Is Everyplay Recording: " + Everyplay.SharedInstance.IsRecording());
		
		hasRecorded=true;
	}
	
	/// <summary>
	/// Pauses only a capture that is running, and hides its camera and label.
	/// </summary>
	public void EveryplayPause()
	{
		if(Everyplay.SharedInstance.IsRecording())
		{
			Everyplay.SharedInstance.PauseRecording();
			everyplayCam.enabled=false;
			recordingText.SetActive(false);
			Debug.Log("Recording paused.");
			
			Debug.Log("Is Everyplay Paused: " + Everyplay.SharedInstance.IsPaused());
			Debug.Log("Is Everyplay Recording: " + Everyplay.SharedInstance.IsRecording());
		}
	}
	
	/// <summary>
	/// Returns from an instant replay to planning: freezes time again, swaps back to the planning
	/// camera and restores each living soldier whose name label is off. Nothing is done once the
	/// mission is over.
	/// </summary>
	void instantReplayDone()
	{
        //need to reset the pitch of the "SFX" for breach charges
        AudioController.SetCategoryPitch("SFX", 1);
		if(missionOver)
		{
			return;
		}
		doingInstantReplay = false;
		if (TutorialManager.i == null)
		{
        	NGUI_TacOverlay.tacOverlay.replayButton.SetActive(true);
		}
		Time.timeScale=0.0001f;
        gameCamera.actionCam.GetComponent<Camera>().enabled = false;
        gameCamera.GetComponent<Camera>().enabled = true;
		
		for(int i=0;i<playerCharacters.Length;i++)
		{
			// Walks portraits from the last slot to the first: i = 0 reads slot 3 of
			// reversePortraitLocations, and the value there picks the soldier.
			int ind = NGUI_TacOverlay.tacOverlay.doorEntryManager.reorderer.reversePortraitLocations[3-i];
			PlayerCharacter pC = playerCharacters[ind];
			if(pC.isDead())
			{
				continue;
			}
			if(!pC.myName.isActive)
			{
				pC.reviveAfterReplay();
			}
		}
		// Refocusing rebuilds the soldier's tactic choice, and enemy markers are shown again.
		FocusOnSoldierNoCameraMove(currentlyFocusedOnSoldier);
		NGUI_TacOverlay.tacOverlay.updateCommandPanelText();
		NGUI_TacOverlay.tacOverlay.UpdateManBarTactics();
		ToggleEnemyViewCells(true);
	}
	
	/// <summary>
	/// Plays one frame of the recorded round. At playback time 0 it first rebuilds the visible
	/// state from the turn's start snapshot: bomb timers and visibility, health, deaths, confusion,
	/// enemy visibility and door states. It then places every character at the waypoint
	/// interpolated for the current time, runs the recorded events, advances time in ticks and
	/// slows time near the round's end. When the recorded length is reached it snaps to the final
	/// frame and hands control back to planning.
	/// </summary>
	public void turnPlayback()
	{
		bool jump0 = false;
		if (gameRecording.currentPlaybackTime == 0)
		{
			jump0=true;
			turnSlowdownStarted=false;
			if(doingBombDefusal())
			{
				NGUI_TacOverlay.tacOverlay.whiteFlash.alpha=0;
				hideBombCellVisuals();
				for(int i=0;i<bombs.Length;i++)
				{
					NGUI_TacOverlay.tacOverlay.timeRemainingStuff.SetActive(true);
					visualTimeForBombsToGoOff=gameRecording.CurrentTurn.startingTimeLeftForBombsToGoOff;
					// Bomb i lines up with start-state entry i, so the bombs array must keep its
					// order between recording and playback.
					bombs[i].visualTimeLeftToDefuse=gameRecording.CurrentTurn.bombsStartState[i].timeLeftToDefuse;
					
					// Bombs hidden at the round's start are hidden again; otherwise only their pin
					// is hidden.
					if(!bombs[i].isHidden && gameRecording.CurrentTurn.bombsStartState[i].isHidden)
					{
						bombs[i].hideMe();					
					}
					else
					{
						bombs[i].hideMyPin();
					}
					
				}
			}
			
			// make their visual health the starting health
			for (int i=0; i<playerCharacters.Length; ++i)
			{
				// Visual health starts from the recorded start value, so damage shows only when
				// the replay reaches it. Soldiers who were alive at the start but are dead now are
				// shown alive again.
				playerCharacters[i].visualHealth = gameRecording.CurrentTurn.playerCharactersStartState[i].health;
				//Sets inactive guys active again
				if(playerCharacters[i].isDead() && gameRecording.CurrentTurn.playerCharactersStartState[i].health > 0)
				{
					playerCharacters[i].unDefeatVisual();
				}
				if(doingBombDefusal() && playerCharacters[i].visualHealth>0)
				{
					playerCharacters[i].myName.gameObject.SetActive(true);
				}
			}    
			NGUI_TacOverlay.tacOverlay.UpdateSoldierHealthOverlays();
			
			for (int i=0; i<enemyCharacters.Length; ++i)
			{
				// Applies the same reset to enemies. Only those alive at the start get their
				// deaths undone and their recorded flash state applied.
				enemyCharacters[i].visualHealth = gameRecording.CurrentTurn.enemyCharactersStartState[i].health;
				if(gameRecording.CurrentTurn.enemyCharactersStartState[i].health > 0){
					if(enemyCharacters[i].isDead())
					{
						enemyCharacters[i].unDefeatVisual();
					}
					
					if(gameRecording.CurrentTurn.enemyCharactersStartState[i].isFlashed)
					{
						enemyCharacters[i].showConfused();
					}
					else
					{
						enemyCharacters[i].unshowConfused();
						enemyCharacters[i].clearConfusedParticles();
					}
				}
				
				if(!enemyCharacters[i].isHidden && gameRecording.CurrentTurn.enemyCharactersStartState[i].isHidden)
				{
					enemyCharacters[i].hideMe();
				}
			}
			
			// Door i must match start-state entry i, as with bombs.
			if(WorldDoor.worldDoors!=null)
			{
		        for (int i=0; i<WorldDoor.worldDoors.Count; ++i)
		        {
		            WorldDoor.worldDoors[i].SetStateVisual(gameRecording.CurrentTurn.doorsStartState[i].myDoorState, gameRecording.CurrentTurn.doorsStartState[i].secondary);
		        }	
			}
			
			//final call for the first time
			if(isFirstTurn)
			{
				// The first round opens with the breach cutscene. Time moves to 0.01 so this reset
				// block does not run again when playback resumes, which happens once
				// endIntroCutscene sets TurnPlayback.
				playBreachingCutscene();
				gameRecording.currentPlaybackTime=0.01f;
				return;
			}
		}
		
		if(doingBombDefusal())
		{
			// The displayed countdown falls with real time but is clamped at the simulated end
			// value. For example, with a display of 10 and an end value of 7.5, after 3 seconds it
			// reads 7.5 and stays there.
			visualTimeForBombsToGoOff-=Time.deltaTime;
			if(visualTimeForBombsToGoOff<timeForBombsToGoOff)
			{
				visualTimeForBombsToGoOff=timeForBombsToGoOff;
			}
			NGUI_TacOverlay.tacOverlay.setTimeRemainingText(visualTimeForBombsToGoOff);
			NGUI_TacOverlay.tacOverlay.UpdateBombHealthOverlays();
			if(jump0)
			{
				// Alarms play only on the first frame of a round's playback, and only when the
				// rounded time left is exactly 10 or 5 seconds.
				int rounded = Mathf.RoundToInt(visualTimeForBombsToGoOff);
				if(rounded==10)
				{
					AudioController.Play("bomb_alarm_first");
				}
				else if(rounded==5)
				{
					AudioController.Play("bomb_alarm_second");
				}
			}
		}
		
		for (int i=0; i<playerCharacters.Length; ++i)
		{
			// Positions are interpolated from the recording at the current tick, and height is
			// fixed at -0.5 for everyone.
			RecWaypoint wP = gameRecording.CurrentTurn.TweenWaypoint(playerCharacters[i].myAlignment, i, gameRecording.currentPlaybackTime);
			
			playerCharacters[i].transform.position = new Vector3(wP.locX,-0.5f,wP.locZ);
			playerCharacters[i].directionOfMove = wP.directionOfMove;
			playerCharacters[i].directionOfView = wP.directionOfView;
			playerCharacters[i].MyAnimState = wP.myAnimState;
		}
		for (int i=0; i<enemyCharacters.Length; ++i)
		{
			RecWaypoint wP = gameRecording.CurrentTurn.TweenWaypoint(enemyCharacters[i].myAlignment, i, gameRecording.currentPlaybackTime);
			
			enemyCharacters[i].transform.position = new Vector3(wP.locX,-0.5f,wP.locZ);
			enemyCharacters[i].directionOfMove = wP.directionOfMove;
			enemyCharacters[i].directionOfView = wP.directionOfView;
			enemyCharacters[i].MyAnimState = wP.myAnimState;
		}
		
		gameRecording.ProcessEvents();
		gameRecording.ProcessTimerEvents();
		
		// Playback time is kept in ticks: one second of real time adds ticksPerSecond.
		gameRecording.currentPlaybackTime += Time.deltaTime*1*GameRecording.ticksPerSecond;
		
		//Check to see if we need to dampen time
		if(!turnSlowdownStarted && gameRecording.currentPlaybackTime/GameRecording.ticksPerSecond > 4.7f)
		{
			turnSlowdownStarted = true;
			// Once past 4.7 seconds, the slowdown spans what is left of the round minus 0.05
			// seconds; at 4.72 that is 5 - 4.72 - 0.05 = 0.23 seconds, while DampenTime eases
			// timeScale and SFX pitch from 1 toward 0.1. A second tween on unscaled time drives
			// VolumeDown over 1.5 seconds.
			float timeToDamp = timePerRound-gameRecording.currentPlaybackTime/GameRecording.ticksPerSecond-0.05f;
			iTween.ValueTo(gameObject,iTween.Hash(
				"from",0,
				"to",1,
				"time",timeToDamp,
				"easetype",iTween.EaseType.easeOutQuint,
				"onupdate","DampenTime",
				"onupdatetarget",gameObject,
				"oncomplete","DampingDone",
				"oncompletetarget",gameObject));
			
			iTween.ValueTo(gameObject,iTween.Hash(
				"from",0,
				"to",1,
				"time",1.5f,
				"easetype",iTween.EaseType.linear,
				"onupdate","VolumeDown",
				"onupdatetarget",gameObject,
				"ignoretimescale",true));
		}
        
        //When the action phase is over, we make sure everything is in the right place
        //(could be some discrepency between the turn recording taking floats and the game taking ints)
		if (gameRecording.currentPlaybackTime >= gameRecording.CurrentTurn.totalFramesRecorded)
		{
			// Reached when playback time in ticks passes the recorded frame count. The final frame
			// fixes any drift left by interpolation. After an instant replay the pool children are
			// turned back on, and planning then resumes.
			playbackFinalFrame();
			NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(false);
			isFirstTurn=false;
			if(doingInstantReplay)
			{
				PoolManager.p.gameObject.SetActiveRecursively(true);
				instantReplayDone();
			}
			actionsDoneStartPlanning();
		}
	}
	
	/// <summary>
	/// Puts every character exactly on his last recorded waypoint, stops the bomb alarms, syncs the
	/// bomb countdown and runs any events still due. If a bomb round ended with the timer out, bomb
	/// failure starts: name labels and pins hide, a white flash begins, the camera shakes for a
	/// second and the state becomes BombFailure.
	/// </summary>
	public void playbackFinalFrame()
	{
		//Handle the bomb failure for bomb defusal
		if(doingBombDefusal())
		{
			AudioController.Stop("bomb_alarm_first");
			AudioController.Stop("bomb_alarm_second");
			visualTimeForBombsToGoOff=timeForBombsToGoOff;
			NGUI_TacOverlay.tacOverlay.setTimeRemainingText(visualTimeForBombsToGoOff);
			NGUI_TacOverlay.tacOverlay.UpdateBombHealthOverlays();
			if(allActionOver)
			{
				//apocalypse time!
				if(timeForBombsToGoOff<=0.005f)
				{
					foreach(PlayerCharacter pc in playerCharacters)
					{
						pc.myName.gameObject.SetActive(false);
					}
					
					state = GameState.BombFailure;
					NGUI_TacOverlay.tacOverlay.whiteFlash.gameObject.SetActive(true);
					timeToFadeWhite = totalTimeForFade;
					timeToFadeBlack = totalTimeForFade;
					iTween.ShakePosition(gameCamera.pivot.gameObject, iTween.Hash("time", 1f,
				                                                                   "amount", new Vector3(1f,1f,1f), "islocal", true,
				                                                                   "ignoretimescale", true));
					AudioController.Play("Bomb_Defusal_FX");
					
					//hide the bomb pins!
					foreach(Bomb b in bombs)
					{
						b.hideMyPin();
					}
					
					
				}
			}
			else
			{
				// Round ended without the timer running out: pins of visible bombs are shown
				// again.
				foreach(Bomb b in bombs)
				{
					if(!b.isHidden)
					{
						b.showMyPin();	
					}
				}
			}
		}
		
		//This handles possible discrepency between deaths and such
		for (int i=0; i<playerCharacters.Length; ++i)
		{
            // The last recorded frame is totalFramesRecorded - 1, so every path must hold at least
            // that many waypoints.
            RecWaypoint wP = gameRecording.CurrentTurn.playerPaths[i].waypoints[gameRecording.CurrentTurn.totalFramesRecorded-1];

			playerCharacters[i].transform.position = new Vector3(wP.locX, -0.5f, wP.locZ);
			playerCharacters[i].directionOfMove = wP.directionOfMove;
			playerCharacters[i].directionOfView = wP.directionOfView;
			playerCharacters[i].MyAnimState = wP.myAnimState;
			
			//Need to make sure they aren't still doing their double beep after documents
			playerCharacters[i].isFiddling = false;
			int overrideCase = playerCharacters[i].mecanimAnimator.GetInteger("overrideMode");
			if(overrideCase==5 || overrideCase==6)
			{
				playerCharacters[i].mecanimAnimator.SetInteger("overrideMode",0);
			}
			
			//Need to kill off their muzzle flashies if they are still firing
			if (!playerCharacters[i].isDead() && playerCharacters[i].isShooting && UnityEngine.Random.Range(0, 3) != 0)
			{
				// A shooter who is still alive gets one more muzzle flash two times out of three,
				// since Random.Range(0, 3) yields 0, 1 or 2.
				playerCharacters[i].myGun.fakeMuzzleFlash();
			}
		}
		for (int i=0; i<enemyCharacters.Length; ++i)
		{
			RecWaypoint wP = gameRecording.CurrentTurn.enemyPaths[i].waypoints[gameRecording.CurrentTurn.totalFramesRecorded-1];
			
			enemyCharacters[i].transform.position = new Vector3(wP.locX,-0.5f,wP.locZ);
			enemyCharacters[i].directionOfMove = wP.directionOfMove;
			enemyCharacters[i].directionOfView = wP.directionOfView;
			enemyCharacters[i].MyAnimState = wP.myAnimState;
			
			//Need to kill off their muzzle flashies if they are still firing
			if (!enemyCharacters[i].isDead() && enemyCharacters[i].isShooting && UnityEngine.Random.Range(0, 3) != 0)
			{
				enemyCharacters[i].myGun.fakeMuzzleFlash();
			}
		}
		
		//Process Events
		gameRecording.ProcessEvents();
		gameRecording.ProcessTimerEvents();
	}

    /// <summary>
    /// Starts the breach cutscene for the chosen cutscene door, with the soldier on its first spawn
    /// point as the breacher. A doorless point skips the cutscene, and a doorless point with a
    /// regular entry ends the intro at once.
    /// </summary>
    void playBreachingCutscene() {
        m.state = GameState.BreachingCutscene;
		
		//if we are doing a breach, can get spawn and cutscene data
		PlayerCharacter p0 = m.levelManager.insertionPoints[NGUI_TacOverlay.tacOverlay.cutsceneDoor].spawnPoints[0].spawnedCharacter as PlayerCharacter;
		DoorEntryManager.EntryType typeOfEntry = m.levelManager.insertionPoints[NGUI_TacOverlay.tacOverlay.cutsceneDoor].breachCutscene.entryType;
		
		// A door cutscene turns on the over-shoulder scenery and turns off the pool and foot
		// marker until endIntroCutscene restores them.
		if(!m.levelManager.insertionPoints[NGUI_TacOverlay.tacOverlay.cutsceneDoor].noDoor) {
		    m.levelManager.insertionPoints[NGUI_TacOverlay.tacOverlay.cutsceneDoor].breachCutscene.Initialize(p0, m.levelManager.insertionPoints[NGUI_TacOverlay.tacOverlay.cutsceneDoor]);
		    m.showOverShoulderObjects();
		    PoolManager.p.gameObject.SetActive(false);
		    m.footSquare.SetActive(false);
		}
		
		if(
		m.levelManager.insertionPoints[NGUI_TacOverlay.tacOverlay.cutsceneDoor].noDoor
		&& m.levelManager.insertionPoints[NGUI_TacOverlay.tacOverlay.cutsceneDoor].breachCutscene.entryType==DoorEntryManager.EntryType.Regular)
		{
			m.endIntroCutscene();
		}
    }
	
	/// <summary>
	/// The slowdown tween calls this with a value from 0 to 1; 0.5 gives timeScale and SFX pitch of
	/// Mathf.Lerp(1, 0.1, 0.5) = 0.55.
	/// </summary>
	void DampenTime(float val)
	{
        AudioController.SetCategoryPitch("SFX", Mathf.Lerp(1f, 0.1f, val));
		Time.timeScale=Mathf.Lerp(1,0.1f,val);
	}
	
	/// <summary>
	/// Stops every iTween on this object, the volume tween included.
	/// </summary>
	void DampingDone(){
		iTween.Stop(gameObject);
	}
	
	void VolumeDown(float val)
	{
	}
	
	/// <summary>
	/// Advances the simulation by one tick. In order: the round clock, soldiers through the squad,
	/// living enemies and those whose AI acts while dead, recording of each character's state, then
	/// shooting and status effects, mission events, bombs and the bomb timer. Positions are
	/// recorded before anyone fires in the same tick.
	/// </summary>
	public void runFrameTick()
	{
		// A frozen time scale (planning sets 0.0001) stops the tick altogether.
		if(Time.timeScale<0.001f)
		{
			return;
		}
		if (currRoundTime < 0)
		{
			currRoundTime = 0;
		}
		currRoundTime += GameRecording.recordingDeltaTime;
		// The check compares the clock from before this tick's step, so the round ends on the tick
		// after the clock reaches timePerRound. With a step of 0.1, the tick that takes it from
		// 5.0 to 5.1 calls actionsDone, which also resets the clock to 0.
		if (Mathf.Approximately(currRoundTime - GameRecording.recordingDeltaTime, timePerRound))
		{
			actionsDone(false);
			return;
		}
	
		playerSquad.runFrameTick();
		
		foreach(EnemyCharacter eC in enemyCharacters)
		{
			if(!eC.isDead())
			{
				eC.runFrameTick();
			}
			else if(eC.myAI!=null && eC.myAI.actsWhileDead)
			{
				// An enemy flagged as acting while dead still ticks after death.
				eC.runFrameTick();
			}
		}
		
		foreach (PlayerCharacter pC in playerCharacters)
		{
            // A character standing still faces the way he looks, so his recorded move direction
            // matches his view.
            if (!pC.isMoving)
			{
				pC.directionOfMove = pC.directionOfView;
			}
			gameRecording.UpdateCharacterState(Character.alignment.player, pC.recordingId, pC.MyGridCell, pC.virtuaMan.position.x, pC.virtuaMan.position.z, pC.directionOfMove, pC.directionOfView, pC.MyAnimState);
			// A flagged character's recorded path is rolled back to his current cell, and the flag
			// is cleared every tick.
			if (pC.markForCellRollback)
			{
				gameRecording.CurrentTurn.playerPaths[pC.recordingId].RollBackToCell(pC.MyGridCell);
			}
			pC.markForCellRollback = false;
		}
		foreach (EnemyCharacter eC in enemyCharacters)
		{
			if(!eC.isMoving)
			{
				eC.directionOfMove= eC.directionOfView;
			}
			gameRecording.UpdateCharacterState(Character.alignment.enemy, eC.recordingId, eC.MyGridCell, eC.virtuaMan.position.x, eC.virtuaMan.position.z, eC.directionOfMove, eC.directionOfView, eC.MyAnimState);
			if (eC.markForCellRollback)
			{
				gameRecording.CurrentTurn.enemyPaths[eC.recordingId].RollBackToCell(eC.MyGridCell);
			}
			eC.markForCellRollback = false;
		}
		
		// Only active soldiers shoot and tick effects, and ghosted soldiers skip shooting.
		foreach (PlayerCharacter pC in playerSquad.ActiveCharacters)
		{
            if (!pC.isGhost)
                pC.shootGun();
			pC.runStatusEffects();
		}
		foreach (EnemyCharacter eC in enemyCharacters)
		{
            if (!eC.isDead())
			{
				// An enemy on patrol who fires waits the set number of turns before patrolling
				// again.
				if(eC.shootGun() && eC.myPatrolInfo.doesPatrol)
				{
					eC.numTurnsToResumePatrol = eC.myPatrolInfo.turnsBeforeResumingPatrol;
				}

                // Visible marksmen with a sight line record a targeting event every tick so
                // playback can draw it.
                if (!eC.isHidden && eC.mySightLine != null && eC.isMarksman)
                {
                    m.gameRecording.AddEvent(new RecEventSightLineTargeting(eC, eC.personShootingAt));
                }
				eC.runStatusEffects();
			}
		}
		
		foreach(MissionEvent mE in missionEvents)
		{
			mE.runFrameTick();
		}
		
		if(currGameMode == GameManager.GameMode.BombDefusal)
		{
			foreach(Bomb b in bombs)
			{
				b.runFrameTick();
			}
		}
		
		//case of bomb defusal, timer needs to tick
		if(doingBombDefusal() && !allActionOver)
		{
			// The mission-wide bomb timer drains by one tick. At 0.005 seconds or less the round
			// ends at once: the clock is set to timePerRound and allActionOver is set, which stops
			// the precalculation loop and makes hasLost true.
			timeForBombsToGoOff-=GameRecording.recordingDeltaTime;
			if(timeForBombsToGoOff<=0.005f)
			{
				actionsDone(false);
				currRoundTime = timePerRound;
				allActionOver = true;
				return;
			}
		}
	}
	
	/// <summary>
	/// Closes a round: resets the round clock and ends squad actions and AIs. Each living enemy
	/// forgets heard sounds, ends any running action and its turn, and drops its AI, so
	/// chooseEnemyAIs builds a new one. Each soldier's first-tactic cooldown then counts down by
	/// one, and a soldier below level 15 who used Suppression gets a cooldown of 1.
	/// </summary>
	public void actionsDone(bool endActionsEarly)
	{
		currRoundTime = 0;
		playerSquad.endActions();
		playerSquad.clearAIs();
		foreach(EnemyCharacter eC in enemyCharacters)
		{
			if(eC.isDead())
			{
				continue;
			}
			
			eC.knowledge.forgetSounds();
			if (eC.myAI != null)
			{
				if (eC.myAI.takingAction)
				{
					eC.myAI.endAction();
				}
				eC.myAI.endTurn();
				eC.myAI = null;
			}
			eC.statusEffectsEndTurn();
		}
        NGUI_TacOverlay.tacOverlay.UpdateSoldierHealthOverlays();
		
		foreach(PlayerCharacter pC in playerCharacters)
		{
			if(pC.firstTacticCooldown > 0)
			{
				pC.firstTacticCooldown--;
			}
			if(pC.tacticVariation==Character.TacticVariation.Suppression && pC.myInfo.level < 15)
			{
				pC.firstTacticCooldown=1;
			}
		}
		
	}
	
	/// <summary>
	/// Chooses what follows playback: WaitingToEvaluate normally, or GameOver when a replay ends
	/// after the mission. A decided mission gets no countdown. An undecided first playback starts a
	/// new turn with a three-second banner and the door highlighters; after a replay it goes
	/// straight back to choosing tactics with bomb tiles shown. Bomb failure keeps its own state.
	/// </summary>
	public void actionsDoneStartPlanning()
	{
		if(state==GameState.BombFailure)
		{
			return;
		}
		if(!doingInstantReplay)
		{
			state = GameState.WaitingToEvaluate;	
		}
		else if(missionOver)
		{
			state = GameState.GameOver;
		}
		
		if(hasWon() || hasLost())
		{
			betweenTurnCountdown=0;
		}
		else if(!playedFirstReplay)
		{
			currentTurn++;
			enemiesKilledInTurn=0;
			AchievementManager.resetCurCheevos();
	        betweenTurnCountdown = 3;
	        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.gameObject.SetActive(true);
	        NGUI_TacOverlay.tacOverlay.nextTurnIndicator.text = LocStrings.strings["nowPlanningPhase"].ToUpper()+" " + currentTurn;
            WorldDoor.ToggleHighlighters(true);
		}
		else
		{
			showBombCellVisuals();
			state = GameState.ChoosingForTactic;
		}
	}
	
	/// <summary>
	/// In bomb mode the mission is won when no bomb is left undefused, whatever the enemies are
	/// doing, so an empty bombs array counts as won. Otherwise every entry in enemyCharacters must
	/// be dead.
	/// </summary>
	public bool hasWon()
	{
		//check win lose for bomb defusal
		if(doingBombDefusal())
		{
			//check win
			foreach(Bomb b in bombs)
			{
				if(b.isntDefused())
				{
					return false;
				}
			}
			return true;
		}
		
		foreach (EnemyCharacter eC in enemyCharacters)
		{
			if (!eC.isDead())
			{
                return false;
			}
		}
		return true;
	}
	
	public bool hasLost()
	{
		// Lost when the bomb timer is at 0.005 or below in bomb mode, or when the squad has no
		// active characters left.
		if (doingBombDefusal() && timeForBombsToGoOff<=0.005f)
		{
			return true;
		}
		return (!playerSquad.hasActiveCharacters());
	}
	
	public void evaluateWinLose()
	{
		// Runs once per round after its first playback. Win is checked before loss, so a round
		// that kills the last enemy and also loses the squad counts as a win.
		playedFirstReplay=true;
		iTween.Stop(gameObject);
		NGUI_TacOverlay.tacOverlay.turnTimer.text = string.Empty;
		
		foreach(PlayerCharacter pC in playerCharacters)
		{
			pC.mecanimAnimator.SetBool("isShooting",false);
		}
		turnSlowdownStarted = false;
		if (hasWon())
		{
			gameWon();
		}
		else if (!hasLost())
		{
			//continue, go again
            NGUI_TacOverlay.tacOverlay.ToggleActiveSoldierMug(-1);
			// With no result yet, every soldier is reset to Unassigned and planning starts, or the
			// tutorial moves to its next turn.
			foreach (PlayerCharacter pC in playerCharacters)
			{
				pC.tacticVariation = Character.TacticVariation.Unassigned;
			}
            if(TutorialManager.i==null)
			{
				startMakingChoicesForRound();
				NGUI_TacOverlay.tacOverlay.UpdateManBarTactics();
				


				NGUI_TacOverlay.tacOverlay.lastPortraitPressedInAction = -1;
				NGUI_TacOverlay.tacOverlay.turnOffBehindShoulderMode();
			}
			else
			{
				NGUI_TacOverlay.tacOverlay.lastPortraitPressedInAction = -1;
				NGUI_TacOverlay.tacOverlay.turnOffBehindShoulderMode();
				TutorialManager.i.NextTurn();
			}
			
		}
		else
		{
			gameLost();
		}
	}
	
	public void chooseEnemyAIs()
	{
		// In normal play and on the tutorial's first turn, every living enemy picks its own AI,
		// claims the cell its AI ends on, and begins the round. Tutorial turns 2 to 4 instead give
		// named enemies fixed curved paths to set cells and end rotations.
		if(TutorialManager.i==null || currentTurn==1)
		{
			foreach (EnemyCharacter knob in enemyCharacters)
			{
				if (knob.isDead())
				{
					continue;
				}
				knob.chooseAIForRound();
				if (knob.myAI != null)
				{
					knob.myAI.endPlace.cell.claim();
					knob.myAI.beginRound();
				}
			}
		}
		else if (currentTurn == 2)
		{
			// Each scripted path is an A* path from the enemy's cell to the target; the last
			// placement gets the end rotation and becomes a frame point, rotations are
			// recalculated, and the result is wrapped in a curved-path AI.
			CharacterPlacementPath cPP = new CharacterPlacementPath();
			cPP.AddCellsFromPath(PathHelper.findPathAStar(enemyCharacters[2].MyGridCell, GridManager.gridManager.grids[0][10, 11], true));
			cPP.lastPlacement().rot = 90;
			cPP.makeFramePoint(cPP.placements.Count-1, false);
			cPP.recalculateRotations();
			enemyCharacters[2].myAI = new MoveAlongCurvedPathAI(enemyCharacters[2], cPP, new CurvedPath(cPP.placements, false, true));
			enemyCharacters[2].myAI.endPlace.cell.claim();
			enemyCharacters[2].myAI.beginRound();
			
			CharacterPlacementPath cPP2 = new CharacterPlacementPath();
			cPP2.AddCellsFromPath(PathHelper.findPathAStar(enemyCharacters[3].MyGridCell, GridManager.gridManager.grids[0][13, 7], true));
			cPP2.lastPlacement().rot = 110;
			cPP2.makeFramePoint(cPP2.placements.Count-1, false);
			cPP2.recalculateRotations();
			enemyCharacters[3].myAI = new MoveAlongCurvedPathAI(enemyCharacters[3], cPP2, new CurvedPath(cPP2.placements, false, true));
			enemyCharacters[3].myAI.endPlace.cell.claim();
			enemyCharacters[3].myAI.beginRound();
		}
		else if (currentTurn == 3)
		{
			CharacterPlacementPath cPP = new CharacterPlacementPath();
			cPP.AddCellsFromPath(PathHelper.findPathAStar(enemyCharacters[4].MyGridCell, GridManager.gridManager.grids[0][19, 18], true));
			cPP.lastPlacement().rot = 180;
			cPP.makeFramePoint(cPP.placements.Count-1, false);
			cPP.recalculateRotations();
			enemyCharacters[4].myAI = new MoveAlongCurvedPathAI(enemyCharacters[4], cPP, new CurvedPath(cPP.placements, false, true));
			enemyCharacters[4].myAI.endPlace.cell.claim();
			enemyCharacters[4].myAI.beginRound();
		}
		else if (currentTurn == 4)
		{
			CharacterPlacementPath cPP = new CharacterPlacementPath();
			cPP.AddCellsFromPath(PathHelper.findPathAStar(enemyCharacters[5].MyGridCell, GridManager.gridManager.grids[0][19, 24], true));
			cPP.lastPlacement().rot = 180;
			cPP.makeFramePoint(cPP.placements.Count-1, false);
			cPP.recalculateRotations();
			enemyCharacters[5].myAI = new MoveAlongCurvedPathAI(enemyCharacters[5], cPP, new CurvedPath(cPP.placements, false, true));
			enemyCharacters[5].myAI.endPlace.cell.claim();
			enemyCharacters[5].myAI.beginRound();
		}
	}
	
	/// <summary>
	/// Rates the mission from 1 to 4 stars. Bomb mode starts at 4.2. Otherwise the recorded
	/// playback time is compared with thresholds derived from the level's optimal time for the
	/// difficulty. Damage then lowers the score, and clean runs add bonuses before clamping and
	/// rounding.
	/// </summary>
	public int starsReceived()
    {
		float turnsNeeded = m.gameRecording.VirtualPlaybackTime;//don't use real time
		float stars = 1;
		
		if(doingBombDefusal())
		{
			stars = 4.2f;
		}
		else
		{
			//The time thresholds for the star ratings are derived from the level's optimal time:
			// 2 --> -0.0011655x^2 + 2.5x + 6
			// 3 --> -0.0021x^2 + 2x + 2
			// 4 --> x
			
			float star4 = 10000;
			switch(GameManager.difficulty)
			{
			case 1:
				star4 = levelManager.veryEasyOptimalTime;
				break;
			case 2:
				star4 = levelManager.easyOptimalTime;
				break;
			case 3:
				star4 = levelManager.mediumOptimalTime;
				break;
			case 4:
				star4 = levelManager.hardOptimalTime;
				break;
			case 5:
				star4 = levelManager.veryHardOptimalTime;
				break;
			}
			
			//need the other stars
			float star3 = -0.0021f*star4*star4+2*star4+2;
			// With an optimal time of 60, star3 = -0.0021 × 3600 + 120 + 2 = 114.44 and star2 =
			// -0.0011655 × 3600 + 150 + 6 ≈ 151.80. A time of 100 is under star3 but not under
			// star4, which gives 3.2.
			float star2 = -0.0011655f*star4*star4+2.5f*star4+6;
			
			if(turnsNeeded < star4)
			{
				stars = 4.2f;
			}
			else if(turnsNeeded < star3)
			{
				stars = 3.2f;
			}
			else if(turnsNeeded < star2)
			{
				stars = 2.2f;
			}
			else
			{
				stars = 1;
			}
		}
		
		//then we reduce the rating by the damage the squad took
		float healthReward = 0;
		// Each dead soldier adds 1.5, plus 0.75 when the rating is above 3.5 or 0.4 when it is
		// above 2.5. Each living soldier adds his share of missing health, scaled by 1, 0.9 or 0.8
		// in the same bands.
		int xDead = 0;
		for(int i=0; i<playerCharacters.Length; ++i)
		{
			if(playerCharacters[i].isDead())
			{
				xDead++;
				if(stars>3.5)
				{
					healthReward+=1.5f+0.75f;
				}
				else if(stars>2.5)
				{
					healthReward+=1.5f+0.4f;
				}
				else
				{
					healthReward+=1.5f;
				}
			}
			else
			{
				float percInj = ((playerCharacters[i].maxHealth*1f)-(playerCharacters[i].health*1f))/(playerCharacters[i].maxHealth*1f);
				if(stars>3.5)
				{
					healthReward+=percInj;
				}
				else if(stars>2.5)
				{
					healthReward+=percInj*(0.9f);
				}
				else
				{
					healthReward+=percInj*(0.8f);
				}
			}
		}
		
		// For example, at 3.2 with one dead soldier (1.9) and one at half health (0.45), the
		// penalty is 0.45 × 2.35 ≈ 1.06, leaving about 2.14. Neither bonus applies, so the result
		// is 2.
		float divFactor = 0.45f;
		float healthToBoost = divFactor*healthReward;

		stars -= healthToBoost;
		
		// No deaths adds 0.3, and no damage at all adds another 0.3, so a flawless fast run
		// reaches 4.8 before the cap.
		if(xDead==0)
		{
			stars+=0.3f;
		}
		if(healthToBoost==0)
		{
			stars+=0.3f;
		}
		
		if(stars>4)
		{
			return 4;
		}
		else if(stars<1)
		{
			return 1;
		}
		
		// Mathf.RoundToInt sends halves to the even integer, so exactly 2.5 becomes 2 and 3.5
		// becomes 4.
		return Mathf.RoundToInt(stars);
	}
	
	/// <summary>
	/// Shared end-of-mission work for both win and loss. It marks the mission over, fills the
	/// after-action report with each soldier's kills, assists, damage, special actions and backup
	/// item names, adds those numbers to each team member's lifetime totals, and removes the spent
	/// lockpicks, breach charges and defibrillators from the saved inventory.
	/// </summary>
	public void gameOverGeneral()
	{
		NGUI_TacOverlay.tacOverlay.quitButtonText.text=string.Empty;
		missionOver = true;
		AfterActionReport.eUsedXPDoubler=false;
		AfterActionReport.eUsedSilverDoubler=false;
		
		state = GameState.GameOver;
		soldierBar.SetActive(false);
		AudioController.StopMusic(1f);
		
		// Uses recorded playback time rather than real time.
		AfterActionReport.eTimeTaken = m.gameRecording.VirtualPlaybackTime;//don't use real time
		AfterActionReport.eEnemiesKilled = new int[4];
		AfterActionReport.eEnemiesAssisted = new int[4];
		AfterActionReport.eDamageTaken = new int[4];
		AfterActionReport.eSpecialActions = new int[4];
		AfterActionReport.eSoldiersWounded = 0;
		AfterActionReport.eSoldiersCritical = 0;
		
		// Kills and assists come from each soldier's per-enemy flags, with at most one count per
		// enemy.
		for (int i=0; i<4; ++i)
		{
			int killCount = 0;
			for (int j = 0; j < enemyCharacters.Length; ++j)
			{
				if (playerCharacters[i].enemyKills[j])
				{
					killCount++;
				}
			}
			int assistCount = 0;
			for (int j = 0; j < enemyCharacters.Length; ++j)
			{
				if (playerCharacters[i].enemyAssists[j])
				{
					assistCount++;
				}
			}
			AfterActionReport.eEnemiesKilled[i] = killCount;
			AfterActionReport.eEnemiesAssisted[i] = assistCount;
			AfterActionReport.eDamageTaken[i] = playerCharacters[i].totalDamageTaken;
			AfterActionReport.eSpecialActions[i] = playerCharacters[i].specialActionsPerformed;
			
			TeamInfo currSquad = PlayerValues.currSquadInfo;
			currSquad.teamMembers[i].lifetimeAssists+=assistCount;
			currSquad.teamMembers[i].lifetimeKills+=killCount;
			currSquad.teamMembers[i].lifetimeSpecialActions+=AfterActionReport.eSpecialActions[i];
			currSquad.teamMembers[i].lifetimeDamageTaken+=AfterActionReport.eDamageTaken[i];
		}
		
		// Dead soldiers count as critical and living injured ones as wounded, so no soldier is
		// counted in both.
		foreach (PlayerCharacter pC in playerCharacters)
		{
			if (pC.isDead())
			{
				AfterActionReport.eSoldiersCritical++;
			}
			else if (pC.isInjured())
			{
				AfterActionReport.eSoldiersWounded++;
			}
		}
		
        //add the names of the used consumables to the after action report
        AfterActionReport.eConsumablesUsedSlot1 = new string[4];
        AfterActionReport.eConsumablesUsedSlot2 = new string[4];
        for (int i = 0; i < 4; ++i)
        {
            AfterActionReport.eConsumablesUsedSlot1[i] = string.Empty;
			AfterActionReport.eConsumablesUsedSlot2[i] = string.Empty;
			if(playerCharacters[i].backupOne!=null)
			{
				// Unity names instantiated copies with a "(Clone)" suffix; stripping it leaves the
				// item's base name.
				AfterActionReport.eConsumablesUsedSlot1[i] = playerCharacters[i].backupOne.name.Replace("(Clone)", string.Empty);
			}
			if(playerCharacters[i].backupTwo!=null)
			{
				AfterActionReport.eConsumablesUsedSlot2[i] = playerCharacters[i].backupTwo.name.Replace("(Clone)", string.Empty);
			}
        }
		
		//save any used defibs, lockpicks, and breaching charges
		MetroSaveDataInventory inventory = MetroData.Instance.CreateInventoryObject();
		//Because we don't have a reference to these objects until someone holds them, we need to save
		//that something was used, and then remove after the fact using it.
		for(int i=0; i<numLockpicksUsed; ++i)
		{
			inventory.Remove("conLockpick");
		}
		for(int i=0; i<numBreachingChargesUsed; ++i)
		{
			inventory.Remove("conBreachCharge");
		}
		for(int i=0; i<NGUI_TacOverlay.tacOverlay.numDefibsUsed; ++i)
		{
			inventory.Remove("conDefibrillator");
		}
		// important to save within the perform same frame so animations and such work
		inventory.Save();
	}

	public void gameWon()
	{
        // Rewards the win. The tutorial only logs its completion events and plays the success line
        // and music, then returns with no rewards and no save.
        NGUI_TacOverlay.tacOverlay.missionCompleteText.text="MISSION COMPLETE";
        AfterActionReport.consecutiveWins += 1;
        if (TutorialManager.i != null) {
            var dictionary = new Dictionary<string, object> { { "cal_time", TutorialManager.timeString(UnityEngine.Time.timeSinceLevelLoad) } };
		    Apsalar.SendEvent(dictionary, "tutorial_finished");
		    
            if (TutorialManager.i.firstTutorialStart) {
                Apsalar.SendEvent(dictionary, "tutorial_finished_first");
            }

		    AudioController.Play(playerCharacters[0].voiceType+"MissionSuccess", 1f, 0.7f);
		    AudioController.PlayMusic("AfterActionReport");
			return;
		}

		gameOverGeneral();

		AudioController.Play(playerCharacters[0].voiceType+"MissionSuccess", 1f, 0.7f);	
		AudioController.PlayMusic("AfterActionReport");
		
		AfterActionReport.eMissionSuccess = true;
		
		// Silver and level XP come from the level for the difficulty. Silver is then scaled by
		// stars: ×1 for 1 or 2, ×1.1 for 3 and ×1.2 for 4, so 100 silver at 3 stars becomes 110.
		int levelXP = 0;
		switch(GameManager.difficulty)
		{
		case 1:
			silverGain = levelManager.veryEasySilver;
			levelXP = levelManager.veryEasyXP;
			break;
		case 2:
			silverGain = levelManager.easySilver;
			levelXP = levelManager.easyXP;
			break;
		case 3:
			silverGain = levelManager.mediumSilver;
			levelXP = levelManager.mediumXP;
			break;
		case 4:
			silverGain = levelManager.hardSilver;
			levelXP = levelManager.hardXP;
			break;
		case 5:
			silverGain = levelManager.veryHardSilver;
			levelXP = levelManager.veryHardXP;
			break;
		}

		AfterActionReport.eStarsRecieved = starsReceived();
		// Total damage over the four soldiers, stored with the mission rating.
		float tempDmgTaken = 0;
		for (int i=0; i<AfterActionReport.eDamageTaken.Length; ++i)
		{
			tempDmgTaken += AfterActionReport.eDamageTaken[i];
		}
		switch (AfterActionReport.eStarsRecieved)
		{
		case 1:
			silverGain = Mathf.RoundToInt(silverGain * 1f);
			break;
		case 2:
			silverGain = Mathf.RoundToInt(silverGain * 1f);
			break;
		case 3:
			silverGain = Mathf.RoundToInt(silverGain * 1.1f);
			break;
		case 4:
			silverGain = Mathf.RoundToInt(silverGain * 1.2f);
			break;
		case 5:
			silverGain = Mathf.RoundToInt(silverGain * 1.2f);
			break;
		default:
			break;
		}
		MetroSaveDataInventory inventory = MetroData.Instance.CreateInventoryObject();

		string wasDoubled = "no";
		// The doubler applies after the star bonus and before consumable costs are taken off, and
		// the result never goes below 0.
		if (PlayerPrefs.GetInt("SilverDoubler", 0) == 1) {
			silverGain = silverGain*2;
			wasDoubled="yes";
			AfterActionReport.eUsedSilverDoubler = true;
		}

        //Subtract the cost of the consumables from the silver gain
        int consumableCost = AfterActionReport.silverExpenses();
        silverGain -= consumableCost;
		if(silverGain < 0)
		{
			silverGain = 0;
		}

		
		var params1 = new Dictionary<string, object>();
		params1.Add("received_from", "earned");
		params1.Add("amount", ""+silverGain);
		params1.Add("was_doubled", wasDoubled);
		Apsalar.SendEvent(params1, "virtual_currency_received");
		
		// The XP doubler only sets a multiplier here; it is applied per soldier after the level XP
		// is added.
		float xpGainMultiplier = 1;
		if (PlayerPrefs.GetInt("XPDoubler", 0) == 1) {
			xpGainMultiplier = 2;
			AfterActionReport.eUsedXPDoubler = true;
		}
		
		TeamInfo currSquad = PlayerValues.currSquadInfo;
		
		AfterActionReport.eXpGained = new int[4];
		AfterActionReport.eLeveledUp = new bool[4];
		
        // With the default values, a soldier's XP is 150 base, 25 per kill, 5 per assist and 10
        // per special, then intelligence bonuses, then level XP, the doubler, and halving if dead.
        // For example, 2 kills, 1 assist and 3 specials give 235; adding 100 level XP gives 335,
        // doubling gives 670, and halving for a dead soldier gives 335.
        for (int i = 0; i < 4; i++)
		{
            int tempGain = xpGain;
            for (int j = 0; j < enemyCharacters.Length; j++)
			{
			    if (playerCharacters[i].enemyKills[j])
			    {
                    tempGain += xpPerKill;
			    }
			    if (playerCharacters[i].enemyAssists[j])
			    {
				    tempGain += xpPerAssist;
			    }
			}
			
			tempGain += (playerCharacters[i].specialActionsPerformed) * xpPerSpecial;
			
			//bonus xp from every living intelligence specialist of level 10 or higher, scaled by his special rating
			foreach(PlayerCharacter pC in playerCharacters)
			{
				if(pC.myInfo.isIntelligence() && pC.myInfo.level >= 10 && !pC.isDead())
				{
					// Each living intelligence specialist of level 10 or higher multiplies the
					// total by 1 + 0.25 × rating / 50. A rating of 50 gives ×1.25, turning 200
					// into 250, and two such soldiers compound.
					tempGain = Mathf.RoundToInt(tempGain*(1+(0.25f*(float)pC.myInfo.special.rating/50f)));
				}
			}
			
			tempGain += levelXP;
			
			tempGain = Mathf.RoundToInt(tempGain * xpGainMultiplier);
			
			if (playerCharacters[i].isDead())
			{
				tempGain = Mathf.RoundToInt(tempGain * 0.5f);
			}
			
			AfterActionReport.eXpGained[i] = tempGain;
			
			// gainExperience returning true marks a level-up for the report.
			if (currSquad.teamMembers[i].gainExperience(tempGain))
			{
				AfterActionReport.eLeveledUp[i] = true;
			}
		}
		
		AfterActionReport.eSilverGained = silverGain;
		PlayerValues.addSilver(silverGain);
		
		// The star rating, time and total damage are saved for the active mission.
		MetroSaveDataMissions missions = MetroData.Instance.CreateMissionObject();

		//Set the Star rating and the present the Player with the MetroSummary View
		missions.SetRating(missions.activeMissionCategory, 
			               missions.activeMissionName, 
		                   missions.activeMissionDifficulty, 
			               AfterActionReport.eStarsRecieved,
		                   AfterActionReport.eTimeTaken,
		                   tempDmgTaken);
		
		AfterActionReport.eTotalDamageTaken = tempDmgTaken;
		missions.Save();
		
        //analytical events logged for winning
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("Mission",missions.activeMissionCategory+missions.activeMissionName);
        dict.Add("Difficulty",""+missions.activeMissionDifficulty);
        dict.Add("Time Taken",""+m.gameRecording.VirtualPlaybackTime);
        dict.Add("Success","Win");
        dict.Add("Soldiers Killed",""+AfterActionReport.eSoldiersCritical);
        dict.Add("Soldiers Wounded",""+AfterActionReport.eSoldiersWounded);
        dict.Add("Defibrillators Used",""+NGUI_TacOverlay.tacOverlay.numDefibsUsed);
        dict.Add("Breach Charges Used",""+numBreachingChargesUsed);
		AchievementManager.boss(m.gameRecording.VirtualPlaybackTime);
		// A UAV used this mission costs one inventory item whether the mission is won or lost.
		if(usedUAV)
		{
            dict.Add("Used UAV?", "Yes");
            inventory.Remove("conUAV");
            inventory.Save();
		}
		else
		{
            dict.Add("Used UAV?", "No");
		}
        int killCount = 0;
        for (int i = 0; i < 4; ++i)
        {
        	killCount += AfterActionReport.eEnemiesKilled[i];
        }
        dict.Add("Enemies Killed", "" + killCount);
		if(AfterActionReport.eSoldiersWounded == 0 && AfterActionReport.eSoldiersCritical == 0)
		{
			AchievementManager.perfectMission(killCount);
		}
		// Awarded when exactly three soldiers are down and the one survivor is at or below a
		// quarter of max health.
		if(AfterActionReport.eSoldiersCritical == 3)
		{
			foreach(PlayerCharacter pC in playerCharacters)
			{
				if(!pC.isDead() && pC.health <= pC.maxHealth/4f)
				{
					AchievementManager.barelyMadeIt();
				}
			}
		}
		
		// Submits the kill count stored in PlayerPrefs to the leaderboard.
		PlayGameServices.submitScore("YOUR_LEADERBOARD_ID", PlayerPrefs.GetInt("Achievement_EnemiesKilled", 0));
		AchievementManager.missionCompleted();
		// Saves after every reward is applied, then sends the win analytics twice as Awake does,
		// adding the turn count and time since level load.
		SaveGame.SaveToPlayerPrefs();
		
		var params2 = new Dictionary<string, object>();
		params2.Add("mode", "terr");
		string id = "terr_" + PlayerValues.currMissionLocationShort() + "_";
		id += PlayerValues.currentMissionName;
		params2.Add("mission_id", id);
		params2.Add("num_turns", ""+currentTurn);
		params2.Add("difficulty", ""+difficulty);
		params2.Add("star_count", ""+PlayerValues.totalStars);
		params2.Add("silver", ""+PlayerValues.silver);
		params2.Add("consumables", PlayerValues.getTotalConsumables());
		params2.Add("squad_setup", squadSetupString());
		params2.Add("cal_time", TutorialManager.timeString(UnityEngine.Time.timeSinceLevelLoad));
		Apsalar.SendEvent(params2, "mission_win");
		params2.Remove("mission_id");
		Apsalar.SendEvent(params2, "mission_win_" + id);
	}
	
	public void gameLost()
	{
		// Loss runs the same report setup as a win, gives zero stars, and then a partial silver
		// and XP reward.
		NGUI_TacOverlay.tacOverlay.missionCompleteText.text="MISSION FAILURE";
        AfterActionReport.consecutiveWins = 0;
        gameOverGeneral();
		AudioController.PlayMusic("GameOver");
		
		AfterActionReport.eMissionSuccess = false;
		AfterActionReport.eSilverGained = 0;
		AfterActionReport.eStarsRecieved = 0;
		
		MetroSaveDataInventory inventory = MetroData.Instance.CreateInventoryObject();
		MetroSaveDataMissions missions = MetroData.Instance.CreateMissionObject();


        //analytical events logged for losing
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("Mission", missions.activeMissionCategory + missions.activeMissionName);
        dict.Add("Difficulty", "" + missions.activeMissionDifficulty);
        dict.Add("Time Taken", "" + m.gameRecording.VirtualPlaybackTime);
        dict.Add("Success", "Lost");
        dict.Add("Soldiers Killed", "" + AfterActionReport.eSoldiersCritical);
        dict.Add("Soldiers Wounded", "" + AfterActionReport.eSoldiersWounded);
        dict.Add("Defibrillators Used", "" + NGUI_TacOverlay.tacOverlay.numDefibsUsed);
        dict.Add("Breach Charges Used", "" + numBreachingChargesUsed);
		if(usedUAV)
		{
            dict.Add("Used UAV?", "Yes");
            inventory.Remove("conUAV");
            inventory.Save();
		}
		else
		{
            dict.Add("Used UAV?", "No");
		}
        int killCount = 0;
        for (int i = 0; i < 4; ++i)
        {
        	killCount += AfterActionReport.eEnemiesKilled[i];
        }
        dict.Add("Enemies Killed", "" + killCount);

        //share of enemies killed, used as the silver gain multiplier
		float lvlCheckMultiplier = killCount/(1f*enemyCharacters.Length);
		switch(GameManager.difficulty)
		{
		case 1:
			silverGain = levelManager.veryEasySilver;
			break;
		case 2:
			silverGain = levelManager.easySilver;
			break;
		case 3:
			silverGain = levelManager.mediumSilver;
			break;
		case 4:
			silverGain = levelManager.hardSilver;
			break;
		case 5:
			silverGain = levelManager.veryHardSilver;
			break;
		}

		string wasDoubled = "no";
		if (PlayerPrefs.GetInt("SilverDoubler", 0) == 1) {
			silverGain = silverGain*2;
			wasDoubled="yes";
			AfterActionReport.eUsedSilverDoubler = true;
		}

        // Loss silver is the level reward, doubled if the doubler is on, times the share of
        // enemies killed, times 0.5. For example, 100 silver with 4 of 8 enemies killed gives 100
        // × 0.5 × 0.5 = 25 before consumable costs. The share divides by the full enemy array,
        // reserve included.
        silverGain = Mathf.RoundToInt(silverGain*lvlCheckMultiplier*.5f);

        //Subtract the cost of the consumables from the silver gain
        int consumableCost = AfterActionReport.silverExpenses();
        silverGain -= consumableCost;
		if(silverGain < 0)
		{
			silverGain = 0;
		}

		float xpGainMultiplier = 1;
		if (PlayerPrefs.GetInt("XPDoubler", 0) == 1) {
			xpGainMultiplier = 2;
			AfterActionReport.eUsedXPDoubler = true;
		}

		AfterActionReport.eSilverGained = silverGain;
		PlayerValues.addSilver(silverGain);
		
		var params2 = new Dictionary<string, object>();
		params2.Add("received_from", "earned");
		params2.Add("amount", ""+silverGain);
		params2.Add("was_doubled", wasDoubled);
		Apsalar.SendEvent(params2, "virtual_currency_received");
		
		// Loss XP is a fifth of a win-style total without level XP or halving for death; for
		// example, 235 becomes 47, or 94 with the doubler.
		float tempXpMultiplier = 0.2f;
		
		TeamInfo currSquad = PlayerValues.currSquadInfo;
		
        AfterActionReport.eXpGained = new int[4];
		AfterActionReport.eLeveledUp = new bool[4];
        for (int i = 0; i < 4; i++)
		{
            int tempGain = xpGain;
            for (int j = 0; j < enemyCharacters.Length; j++)
            {
                // Only kills and assists on enemies that are dead at the end count.
                if (enemyCharacters[j].isDead())
                {
                    if (playerCharacters[i].enemyKills[j])
                    {
                        tempGain += xpPerKill;
                    }
                    if (playerCharacters[i].enemyAssists[j])
                    {
                        tempGain += xpPerAssist;
                    }
                }
            }
			
			tempGain += (playerCharacters[i].specialActionsPerformed) * xpPerSpecial;
			
			//bonus xp from every living intelligence specialist of level 10 or higher, scaled by his special rating
			foreach(PlayerCharacter pC in playerCharacters)
			{
				if(pC.myInfo.isIntelligence() && pC.myInfo.level >= 10 && !pC.isDead())
				{
					tempGain = Mathf.RoundToInt(tempGain*(1+(0.25f*(float)pC.myInfo.special.rating/50f)));
				}
			}
			tempGain = Mathf.RoundToInt(tempGain * tempXpMultiplier * xpGainMultiplier);
			
			AfterActionReport.eXpGained[i] = tempGain;
			
			if (currSquad.teamMembers[i].gainExperience(tempGain))
			{
				AfterActionReport.eLeveledUp[i] = true;
			}
		}
		
		SaveGame.SaveToPlayerPrefs();
		var params3 = new Dictionary<string, object>();
		params3.Add("mode", "terr");
		string id = "terr_" + PlayerValues.currMissionLocationShort() + "_";
		id += PlayerValues.currentMissionName;
		params3.Add("mission_id", id);
		params3.Add("difficulty", ""+difficulty);
		params3.Add("star_count", ""+PlayerValues.totalStars);
		params3.Add("silver", ""+PlayerValues.silver);
		params3.Add("consumables", PlayerValues.getTotalConsumables());
		params3.Add("squad_setup", squadSetupString());
		params3.Add("cal_time", TutorialManager.timeString(UnityEngine.Time.timeSinceLevelLoad));
		Apsalar.SendEvent(params3, "mission_lost");
		params3.Remove("mission_id");
		Apsalar.SendEvent(params3, "mission_lost_" + id);
	}

	// bropropagation
	public bool propogateSound(GridCell source, float intensity)
	{
		// Every living enemy within intensity cells of the source, by linear cell distance, hears
		// the sound; a distance equal to the intensity still counts. Returns whether anyone heard
		// it.
		bool isHeard = false;
		foreach (EnemyCharacter knob in enemyCharacters)
		{
		    if (knob.isDead())
		    {
		        continue;
		    }
		    float distance = GridCell.LinearDistanceBetweenCells(source, knob.MyGridCell);
			if (distance <= intensity)
			{
				knob.hearSound(source);
				isHeard = true;
			}
		}
		return isHeard;
	}

	public void wedgeDiscovered(GridCell door)
	{
		// A door can be added more than once; Contains still answers correctly.
		knownWedges.Add(door);
	}

	public bool knownToBeWedged(GridCell door)
	{
		return knownWedges.Contains(door);
	}

	public void revealRoom(Room r)
	{
	    // Each room is revealed only once. Revealing a room also shows hidden bombs whose first
	    // cell lies in it.
	    if (revealedRooms.Contains(r))
	    {
	        return;
	    }

		r.seeAllCells();
		revealedRooms.Add(r);
		
		if(doingBombDefusal())
		{
			foreach(Bomb b in bombs)
			{
				if(b.isHidden && b.myGridCells[0].MyRoom()==r)
				{
					b.showMe();
				}
			}
		}
	}
	
	public void unrevealRooms()
	{
		foreach (Room r in revealedRooms)
		{
			r.unseeAllCells();
		}
		revealedRooms.Clear();
	}
	
	public void startMakingChoicesForRound()
	{
		// Starts planning for a new round. Time is frozen after the first turn, each soldier's
		// tactic is cleared, the planning camera is turned on, and the first living soldier in
		// portrait order, from the last slot backward, is focused. Enemy markers are then shown,
		// and in bomb mode the defusal tip appears once, remembered in PlayerPrefs.
		if(!isFirstTurn)
		{
        	Time.timeScale=0.0001f;
		}

		NGUI_TacOverlay.tacOverlay.resetCurrChoices();
		state = GameState.SelectingSoldier;
		
		foreach(PlayerCharacter pC in playerCharacters)
		{
			pC.personalTactic = null;
			pC.tacticVariation = Character.TacticVariation.Unassigned;
		}
		
		gameCamera.actionCam.GetComponent<Camera>().enabled = false;
		gameCamera.GetComponent<Camera>().enabled = true;
		
		for(int i=0;i<playerCharacters.Length;i++)
		{
			int ind = NGUI_TacOverlay.tacOverlay.doorEntryManager.reorderer.reversePortraitLocations[3-i];
			PlayerCharacter pC = playerCharacters[ind];
			if(pC.isDead())
			{
				continue;
			}
		    FocusOnSoldier(pC);
            NGUI_TacOverlay.tacOverlay.currentMan = ind;
		    NGUI_TacOverlay.tacOverlay.ToggleActiveSoldierMug(ind);
		    NGUI_TacOverlay.tacOverlay.ToggleActiveTacticVariation(ind);
		    NGUI_TacOverlay.tacOverlay.updateCommandPanelText();
			break;
		}
		ToggleEnemyViewCells(true);
		
		//if this is the first time playing a level with at least one bomb, show the help
		//tips about defusing a bomb (not first turn since the enemies auto-raid)
		if(doingBombDefusal() && !isFirstTurn && !PlayerPrefs.HasKey("BombSeenTip"))
		{
			foreach(Bomb b in bombs)
			{
				if(!b.isHidden)
				{
					PlayerPrefs.SetInt("BombSeenTip",1);
					NGUI_TacOverlay.tacOverlay.makePopUp("DEFUSING BOMBS","To defuse a bomb, move a soldier next to the bomb.\nWhen the soldier moves next to the bomb, he will\nautomatically begin defusing it and be unable to shoot.\nYou can see the progress on the defusal on the left\nside of the screen.");
					break;
				}
			}
		}
	}
	
	public void startChoosingForTutorialPath(ChooseTutorialPath.TutorialPathSettings tps)
	{
		// Builds the tutorial's path tactic. On turn 1 it starts from the breaching place outside
		// the entry door.
		state = GameState.ChoosingForTactic;
		TutorialPath tPath;
		if(currentTurn == 1)
		{
			CharacterPlacement bP = breachingPlace();
			tPath = new TutorialPath(currentlyFocusedOnSoldier, tps, bP.cell, bP.rot);
		}
		else
		{
			tPath = new TutorialPath(currentlyFocusedOnSoldier, tps);
		}
		startChoosingForTactic(tPath);
		
		currentlyFocusedOnSoldier.personalTactic = tPath;
		
		//Because each generic tut thing needs to remember its path, the ChooseTutPath identifies
		//itself as being type Tutorial Path. That way, we can still use the command below after casting
		//them into the superclass.
		currentlyFocusedOnSoldier.rememberedTutorialPath = tPath;
	}
	
	public void startChoosingForMoveIndividual()
	{
		// Move keeps one MoveIndividual per soldier. If the open tactic is already a
		// MoveIndividual, it is switched to plain move in place and nothing else happens.
		// Otherwise the open tactic is cancelled and a copy is made from the soldier's personal
		// tactic, or failing that from his remembered move, so edits go to the copy. A soldier
		// outside any room starts from the breaching place; anyone else gets a fresh move.
		state = GameState.ChoosingForTactic;
		
		MoveIndividual move = null;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Move;
		if (currentTactic != null)
		{
			// change the current one
			move = currentTactic as MoveIndividual;
			if (move != null)
			{
                move.cwp.setMove();
                move.isMoraleBoost = false;
				return;
			}
			// of a different type, cancel current tactic
			currentTactic.cancel();
		}
		MoveIndividual personal = currentlyFocusedOnSoldier.personalTactic as MoveIndividual;
		if (personal != null || currentlyFocusedOnSoldier.rememberedMoveIndividual != null)
		{
			if (personal != null)
			{
				move = new MoveIndividual(personal);
			}
			else
			{
				move = new MoveIndividual(currentlyFocusedOnSoldier.rememberedMoveIndividual);
			}
			if (move.cwp != null)
			{
                move.cwp.setMove();
			}
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				move = breachingMoveIndividual();
			}
			else
			{
				move = new MoveIndividual(currentlyFocusedOnSoldier);
			}
		}
		startChoosingForTactic(move);
		
		
		currentlyFocusedOnSoldier.personalTactic = move;
		currentlyFocusedOnSoldier.rememberedMoveIndividual = move;
		move.isMoraleBoost = false;
	}
	
	public void startChoosingForMoveHalfSpeed()
	{
		// Same pattern as a move, using MoveHalfSpeed, except the open tactic is always cancelled
		// rather than converted.
		state = GameState.ChoosingForTactic;
		
		MoveHalfSpeed halfie = null;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.HalfSpeed;
		if (currentTactic != null)
		{
			currentTactic.cancel();
		}
		MoveHalfSpeed personal = currentlyFocusedOnSoldier.personalTactic as MoveHalfSpeed;
		if (personal != null || currentlyFocusedOnSoldier.rememberedHalfSpeed != null)
		{
			if (personal != null)
			{
				halfie = new MoveHalfSpeed(personal);
			}
			else
			{
				halfie = new MoveHalfSpeed(currentlyFocusedOnSoldier.rememberedHalfSpeed);
			}
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				halfie = breachingMoveHalfSpeed();
			}
			else
			{
				halfie = new MoveHalfSpeed(currentlyFocusedOnSoldier);
			}
		}
		startChoosingForTactic(halfie);
		
		
		currentlyFocusedOnSoldier.personalTactic = halfie;
		currentlyFocusedOnSoldier.rememberedHalfSpeed = halfie;
	}
	
	public void startChoosingForMoveMoraleBoost()
	{
		// Morale-boost move is a MoveIndividual with isMoraleBoost set. It converts an open move
		// in place like a normal move, but remembers its copy separately in
		// rememberedMoveMoraleBoost.
		state = GameState.ChoosingForTactic;
		
		MoveIndividual move = null;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.MoveMoraleBoost;
		if (currentTactic != null)
		{
			// change the current one
			move = currentTactic as MoveIndividual;
			if (move != null)
			{
                move.cwp.setMove();
				move.isMoraleBoost = true;
				return;
			}
			// of a different type, cancel current tactic
			currentTactic.cancel();
		}
		MoveIndividual personal = currentlyFocusedOnSoldier.personalTactic as MoveIndividual;
		if (personal != null || currentlyFocusedOnSoldier.rememberedMoveMoraleBoost != null)
		{
			if (personal != null)
			{
				move = new MoveIndividual(personal);
			}
			else
			{
				move = new MoveIndividual(currentlyFocusedOnSoldier.rememberedMoveMoraleBoost);
			}
			if (move.cwp != null)
			{
                move.cwp.setMove();
			}
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				move = breachingMoveIndividual();
			}
			else
			{
				move = new MoveIndividual(currentlyFocusedOnSoldier);
			}
		}
		startChoosingForTactic(move);
		
		
		currentlyFocusedOnSoldier.personalTactic = move;
		currentlyFocusedOnSoldier.rememberedMoveMoraleBoost = move;
		move.isMoraleBoost = true;
	}
	
	public void startChoosingForSprint()
	{
		// Copies the remembered sprint if there is one. Otherwise it starts from the breaching
		// place when the soldier is outside any room, or makes a new sprint. It then begins
		// choosing and stores the tactic as both remembered and personal.
		Sprint sprinter = null;
		Sprint personal = currentlyFocusedOnSoldier.rememberedSprint;
		if (personal != null)
		{
			sprinter = new Sprint(personal);
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				sprinter = breachingSprint();
			}
			else
			{
				sprinter = new Sprint(currentlyFocusedOnSoldier);
			}
		}
		startChoosingForTactic(sprinter);
		currentlyFocusedOnSoldier.rememberedSprint = sprinter;
		currentlyFocusedOnSoldier.personalTactic = sprinter;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Sprint;
	}
	
	public void startChoosingForGhostMove()
	{
		// Ghost move follows the sprint pattern after cancelling any open tactic, with
		// rememberedGhostMove as its store.
		if (currentTactic != null)
		{
			currentTactic.cancel();
		}

		GhostMove ghostMove = null;
		GhostMove personal = currentlyFocusedOnSoldier.rememberedGhostMove;
		if (personal != null)
		{
			ghostMove = new GhostMove(personal);
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				ghostMove = breachingGhost();
			}
			else
			{
				ghostMove = new GhostMove(currentlyFocusedOnSoldier);
			}
		}
		startChoosingForTactic(ghostMove);
		currentlyFocusedOnSoldier.rememberedGhostMove = ghostMove;
		currentlyFocusedOnSoldier.personalTactic = ghostMove;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Ghost;
	}
	
	public void startChoosingForDrawFire()
	{
		// Draw fire follows the same pattern as ghost move.
		if (currentTactic != null)
		{
			currentTactic.cancel();
		}

		DrawFire drawFire = null;
		DrawFire personal = currentlyFocusedOnSoldier.rememberedDrawFire;
		if (personal != null)
		{
			drawFire = new DrawFire(personal);
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				drawFire = breachingDrawFire();
			}
			else
			{
				drawFire = new DrawFire(currentlyFocusedOnSoldier);
			}
		}
		startChoosingForTactic(drawFire);
		currentlyFocusedOnSoldier.rememberedDrawFire = drawFire;
		currentlyFocusedOnSoldier.personalTactic = drawFire;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.DrawFire;
	}
	
	public void startChoosingForFirstShot()
	{
		// First shot follows the same pattern as ghost move.
		if (currentTactic != null)
		{
			currentTactic.cancel();
		}

		FirstShot firstShot = null;
		FirstShot personal = currentlyFocusedOnSoldier.rememberedFirstShot;
		if (personal != null)
		{
			firstShot = new FirstShot(personal);
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				firstShot = breachingFirstShot();
			}
			else
			{
				firstShot = new FirstShot(currentlyFocusedOnSoldier);
			}
		}
		startChoosingForTactic(firstShot);
		currentlyFocusedOnSoldier.rememberedFirstShot = firstShot;
		currentlyFocusedOnSoldier.personalTactic = firstShot;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.FirstShot;
	}
	
	public void startChoosingForSurprise()
	{
		// Surprise has no breaching case: it copies the remembered surprise or makes a new one.
		if (currentTactic != null)
		{
			currentTactic.cancel();
		}

		SurpriseTactic surprise = null;
		SurpriseTactic personal = currentlyFocusedOnSoldier.rememberedSurprise;
		if (personal != null)
		{
			surprise = new SurpriseTactic(personal);
		}
		else
		{
			surprise = new SurpriseTactic(currentlyFocusedOnSoldier);
		}
		startChoosingForTactic(surprise);
		currentlyFocusedOnSoldier.rememberedSurprise = surprise;
		currentlyFocusedOnSoldier.personalTactic = surprise;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Surprise;
	}
	
	public void startChoosingForWedgeDoor()
	{
		// Copies the remembered wedge tactic or makes a new one, then starts choosing and stores
		// it.
		WedgeDoor wedge = null;
		WedgeDoor personal = currentlyFocusedOnSoldier.rememberedWedgeDoor;
		if (personal != null)
		{
			wedge = new WedgeDoor(personal);
		}
		else
		{
			wedge = new WedgeDoor(currentlyFocusedOnSoldier);
		}
		startChoosingForTactic(wedge);
		currentlyFocusedOnSoldier.rememberedWedgeDoor = wedge;
		currentlyFocusedOnSoldier.personalTactic = wedge;
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.WedgeDoor;
	}
	
	public CharacterPlacement breachingPlace()
	{
		// Finds where a soldier outside stands to breach his entry door and which way he faces.
		// The cell is the unclaimed cell nearest the door.
		GridCell door = currentlyFocusedOnSoldier.entryDoor;
		Room doorResidence = door.MyRoom();
		float faceDirection = 0;
		
		//Determine where the door connects to the hallway (should be at least one cell passable) ignore wall.
		//After finding it, find the rot that most directly points into the room.
		int doorCellX = door.xCoordinate;
		int doorCellZ = door.zCoordinate;
		GridCell north = GridManager.gridManager.getCell(doorCellX,doorCellZ-1);
		GridCell west = GridManager.gridManager.getCell(doorCellX-1,doorCellZ);
		GridCell east = GridManager.gridManager.getCell(doorCellX+1,doorCellZ);
		// Checks the cell north (z - 1), then west, then east of the door, and takes the first one
		// that is passable and outside the door's room, facing 0, 90 or 270 degrees. If none
		// qualifies, the soldier faces 180.
		if(north.isPassable() && !doorResidence.IsCellWithinZone(north))
		{
	        faceDirection = 0;
		}
		else if(west.isPassable() && !doorResidence.IsCellWithinZone(west))
		{
            faceDirection = 90;
		}
		else if(east.isPassable() && !doorResidence.IsCellWithinZone(east))
		{
            faceDirection = 270;
		}
		else
		{
	        faceDirection = 180;
		}
		
		return new CharacterPlacement(door.nearestUnclaimedCell(),faceDirection);
	}
	
	private MoveIndividual breachingMoveIndividual()
	{
		
		// Each breaching helper builds its tactic at the breaching place with its facing.
		CharacterPlacement bP = breachingPlace();
		return new MoveIndividual(currentlyFocusedOnSoldier, bP.cell, bP.rot);
	}
	
	private MoveHalfSpeed breachingMoveHalfSpeed()
	{
		CharacterPlacement bP = breachingPlace();
		return new MoveHalfSpeed(currentlyFocusedOnSoldier, bP.cell, bP.rot);
	}
	
	private GhostMove breachingGhost()
	{
		CharacterPlacement bP = breachingPlace();
		return new GhostMove(currentlyFocusedOnSoldier, bP.cell, bP.rot);
	}
	
	private DrawFire breachingDrawFire()
	{
		CharacterPlacement bP = breachingPlace();
		return new DrawFire(currentlyFocusedOnSoldier, bP.cell, bP.rot);
	}
	
	private FirstShot breachingFirstShot()
	{
		CharacterPlacement bP = breachingPlace();
		return new FirstShot(currentlyFocusedOnSoldier, bP.cell, bP.rot);
	}
	
	private Sprint breachingSprint()
	{
		CharacterPlacement bP = breachingPlace();
		return new Sprint(currentlyFocusedOnSoldier, bP.cell, bP.rot);
	}
	
	private ThrowAndGo breachingThrowAndGo()
	{
		CharacterPlacement bP = breachingPlace();
		return new ThrowAndGo(currentlyFocusedOnSoldier, bP.cell, bP.rot);
	}
	
	public void unassignCurrentGuyTactic()
	{
        // Marks the focused soldier unassigned and refreshes the soldier bar.
        currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Unassigned;
        NGUI_TacOverlay.tacOverlay.UpdateManBarTactics();
	}
	
	public void startChoosingForHoldPosition()
	{
		// Hold position is a MoveIndividual in hold mode. An open MoveIndividual is switched in
		// place. Otherwise one is copied or made as for a move, put in hold mode, stored as
		// remembered and personal, and choosing starts.
		state = GameState.ChoosingForTactic;
        currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.HoldPosition;
		MoveIndividual moveAction = null;
		if (currentTactic != null)
		{
			moveAction = currentTactic as MoveIndividual;
			if (moveAction != null)
			{
                moveAction.cwp.setHoldPosition(false);
				return;
			}

			currentTactic.cancel();
		}
		MoveIndividual personal = currentlyFocusedOnSoldier.personalTactic as MoveIndividual;
		if (personal != null || currentlyFocusedOnSoldier.rememberedMoveIndividual != null)
		{
			if (personal != null)
			{
				moveAction = new MoveIndividual(personal);
			}
			else
			{
				moveAction = new MoveIndividual(currentlyFocusedOnSoldier.rememberedMoveIndividual);
			}
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				moveAction = breachingMoveIndividual();
			}
			else
			{
				moveAction = new MoveIndividual(currentlyFocusedOnSoldier);
			}
		}
        if (moveAction.cwp != null)
        {
            moveAction.cwp.setHoldPosition(false);
        }

		currentlyFocusedOnSoldier.rememberedMoveIndividual = moveAction;
		currentlyFocusedOnSoldier.personalTactic = moveAction;
        currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.HoldPosition;
		startChoosingForTactic(moveAction);
	}
	
	public void startChoosingForSuppressingFire()
	{
		// Suppression is the same MoveIndividual in suppress mode, built the same way as hold
		// position.
		state = GameState.ChoosingForTactic;
        currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Suppression;
		MoveIndividual moveAction = null;
		if(currentTactic != null)
		{
			moveAction = currentTactic as MoveIndividual;
			if(moveAction != null)
			{
                moveAction.cwp.setSuppress();
				return;
			}

			currentTactic.cancel();
		}
		MoveIndividual personal = currentlyFocusedOnSoldier.personalTactic as MoveIndividual;
		if (personal != null || currentlyFocusedOnSoldier.rememberedMoveIndividual != null)
		{
			if (personal != null)
			{
				moveAction = new MoveIndividual(personal);
			}
			else
			{
				moveAction = new MoveIndividual(currentlyFocusedOnSoldier.rememberedMoveIndividual);
			}
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
				moveAction = breachingMoveIndividual();
			}
			else
			{
				moveAction = new MoveIndividual(currentlyFocusedOnSoldier);
			}
		}
		
		if (moveAction.cwp != null)
        {
            moveAction.cwp.setSuppress();
        }
		currentlyFocusedOnSoldier.rememberedMoveIndividual = moveAction;
		currentlyFocusedOnSoldier.personalTactic = moveAction;
        currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Suppression;
		startChoosingForTactic(moveAction);
	}
	
	public void startChoosingForUseGrenade(bool isFlash)
	{
		// Copies the remembered grenade tactic, passing the flashbang flag through, or makes a new
		// one.
		UseGrenade toss = null;
		UseGrenade personal = currentlyFocusedOnSoldier.rememberedUseGrenade;
		if (personal != null)
		{
			toss = new UseGrenade(personal,isFlash);
		}
		else
		{
			toss = new UseGrenade(currentlyFocusedOnSoldier,isFlash);
		}
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.UseGrenade;
		currentlyFocusedOnSoldier.rememberedUseGrenade = toss;
		currentlyFocusedOnSoldier.personalTactic = toss;
		startChoosingForTactic(toss);
	}
	
	public void startChoosingForCatch(bool isFlash)
	{
		// Catch follows the grenade pattern with its own remembered store.
		CatchTactic captain = null;
		CatchTactic personal = currentlyFocusedOnSoldier.rememberedCatch;
		if (personal != null)
		{
			captain = new CatchTactic(personal,isFlash);
		}
		else
		{
			captain = new CatchTactic(currentlyFocusedOnSoldier,isFlash);
		}
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.CatchTactic;
		currentlyFocusedOnSoldier.rememberedCatch = captain;
		currentlyFocusedOnSoldier.personalTactic = captain;
		startChoosingForTactic(captain);
	}
	
	public void startChoosingForThrowAndGo()
	{
		// Throw-and-go has a breaching case like sprint when the soldier is outside any room.
		ThrowAndGo poppa = null;
		ThrowAndGo personal = currentlyFocusedOnSoldier.rememberedThrowAndGo;
		if (personal != null)
		{
			poppa = new ThrowAndGo(personal);
		}
		else
		{
			if (currentlyFocusedOnSoldier.MyGridCell.MyRoom() == null)
			{
                poppa = breachingThrowAndGo();
			}
			else
			{
				poppa = new ThrowAndGo(currentlyFocusedOnSoldier);
			}
		}
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.ThrowAndGo;
		currentlyFocusedOnSoldier.rememberedThrowAndGo = poppa;
		currentlyFocusedOnSoldier.personalTactic = poppa;
		startChoosingForTactic(poppa);
	}
	
	public void startChoosingForUseItem()
	{
		// Use item copies the remembered tactic or makes a new one.
		UseItem item = null;
		UseItem personal = currentlyFocusedOnSoldier.rememberedUseItem;
		if (personal != null)
		{
			item = new UseItem(personal);
		}
		else
		{
			item = new UseItem(currentlyFocusedOnSoldier);
		}
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.UseConsumable;
		currentlyFocusedOnSoldier.rememberedUseItem = item;
		currentlyFocusedOnSoldier.personalTactic = item;
		startChoosingForTactic(item);
	}
	
	public void startChoosingForStabilize()
	{
		// Stabilize follows the same pattern as use item.
		UseStabilize stability = null;
		UseStabilize personal = currentlyFocusedOnSoldier.rememberedUseStabilize;
		if (personal != null)
		{
			stability = new UseStabilize(personal);
		}
		else
		{
			stability = new UseStabilize(currentlyFocusedOnSoldier);
		}
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Stabilize;
		currentlyFocusedOnSoldier.rememberedUseStabilize = stability;
		currentlyFocusedOnSoldier.personalTactic = stability;
		startChoosingForTactic(stability);
	}
	
	public void startChoosingForRegeneration()
	{
		// Regeneration always starts fresh and is not stored as remembered.
		Regeneration regenerationTactic = new Regeneration(currentlyFocusedOnSoldier);
		currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.Regeneration;
		currentlyFocusedOnSoldier.personalTactic = regenerationTactic;
		startChoosingForTactic(regenerationTactic);
	}
	
	public bool isPlanningPhase()
	{
		// True during any of the three planning states.
		return state == GameState.ChoosingForTactic || 
			state == GameState.FocusedOnSoldier || 
			state == GameState.SelectingSoldier;
	}

	public void playerDied(Character.DeathAction deathAction)
	{
		// Called on a soldier's death. When all four are dead the round is cut short: the round
		// clock jumps to at least 4.7 seconds, the point where playback starts slowing time,
		// allActionOver stops the precalculation loop, and a killcam event is recorded. Otherwise
		// each living enemy is told.
		bool allDead = true;
		foreach (PlayerCharacter pC in playerCharacters)
		{
			if (!pC.isDead())
			{
				allDead = false;
				break;
			}
		}
		if (allDead)
		{
			float killcamTime = 4.7f;
			if (killcamTime > currRoundTime)
			{
				currRoundTime = killcamTime;
			}
			allActionOver = true;
			
			gameRecording.AddEvent(new RecEventKillcam(deathAction));
			return;
		}
		foreach (EnemyCharacter eC in enemyCharacters)
		{
			if (eC.isDead())
			{
				continue;
			}
			eC.playerDied();
		}
	}

	public void enemyDied(Character.DeathAction deathAction)
	{
		// Counts the kill for achievements, then works like playerDied for enemies, except that in
		// bomb mode killing everyone does not end the round.
		bool allDead = true;
		
		AchievementManager.enemyKilled(deathAction);
		enemiesKilledInTurn++;
		AchievementManager.enemiesKilledInTurn(enemiesKilledInTurn);
		
		foreach (EnemyCharacter eC in enemyCharacters)
		{
            if (!eC.isDead())
            {
				allDead = false;
				break;
			}
		}
		if (allDead && !doingBombDefusal())
		{
			float killcamTime = 4.7f;
			if (killcamTime > currRoundTime)
			{
				currRoundTime = killcamTime;
			}
			allActionOver = true;
			
			gameRecording.AddEvent(new RecEventKillcam(deathAction));
			return;
		}
		foreach (EnemyCharacter eC in enemyCharacters)
		{
			if (eC.isDead())
			{
				continue;
			}
			eC.enemyDied(deathAction.victim);
		}
	}

	public void enemyShot(Character badGuy)
	{
		// Tells every living enemy which character was shot.
		foreach (EnemyCharacter eC in enemyCharacters)
		{
			if (eC.isDead())
			{
				continue;
			}
			eC.enemyShot(badGuy);
		}
	}
	
	public void showAllEnemies()
	{
		// Shows every enemy at once, including those in the reserve.
		foreach (EnemyCharacter eC in enemyCharacters)
		{
            eC.definitelyShowMe();
		}
	}
	
	public void showOverShoulderObjects()
	{
		foreach(GameObject g in levelManager.overShoulderObjects)
		{
			g.SetActive(true);
		}	
	}
	
	public void hideOverShoulderObjects()
	{
		foreach(GameObject g in levelManager.overShoulderObjects)
		{
			g.SetActive(false);
		}	
	}
	
	public void makeCurrSoldierPathsLegal()
	{
		// Makes the planned paths of every other living soldier legal again, choosing the path
		// object by tactic variation; the focused soldier is skipped. Variations without a path
		// are left alone.
		for (int i=0; i<GameManager.m.playerCharacters.Length; ++i)
		{
			PlayerCharacter pCloopin = GameManager.m.playerCharacters[i];
			if (pCloopin != currentlyFocusedOnSoldier)
			{
				if(pCloopin.isDead()) continue;
				if (pCloopin.personalTactic != null)
				{
					if (pCloopin.tacticVariation == Character.TacticVariation.Move)
					{
						MoveIndividual moveAction = pCloopin.personalTactic as MoveIndividual;
						if (moveAction.cwp != null)
						
						{
							moveAction.cwp.makeWaypointPathLegal();
						}
					}
					else if (pCloopin.tacticVariation == Character.TacticVariation.MoveMoraleBoost)
					{
						MoveIndividual moveAction = pCloopin.personalTactic as MoveIndividual;
						if (moveAction.cwp != null)
						
						{
							moveAction.cwp.makeWaypointPathLegal();
						}
					}
					else if (pCloopin.tacticVariation == Character.TacticVariation.HalfSpeed)
					{
						MoveHalfSpeed moveAction = pCloopin.personalTactic as MoveHalfSpeed;
						if (moveAction.cwp != null)
						
						{
							moveAction.cwp.makeWaypointPathLegal();
						}
					}
					else if (pCloopin.tacticVariation == Character.TacticVariation.Ghost)
					{
						GhostMove moveAction = pCloopin.personalTactic as GhostMove;
						if (moveAction.csp != null)
						{
						    moveAction.csp.makeWaypointPathLegal();
						}
					}
					else if (pCloopin.tacticVariation == Character.TacticVariation.Sprint)
					{
						Sprint moveAction = pCloopin.personalTactic as Sprint;
						if (moveAction.csp != null)
						{
						    moveAction.csp.makeWaypointPathLegal();
						}
					}
					else if (pCloopin.tacticVariation == Character.TacticVariation.ThrowAndGo)
					{
						ThrowAndGo moveAction = pCloopin.personalTactic as ThrowAndGo;
						if (moveAction!=null && moveAction.chooseTnG.choosePath != null)
						{
						    moveAction.chooseTnG.choosePath.makeWaypointPathLegal();
						}
					}
				}
			}
		}
	}

	public bool allSoldiersAssigned()
	{
		// Decides whether planning can end. In door selection, all four soldiers need a door,
		// where -1 means none. Otherwise each living soldier needs a variation, and the open
		// tactic, if any, must be legal to confirm.
		if (state == GameState.SelectingDoors)
		{
			if (NGUI_TacOverlay.tacOverlay.doorEntryManager.doorAssignments == null)
			{
				return false;
			}
			for(int i=0;i<4;i++)
			{
				if(NGUI_TacOverlay.tacOverlay.doorEntryManager.doorAssignments[i]==-1)
				{
					return false;
				}
			}
			
			return true;
		}
		
		foreach (PlayerCharacter pCgood in playerCharacters)
		{
			if(pCgood.isDead())
			{
				continue;
			}
			if(pCgood.tacticVariation==Character.TacticVariation.Unassigned)
			{
				return false;
			}
		}
		if (currentTactic == null)
		{
			return true;
		}
		
		if(currentTactic.choice == null)
		{
			return true;
		}
		else
		{
			return currentTactic.choice.legalToConfirm();
		}
	}

	public bool ConfirmCurrentTactic()
	{
        // Confirms the open tactic only while choosing and only if its choice is legal. It then
        // becomes the soldier's personal tactic, and a soldier in hold-position mode is marked
        // HoldPosition. Returns false in any other state.
        ScDebug.Log("pressed to confirm" + Time.frameCount);
        if (state == GameState.ChoosingForTactic)
		{
			if(currentTactic.choice != null)
			{
				if(!currentTactic.choice.legalToConfirm())
				{
					return false;
				}
			}
			state = GameState.SelectingSoldier;
			currentTactic.confirm();
			currentlyFocusedOnSoldier.personalTactic = currentTactic;
            if(currentlyFocusedOnSoldier.holdPositionMode()){
				currentlyFocusedOnSoldier.tacticVariation = Character.TacticVariation.HoldPosition;
			}
			return true;
		}
		return false;
	}
	
	public void endIntroCutscene()
	{
		//To handle standard entry
		foreach(InsertionPoint iP in levelManager.insertionPoints)
		{
			// Ends the breach intro. Cutscenes that never started are told another one ended, name
			// labels and camera controls come back, the pool is re-enabled, door icons are hidden
			// and time is restored. Playback then resumes from the 0.01 set in turnPlayback.
			if( !iP.breachCutscene.initialized )
			{
				iP.breachCutscene.insertionPoint = iP;
				iP.breachCutscene.OtherCutsceneEnded();
			}
		}
		
		foreach(PlayerCharacter pC in playerCharacters)
		{
			pC.myName.gameObject.SetActive(true);
		}

		hideOverShoulderObjects();
		NGUI_TacOverlay.tacOverlay.quitButtonText.text = "QUIT";

		NGUI_TacOverlay.tacOverlay.cameraButton.SetActive(true);
		gameCamera.allowCameraMovement = true;
		gameCamera.allowRotation = true;
		// enable pool
		PoolManager.p.gameObject.SetActive(true);
		state = GameState.TurnPlayback;
		Time.timeScale=1f;

		NGUI_TacOverlay.tacOverlay.setCommandPanelTextActionPhase();

		foreach(InsertionPoint iP in levelManager.insertionPoints)
		{
			iP.doorIconDrawPoint.gameObject.SetActive(false);
		}

		for(int i=0;i<4;i++)
		{
			playerCharacters[i].mecanimAnimator.SetLayerWeight(3,1);
			playerCharacters[i].mecanimAnimator.SetInteger("breachMan",0);
		}

	}

	public void startActionPhase()
	{
		//need to reset the pitch of the "SFX" for breach charges
        AudioController.SetCategoryPitch("SFX", 1);
		// Starts the action phase from planning: hides the replay buttons and defib crosses,
		// confirms the open tactic, saves the planning music position, restores time and pitch,
		// and hands over to preparePreCalculate.
		NGUI_TacOverlay.tacOverlay.replayButton.SetActive(false);
		NGUI_TacOverlay.tacOverlay.replayButtonRec.SetActive(false);
		NGUI_TacOverlay.tacOverlay.replayUpload.SetActive(false);
		
		NGUI_TacOverlay.tacOverlay.stopShowingDefibIcons();//gets rid of the cross on the eliminated guys
		
        gameRecording.clearObjectsToDestroyOnReplay();
		if (currentTactic != null)
		{
			currentTactic.confirm();
		}

		if (AudioController.GetCurrentMusic())
		{
			planningMusicTime = AudioController.GetCurrentMusic().audioTime;
		}
		else
		{
			planningMusicTime = 0;
		}
		
		AudioController.SetCategoryPitch("Music", 1);
		Time.timeScale =1f;
		
		enemiesKilledInTurn = 0;
		preparePreCalculate();
	}

	public void startChoosingForTactic(Tactic tac)
	{
		// Every tactic goes through here, and choosing starts at once on the new tactic.
		state = GameState.ChoosingForTactic;
		currentTactic = tac;
		currentTactic.startChoices();
	}

	public static void clearStaticVariables()
	{
		// Nulls the static singletons and caches of this and other classes, so a new scene does
		// not use objects from the old one.
		m = null;
		GridManager.gridManager = null;
		PathHelper.openCellHeap = null;
		PathHelper.startCell = null;
		PathHelper.targetCell = null;
		
		Room.allRooms = null;
		
		PoolManager.p = null;
		BattleConsole.c = null;
		NGUI_TacOverlay.tacOverlay = null;
		OverlayManager.m = null;
		UIGridParticles.mInstance = null;
		WorldDoor.worldDoors = null;
        TutorialManager.i = null;
		
		//add the new pseudosingletons to be cleared
		IapManager.Instance = null;
		MetroUISlider.Instance = null;
		MetroSoldierMeshes.Instance = null;
		MetroHeaderBar.Instance = null;
		MetroEquipTab.Instance = null;
		MetroFullscreenView.ActiveInstance = null;
		MetroEquipmentpicker.Instance = null;
		MetroColorpicker.Instance = null;
	}
	
	public void breachChargeEffects(GridCell door, PlayerCharacter breacher, float innerEffectRadius, float outerEffectRadius, float outerBaseDamage, float volume)
	{
        // Blows a door open, makes a sound, and damages living enemies in the room on the door's
        // first connected side.
        door.openDoor(true, 0, breacher);
		m.propogateSound(door, volume);
		Room room = door.ConnectedRooms()[0];

		//need to store the number of effects of each type to record in the achievement tracker
		int innerEffect = 0;
		int outerEffect = 0;

		foreach (EnemyCharacter knob in enemyCharacters)
		{
			if (knob.isDead())
			{
				continue;
			}
			if (knob.MyGridCell.MyRoom() == room)
			{
				float dist = GridCell.LinearDistanceBetweenCells(knob.MyGridCell, door);
				bool obstruction = (dist == 0)?(true):(!LineHelper.shotBlocked(door, knob.MyGridCell));
				
				// Within the inner radius an enemy takes 300 to 550 damage, since Random.Range
				// with int bounds excludes 551.
				if (dist <= innerEffectRadius)
				{
					int explodeDamage = UnityEngine.Random.Range(300, 551);
					OverlayManager.m.SpawnCritHitTicker(knob.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(2f, 2.5f), UnityEngine.Random.Range(-0.5f, 0.5f)), explodeDamage);
					knob.takeDamage(explodeDamage, Character.damageType.breach, door.position, breacher);
					if (knob.isDead())
					{
						innerEffect++;
						breacher.numKills+=1;
					}
				}
				else if (dist <= outerEffectRadius)
				{
					// Within the outer radius, damage is outerBaseDamage, ×1.5 for a breacher
					// soldier, times a random 0.8 to 1.2. For example, 50 becomes 75, then 60 to
					// 90.
					int outerDamage = Mathf.RoundToInt(outerBaseDamage * (breacher.myInfo.isBreacher()?(1.5f):(1f)));
					float randFactor = UnityEngine.Random.Range(0.8f, 1.2f);
					outerDamage = Mathf.RoundToInt(randFactor * outerDamage);
					knob.takeDamage(outerDamage, Character.damageType.breach, Vector3.zero, breacher);
					gameRecording.AddEvent(new RecEventGrenadeDamage(knob, outerDamage, true));
					if (knob.isDead())
					{
						innerEffect++;
						breacher.numKills+=1;
					}
					else
					{
						// Survivors have a 75% chance to be stunned for 3.5 seconds, with
						// accuracy, evasion and reaction penalties and blur, plus random blindness
						// and friendly-fire time; they are also alerted.
						float randChance = UnityEngine.Random.Range(0, 1f);
                        if (randChance < 0.75f)
                        {
							knob.addStatusEffect(new AccuracyModifier(knob, -15, 3.5f));
							knob.addStatusEffect(new EvasionModifier(knob,  -15, 3.5f));
							knob.addStatusEffect(new ReactionModifier(knob, -15, 3.5f));
							knob.addStatusEffect(new TemporaryFuzziness(knob,  20, 30, 3.5f));
                            float rand1 = UnityEngine.Random.Range(0.2f, 2f);
							float rand2 = UnityEngine.Random.Range(0f, 1f);
                            float rand3 = UnityEngine.Random.Range(0f, 2f);
                            knob.addStatusEffect(new TemporaryBlindness(knob, rand1));
						    knob.addStatusEffect(new TemporaryFriendlyFire(knob, rand3));
							outerEffect++;
							knob.isAlerted = true;
                            gameRecording.AddEvent(new RecEventBecomeConfused(knob, true));
                        }
					}
				}
			}
		}
		
		//And then make an achievement for killing people of course
		AchievementManager.breachCharge(innerEffect);
	}
	
	//This returns a unique string based on the team and special of a squad
	public string squadSetupString()
	{
        // Builds the team name (empty for an index not listed), then each member's specialty name,
        // sorted, each after a comma, such as "SF,A,B,C,D". Sorting makes the same mix give the
        // same string whatever the members' order. Teams 2 to 4 also trigger their achievement
        // calls here.
        string squadSetup = string.Empty;

        switch (PlayerValues.CurrentlySelectedSquadIndex)
        {
            case 1:
				squadSetup = "NavySeals";
				break;
            case 2:
                AchievementManager.madeSF();
				squadSetup = "SF";
				break;
            case 3:
				AchievementManager.madeRangers();
				squadSetup = "ArmyRangers";
				break;
            case 4:
				AchievementManager.madeJTF2();
				squadSetup = "JTF2";
				break;
        }
		List<string> specialList = new List<string>();
		foreach(CharacterInfo info in PlayerValues.currSquadInfo.teamMembers)
		{
	        specialList.Add(CharacterInfo.SpecNameFromInt((int)info.enumeratedSpec));
		}
        specialList.Sort();
        for(int i=0; i<specialList.Count; i++)
        {
            squadSetup+=",";
            squadSetup+=specialList[i];
        }
		return squadSetup;
	}
	
	public bool doingBombDefusal()
	{
		// All bomb-mode checks in this class go through this or read currGameMode directly.
		return currGameMode == GameManager.GameMode.BombDefusal;
	}

	//case of bomb defusal, need to spawn new enemies when a bomb a defused/spawns
    //First function is setting up how many to spawn
    //Second does the spawning
    public void spawnNewEnemies(Bomb b)
	{
		// Wave size is drawn between the level's minimum and maximum for the difficulty. Int
		// Random.Range excludes its top, so the +1 makes the maximum reachable; limits of 1 and 3
		// give 1, 2 or 3.
		int numToSpawn = 1;
		switch(difficulty)
		{
		case 1:
			numToSpawn=UnityEngine.Random.Range(levelManager.vryEsyMinBmbEnmySpwns,levelManager.vryEsyMaxBmbEnmySpwns+1);
			break;
		case 2:
			numToSpawn=UnityEngine.Random.Range(levelManager.easyMinBmbEnmySpwns,levelManager.easyMaxBmbEnmySpwns+1);
			break;
		case 3:
			numToSpawn=UnityEngine.Random.Range(levelManager.medMinBmbEnmySpwns,levelManager.medMaxBmbEnmySpwns+1);
			break;
		case 4:
			numToSpawn=UnityEngine.Random.Range(levelManager.hardMinBmbEnmySpwns,levelManager.hardMaxBmbEnmySpwns+1);
			break;
		case 5:
			numToSpawn=UnityEngine.Random.Range(levelManager.vryHrdMinBmbEnmySpwns,levelManager.vryHrdMaxBmbEnmySpwns+1);
			break;
		}
		
		spawnNewEnemies(b,numToSpawn);
	}
	
	/// <summary>
	/// Puts up to numToSpawn reserve enemies on empty player spawn cells, each on a different
	/// random cell and given that point's door as his entry door. It stops early when cells or
	/// reserve run out.
	/// </summary>
	public void spawnNewEnemies(Bomb b, int numToSpawn)
	{
		//the empty player spawn points
		List<GridCell> emptyEntrance = new List<GridCell>();
		//also store the cells we want them to have as their entry door for the new spawns
		List<GridCell> entryDoorsForEmpty = new List<GridCell>();
		//go through spawn points and find the unoccupied ones
		foreach(InsertionPoint iP in levelManager.insertionPoints)
		{
			foreach(PlayerSpawnPoint sP in iP.spawnPoints)
			{
				// Converts world position to grid indices by subtracting the grid's first cell
				// position and rounding, so one world unit maps to one cell.
				int xCoord = Mathf.RoundToInt(sP.transform.position.x-GridManager.gridManager.grids[0].firstCellPosition.x);
				int zCoord = Mathf.RoundToInt(sP.transform.position.z-GridManager.gridManager.grids[0].firstCellPosition.z);
				GridCell cDude = GridManager.gridManager.grids[0][xCoord, zCoord];
				if(cDude.occupants.Count==0)
				{
					emptyEntrance.Add(cDude);
					int doorCellX = Mathf.RoundToInt(iP.doorCell.x);
					int doorCellZ = Mathf.RoundToInt(iP.doorCell.y);
					GridCell doorCellD = GridManager.gridManager.getCell(doorCellX,doorCellZ);
					entryDoorsForEmpty.Add(doorCellD);
				}
			}
		}
		
		while(numToSpawn > 0)
		{
			if(emptyEntrance.Count==0 || enemySpawnPool.Count==0)
			{
				return;	
			}
			int randCell = UnityEngine.Random.Range(0,emptyEntrance.Count);
			EnemyCharacter eChar = spawnNewEnemyCharacter(emptyEntrance[randCell]);
			eChar.entryDoor=entryDoorsForEmpty[randCell];
			emptyEntrance.RemoveAt(randCell);
			entryDoorsForEmpty.RemoveAt(randCell);
			numToSpawn--;
		}
	}
	
	public EnemyCharacter spawnNewEnemyCharacter(GridCell gc)
	{
		// Takes a random reserve enemy, marks it no longer pooled, snaps it onto the given cell,
		// moves virtuaMan (whose position the recording stores) to the same place, and removes it
		// from the reserve. Callers must make sure the reserve is not empty.
		int randEnemy = UnityEngine.Random.Range(0,enemySpawnPool.Count);
		EnemyCharacter eChar = enemySpawnPool[randEnemy];
		eChar.isPooled=false;
		eChar.gridX=gc.xCoordinate;
		eChar.gridZ=gc.zCoordinate;
		eChar.snapToCurrCell();
		eChar.virtuaMan.position = eChar.transform.position;
		//need to make sure we have the world grid cell again
		eChar.setupGridCoordinates();
		enemySpawnPool.RemoveAt(randEnemy);
		return eChar;
	}
	
	private void hideADeadEnemy()
	{
		// The oldest body is hidden first.
		if(deadEnemies.Count>0)
		{
			EnemyCharacter eC = deadEnemies[0];
			eC.hideMe();
			deadEnemies.RemoveAt(0);
		}

	}

	public void addADeadEnemy(EnemyCharacter eC)
	{
		deadEnemies.Add(eC);
	}
	
	//Shows/hides tiles around possible bomb spaces
	public void showBombCellVisuals()
	{
		// In bomb mode, spawns a pooled tile on every cell next to each visible bomb that is not
		// yet defused. Tiles are appended to bombCellVisuals, and turnPlayback returns them
		// through hideBombCellVisuals at the start of each playback.
		if(doingBombDefusal())
		{
			if(bombCellVisuals==null)
			{
				bombCellVisuals = new List<PooledObject>();
			}
			
			foreach(Bomb b in bombs)
			{
				if(!b.isHidden && b.isntDefused())
				{
					List<GridCell> cellsUsed = b.adjacentCells();
					foreach(GridCell c in cellsUsed)
					{
						bombCellVisuals.Add(PoolManager.p.SpawnPooledObject("BombCell", c.position, Quaternion.identity));
					}
				}
			}
		}
	}
	
	public void hideBombCellVisuals()
	{
		if(doingBombDefusal() && bombCellVisuals!=null)
		{
			foreach(PooledObject cV in bombCellVisuals)
			{
				cV.ReturnToPool();
			}
			bombCellVisuals.Clear();
		}
	}
	
	public void handleBombFailure()
	{
		// Plays the bomb failure screen frame by frame. For one second the white flash grows from
		// clear to opaque, then it stays white for another second. Over one more second its colour
		// fades from white to black, grey 0.25 when 0.25 seconds remain, since fadeBinV equals
		// timeToFadeBlack. Finally the action camera ends the mission and the game-over flow runs
		// with no countdown.
		timeToFadeWhite -= GarnotixTimer.deltaTime;
		if (timeToFadeWhite <= 0)
		{
			if (timeToFadeWhite < -1)
			{
				if(timeToFadeBlack > 0)
				{
					timeToFadeBlack -= GarnotixTimer.deltaTime;
					NGUI_TacOverlay.tacOverlay.whiteFlash.alpha=1f;
					float fadeBinV=1-(1-timeToFadeBlack)/totalTimeForFade;
					NGUI_TacOverlay.tacOverlay.whiteFlash.color = new Color(fadeBinV,fadeBinV,fadeBinV);
				}
				else
				{
					NGUI_TacOverlay.tacOverlay.whiteFlash.alpha=1f;
					gameCamera.actionCam.endMissionStuff();
					state=GameState.GameOver;
					actionsDoneStartPlanning();
					betweenTurnCountdown=0;
				}
			}
		}
		else
		{
			NGUI_TacOverlay.tacOverlay.whiteFlash.color = Color.white;
			NGUI_TacOverlay.tacOverlay.whiteFlash.alpha = (1.0f - timeToFadeWhite)/totalTimeForFade;
		}
	}
	
	public enum GameDifficulty
	{
		Easy = 1,
		VeryEasy = 2,
		Medium = 3,
		Hard = 4,
		VeryHard = 5
	}
	
	/// <summary>
	/// TerroristHunt is 0, the default of the static currGameMode.
	/// </summary>
	public enum GameMode
	{
		TerroristHunt = 0,
		BombDefusal = 1
	}
}
