using UnityEngine;
using System.Collections.Generic;

//the path a soldier walks this turn: drawn with the finger from the end of the current path, the end facing
//set by tapping where he should look; hold position keeps him on his cell, suppress makes him hold and suppress
public class ChooseWaypointPath : Choice
{
	//every change to the path, so it can be taken back
	public class UndoManager
	{
		/// <summary>
		/// Copies of the path from before each change, newest last.
		/// </summary>
		public List<CharacterPlacementPath> actions = new List<CharacterPlacementPath>();
		
		public void record(CharacterPlacementPath path)
		{
			actions.Add(path.copy());
		}
		
		/// <summary>
		/// Callers must check Count first, because an empty list throws here.
		/// </summary>
		public CharacterPlacementPath undo()
		{
			CharacterPlacementPath last = actions[actions.Count-1];
			actions.RemoveAt(actions.Count-1);
			return last;
		}
	}
	
	public PlayerCharacter character;
	public CharacterPlacementPath path;
	public float timeToMove = GameManager.timeForMovement;
	//how far he goes in timeToMove compared with walking (half speed, sprint)
	public float distanceMultiplier = 1f;
	public WaypointPath waypointPath;
	public UndoManager undoManager;
	
	public bool holdPositionMode;
	public bool holdingPosition;
	public bool isSuppressing;
	
	public bool drawing;
	//set when a drawing is finished, for choices built around this one
	public bool finishedDrawing;
	public Camera gameCam;
	
	//the cells at the start of the path that undo and the legality trim keep (the soldier's cell, the breach place)
	public int fixedLength = 1;
	public GridCell claimedCell;
	
	static DrawnPath drawnPath;
	
	public ChooseWaypointPath(PlayerCharacter _character):base()
	{
		character = _character;
		path = new CharacterPlacementPath();
		// Every path starts with his own cell, made a frame point facing where he looks now.
		path.AddPlace(new CharacterPlacement(character.MyGridCell, character.directionOfView));
		path.makeFramePoint(0, false);
		setup();
	}
	
	public ChooseWaypointPath(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation):base()
	{
		character = _character;
		path = new CharacterPlacementPath();
		path.AddPlace(new CharacterPlacement(character.MyGridCell, character.directionOfView));
		// The A* route to the second cell joins the fixed start, so undo and trimming never cut
		// it.
		path.AddCellsFromPath(PathHelper.findPathAStar(character.MyGridCell, secondWaypointCell));
		path.lastPlacement().rot = secondRotation;
		path.makeFramePoint(path.Length()-1, false);
		path.recalculateRotations();
		fixedLength = path.Length();
		setup();
	}
	
	public ChooseWaypointPath(ChooseWaypointPath oldChoice):base()
	{
		character = oldChoice.character;
		path = oldChoice.path.copy();
		timeToMove = oldChoice.timeToMove;
		distanceMultiplier = oldChoice.distanceMultiplier;
		holdPositionMode = oldChoice.holdPositionMode;
		isSuppressing = oldChoice.isSuppressing;
		fixedLength = oldChoice.fixedLength;
		claimedCell = oldChoice.claimedCell;
		setup();
		// Each entry is re-recorded through record, which stores a copy, so the two choices do not
		// share history.
		foreach (CharacterPlacementPath action in oldChoice.undoManager.actions)
		{
			undoManager.record(action);
		}
		waypointPath.tickMarkStartTime = oldChoice.waypointPath.tickMarkStartTime;
	}
	
	void setup()
	{
		undoManager = new UndoManager();
		waypointPath = new WaypointPath(this);
		updateHolding();
	}
	
	public float maxPathDistance()
	{
		// Example: a walking reach of 10 with distanceMultiplier 0.5 gives 5.
		return character.currentMaxPathDistance(timeToMove) * distanceMultiplier;
	}
	
	public float endRotation()
	{
		return path.lastPlacement().rot;
	}
	
	public override void initialize()
	{
		base.initialize();
		gameCam = GameManager.m.gameCamera.camera;
		drawing = false;
		finishedDrawing = false;
		// A cell claimed when the choice was last confirmed is released, so the new plan may end
		// there again.
		if (claimedCell != null)
		{
			claimedCell.unclaim();
			claimedCell = null;
		}
		waypointPath.initialize();
		updateUndoButton();
	}
	
