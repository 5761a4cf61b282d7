using UnityEngine;
using System.Collections.Generic;

public class RecGameStartInfo
{
	public List<CharacterInfo> playerCharacters;
	public List<Loadout> playerLoadouts;
	public List<RecWaypoint> playerStartWaypoints;

	public List<CharacterInfo> enemyCharacters;
	public List<RecWaypoint> enemyStartWaypoints;
}

public class RecStartState
{
	public List<RecPcInfo> playerCharacters;
	public List<RecEnemyInfo> enemyCharacters;
}

/// <summary>
/// Subclasses set startFrame from the current recording frame. ProcessEvents runs execute once when
/// playback reaches that frame.
/// </summary>
public class RecEvent
{
	public int startFrame = -1;
	public int targetPlayerCharacter = -1;
	public int targetEnemyCharacter = -1;
	
	public RecEvent()
	{
		
	}
	
	public virtual void execute()
	{
		
	}
}

/// <summary>
/// ProcessTimerEvents calls start once when startFrame is reached, then calls tick each time it
/// runs until hasEnded is set.
/// </summary>
public class RecTimerEvent
{
	public int startFrame;
	public bool hasEnded;
	
	public RecTimerEvent()
	{
		
	}
	
	public virtual void start()
	{
		
	}
	
	public virtual void tick()
	{
		
	}
	
}

/// <summary>
/// Snapshots the world's start state when constructed, so it must be built at the start of the
/// turn.
/// </summary>
public class RecTurn
{
	// How many frames recorded in this turn
	public int totalFramesRecorded;
	public float startingTimeLeftForBombsToGoOff;
	
	public List<RecPcInfo> playerCharactersStartState;
	public List<RecBombInfo> bombsStartState;
	public List<RecEnemyInfo> enemyCharactersStartState;
	public List<RecDoorInfo> doorsStartState;
	public List<RecWaypointPath> playerPaths;
	public List<RecWaypointPath> enemyPaths;
	
	public List<RecEvent> events;
	public List<RecTimerEvent> timerEvents;
	public List<RecTimerEvent> activeTimerEvents;
	
	public RecTurn()
	{
		// One path per character, in the same order as GameManager's arrays. The recId used when
		// recording must follow that order.
		playerPaths = new List<RecWaypointPath>(GameManager.m.playerCharacters.Length);
		for (int i = 0; i < GameManager.m.playerCharacters.Length; ++i)
		{
			playerPaths.Add(new RecWaypointPath());
		}
		
		enemyPaths = new List<RecWaypointPath>(GameManager.m.enemyCharacters.Length);
		for (int i = 0; i < GameManager.m.enemyCharacters.Length; ++i)
		{
			enemyPaths.Add(new RecWaypointPath());
		}
		
		events = new List<RecEvent>();
		timerEvents = new List<RecTimerEvent>();
		activeTimerEvents = new List<RecTimerEvent>();
		playerCharactersStartState = new List<RecPcInfo>();
		enemyCharactersStartState = new List<RecEnemyInfo>();
		doorsStartState = new List<RecDoorInfo>();

		// Process the bombs power
		if (GameManager.m.doingBombDefusal())
		{
			// Left null when not doing bomb defusal, so readers must check it.
			bombsStartState = new List<RecBombInfo>();

			foreach (Bomb aBomb in GameManager.m.bombs)
			{
				bombsStartState.Add(new RecBombInfo(aBomb.timeLeftToDefuse, aBomb.myState, aBomb.isHidden));
			}
		}
		// record how much time is left for bombs to go off at the start of this turn
		startingTimeLeftForBombsToGoOff = GameManager.m.timeForBombsToGoOff;
		
		foreach (PlayerCharacter pc in GameManager.m.playerCharacters)
		{
			playerCharactersStartState.Add (new RecPcInfo(pc.health));
		}
		
		foreach (EnemyCharacter e in GameManager.m.enemyCharacters)
		{
			enemyCharactersStartState.Add(new RecEnemyInfo (e.health, e.isHidden, e.isFlashed));
		}
		
		if (WorldDoor.worldDoors != null)
		{
			foreach (WorldDoor aDoor in WorldDoor.worldDoors)
			{
				// Null doors are skipped, so indices here can differ from worldDoors indices.
				if (aDoor != null)
				{
					doorsStartState.Add(new RecDoorInfo(aDoor.myDoorState, aDoor.secondary));
				}
			}
		}
	}
	
	// Return a tweened recWaypoint (basically the current location
	// of a character along its path, based on the current playback time) as a RECWaypoint
	public RecWaypoint TweenWaypoint(Character.alignment myAlignment, int charIndex, float playbackTime)
	{	
		// If the character is a player character
		if (myAlignment == Character.alignment.player)
		{
			// If the playback time is greater than total frames recorded for this turn, 
			if (playbackTime >= totalFramesRecorded - 1)
			{
				return playerPaths[charIndex].waypoints[playerPaths[charIndex].waypoints.Count - 1];
			}
			
			// Tween the character path 
			RecWaypoint wp1 = playerPaths[charIndex].waypoints[(int)playbackTime];
			RecWaypoint wp2 = playerPaths[charIndex].waypoints[(int) playbackTime + 1];
			
			// Fractional tick: 12.25 blends 25% from waypoint 12 to 13. LerpAngle turns the short
			// way across 360. The cell and anim state come from the earlier waypoint.
			float t = playbackTime - (int) playbackTime;
			
			RecWaypoint result = new RecWaypoint(wp1.gridCell, Mathf.Lerp(wp1.locX, wp2.locX, t), Mathf.Lerp(wp1.locZ, wp2.locZ, t),
				Mathf.LerpAngle(wp1.directionOfMove, wp2.directionOfMove, t), Mathf.LerpAngle(wp1.directionOfView, wp2.directionOfView, t), wp1.myAnimState);
			
			return result;
		}
		else // In the case that this is an enemy character
		{
			// If the playback time is greater than total frames recorded for this turn, 
			if (playbackTime >= totalFramesRecorded - 1)
			{
				return enemyPaths[charIndex].waypoints[enemyPaths[charIndex].waypoints.Count - 1];
			}
			
			// Tween the character path 
			RecWaypoint wp1 = enemyPaths[charIndex].waypoints[(int)playbackTime];
			RecWaypoint wp2 = enemyPaths[charIndex].waypoints[(int) playbackTime + 1];
			
			float t = playbackTime - (int) playbackTime;
			
			RecWaypoint result = new RecWaypoint(wp1.gridCell, Mathf.Lerp(wp1.locX, wp2.locX, t), Mathf.Lerp(wp1.locZ, wp2.locZ, t),
			                                     Mathf.LerpAngle(wp1.directionOfMove, wp2.directionOfMove, t), Mathf.LerpAngle(wp1.directionOfView, wp2.directionOfView, t), wp1.myAnimState);
			
			return result;
		}
		
	}
	
	
}
