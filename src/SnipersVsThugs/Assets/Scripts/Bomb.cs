/*
 * Init marks the bomb's cells and hides it. runFrameTick is then called on each simulated frame:
 * it works out the defusers afresh, takes recording delta time off the timer and records
 * RecEvents, so playback shows progress and reveals on the right frame. timeLeftToDefuse and
 * isHidden hold the simulation's state. visualTimeLeftToDefuse only follows the recorded events.
 */
using UnityEngine;
using System.Collections.Generic;

// A bomb of the bomb defusal mode. It sits on its cells and stays hidden until its room is revealed (or the UAV
// passes over it). A soldier standing still on a cell next to it defuses it over timeToDefuseTotal seconds and can't
// shoot meanwhile. Past GameManager.percDefusalFor2ndWave of the defusal a second wave of enemies comes in, and
// defusing the last bomb ends the round on the action camera.
public class Bomb : MonoBehaviour
{
	public enum BombState {Armed, Defusing, Defused}
	
	public BombState myState = BombState.Armed;
	public float timeToDefuseTotal = 10f;
	[System.NonSerialized]
	public float timeLeftToDefuse;
	[System.NonSerialized]
	public float visualTimeLeftToDefuse;
	
	[System.NonSerialized]
	public List<GridCell> myGridCells;
	[System.NonSerialized]
	public bool isHidden = false;
	[System.NonSerialized]
	public OverlayElement myPin;
	[System.NonSerialized]
	public bool secondWaveSent = false;
	[System.NonSerialized]
	public List<PlayerCharacter> defusers = new List<PlayerCharacter>();
	
	private Renderer[] myRenderers;
	
	public void Init(List<GridCell> cells)
	{
		myGridCells = cells;
		foreach (GridCell cell in myGridCells)
		{
			// adjacentCells skips cells flagged isBomb, so a bomb covering several cells only
			// offers the cells beside it, never its own.
			cell.isBomb = true;
		}
		// Both timers start full, so progress reads as 0 until someone defuses.
		timeLeftToDefuse = timeToDefuseTotal;
		visualTimeLeftToDefuse = timeToDefuseTotal;
		myState = BombState.Armed;
		myRenderers = GetComponentsInChildren<Renderer>();
		hideMe();
	}
	
	public bool isntDefused()
	{
		return myState != BombState.Defused;
	}
	
	//the free cells a soldier defuses from
	public List<GridCell> adjacentCells()
	{
		List<GridCell> cells = new List<GridCell>();
		foreach (GridCell bombCell in myGridCells)
		{
			foreach (GridCell cell in bombCell.GetDirectlyAdjacentCells())
			{
				// A cell that lies beside two bomb cells is added only once, and impassable cells
				// are never offered.
				if (!cell.isBomb && cell.isPassable() && !cells.Contains(cell))
				{
					cells.Add(cell);
				}
			}
		}
		return cells;
	}
	
