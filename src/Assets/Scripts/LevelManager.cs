/*
 * Holds per-level settings edited in the Unity inspector. These cover enemy and bomb spawn
 * layouts, bomb timers, rewards and mission events, each in five difficulty variants, plus camera,
 * music and zone settings. The context-menu methods are editor helpers that gather spawn points
 * from the open scene into the layout lists or toggle their markers. GetClampX and GetClampZ turn
 * the level's zone into world-space bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour 
{
	/// <summary>
	/// One enemy arrangement: a spawn count plus two lists of spawn points, regular and guaranteed.
	/// </summary>
	[System.Serializable]
	public class EnemyLayout
	{
		public int enemiesToSpawn;
		
		public int enemiesToSpawnBomb = -1;
		
		public List<EnemySpawnPoint> spawnPoints;
		public List<EnemySpawnPoint> guaranteedSpawnPoints;
		
		public bool showEnemies;
	}
	
	/// <summary>
	/// One bomb arrangement: a bomb count plus two lists of spawn points, regular and guaranteed.
	/// </summary>
	[System.Serializable]
	public class BombLayout
	{
		public int numBombsToSpawn;
		
		public List<BombSpawnPoint> spawnPoints;
		public List<BombSpawnPoint> guaranteedSpawnPoints;
	}
	
	/// <summary>
	/// ints are used to indicate min and max
	/// 
	/// floats are used for percentages and time
	/// </summary>
	
	public int vryEsyMaxBmbEnmySpwns=1,
				vryEsyMinBmbEnmySpwns=1,
				easyMaxBmbEnmySpwns = 2,
				easyMinBmbEnmySpwns = 1,
				medMaxBmbEnmySpwns = 3,
				medMinBmbEnmySpwns = 2,
	 			hardMaxBmbEnmySpwns=4,
				hardMinBmbEnmySpwns=3,
				vryHrdMaxBmbEnmySpwns=5,
				vryHrdMinBmbEnmySpwns=4;
					
	public float vryEasyBombTimeLimit = 30, 
			easyBombTimeLimit = 30, 
			medBombTimeLimit = 40, 
			hardBombTimeLimit = 50, 
			vryHardBombTimeLimit = 60;
	
	public float vryEsyPercForBombWave2 = 0.7f,
		easyPercForBombWave2 = 0.7f,
		medPercForBombWave2 = 0.7f,
		hardPercForBombWave2 = 0.7f,
		vryHrdPercForBombWave2 = 0.7f;
	
	public float veryEasyOptimalTime = 20, easyOptimalTime = 20, mediumOptimalTime = 20, hardOptimalTime = 20, veryHardOptimalTime = 20;
		
	public int veryEasySilver = 75, easySilver = 80, mediumSilver = 90, hardSilver = 110, veryHardSilver = 150;
	public int veryEasyXP = 75, easyXP = 80, mediumXP = 90, hardXP = 110, veryHardXP = 150;
	
	public bool isNight;
	
	public Vector3 initialCameraPosition;
	public bool useInitialCamRotation;
	public Vector3 initialCameraRotation;
	
	public GameObject[] overShoulderObjects;

	public GameManager.InsertionPoint[] insertionPoints;
	
	public string[] musicPlaylist = {"DawnBreaker", "ActionCam", "PopTheme"};
	
	public List<LevelManager.EnemyLayout> enemyLayoutsVeryEasy,
		enemyLayoutsEasy,
		enemyLayouts,
		enemyLayoutsHard,
		enemyLayoutsVeryHard;
	
	public List<LevelManager.BombLayout> bombLayoutsVeryEasy,
		bombLayoutsEasy,
		bombLayouts,
		bombLayoutsHard,
		bombLayoutsVeryHard;
	
	public float zoomMax = -1337f, zoomMin = -1337f;
	
	public MissionEvent[] eventsVeryEasy;
	public MissionEvent[] eventsEasy;
	public MissionEvent[] eventsMedium;
	public MissionEvent[] eventsHard;
	public MissionEvent[] eventsVeryHard;
	
	public List<EnemySpawnPoint> bombSpawnEnemyTypes;
	
	public Room room;
	public Zone wholeZone;
	
	/// <summary>
	/// Replaces the spawn points of the first enemyLayouts entry with every EnemySpawnPoint in the
	/// scene. enemyLayouts must already hold at least one entry.
	/// </summary>
	[ContextMenu("Where my mans at!!")]
	private void FindEnemySpawnPoints()
	{
		EnemySpawnPoint[] eSP = FindObjectsOfType(typeof(EnemySpawnPoint)) as EnemySpawnPoint[];
		
		enemyLayouts[0].spawnPoints = new List<EnemySpawnPoint>();
		
		foreach(EnemySpawnPoint p in eSP)
		{
			enemyLayouts[0].spawnPoints.Add(p);
		}
	}
	
	/// <summary>
	/// Resets all five bomb layout lists to a single layout each, with one bomb. Each layout gets
	/// its own copy of the scene's BombSpawnPoints, so changing one difficulty's list leaves the
	/// others untouched.
	/// </summary>
	[ContextMenu("Where my bombs at!!")]
	private void FindBombSpawnPoints()
	{
		BombSpawnPoint[] bSPs = FindObjectsOfType(typeof(BombSpawnPoint)) as BombSpawnPoint[];
	
		BombLayout b = new BombLayout();
		b.numBombsToSpawn = 1;
		b.spawnPoints = new List<BombSpawnPoint>(bSPs);
		
		bombLayoutsEasy.Clear();
		
		bombLayoutsEasy.Add(b);
	
		bombLayoutsHard.Clear();
		
		bombLayoutsVeryEasy.Clear();
		
		bombLayoutsVeryHard.Clear();
		
		bombLayouts.Clear();
		
		b = new BombLayout();
		b.numBombsToSpawn = 1;
		b.spawnPoints = new List<BombSpawnPoint>(bSPs);
		
		bombLayoutsHard.Add(b);
		
		b = new BombLayout();
		b.numBombsToSpawn = 1;
		b.spawnPoints = new List<BombSpawnPoint>(bSPs);
		
		bombLayoutsVeryEasy.Add(b);
		
		b = new BombLayout();
		b.numBombsToSpawn = 1;
		b.spawnPoints = new List<BombSpawnPoint>(bSPs);
		
		bombLayoutsVeryHard.Add(b);
		
		b = new BombLayout();
		b.numBombsToSpawn = 1;
		b.spawnPoints = new List<BombSpawnPoint>(bSPs);
		
		bombLayouts.Add(b);
	}
	
	
	
	/// <summary>
	/// Hides, or below shows, the marker of every EnemySpawnPoint in the open scene.
	/// </summary>
	[ContextMenu("Destroy Spawn Point visuals")]
	private void DestroyEnemySpawnVisuals()
	{
		EnemySpawnPoint[] eSP = FindObjectsOfType(typeof(EnemySpawnPoint)) as EnemySpawnPoint[];
		
		foreach(EnemySpawnPoint p in eSP)
		{
			p.turnOffVisual();
		}
	}
	
	[ContextMenu("Show Spawn Point visuals")]
	private void ShowEnemySpawnVisuals()
	{
		EnemySpawnPoint[] eSP = FindObjectsOfType(typeof(EnemySpawnPoint)) as EnemySpawnPoint[];
		
		foreach(EnemySpawnPoint p in eSP)
		{
			p.turnOnVisual();
		}
	}
	
	/// <summary>
	/// Uses wholeZone when it is assigned, otherwise room. The range is the centre x plus or minus
	/// half of gridWidth; for example, centre 10 and width 20 give (0, 20).
	/// </summary>
	public Vector2 GetClampX()
	{
		Zone zoneToUse = wholeZone == null ? room : wholeZone;
			
		return new Vector2(zoneToUse.centerPosition.x - (zoneToUse.gridWidth*0.5f), 
			zoneToUse.centerPosition.x + (zoneToUse.gridWidth*0.5f));
	}
	
	/// <summary>
	/// Works like GetClampX, but along z, with gridHeight as the extent.
	/// </summary>
	public Vector2 GetClampZ()
	{		
		Zone zoneToUse = wholeZone == null ? room : wholeZone;
		
		return new Vector2(zoneToUse.centerPosition.z - (zoneToUse.gridHeight*0.5f), 
		zoneToUse.centerPosition.z + (zoneToUse.gridHeight*0.5f));
	}
}