	public override void checkChoice()
	{
		base.checkChoice();
		// Input is ticked before the early return so its state stays current after confirming.
		GarnotixInput.Tick();
		if (choiceMade)
			return;
		
		if (drawing)
		{
			CharacterPlacementPath drawn = drawnPath.Tick();
			if (drawn != null)
			{
				drawing = false;
				finishedDrawing = true;
				GameManager.m.gameCamera.movementClaimed = false;
				setPath(drawn);
			}
			return;
		}
		
		if (GameManager.m.gameCamera.isCameraMoving())
			return;
		
		if (Input.touchCount > 1)
			return;
		
		if (GarnotixInput.GetMouseButtonDown() && !GarnotixInput.wasHoveredObject)
		{
			GridCell cell = cellUnderFinger();
			// A drag can only start on the end of the path, and never in hold position mode.
			if (cell != null && cell == path.lastCell() && !holdPositionMode)
			{
				startDrawing();
				return;
			}
		}
		
		// A tap that did not drag and is not on the UI turns the end to face the tapped cell.
		// Tapping the end cell does nothing.
		if (GarnotixInput.GetMouseButtonUp() && !GarnotixInput.FingerMovedSinceFirstDown() && !UICamera.hoveredObject)
		{
			GridCell cell = cellUnderFinger();
			if (cell != null && cell != path.lastCell())
			{
				faceCell(cell);
			}
		}
	}
	
	GridCell cellUnderFinger()
	{
		RaycastHit hit;
		if (Physics.Raycast(gameCam.ScreenPointToRay(GarnotixInput.lastPosition), out hit, 1000f, LayerMasks.onlyPassableGrid))
		{
			return DrawnPath.Vec3ToGridCell(hit.point);
		}
		return null;
	}
	
	public void startDrawing()
	{
		// One drawer, created on first use, is shared by every choice.
		if (drawnPath == null)
		{
			GameObject drawer = new GameObject("DrawnPath", typeof(MeshFilter), typeof(MeshRenderer));
			drawnPath = drawer.AddComponent<DrawnPath>();
		}
		// The path is recorded before drawing, so undo during a drawing brings it back.
		undoManager.record(path);
		updateUndoButton();
		drawing = true;
		GameManager.m.gameCamera.movementClaimed = true;
		drawnPath.StartDrawing(path.copy(), maxPathDistance(), allowedCells());
	}
	
	//cells the drawing may reach: those within the distance left from the end, and the path itself to draw back over
	public List<GridCell> allowedCells()
	{
		// The reach is the distance left after the path already drawn.
		List<GridCell> cells = path.lastCell().reachableCells(maxPathDistance() - path.physicalLength());
		foreach (CharacterPlacement place in path.placements)
		{
			if (!cells.Contains(place.cell))
			{
				cells.Add(place.cell);
			}
		}
		return cells;
	}
	
	//takes a new path (from the drawing), keeping the end facing chosen before
	public void setPath(CharacterPlacementPath newPath)
	{
		float endRot = endRotation();
		// The end facing counts as chosen only if the end is a frame point beyond the fixed start.
		bool endWasSet = path.lastPlacement().isFramePoint && path.Length() > fixedLength;
		path = newPath.copy();
		// Drawn cells lose their frame points. Cells in the fixed start keep theirs.
		for (int i = fixedLength; i < path.Length(); i++)
		{
			path.placements[i].isFramePoint = false;
		}
		if (endWasSet)
		{
			path.lastPlacement().rot = endRot;
			path.makeFramePoint(path.Length()-1, false);
		}
		path.recalculateRotations();
		pathChanged();
	}
	
	//turns the end of the path to look at a cell, snapped to the eight directions
	public void faceCell(GridCell cell)
	{
		undoManager.record(path);
		float angle = path.lastCell().angleToFaceCell(cell);
		// Example: 100 degrees rounds to 90, and -170 rounds to -180, which Repeat turns into 180.
		path.lastPlacement().rot = Mathf.Repeat(Mathf.Round(angle / 45f) * 45f, 360f);
		path.makeFramePoint(path.Length()-1, false);
		path.recalculateRotations();
		pathChanged();
	}
	