	public void runFrameTick()
	{
		if (myState == BombState.Defused)
		{
			return;
		}
		
		// The defusers are rebuilt on every tick. A hidden bomb gets none, so it can't be defused
		// until it is revealed. A soldier counts only while he is alive, standing still and on an
		// adjacent cell.
		List<PlayerCharacter> nowDefusing = new List<PlayerCharacter>();
		if (!isHidden)
		{
			List<GridCell> cellsAround = adjacentCells();
			foreach (PlayerCharacter pc in GameManager.m.playerCharacters)
			{
				if (!pc.isDead() && !pc.isMoving && cellsAround.Contains(pc.MyGridCell))
				{
					nowDefusing.Add(pc);
				}
			}
		}
		// Soldiers who stepped away or died lose isDefusing here. Those still present are set
		// again below, so the flag always matches the list.
		foreach (PlayerCharacter pc in defusers)
		{
			if (!nowDefusing.Contains(pc))
			{
				pc.isDefusing = false;
			}
		}
		foreach (PlayerCharacter pc in nowDefusing)
		{
			pc.isDefusing = true;
		}
		defusers = nowDefusing;
		
		// With nobody on it the bomb returns to Armed but keeps its remaining time, so a later
		// defusal carries on where it stopped.
		if (defusers.Count == 0)
		{
			myState = BombState.Armed;
			return;
		}
		
		myState = BombState.Defusing;
		// The timer drops by one delta per frame however many soldiers are defusing, so extra
		// soldiers don't speed it up.
		timeLeftToDefuse -= GameRecording.recordingDeltaTime;
		
		// Progress is the fraction done. With 10 s total and 4 s left it is 1 - 0.4 = 0.6, which
		// sends the wave if percDefusalFor2ndWave is 0.6 or less. secondWaveSent limits each bomb
		// to one wave.
		if (!secondWaveSent && 1f - timeLeftToDefuse / timeToDefuseTotal >= GameManager.percDefusalFor2ndWave)
		{
			secondWaveSent = true;
			GameManager.m.spawnNewEnemies(this);
		}
		
		if (timeLeftToDefuse <= 0)
		{
			// The timer is clamped to 0 and a final progress event is recorded at 0, so playback
			// shows a complete defusal.
			timeLeftToDefuse = 0;
			myState = BombState.Defused;
			// The credited defuser is the first one found in GameManager's playerCharacters order,
			// because the list was built in that order.
			PlayerCharacter defuser = defusers[0];
			foreach (PlayerCharacter pc in defusers)
			{
				pc.isDefusing = false;
			}
			defusers.Clear();
			GameManager.m.gameRecording.AddEvent(new RecEventDefusalProgress(this, timeLeftToDefuse));
			
			if (GameManager.m.hasWon())
			{
				float killcamTime = 4.7f;
				// The round time is raised to at least 4.7 so the killcam of the last defusal has
				// room to play. A longer round is left unchanged.
				if (killcamTime > GameManager.m.currRoundTime)
				{
					GameManager.m.currRoundTime = killcamTime;
				}
				GameManager.m.allActionOver = true;
				GameManager.m.gameRecording.AddEvent(new RecEventKillcam(new Character.DeathAction(Character.damageType.defusal, defuser, this)));
			}
			return;
		}
		
		// Each Defusing tick records the remaining time. During playback the event copies it into
		// visualTimeLeftToDefuse.
		GameManager.m.gameRecording.AddEvent(new RecEventDefusalProgress(this, timeLeftToDefuse));
	}
	
	void setRenderersEnabled(bool enable)
	{
		foreach (Renderer render in myRenderers)
		{
			// Renderers destroyed since Init test false and are skipped.
			if (render)
			{
				render.enabled = enable;
			}
		}
	}
	
	//revealed during the simulation, the bomb shows when the playback gets there
	public void showMe()
	{
		// isHidden is cleared at once in both branches, so defusal can start in the simulation on
		// this frame. When the recorded event later calls showMe, isHidden is already false, so
		// that call takes the else branch and turns the renderers on.
		if (isHidden && GameManager.m.state == GameManager.GameState.PreCalculating)
		{
			GameManager.m.gameRecording.AddEvent(new RecEventRevealBomb(this));
		}
		else
		{
			setRenderersEnabled(true);
		}
		isHidden = false;
	}
	
	public void definitelyShowMe()
	{
		// Shows the bomb at once in any game state, with no recorded event.
		setRenderersEnabled(true);
		isHidden = false;
	}
	
	public void hideMe()
	{
		setRenderersEnabled(false);
		// The pin does not exist yet when Init hides the bomb, hence the null check.
		if (myPin != null)
		{
			hideMyPin();
		}
		isHidden = true;
	}
	
	//the marker over the bomb during planning
	public void spawnMyPin(int index)
	{
		myPin = OverlayManager.m.SpawnBombIcon();
		myPin.name = "Bomb Pin " + index;
		myPin.target = transform;
		// The pin starts inactive. showMyPin and hideMyPin only toggle it, so they need spawnMyPin
		// to have run first.
		myPin.isActive = false;
	}
	
	public void showMyPin()
	{
		myPin.isActive = true;
	}
	
	public void hideMyPin()
	{
		myPin.isActive = false;
	}
	
	class RecEventRevealBomb : RecEvent
	{
		private Bomb bomb;
		
		public RecEventRevealBomb(Bomb _bomb)
		{
			// The event is stamped with the recording frame that is current when it is created, so
			// it executes at that point of playback.
			startFrame = GameManager.m.currentRecordingFrame;
			bomb = _bomb;
		}
		
		public override void execute()
		{
			bomb.showMe();
		}
	}
	
	class RecEventDefusalProgress : RecEvent
	{
		private Bomb bomb;
		private float timeLeft;
		
		public RecEventDefusalProgress(Bomb _bomb, float _timeLeft)
		{
			startFrame = GameManager.m.currentRecordingFrame;
			bomb = _bomb;
			timeLeft = _timeLeft;
		}
		
		public override void execute()
		{
			bomb.visualTimeLeftToDefuse = timeLeft;
		}
	}
}
