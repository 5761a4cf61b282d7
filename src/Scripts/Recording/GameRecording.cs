using System;
using UnityEngine;
using System.Collections.Generic;

public class RecCharInfo 
{
	public int health;
}
public class RecDoorInfo 
{
	public GridCell.doorState myDoorState;
	public bool secondary;
	public RecDoorInfo(GridCell.doorState state, bool isSecondary)
	{
		myDoorState = state;
		secondary = isSecondary;
	}

}
public class RecEnemyInfo : RecCharInfo 
{
	public bool isHidden;
	public bool isFlashed;
	public RecEnemyInfo (int _health, bool _hidden, bool _isFlashed)
	{
		health = _health;
		isHidden = _hidden;
		isFlashed = _isFlashed;
	}
}
public class RecPcInfo : RecCharInfo 
{
	public RecPcInfo(int _health)
	{
		health = _health;
	}
}

public class RecEndResult
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}

/// <summary>
/// Stores how much time a given bomb has left to explode.
/// </summary>
public class RecBombInfo
{
	public float timeLeftToDefuse;
	public Bomb.BombState bombState;
	public bool isHidden;

	public RecBombInfo (float timeLeft, Bomb.BombState bState, bool _isHidden)
	{
		timeLeftToDefuse = timeLeft;
		bombState = bState;
		isHidden = _isHidden;
	}
}

/// <summary>
/// Holds one RecTurn per played turn. currentTurn is the index of the turn being recorded or played
/// back, so CurrentTurn throws until StartNewTurn has run once.
/// </summary>
public class GameRecording : MonoBehaviour
{
		public RecGameStartInfo gameInfo;

		public List<RecTurn> turns;
		public RecEndResult endResult;
	public static float realTurnStartTime;
	
	public static float recordingDeltaTime;
	public float currentPlaybackTime;
	[System.NonSerialized]
	public int currentEventIndex = -1;
	[System.NonSerialized]
	public int currentTimerEventIndex = -1;

	public static int ticksPerSecond = 30;

	private int currentTurn = -1;

	public RecTurn CurrentTurn
	{
		get
		{
			return turns[currentTurn];
		}
	}

	public float VirtualTotalTime
	{
		get
		{
			// Whole seconds of previous turns plus the live round clock. Example: turn 2,
			// timePerRound 10, currRoundTime 3 gives 23.
			return currentTurn * GameManager.timePerRound + GameManager.m.currRoundTime;
		}
	}
	public float VirtualPlaybackTime
	{
		get
		{
			// currentPlaybackTime counts ticks, not seconds. At 30 ticks per second, 45 ticks is
			// 45 * (1/30) = 1.5 s.
			float currentRecordingTime = currentPlaybackTime * recordingDeltaTime;
			return currentTurn * GameManager.timePerRound + currentRecordingTime;
		}
	}
	private List<GameObject> objectsToDestroyOnReplay;

	#region Initializing Recording
	
	private void Awake()
	{
		// Computed once here, so a later change to ticksPerSecond does not update
		// recordingDeltaTime.
		recordingDeltaTime = 1f / ticksPerSecond;
		turns = new List<RecTurn> ();

				objectsToDestroyOnReplay = new List<GameObject>();
	}
				
				
				
	public void StartNewTurn()
	{
		// Increment before Add so currentTurn equals the index of the turn just added.
		currentTurn += 1;
		
		turns.Add(new RecTurn());
	}
	
	#endregion Initializing Recording
	
	#region Recording Logs
	
	// Once the recording is finished sets the event indices to 0, so the next turn will process
	// the events from the beginning
	public void FinishedRecordingTurn()
	{
		// Indices start at -1 while recording and must be 0 before playback can read the lists.
		currentEventIndex = 0;
		currentTimerEventIndex = 0;
	}
	
	public void ProcessEvents()
	{
		// Assumes events are sorted by startFrame. An event listed after a later-frame event waits
		// until playback reaches that later frame. The cast truncates, so at tick 12.7 only frames
		// up to 12 run.
		while (currentEventIndex < CurrentTurn.events.Count)
		{
			// If we have an event whose starting frame is less than the current playback time, execute the event and increase
			// the event index
			if (CurrentTurn.events[currentEventIndex].startFrame <= (int) currentPlaybackTime)
			{
				CurrentTurn.events[currentEventIndex].execute();
			}
			else if (CurrentTurn.events[currentEventIndex].startFrame > (int) currentPlaybackTime)
			{
				// If the frame of the next event we need to process is larger than the current playback time, break out of the loop
				break;
			}
			// The index only moves forward, so each event runs once until FinishedRecordingTurn
			// resets it.
			currentEventIndex += 1;
		}
	}
	