	void pathChanged()
	{
		updateHolding();
		updateUndoButton();
		waypointPath.initialize();
	}
	
	void updateHolding()
	{
		// A path holding only his own cell means he stays put.
		holdingPosition = path.Length() <= 1;
	}
	
	void updateUndoButton()
	{
		NGUI_TacOverlay.tacOverlay.undoButton.SetActive(!choiceMade && undoManager.actions.Count > 0);
	}
	
	public void setMove()
	{
		holdPositionMode = false;
		isSuppressing = false;
	}
	
	//keepPath false sends him back to his own cell, keeping the facing
	public void setHoldPosition(bool keepPath)
	{
		holdPositionMode = true;
		isSuppressing = false;
		if (!keepPath)
		{
			backToStart();
		}
	}
	
	public void setSuppress()
	{
		holdPositionMode = true;
		isSuppressing = true;
		backToStart();
	}
	
	void backToStart()
	{
		// With nothing beyond the fixed start there is nothing to cut, and no undo entry is made.
		if (path.Length() <= fixedLength)
		{
			return;
		}
		undoManager.record(path);
		float endRot = endRotation();
		while (path.Length() > fixedLength)
		{
			path.removeLastCell(false);
		}
		path.lastPlacement().rot = endRot;
		path.makeFramePoint(path.Length()-1, false);
		pathChanged();
	}
	
	public void undoLastAction()
	{
		if (undoManager.actions.Count == 0)
			return;
		path = undoManager.undo();
		// Undoing during a drawing drops that drawing and gives the camera back.
		if (drawing)
		{
			drawing = false;
			drawnPath.ClearMesh();
			GameManager.m.gameCamera.movementClaimed = false;
		}
		pathChanged();
	}
	
	public override bool legalToConfirm()
	{
		// A path no longer than the fixed start is always legal. The 0.01 margin lets a path that
		// uses exactly the full distance pass despite float error.
		return path.Length() <= fixedLength || path.physicalLength() <= maxPathDistance() + 0.01f;
	}
	
	//cuts the path back until it fits his distance and ends on a cell nobody else has claimed or stands on
	public void makeWaypointPathLegal()
	{
		if (claimedCell != null)
		{
			claimedCell.unclaim();
			claimedCell = null;
		}
		// Trimming stops at the fixed start even if that end is still too far or taken.
		while (path.Length() > fixedLength && (path.physicalLength() > maxPathDistance() + 0.01f || endTaken()))
		{
			path.removeLastCell();
		}
		path.recalculateRotations();
		updateHolding();
		// The end cell is claimed, so paths made legal after this one avoid it.
		claimedCell = path.lastCell();
		claimedCell.claim();
	}
	
	bool endTaken()
	{
		GridCell end = path.lastCell();
		if (end.isClaimed())
		{
			return true;
		}
		foreach (Character guy in end.occupants)
		{
			// His own body and dead men do not block the cell.
			if (guy != character && !guy.isDead())
			{
				return true;
			}
		}
		return false;
	}
	
	public override void choiceConfirmed()
	{
		// A drawing still in progress is thrown away, not applied.
		if (drawing)
		{
			drawing = false;
			drawnPath.ClearMesh();
			GameManager.m.gameCamera.movementClaimed = false;
		}
		makeWaypointPathLegal();
		waypointPath.setInactive();
		base.choiceConfirmed();
		updateUndoButton();
		parentTactic.assignAI();
	}
	
	public override void choiceCanceled()
	{
		if (drawing)
		{
			drawing = false;
			drawnPath.ClearMesh();
			GameManager.m.gameCamera.movementClaimed = false;
		}
		if (claimedCell != null)
		{
			claimedCell.unclaim();
			claimedCell = null;
		}
		waypointPath.setInactive();
		NGUI_TacOverlay.tacOverlay.undoButton.SetActive(false);
		base.choiceCanceled();
	}
	
	public override void drawGizmos()
	{
		Gizmos.color = Color.yellow;
		for (int i = 1; i < path.Length(); i++)
		{
			Gizmos.DrawLine(path.placements[i-1].cell.position, path.placements[i].cell.position);
		}
	}
}
