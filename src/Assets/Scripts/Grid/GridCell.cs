/*
 * Models one square of a turn-based tactical grid: its terrain height and passability, door state,
 * fog-of-war visibility, per-turn claims and suppression, plus cover, line-of-sight and search
 * queries built on those values. Neighbour lookups go through the static GridManager.gridManager,
 * and game-wide state such as rooms, characters, bombs, the turn counter and room reveals comes
 * from GameManager.m and Room.allRooms. The flood-fill searches write pathfindingStatus and
 * pathfindingDistanceSoFar on every cell they touch, so running one search changes cell state that
 * other searches also use. Opening a door changes this cell and its scene object, then walks
 * outward through open doors to reveal the rooms now connected.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GridCell {
	/// <summary>
	/// showCell sets visible; hideCell sets revealed, meaning seen earlier but not in view now.
	/// hidden is the starting value and nothing in this class sets it again.
	/// </summary>
	public enum FogOfWarState {visible = 0, hidden = 1, revealed = 2};
	/// <summary>
	/// Scene object whose material, collider, transform and layer follow this cell's height and
	/// door state. Each use in this class tests it first, so a cell without one still works as pure
	/// data.
	/// </summary>
	public GridCellWorld gridCellWorld;
	public int xCoordinate;
	public int zCoordinate;
	/// <summary>
	/// Raw walkability flag. Callers usually go through isPassable, which also accepts any door.
	/// </summary>
	public bool passable;

	/// <summary>
	/// isOccupiedByStationaryEnemy and reachableCells look only at occupants[0], so the first entry
	/// decides how the cell is treated.
	/// </summary>
	public List<Character> occupants;


	/// <summary>
	/// The searches below mark a visited cell by setting this to PathHelper.closedStatus, and they
	/// test against that same value.
	/// </summary>
	public int pathfindingStatus = -1;
	/// <summary>
	/// 0 is open floor, exactly 1 is half cover, and anything above 1 is wall height. SetHeight and
	/// SetPassable keep this value in step with passable and soundAbsorption.
	/// </summary>
	public float height;
	/// <summary>
	/// Per-cell sound damping: 1 for floor, 2 for half cover, 3 for a door, 6 for a wall, as set by
	/// the methods below.
	/// </summary>
	public int soundAbsorption = 1;
	/// <summary>
	/// Turn number when this cell was claimed; -1 means unclaimed.
	/// </summary>
	public int turnClaimed = -1;
	public float pathfindingEstimatedDistance;
	public float pathfindingDistanceSoFar;
	public float pathfindingEstimatedTotalDistance;
	public GridCell pathfindingParent;
	
	public FogOfWarState fowState = FogOfWarState.hidden;
	
	/// <summary>
	/// When set, openDoor makes no sound.
	/// </summary>
	public bool lockPicked;
	public bool wasWedged;
	
	//door vars
	public bool isDoor;	
	public bool isBomb;
	public WorldDoor worldDoor;

	public enum doorState {Locked, Open, Closed, Broken, Wedged};
	/// <summary>
	/// Only meaningful when isDoor is true. Door queries such as isDoorClosed check isDoor before
	/// reading it.
	/// </summary>
	public doorState myDoorState = doorState.Closed;
	
	//Cover Preview Stuff
	private GridCell[] cachedDoorwayCells;
	
	//fog of war
	public int numSeenBy;
	
	// Suppression
	private int numSuppressing;
	/// <summary>
	/// Grid coordinates of each cell that suppresses this one, with x in x and the z coordinate in
	/// y. A source that applies suppression twice is stored twice.
	/// </summary>
	public List<Vector2> suppressedFrom;

	public bool isHalfCover {
		// The comparison is exact, so only a height of exactly 1 counts. SetHeight assigns whole
		// numbers, so this holds for cells set up that way.
		get { return (height == 1); }
	}
	
	public bool hasHalfCover {
		get {
			// True if any of the up to four orthogonal neighbours is a half-cover cell. Diagonal
			// cells are not checked.
			List<GridCell> neighbors = GetDirectlyAdjacentCells();
			foreach (GridCell cell in neighbors) {
				if (cell.isHalfCover) {
					return true;
				}
			}
			return false;
		}
	}
	
	public bool hasFullCover {
		get {
			List<GridCell> neighbors = GetDirectlyAdjacentCells();
			
			foreach (GridCell cell in neighbors) {
				if (cell.isFullCover) {
					return true;
				}
			}
			return false;
		}
	}
	
	public bool isAdjacentToVisibleBomb {
		get {
			// A bomb neighbour only counts when isHiddenBombCell reports it as not hidden.
			List<GridCell> neighbors = GetDirectlyAdjacentCells();
			foreach (GridCell cell in neighbors) {
				if (cell.isBomb && !cell.isHiddenBombCell())
					return true;
			}

			return false;
		}
	}
	
	public bool isFullCover {
		// Needs height above 1 and a cell that isPassable rejects. Because isPassable accepts
		// every door, a door is never full cover, whatever its height.
		get { return (height > 1 && !isPassable()); }
		
	}
	
	public override string ToString () {
		return "("+xCoordinate+","+zCoordinate+")";
	}
	
	/// <summary>
	/// The grid z coordinate goes into the vector's y component, and the other methods follow that
	/// convention.
	/// </summary>
	public Vector2 ToVector2() {
		return new Vector2(xCoordinate, zCoordinate);
	}
	
	public Vector3 position {
		set {
			//do nothing
		}
		// Derived from the first grid's origin and cell size. For example, with
		// firstCellPosition.x 0, cellSize 2 and xCoordinate 3, the world x is 6. The height is
		// always -0.5, and the setter ignores any value.
		get {
			GridManager.Grid grid = null;
			if (GridManager.gridManager != null) {
				grid = GridManager.gridManager.grids[0];
			}
			else {
				// Fallback for when the static manager has not been assigned yet. It searches the
				// scene for a GridManager and still uses only grids[0].
				GridManager tempGridManager = (GridManager)GameObject.FindObjectOfType(typeof(GridManager));
				grid = tempGridManager.grids[0];
			}
			return new Vector3(
					grid.firstCellPosition.x+grid.cellSize*xCoordinate,
					-0.5f,
					grid.firstCellPosition.z+grid.cellSize*zCoordinate);
		}
	}
	
	/// <summary>
	/// Opening a cell resets it to floor: height 0, absorption 1, grey material, lowered to y -1.
	/// Closing it makes a full-height wall: height 2, absorption 6, red material, doubled y scale.
	/// Half cover can only be set through SetHeight.
	/// </summary>
	public void SetPassable(bool p) {
		passable = p;
		if (p) {
			if (gridCellWorld) {
				gridCellWorld.renderer.material = Resources.Load("Material/gridCell", typeof(Material)) as Material;
				gridCellWorld.transform.localPosition = new Vector3(gridCellWorld.transform.localPosition.x,-1f,gridCellWorld.transform.localPosition.z);
				gridCellWorld.transform.localScale = Vector3.one;
			}
			soundAbsorption = 1;
			height = 0;
		}
		else {
			if (gridCellWorld) {
				gridCellWorld.renderer.material	= Resources.Load("Material/gridCellRed", typeof(Material)) as Material;
				gridCellWorld.transform.localPosition = new Vector3(gridCellWorld.transform.localPosition.x,0f,gridCellWorld.transform.localPosition.z);
				gridCellWorld.transform.localScale = new Vector3(1f,2f,1f);
			}
			height = 2f;
			soundAbsorption = 6;
		}
	}
	
	/// <summary>
	/// Only 0, 1 and 2 are handled. Any other value changes height alone and leaves passable,
	/// soundAbsorption and the visuals as they were. Height 1 marks the cell impassable but still
	/// gives half cover.
	/// </summary>
	public void SetHeight(int h) {
		height = h;
		
		//sound & passability
		if (h == 0) {
			if (gridCellWorld) {
				gridCellWorld.renderer.material = Resources.Load("Material/gridCell", typeof(Material)) as Material;
				gridCellWorld.transform.localPosition = new Vector3(gridCellWorld.transform.localPosition.x,-1f,gridCellWorld.transform.localPosition.z);
				gridCellWorld.transform.localScale = Vector3.one;
			}
			soundAbsorption = 1;
			passable = true;
		}
		else if (h == 1) {
			if (gridCellWorld) {
				gridCellWorld.renderer.material = Resources.Load("Material/gridCellGreen", typeof(Material)) as Material;
				gridCellWorld.transform.localPosition = new Vector3(gridCellWorld.transform.localPosition.x,-0.5f,gridCellWorld.transform.localPosition.z);
				gridCellWorld.transform.localScale = new Vector3(1f,2f,1f);
			}
			soundAbsorption = 2;
			passable = false;
		}
		else if (h == 2) {
			if (gridCellWorld) {
				gridCellWorld.renderer.material	= Resources.Load("Material/gridCellRed", typeof(Material)) as Material;
				gridCellWorld.transform.localPosition = new Vector3(gridCellWorld.transform.localPosition.x,0f,gridCellWorld.transform.localPosition.z);
				gridCellWorld.transform.localScale = new Vector3(1f,2f,1f);
			}
			soundAbsorption = 6;
			passable = false;
		}
	}
	
	/// <summary>
	/// Recomputes damping from the current flags in priority order. A passable cell gets 1 even if
	/// it is a door, a door gets 3, a low blocker gets 2, and a wall gets 6.
	/// </summary>
	public void setDefaultSoundAbsorption() {
		if (passable) {
			soundAbsorption = 1;
		} else if (isDoor) {
			soundAbsorption = 3;
		} else if (height <= 1) {
			soundAbsorption = 2;
		} else {
			soundAbsorption = 6;
		}
	}
	
	public bool isSightBlockingCell() {
		// The first clause only fires for non-door walls, since isPassable is true for any door.
		// Doors block sight while Closed, Locked or Wedged, but not while Open or Broken.
		return ((!isPassable() && height > 1) || (isDoor && (myDoorState == doorState.Closed || myDoorState == doorState.Locked || myDoorState == doorState.Wedged)));
	}
	
	/// <summary>
	/// Doors count as passable in every state, including Locked and Wedged. Movement checks that
	/// care about door state use isImpassable or isDoorClosed instead.
	/// </summary>
	public bool isPassable() {
		if (passable) {
			return true;
		}
		if (isDoor) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// This is not the inverse of isPassable. A closed, locked or wedged door returns true here and
	/// also true from isPassable, while an Open or Broken door is not impassable.
	/// </summary>
	public bool isImpassable() {
		if (passable) {
			return false;
		}
		if (isDoor && (myDoorState == doorState.Broken || myDoorState == doorState.Open )) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Reference count of viewers. Only the first viewer, taking the count from 0 to 1, calls
	/// showCell.
	/// </summary>
	public void seen() {
		if (numSeenBy == 0) {
			showCell();
		}
		numSeenBy++;
	}
	
	public void unseen() {
		// Only decrements the count. This method does not hide the cell, even when the count
		// reaches zero.
		numSeenBy--;
		if (numSeenBy == 0) {
		}
	}
	
	/// <summary>
	/// Sets fowState to visible even when no fog-of-war object exists. Non-player occupants are
	/// shown so that enemies inside the cell appear.
	/// </summary>
	public void showCell() {
		if (GridManager.gridManager.fogOfWar != null) {
			GridManager.gridManager.fogOfWar.reveal(xCoordinate, zCoordinate);
		}
		fowState = FogOfWarState.visible;
		foreach (Character c in occupants) {
			if (c.myAlignment != Character.alignment.player) {
				c.showMe();
			}
		}
	}
	
	/// <summary>
	/// fowState only changes to revealed when a fog-of-war object exists. Non-player occupants are
	/// hidden either way.
	/// </summary>
	public void hideCell() {
		if (GridManager.gridManager.fogOfWar != null) {
			GridManager.gridManager.fogOfWar.hide(xCoordinate, zCoordinate);
			fowState = FogOfWarState.revealed;
		}
		foreach (Character c in occupants) {
			if (c.myAlignment != Character.alignment.player) {
				c.hideMe();
			}
		}
	}
	
	public void highlightCell(Color col) {
		if (GridManager.gridManager.fogOfWar != null) {
			GridManager.gridManager.fogOfWar.highlightCell(xCoordinate, zCoordinate, col);
		}
	}
	
	public bool isVisible() {
		return (fowState == FogOfWarState.visible);
	}
	
	/// <summary>
	/// Enemies may only open Closed doors; other characters may also open Wedged ones. On success
	/// it clears any wedge, alerts living characters, makes sound, updates visuals and collision,
	/// then reveals rooms. The reveal starts from the rooms on either side and follows open doors
	/// through room after room. theOneWhoKnocks must not be null, since canOpenDoor reads its
	/// alignment.
	/// </summary>
	public void openDoor (bool isSecondary, float soundVolume, Character theOneWhoKnocks) {
		if (canOpenDoor(theOneWhoKnocks)) {
			// Revealed wedged door gets grabbed, removes icon from it
			if (isDoorWedged()) {
				if (worldDoor != null) {
					if (worldDoor.wedgeIcon != null) {
						worldDoor.wedgeIcon.isActive = false;
						worldDoor.wedgeIcon = null;
					}
				}
			}
			// Runs for every successful opening, not just wedged doors, so the cell is dropped
			// from the known-wedge list whenever it opens.
			GameManager.m.knownWedges.Remove(this);
			// Enemies & players notice the door has changed.
			foreach (EnemyCharacter enemy in GameManager.m.enemyCharacters)
			{
				if (enemy.isPooled || enemy.isDead())
					continue;
				enemy.observedDoorChange = true;
			}
			foreach (PlayerCharacter player in GameManager.m.playerCharacters)
			{
				if (player.isDead ())
					continue;
				player.observedDoorChange = true;
			}
			// Quiet openings, with a volume of 0 or a picked lock, do not call propogateSound.
			if (soundVolume > 0f && !lockPicked) {
				GameManager.m.propogateSound(this, soundVolume);
			}
			myDoorState = doorState.Open;
			if (gridCellWorld && gridCellWorld.renderer) {
				// Keeps the material colour and sets alpha to 0.4, so an open door looks
				// translucent; closeDoor raises it back to 0.8.
				gridCellWorld.renderer.material.color = new Color(gridCellWorld.renderer.material.color.r, gridCellWorld.renderer.material.color.g, gridCellWorld.renderer.material.color.b, 0.4f);
			}
			if (gridCellWorld && gridCellWorld.collider) {
				// Both trigger mode and disabling are applied, so the door no longer collides
				// while open.
				gridCellWorld.collider.isTrigger = true;
				gridCellWorld.collider.enabled = false;
			}
			if (gridCellWorld) {
				gridCellWorld.gameObject.layer = LayerMasks.passableGridLayer;
			}
			if (worldDoor) {
				worldDoor.SetState(myDoorState, isSecondary);
			}
			
			//doors beneath you on this turn represent bonus reveals
			List<Room> myRooms = ConnectedRooms();
			List<Room> revealedRooms = new List<Room>();
			revealedRooms.AddRange(myRooms);
			
			// processedDoors holds every door already queued, so each door is expanded at most
			// once per call.
			List<GridCell> processedDoors = new List<GridCell>();
			List<GridCell> doorsToSearch = new List<GridCell>();
			
			processedDoors.Add(this);
			// With one side room, every open door of that room other than this one is queued.
			if (myRooms.Count == 1) {
				foreach (GridCell cell in myRooms[0].doors) {
					//don't bother considering this doorCell
					if (cell == this) {
						continue;
					}
					//don't bother considering closed doors
					if (cell.isDoorClosed()) {
						continue;
					}
					doorsToSearch.Add (cell);
					processedDoors.Add (cell);
				}
				
				// Only reveal side room if player is on the other side of it.
				if (theOneWhoKnocks.isEnemy()) {
					// reveal becomes true if any of those queued doors touches a room that is
					// already revealed in GameManager.m.revealedRooms.
					bool reveal = false;
					foreach (GridCell doorCell in doorsToSearch) {
						List<Room> newRooms = doorCell.ConnectedRooms();
						foreach (Room newRoom in newRooms) {
							if (GameManager.m.revealedRooms.Contains(newRoom)) {
								reveal = true;
								break;
							}
						}
					}
					if (!reveal) {
						// For an enemy with no revealed room beyond, the call ends here. The door
						// is already open, but no room is revealed.
						return;
					}
					// Since the side room is a dead end, this is all you can do.
					GameManager.m.revealRoom(myRooms[0]);
				} else {
					GameManager.m.revealRoom(myRooms[0]);
				}
			} else if (myRooms.Count == 2) {
				if (GameManager.m.revealedRooms.Contains(myRooms[0]) && 
					!GameManager.m.revealedRooms.Contains(myRooms[1])) {
					GameManager.m.revealRoom (myRooms[1]);
					foreach (GridCell cell in myRooms[1].doors) {
						if (processedDoors.Contains(cell)) {
							continue;
						}
						if (cell.isDoorClosed()) {
							continue;
						}
						doorsToSearch.Add (cell);
						processedDoors.Add(cell);
					}
				} else if (GameManager.m.revealedRooms.Contains(myRooms[1]) && 
					!GameManager.m.revealedRooms.Contains(myRooms[0])) {
					GameManager.m.revealRoom (myRooms[0]);
					foreach (GridCell cell in myRooms[0].doors) {
						if (processedDoors.Contains(cell)) {
							continue;
						}
						if (cell.isDoorClosed()) {
							continue;
						}
						doorsToSearch.Add (cell);
						processedDoors.Add(cell);
					}
				}
			}
				
			//for each of those doors, go to both rooms
			//if the other room is not in revealedRooms, add it
			//for all other doors that are within, add to doors to search
			while (doorsToSearch.Count > 0) {
				GridCell doorCell = doorsToSearch[0];
				doorsToSearch.RemoveAt(0);
				myRooms = doorCell.ConnectedRooms();
				
				foreach(Room room in myRooms) {
					if (revealedRooms.Contains(room)) {
						continue;
					}
					revealedRooms.Add(room);
					GameManager.m.revealRoom(room);
					foreach(GridCell cell in room.doors) {
						if (processedDoors.Contains(cell)) {
							continue;
						}
						//don't bother considering closed doors
						if (cell.isDoorClosed()) {
							continue;
						}
						
						doorsToSearch.Add (cell);
						processedDoors.Add(cell);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only an open door can be closed. The collider becomes solid again and the cell moves to the
	/// impassable layer; a Broken door cannot be closed.
	/// </summary>
	public void closeDoor () {
		if (canCloseDoor ()) {
			ScDebug.Log("can close door");
			myDoorState = doorState.Closed;
			if (gridCellWorld && gridCellWorld.renderer) {
				gridCellWorld.renderer.material.color = new Color(gridCellWorld.renderer.material.color.r, gridCellWorld.renderer.material.color.g, gridCellWorld.renderer.material.color.b, 0.8f);
			}
			if (gridCellWorld && gridCellWorld.collider) {
				gridCellWorld.collider.isTrigger = false;
			}
			if (gridCellWorld) {
				gridCellWorld.gameObject.layer = LayerMasks.impassableGridLayer;
			}
			if (worldDoor) {
				worldDoor.SetState(myDoorState, false);
			}
		}
	}
	
	/// <summary>
	/// Wedging is allowed from Closed or Locked, and isDoor is not checked here. A wedged door
	/// blocks sight and counts as closed for room reveals.
	/// </summary>
	public void wedgeDoor() {
		if (myDoorState == doorState.Closed || myDoorState == doorState.Locked) {
			myDoorState = doorState.Wedged;
			if (worldDoor) {
				worldDoor.SetState(myDoorState, false);
			}
		}
	}
	
	/// <summary>
	/// Breaks the door from any state, with no canBreakDoor check, and always makes sound at volume
	/// 40. Breaking turns trigger mode on and the layer to passable, but leaves the collider
	/// enabled.
	/// </summary>
	public void breakDoor () {
		ScDebug.Log("Attempting to break door");
		GameManager.m.propogateSound(this, 40);
		ScDebug.Log("Success Breaking");
		myDoorState = doorState.Broken;
		if (gridCellWorld && gridCellWorld.renderer) {
			gridCellWorld.renderer.material.color = new Color(gridCellWorld.renderer.material.color.r, gridCellWorld.renderer.material.color.g, gridCellWorld.renderer.material.color.b, 0.4f);
		}
		if (gridCellWorld && gridCellWorld.collider) {
			gridCellWorld.collider.isTrigger = true;
		}
		if (gridCellWorld) {
			gridCellWorld.gameObject.layer = LayerMasks.passableGridLayer;
		}
		if (worldDoor) {
			worldDoor.SetState(myDoorState, false);
		}
	}
	
	/// <summary>
	/// Locking is allowed from Closed or Wedged, per canLockDoor. A wedged door that gets locked
	/// loses its Wedged state.
	/// </summary>
	public void lockDoor () {
		if (canLockDoor ()) {
			myDoorState = doorState.Locked;
			if (worldDoor) {
				worldDoor.SetState(myDoorState, false);
			}
		}
	}
	
	/// <summary>
	/// Unlocking only works from Locked and always leaves the door Closed, not Open.
	/// </summary>
	public void unlockDoor () {
		if (canUnlockDoor ()) {
			myDoorState = doorState.Closed;
			if (worldDoor) {
				worldDoor.SetState(myDoorState, false);
			}
		}
	}
	
	bool canCloseDoor() {
		if (!(isDoor)) {
			return false;
		} else {
			if (myDoorState == doorState.Open) {
				return true;
			}
		}
		return false;
	}
	
	private bool canOpenDoor(Character theOneWhoKnocks) {
		if (!(isDoor)) {
			return false;
		} else {
			if (theOneWhoKnocks.myAlignment == Character.alignment.enemy) {
				if (myDoorState == doorState.Closed) {
					return true;
				} else {
					return false;
				}
			} else {
				if (myDoorState == doorState.Closed || myDoorState == doorState.Wedged) {
					return true;
				} else {
					return false;
				}
			}
		}
	}
	
	/// <summary>
	/// Closed, Locked and Wedged all count as closed. The room-reveal search in openDoor uses this
	/// to skip doors it must not pass.
	/// </summary>
	public bool isDoorClosed() {
		if (!(isDoor)) {
			return false;
		} else {
			if (myDoorState == doorState.Closed ||
			    myDoorState == doorState.Locked ||
			    myDoorState == doorState.Wedged) {
				return true;
			} else {
				return false;
			}
		}
	}
	
	public bool isDoorWedged() {
		if (!(isDoor)) {
			return false;
		} else {
			if (myDoorState == doorState.Wedged) {
				return true;
			} else {
				return false;
			}
		}
	}
	
	/// <summary>
	/// Any door not already Broken or Open qualifies.
	/// </summary>
	bool canBreakDoor() {
		if (!(isDoor)) {
			return false;
		} else {
			if (myDoorState != doorState.Broken && myDoorState != doorState.Open) {
				return true;
			}
		}
		return false;
	}
	
	bool canLockDoor() {
		if (!(isDoor)) {
			return false;
		} else if (myDoorState == doorState.Closed || myDoorState == doorState.Wedged) {
			return true;
		}
		return false;
	}
	
	bool canUnlockDoor() {
		if (!(isDoor)) {
			return false;
		} else if (myDoorState == doorState.Locked) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// A claim lasts only for the current turn. isClaimed compares against
	/// GameManager.m.currentTurn, so the claim lapses on its own when the turn advances, with no
	/// need to call unclaim.
	/// </summary>
	public void claim() {
		turnClaimed = GameManager.m.currentTurn;
	}
	
	public void unclaim() {
		turnClaimed = -1;
	}
	
	/// <summary>
	/// Matches only the exact current turn, so -1 and any earlier turn both read as unclaimed.
	/// </summary>
	public bool isClaimed() {
		if (turnClaimed == GameManager.m.currentTurn){
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Checks only the first occupant. An enemy counts as stationary when it cannot move, or when
	/// it is not alerted and has no usable patrol: no patrol info, no points, zero points, or
	/// patrolling switched off. An alerted enemy that can move is never stationary. The cast
	/// assumes an enemy-aligned occupant is an EnemyCharacter.
	/// </summary>
	public bool isOccupiedByStationaryEnemy() {
		if (occupants.Count > 0 && occupants[0].myAlignment == Character.alignment.enemy) {
			EnemyCharacter enemy = occupants[0] as EnemyCharacter;
			//you are stunned and can't move
			if (enemy.cannotMove()) {
				return true;
			}
			if (enemy.isAlerted) {
				return false;
			} else {
				if (enemy.myPatrolInfo == null || enemy.myPatrolInfo.patrolPoints == null
				    || enemy.myPatrolInfo.patrolPoints.Length == 0
				    || !enemy.myPatrolInfo.doesPatrol) {
					return true;
				} else {
					return false;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Collects the distinct rooms touching this cell through its four orthogonal neighbours. A
	/// neighbour only counts when it is passable. For a door between two rooms this typically
	/// yields both rooms, and at a dead end one.
	/// </summary>
	public List<Room> ConnectedRooms() {
		List<Room> returnRooms = new List<Room>();
		
		GridCell[] cardinalCells = new GridCell[4];
		cardinalCells[3] = GridManager.gridManager.getCell(xCoordinate-1, zCoordinate);
		cardinalCells[2] = GridManager.gridManager.getCell(xCoordinate+1, zCoordinate);
		cardinalCells[1] = GridManager.gridManager.getCell(xCoordinate, zCoordinate-1);
		cardinalCells[0] = GridManager.gridManager.getCell(xCoordinate, zCoordinate+1);
		
		foreach(GridCell cell in cardinalCells) {
			if (cell == null) {
				continue;
			}
			foreach (Room room in Room.allRooms) {
				// The break stops at the first room that is added for this neighbour. If a
				// neighbour's first matching room is already in the list, the search goes on to
				// later rooms.
				if (room.IsCellWithinZone(cell) && cell.isPassable() && !returnRooms.Contains(room)) {
					returnRooms.Add(room);
					break;
				}
			}
		}
	
		return returnRooms;
	}
	
	public List<GridCell> GetAdjacentCells(bool requirePassable) {
		return PathHelper.adjacentCells(this, requirePassable);
	}
	
	public List<GridCell> GetAdjacentCells(bool requirePassable, bool allowHiddenBombs) {
		return PathHelper.adjacentCells (this, requirePassable, allowHiddenBombs);
	}
	
	/// <summary>
	/// Order is up, down, right, left. Cells at the grid edge return fewer than four entries
	/// because missing neighbours are skipped.
	/// </summary>
	public List<GridCell> GetDirectlyAdjacentCells () {
		List<GridCell> adjacentCells = new List<GridCell>();
		GridCell cell;
		
		cell = upCell ();
		if (cell != null) {
			adjacentCells.Add (cell);
		}
		
		cell = downCell ();
		if (cell != null) {
			adjacentCells.Add (cell);
		}
		
		cell = rightCell ();
		if (cell != null) {
			adjacentCells.Add (cell);
		}
		
		cell = leftCell ();
		if (cell != null) {
			adjacentCells.Add (cell);
		}
		
		return adjacentCells;
	}
	
	/// <summary>
	/// Left and right step in x, and up and down step in z. The diagonal helpers below combine both
	/// steps.
	/// </summary>
	public GridCell leftCell() {
		return GridManager.gridManager.getCell(xCoordinate-1, zCoordinate);
	}
	
	public GridCell rightCell() {
		return GridManager.gridManager.getCell(xCoordinate+1, zCoordinate);
	}
	
	public GridCell upCell() {
		return GridManager.gridManager.getCell(xCoordinate, zCoordinate+1);
	}
	
	public GridCell downCell() {
		return GridManager.gridManager.getCell(xCoordinate, zCoordinate-1);
	}
	
	public GridCell upLeftCell() {
		return GridManager.gridManager.getCell(xCoordinate-1, zCoordinate+1);
	}
	
	public GridCell downLeftCell() {
		return GridManager.gridManager.getCell(xCoordinate-1, zCoordinate-1);
	}
	
	public GridCell upRightCell() {
		return GridManager.gridManager.getCell(xCoordinate+1, zCoordinate+1);
	}
	
	public GridCell downRightCell() {
		return GridManager.gridManager.getCell(xCoordinate+1, zCoordinate-1);
	}
	
	/// <summary>
	/// The shorter overloads default to all reachable cells (onlyClosedDoors false) and treat
	/// hidden bombs as blocking (allowHiddenBombs false).
	/// </summary>
	public List<GridCell> reachableCells (float travelDistance) {
		return reachableCells (travelDistance, false);
	}
	
	public List<GridCell> reachableCells (float travelDistance, bool onlyClosedDoors) {
		return reachableCells (travelDistance, onlyClosedDoors, false);
	}
	
	/// <summary>
	/// Expands outward from this cell, ring by ring, within travelDistance, using straight-line
	/// step lengths. A cell reached again by a shorter route gets its distance lowered and is
	/// expanded again. Cells must lie in a room unless onlyClosedDoors is set, and in that mode
	/// only Closed or Locked doors between two or more rooms are returned. It disables the
	/// colliders of door cells it touches, and it overwrites pathfinding fields on each visited
	/// cell.
	/// </summary>
	public List<GridCell> reachableCells (float travelDistance, bool onlyClosedDoors, bool allowHiddenBombs) {
		List<GridCell> openList = new List<GridCell>();
		List<GridCell> checkList = new List<GridCell>();
		
		// When an enemy stands here, doors it already knows to be wedged are skipped, so they
		// never appear in the result.
		bool enemyFollowingRules = false;
		if (occupants.Count > 0 && occupants[0].isEnemy()) {
			enemyFollowingRules = true;
		}
		PathHelper.newClosedOpenValues();
		
		pathfindingDistanceSoFar = 0;
		// The start cell is always expanded, but it is only returned when it qualifies under the
		// onlyClosedDoors rule.
		if ((isDoor && (myDoorState == doorState.Closed || myDoorState == doorState.Locked)) || !onlyClosedDoors) {
			if (isDoor && gridCellWorld != null) {
				gridCellWorld.collider.enabled = false;
			}
			openList.Add(this);
		}
		
		checkList.Add(this);
		PathHelper.close(this);
		
		while (checkList.Count > 0) {
			List<GridCell> newCheckList = new List<GridCell>();
			foreach (GridCell cell in checkList) {
				List<GridCell> adjacents = cell.GetAdjacentCells (true, allowHiddenBombs);
				foreach (GridCell newCell in adjacents) {
					if (newCell.isDoor && newCell.gridCellWorld != null) {
						newCell.gridCellWorld.collider.enabled = false;
					}
					
					// The step length is added to the distance so far. With each step 1 apart, the
					// third step gives 3 and fits a travelDistance of 3, while the fourth gives 4
					// and is skipped.
					float distanceToCell = LinearDistanceBetweenCells(cell, newCell)+cell.pathfindingDistanceSoFar;
					if (distanceToCell > travelDistance) {
						continue;
					}
					
					if (enemyFollowingRules && GameManager.m.knownToBeWedged(newCell)) {
						continue;
					}
					
					bool cellIsValid = newCell.isPassable();
					// We also need to check if the cell has bombs in it, and allow
					// it to be valid if it does, otherwise the game interrupts itself.
					if (allowHiddenBombs && newCell.isBomb && !newCell.isVisible()) {
						cellIsValid = true;
					}
					
					if (newCell != null && cellIsValid) {
						// With onlyClosedDoors set, the room requirement is waived, so door cells
						// outside a room zone can still be reached.
						if (newCell.MyRoom() != null || onlyClosedDoors) {
							// Re-expands a cell that was already closed only when this route is
							// strictly shorter. Equal routes are dropped.
							if (newCell.pathfindingStatus == PathHelper.closedStatus) {
								if (newCell.pathfindingDistanceSoFar > distanceToCell) {
									newCell.pathfindingDistanceSoFar = distanceToCell;
									newCheckList.Add(newCell);
								}
							} else {
								newCell.pathfindingDistanceSoFar = distanceToCell;
								// A new cell is always expanded, but with onlyClosedDoors it is
								// only returned if it is a Closed or Locked door joining more than
								// one room.
								if ((newCell.isDoor && (newCell.myDoorState == doorState.Closed  || newCell.myDoorState == doorState.Locked)) || !onlyClosedDoors) {
									if (newCell.ConnectedRooms().Count > 1 || !onlyClosedDoors) {
										openList.Add (newCell);
									}
								}
								newCheckList.Add(newCell);
								newCell.pathfindingStatus = PathHelper.closedStatus;
							}
						}
					}
				}
			}
			checkList = newCheckList;
		}
		
		return openList;
	}
	
	/// <summary>
	/// Uses the same distance-bounded expansion as reachableCells. It always lets hidden bombs
	/// through and requires each cell to be in a room. It returns the cells holding a dead player
	/// character within travelDistance. A cell is tested only when first reached, so each one
	/// appears at most once.
	/// </summary>
	public List<GridCell> reachableGuysToRevive (float travelDistance) {
		PathHelper.newClosedOpenValues();
		List<GridCell> returnCells = new List<GridCell>();
		List<GridCell> checkList = new List<GridCell>();
		
		pathfindingDistanceSoFar = 0;
		checkList.Add(this);
		PathHelper.close(this);
		
		while (checkList.Count > 0) {
			List<GridCell> newCheckList = new List<GridCell>();
			foreach (GridCell cell in checkList) {
				List<GridCell> adjacents = cell.GetAdjacentCells (true, true);
				foreach (GridCell newCell in adjacents) {
					
					float distanceToCell = LinearDistanceBetweenCells(cell, newCell)+cell.pathfindingDistanceSoFar;
					if (distanceToCell > travelDistance) {
						continue;
					}
					
					
					if (newCell != null && newCell.isPassable() && newCell.MyRoom() != null) {
						if (newCell.pathfindingStatus == PathHelper.closedStatus) {
							if (newCell.pathfindingDistanceSoFar > distanceToCell) {
								newCell.pathfindingDistanceSoFar = distanceToCell;
								newCheckList.Add(newCell);
							}
						} else {
							newCell.pathfindingDistanceSoFar = distanceToCell;
							foreach (PlayerCharacter player in GameManager.m.playerCharacters) {
								if (player.isDead() && player.MyGridCell == newCell) {
									returnCells.Add(newCell);
									break;
								}
							}
							newCheckList.Add(newCell);
							newCell.pathfindingStatus = PathHelper.closedStatus;
						}
					}
				}
			}
			checkList = newCheckList;
		}
		return returnCells;
	}
	
	/// <summary>
	/// Returns the first room, in array order, whose zone contains this cell, or null when none
	/// does. The searches use that null to keep movement inside rooms. When Room.allRooms is null
	/// it searches the scene instead.
	/// </summary>
	public Room MyRoom() {
		Room[] myRooms = Room.allRooms;
		
		if (Room.allRooms == null) {
			myRooms = GameObject.FindObjectsOfType(typeof(Room)) as Room[];
		}
		foreach (Room allRoom in myRooms) {
			if (allRoom.IsCellWithinZone(this)) {
				return allRoom;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Euclidean distance on grid coordinates. For example, (0,0) to (1,1) gives about 1.414, and
	/// (0,0) to (1,0) gives 1.
	/// </summary>
	public static float LinearDistanceBetweenCells (GridCell a, GridCell b) {
		return Vector2.Distance(a.ToVector2(), b.ToVector2());
	}
	
	/// <summary>
	/// Crouched version of cellLeaningIntoForCover. The cell ahead must be open, and the method
	/// returns the side cell whose own forward neighbour is half cover, so the character can crouch
	/// behind it. leansLeft reports which way the lean goes. It returns null when no side fits.
	/// </summary>
	public GridCell cellLeaningIntoForCoverCrouching(float directionOfView, out bool leansLeft) {
		leansLeft = false;
		//enforce directionOfView
		GridCell left = leftCell();
		GridCell right = rightCell();
		GridCell down = downCell();
		GridCell up = upCell();
		
		// Only one wrap is applied: -45 becomes 315, but values below -360 are not fixed. 360
		// itself stays 360 and ends up in the final branch along with 271 to 359.
		if (directionOfView < 0) {
			directionOfView += 360;
		} else if (directionOfView > 360) {
			directionOfView -= 360;
		}
		
		//if we are facing NORTH...
		if (directionOfView == 0) {
			//if cell in front is wall and open
			if (up != null && up.isPassable()) {
				//if upright is half cover, choose the right
				GridCell upRight = upRightCell();
				if (upRight != null && upRight.isHalfCover) {
					if (right != null && right.isPassable()) {
						return right;
					}
				}
				
				//if upleft is half cover, choose the left
				GridCell upLeft = upLeftCell();
				if (upLeft != null && upLeft.isHalfCover) {
					if (left != null && left.isPassable()) {
						leansLeft = true;
						return left;
					}
				}
			}
		} else if (directionOfView < 90) {
			//if cell in front is wall and open
			GridCell upRight = upRightCell();
			if (upRight != null && upRight.isPassable()) {
				//if upright is half cover, choose the right
				if (right != null && right.isHalfCover) {
					if (up != null && up.isPassable()) {
						leansLeft = true;
						return up;
					}
				}
				if (up != null && up.isHalfCover) {
					if (right != null && right.isPassable()) {
						return right;
					}
				}
			}
		} else if (directionOfView == 90) {
			//if cell in front is wall and open
			if (right != null && right.isPassable()) {
				GridCell upRight = upRightCell();
				GridCell downRight = downRightCell();
				//if upright is half cover, choose the right
				if (upRight != null && upRight.isHalfCover) {
					if (up != null && up.isPassable()) {
						leansLeft = true;
						return up;
					}
				}
				
				//if upleft is half cover, choose the left
				if (downRight != null && downRight.isHalfCover) {
					if (down != null && down.isPassable()) {
						return down;
					}
				}
			}
		} else if (directionOfView < 180) {
			//if cell in front is wall and open
			GridCell downRight = downRightCell();
			if (downRight != null && downRight.isPassable()) {
				//if upright is half cover, choose the right
				if (right != null && right.isHalfCover) {
					if (down != null && down.isPassable()) {
						return down;
					}
				}
				if (down != null && down.isHalfCover) {
					if (right != null && right.isPassable()) {
						leansLeft = true;
						return right;
					}
				}
			}
		} else if (directionOfView == 180) {
			//if cell in front is wall and open
			if (down != null && down.isPassable()) {
				GridCell downRight = downRightCell();
				GridCell downLeft = downLeftCell();
				//if upright is half cover, choose the right
				if (downRight != null && downRight.isHalfCover) {
					if (right != null && right.isPassable()) {
						leansLeft = true;
						return right;
					}
				}
				
				//if upleft is half cover, choose the left
				if (downLeft != null && downLeft.isHalfCover) {
					if (left != null && left.isPassable()) {
						return left;
					}
				}
			}
		} else if (directionOfView < 270) {
			//if cell in front is wall and open
			GridCell downLeft = downLeftCell();
			if (downLeft != null && downLeft.isPassable()) {
				//if upright is half cover, choose the right
				if (left != null && left.isHalfCover) {
					if (down != null && down.isPassable()) {
						leansLeft = true;
						return down;
					}
				}
				if (down != null && down.isHalfCover) {
					if (left != null && left.isPassable()) {
						return left;
					}
				}
			}
		} else if (directionOfView == 270) {
			//if cell in front is wall and open
			if (left != null && left.isPassable()) {
				GridCell downLeft = downLeftCell();
				GridCell upLeft = upLeftCell();
				//if upright is half cover, choose the right
				if (downLeft != null && downLeft.isHalfCover) {
					if (down != null && down.isPassable()) {
						leansLeft = true;
						return down;
					}
				}
				
				//if upleft is half cover, choose the left
				if (upLeft != null && upLeft.isHalfCover) {
					if (up != null && up.isPassable()) {
						return up;
					}
				}
			}
		} else {
			//if cell in front is wall and open
			GridCell upLeft = upLeftCell();
			if (upLeft != null && upLeft.isPassable()) {
				//if upright is half cover, choose the right
				if (left != null && left.isHalfCover) {
					if (up != null && up.isPassable()) {
						return up;
					}
				}
				if (up != null && up.isHalfCover) {
					if (left != null && left.isPassable()) {
						leansLeft = true;
						return left;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Standing version. When the cell ahead is full cover, it returns a passable, unsuppressed
	/// side cell whose forward diagonal does not block sight, letting the character peek around the
	/// wall's edge. In straight directions the first side tested wins when both fit; for north that
	/// is right before left. It returns null if no side qualifies.
	/// </summary>
	public GridCell cellLeaningIntoForCover(float directionOfView, out bool leansLeft) {
		leansLeft = false;
		//enforce directionOfView
		GridCell left = leftCell();
		GridCell right = rightCell();
		GridCell down = downCell();
		GridCell up = upCell();
		
		if (directionOfView < 0) {
			directionOfView += 360;
		} else if (directionOfView > 360) {
			directionOfView -= 360;
		}
		
		//if we are facing NORTH...
		if (directionOfView == 0) {
			//if cell in front is wall and open
			if (up != null && up.isFullCover) {
				//if upright is half cover, choose the right
				GridCell upRight = upRightCell();
				if (upRight != null && !upRight.isSightBlockingCell()) {
					if (right != null && right.isPassable() && !right.isSuppressed) {
						return right;
					}
				}
				
				//if upleft is half cover, choose the left
				GridCell upLeft = upLeftCell();
				if (upLeft != null && !upLeft.isSightBlockingCell()) {
					if (left != null && left.isPassable() && !left.isSuppressed) {
						leansLeft = true;
						return left;
					}
				}
			}
		} else if (directionOfView < 90) {
			//if cell in front is wall and open
			GridCell upRight = upRightCell();
			if (upRight != null && !upRight.isSightBlockingCell()) {
				//if upright is half cover, choose the right
				if (right != null && right.isFullCover) {
					if (up != null && up.isPassable() && !up.isSuppressed) {
						leansLeft = true;
						return up;
					}
				}
				if (up != null && up.isFullCover) {
					if (right != null && right.isPassable() && !right.isSuppressed) {
						return right;
					}
				}
			}
		} else if (directionOfView == 90) {
			//if cell in front is wall and open
			if (right != null && right.isFullCover) {
				GridCell upRight = upRightCell();
				GridCell downRight = downRightCell();
				//if upright is half cover, choose the right
				if (upRight != null && !upRight.isSightBlockingCell()) {
					if (up != null && up.isPassable() && !up.isSuppressed) {
						leansLeft = true;
						return up;
					}
				}
				
				//if upleft is half cover, choose the left
				if (downRight != null && !downRight.isSightBlockingCell()) {
					if (down != null && down.isPassable() && !down.isSuppressed) {
						return down;
					}
				}
			}
		} else if (directionOfView < 180) {
			//if cell in front is wall and open
			GridCell downRight = downRightCell();
			if (downRight != null && !downRight.isSightBlockingCell()) {
				//if upright is half cover, choose the right
				if (right != null && right.isFullCover) {
					if (down != null && down.isPassable() && !down.isSuppressed) {
						return down;
					}
				}
				if (down != null && down.isFullCover) {
					if (right != null && right.isPassable() && !right.isSuppressed) {
						leansLeft = true;
						return right;
					}
				}
			}
		} else if (directionOfView == 180) {
			//if cell in front is wall and open
			if (down != null && down.isFullCover) {
				GridCell downRight = downRightCell();
				GridCell downLeft = downLeftCell();
				//if upright is half cover, choose the right
				if (downRight != null && !downRight.isSightBlockingCell()) {
					if (right != null && right.isPassable() && !right.isSuppressed) {
						leansLeft = true;
						return right;
					}
				}
				
				//if upleft is half cover, choose the left
				if (downLeft != null && !downLeft.isSightBlockingCell()) {
					if (left != null && left.isPassable() && !left.isSuppressed) {
						return left;
					}
				}
			}
		} else if (directionOfView < 270) {
			//if cell in front is wall and open
			GridCell downLeft = downLeftCell();
			if (downLeft != null && !downLeft.isSightBlockingCell()) {
				//if upright is half cover, choose the right
				if (left != null && left.isFullCover) {
					if (down != null && down.isPassable() && !down.isSuppressed) {
						leansLeft = true;
						return down;
					}
				}
				if (down != null && down.isFullCover) {
					if (left != null && left.isPassable() && !left.isSuppressed) {
						return left;
					}
				}
			}
		} else if (directionOfView == 270) {
			//if cell in front is wall and open
			if (left != null && left.isFullCover) {
				GridCell downLeft = downLeftCell();
				GridCell upLeft = upLeftCell();
				//if upright is half cover, choose the right
				if (downLeft != null && !downLeft.isSightBlockingCell()) {
					if (down != null && down.isPassable() && !down.isSuppressed) {
						leansLeft = true;
						return down;
					}
				}
				
				//if upleft is half cover, choose the left
				if (upLeft != null && !upLeft.isSightBlockingCell()) {
					if (up != null && up.isPassable() && !up.isSuppressed) {
						return up;
					}
				}
			}
		} else {
			//if cell in front is wall and open
			GridCell upLeft = upLeftCell();
			if (upLeft != null && !upLeft.isSightBlockingCell()) {
				//if upright is half cover, choose the right
				if (left != null && left.isFullCover) {
					if (up != null && up.isPassable() && !up.isSuppressed) {
						return up;
					}
				}
				if (up != null && up.isFullCover) {
					if (left != null && left.isPassable() && !left.isSuppressed) {
						leansLeft = true;
						return left;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Convenience overload that discards the lean direction.
	/// </summary>
	public GridCell cellLeaningIntoForCover(float directionOfView) {
		bool leansLeft = false;
		return cellLeaningIntoForCover(directionOfView, out leansLeft);
	}
	
	/// <summary>
	/// Expands ring by ring through passable cells inside rooms, with no distance limit, and
	/// returns the first unclaimed cell found. Ties go to the cell listed first in adjacency order.
	/// checkList stops cells being revisited, and if every reachable cell is claimed it falls back
	/// to this cell.
	/// </summary>
	public GridCell nearestUnclaimedCell () {
		if (!isClaimed()) {
			return this;
		}
		List<GridCell> openList = new List<GridCell>();
		List<GridCell> checkList = new List<GridCell>();
		
		pathfindingDistanceSoFar = 0f;
		openList.Add (this);
		checkList.Add (this);
		while (openList.Count > 0) {
			List<GridCell> newOpenList = new List<GridCell>();
			foreach (GridCell cell in openList) {
				if (cell.isClaimed()){
					List<GridCell> adjacents = cell.GetAdjacentCells (true, true);
					
					foreach (GridCell newCell in adjacents) {
						if (newCell != null && newCell.isPassable() && newCell.MyRoom() != null && !checkList.Contains(newCell)) {
							newOpenList.Add (newCell);
							checkList.Add(newCell);
						}
					}
				} else {
					return cell;
				}
			}
			openList = newOpenList;
		}
		return this;
	}
	
	/// <summary>
	/// Same ring search as nearestUnclaimedCell, but it looks for a cell with no occupants. It
	/// returns this cell either when it is already empty or when no empty reachable cell exists.
	/// </summary>
	public GridCell nearestUnoccupiedCell () {
		if (occupants.Count == 0) {
			return this;
		}
		List<GridCell> openList = new List<GridCell>();
		List<GridCell> checkList = new List<GridCell>();
		
		pathfindingDistanceSoFar = 0f;
		openList.Add (this);
		checkList.Add(this);
		while (openList.Count > 0) {
			List<GridCell> newOpenList = new List<GridCell>();
			foreach (GridCell cell in openList) {
				if (cell.occupants.Count > 0){
					List<GridCell> adjacents = cell.GetAdjacentCells (true, true);
					
					foreach (GridCell newCell in adjacents) {
						if (newCell != null && newCell.isPassable() && newCell.MyRoom() != null && !checkList.Contains(newCell)) {
							newOpenList.Add (newCell);
							checkList.Add(newCell);
						}
					}
				} else {
					return cell;
				}
			}
			openList = newOpenList;
		}
		return this;
	}
	
	/// <summary>
	/// Bearing in degrees clockwise from +z, in the range 0 to 360. For example, a cell one step
	/// right gives atan2(1,0) = 90, one step down gives 180, and one step left gives -90, which
	/// becomes 270.
	/// </summary>
	public float angleToFaceCell(GridCell otherCell) {
		float x = otherCell.xCoordinate-xCoordinate;
		float z = otherCell.zCoordinate-zCoordinate;
		float ratioedAngle = Mathf.Atan2(x, z) * Mathf.Rad2Deg;
		if (ratioedAngle < 0) {
			ratioedAngle+=360;
		}
		return ratioedAngle;
	}
	
	/// <summary>
	/// Returns false if coverFrom can already see this cell. Otherwise it finds the lean cell
	/// facing coverFrom and casts a view from here through that cell, using takingCover's view
	/// angle and range. It returns true only when that view includes coverFrom's cell, and false
	/// when there is no lean cell.
	/// </summary>
	public bool hasFullCoverFromCharacter(Character takingCover, Character coverFrom) {
		if (coverFrom.canSeeTargetCell(this)) {
			return false;
		} else {
			float directionOfView = this.angleToFaceCell(coverFrom.MyGridCell);
			GridCell leaningCell = cellLeaningIntoForCover(directionOfView);
			
			if (leaningCell != null) {
				directionOfView = leaningCell.angleToFaceCell(coverFrom.MyGridCell);
				List<GridCell> visibleCells = FieldOfViewHelper.visibleCells(this, leaningCell, takingCover.angleOfView, directionOfView, takingCover.maxVisionDistance);
				if (visibleCells.Contains(coverFrom.MyGridCell)) {
					return true;
				} else {
					return false;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Each axis is checked on its own, and only when the shooter is two or more cells away along
	/// it. For example, a shooter at (x+3, z-2) tests the right cell and then the down cell, and
	/// either one being half or full cover gives true. A shooter one cell away on an axis skips
	/// that axis.
	/// </summary>
	public bool checkHasFudgedHalfCover (GridCell shooterCell) {
		int xDiff = shooterCell.xCoordinate-xCoordinate;
		int zDiff = shooterCell.zCoordinate-zCoordinate;
		
		if (xDiff >= 2) {
			GridCell right = rightCell();
			if (right != null) {
				if (right.isHalfCover || right.isFullCover) {
					return true;
				}
			}
		} else if (xDiff <= -2) {
			GridCell left = leftCell();
			if (left != null) {
				if (left.isHalfCover || left.isFullCover) {
					return true;
				}
			}
		}
		
		if (zDiff >= 2) {
			GridCell up = upCell();
			if (up != null) {
				if (up.isHalfCover || up.isFullCover) {
					return true;
				}
			}
		} else if (zDiff <= -2) {
			GridCell down = downCell();
			if (down != null) {
				if (down.isHalfCover || down.isFullCover) {
					return true;
				}
			}
		}
		
		
		return false;
	}
	
	public bool hasHalfCoverFromCell (GridCell otherCell) {
		//This is to compensate for line of sight checking from the center of the other cell,
		//which forces the shooter to look across two cells why is in front.
		
		if (checkHasFudgedHalfCover(otherCell)) {
			return true;
		}
		
		return LineHelper.shotThroughCover(otherCell, this);
	}
	
	/// <summary>
	/// A cell is flanked when the shot to it is not blocked and the target has no half cover from
	/// this cell.
	/// </summary>
	public bool flanksCell (GridCell otherCell) {
		if (LineHelper.shotBlocked(this, otherCell)) {
			return false;
		}
		
		return !otherCell.hasHalfCoverFromCell(this);
	}
	
	/// <summary>
	/// Counts active applySuppression calls minus unapplySuppression calls, rather than distinct
	/// sources.
	/// </summary>
	public bool isSuppressed {
		get {
			return numSuppressing > 0;
		}
	}
	/// <summary>
	/// Records the source and bumps the counter. Any enemy occupant without half cover from the
	/// source is asked to choose a move out of suppression, while covered enemies stay put. Player
	/// occupants are not affected here.
	/// </summary>
	public void applySuppression(GridCell source) {
		if (suppressedFrom == null) {
			suppressedFrom = new List<Vector2>();
		}
		suppressedFrom.Add (new Vector2(source.xCoordinate, source.zCoordinate));
		foreach (Character character in occupants) {
			EnemyCharacter me = character as EnemyCharacter;
			// This method usually gets called by a PC moving around -- this bit has the NPC reacting.
			if (me != null) {
				if (!hasHalfCoverFromCell(source)) {
					me.chooseAItoMoveOutOfSuppression();
				}
			}
		}
		++numSuppressing;
	}
	/// <summary>
	/// Removes only the first matching entry. The break right after the removal ends the loop
	/// before the list is enumerated again. The counter is decremented even when no matching source
	/// was found.
	/// </summary>
	public void unapplySuppression(GridCell source) {
		if (suppressedFrom != null) {
			foreach (Vector2 vec2 in suppressedFrom) {
				if (vec2.x == source.xCoordinate && vec2.y == source.zCoordinate) {
					suppressedFrom.Remove(vec2);
					break;
				}
			}
		}
		--numSuppressing;
	}
	
	/// <summary>
	/// True if at least one recorded suppressor has this cell in half cover, judged by the same
	/// fudged and line-based test used for shots.
	/// </summary>
	public bool isSuppressedThroughCover() {
		if (suppressedFrom == null) {
			return false;
		}
		foreach (Vector2 vec2 in suppressedFrom) {
			// Coordinates come back from the float vector by rounding, so the original integer
			// cell is recovered.
			GridCell suppressor = GridManager.gridManager.getCell(Mathf.RoundToInt(vec2.x), Mathf.RoundToInt(vec2.y));
			if (hasHalfCoverFromCell(suppressor)) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Only applies during bomb defusal and only to cells with half-cover height. It returns true
	/// when this cell belongs to a bomb that is still hidden.
	/// </summary>
	public bool isHiddenBombCell() {
		if (GameManager.m.doingBombDefusal() && isHalfCover) {
			foreach (Bomb b in GameManager.m.bombs) {
				if (b.isHidden) {
					foreach (GridCell cell in b.myGridCells) {
						if (cell == this) {
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
}