	public void ProcessTimerEvents()
	{
		while (currentTimerEventIndex < CurrentTurn.timerEvents.Count)
		{
			// If the timer event starts at or before the current time, start that event and add it to the active
			// timer events list so it can be tracked. Increment the index so we go on to check the next timer event
			if (CurrentTurn.timerEvents[currentTimerEventIndex].startFrame <= (int) currentPlaybackTime)
			{
				CurrentTurn.timerEvents[currentTimerEventIndex].start();
				CurrentTurn.activeTimerEvents.Add(CurrentTurn.timerEvents[currentTimerEventIndex]);
			}
			else if (CurrentTurn.timerEvents[currentTimerEventIndex].startFrame > (int) currentPlaybackTime)
			{
				// If the next timer event to process is ahead of the current time, break out of the loop without incrementing
				// the index
				break;
			}

			currentTimerEventIndex += 1;
		}
		
		// Tick all of the events that are not yet done
		for (int i = 0; i < CurrentTurn.activeTimerEvents.Count; ++i)
		{
			// Ended events stay in the list and are skipped here.
			if (!CurrentTurn.activeTimerEvents[i].hasEnded)
			{
				CurrentTurn.activeTimerEvents[i].tick();
			}
		}
	}
	
	public void AddEvent(RecEvent newEvent)
	{
		// Events logged before the first StartNewTurn are dropped. AddTimerEvent has no such guard
		// and needs a turn to exist.
		if (currentTurn < 0)
		{
			return;
		}
		CurrentTurn.events.Add(newEvent);
	}

	public void AddTimerEvent(RecTimerEvent newTimerEvent)
	{
		CurrentTurn.timerEvents.Add(newTimerEvent);
	}

	#endregion Recording Logs

	#region Recording States

	///<summary>
	/// Add the current state of a character, which is the character's current location and direction,
	/// to the character's recording package as a new singleState
	/// </summary>
	public void UpdateCharacterState(Character.alignment alignment, int recId, GridCell gC, float locX, float locZ, float moveDir, float viewDir, Character.CharAnimState animState)
	{
		// recId indexes the path lists, which RecTurn sizes from GameManager's character arrays.
		// Any alignment other than player is recorded as an enemy.
		if (alignment == Character.alignment.player)
		{
			CurrentTurn.playerPaths[recId].waypoints.Add(new RecWaypoint(gC, locX, locZ, moveDir, viewDir, animState));
		}
		else
		{
			CurrentTurn.enemyPaths[recId].waypoints.Add(new RecWaypoint(gC, locX, locZ, moveDir, viewDir, animState));
		}
	}

	public void AddEndGameCharacterState(Character.alignment alignment, int recId)
	{
		if (alignment == Character.alignment.player)
		{
			// Needs at least one recorded waypoint. Repeats the last pose with movement cleared so
			// playback ends standing still. Enemies only clear _isMoving.
			RecWaypoint previousWaypoint = CurrentTurn.playerPaths[recId].waypoints[CurrentTurn.playerPaths[recId].waypoints.Count - 1];
			previousWaypoint.myAnimState._isMoving = false;
			previousWaypoint.myAnimState._isSprinting = false;
			CurrentTurn.playerPaths[recId].waypoints.Add(new RecWaypoint(previousWaypoint.gridCell, previousWaypoint.locX, previousWaypoint.locZ, previousWaypoint.directionOfMove, previousWaypoint.directionOfView, previousWaypoint.myAnimState));
		}
		else
		{
			RecWaypoint previousWaypoint = CurrentTurn.enemyPaths[recId].waypoints[CurrentTurn.enemyPaths[recId].waypoints.Count - 1];
			previousWaypoint.myAnimState._isMoving = false;
			CurrentTurn.enemyPaths[recId].waypoints.Add(new RecWaypoint(previousWaypoint.gridCell, previousWaypoint.locX, previousWaypoint.locZ, previousWaypoint.directionOfMove, previousWaypoint.directionOfView, previousWaypoint.myAnimState));
		}
	}


	#endregion Recording States

	/// <summary>
	/// Stuff like grenade explosions doesn't destroy themselves, thus
	/// we keep track of all particle effects that get spawned during
	/// a recording, and when the recording is over (in destroyOnReplay())
	/// we destory them all
	/// </summary>
    public void destroyOnReplay()
    {
        if (objectsToDestroyOnReplay != null)
        {
			foreach (GameObject o in objectsToDestroyOnReplay)
			{
				// Unity objects that were already destroyed compare equal to null and are skipped.
				if (o != null)
				{
					Destroy(o);
				}
			}
        }
        clearObjectsToDestroyOnReplay();
    }

    public void addObjectToDestroyOnReplay(GameObject g)
    {
        // Created lazily in case this is called before Awake.
        if (objectsToDestroyOnReplay == null) objectsToDestroyOnReplay = new List<GameObject>();
        objectsToDestroyOnReplay.Add(g);
    }

    public void clearObjectsToDestroyOnReplay()
    {
        objectsToDestroyOnReplay.Clear();
    }

}
