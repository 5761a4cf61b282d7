using UnityEngine;
using System.Collections.Generic;

public class Room : Zone {
	[System.NonSerialized]
	public int roomId;
	[System.NonSerialized]
	public float cameraHeight;
	[System.NonSerialized]
	public bool rotate90Degs;

	[System.NonSerialized]
	public GridCell[] doors;
	//on the editor, the rooms use this to conveniently find the doors. Coordinates (this variable is replaced by regular "doors" in-game).
	public Vector2[] doorVecs;

	//editor-only. The tactical positions that are in this room. Use this in-game.
	public TacticalPosition[] tacticalPositions;

	public Transform roomIntelIconLocation;

	//used to highlight patrol actions in action sidebar
	public float roomOverheadHeight = 2f;
	public Renderer[] roomOverheads;
	public Renderer roomOverheadPrefab;

	//points the camera can zoom in on
	public Transform[] roomCams;

	bool overheadGlowEnabled = false;
	Color colorFrom, colorTo;

	public float firstCameraRotation;
	public RoomOverheadOffset[] roomOverheadOffsets;
	public static Room[] allRooms;

	void Start () {
		// First determine our ID
		if (allRooms == null) allRooms = FindObjectsOfType(typeof(Room)) as Room[];
		for(int i = 0; i < allRooms.Length; i++) {
			if (allRooms[i] == this) {
				roomId = i;
				break;
			}
		}

		// Find the actual squares.
		this.bottomLeftCell = new GridCell[this.bottomLeftCellVec.Length];
		this.upperRightCell = new GridCell[this.upperRightCellVec.Length];
		for (int i = 0; i < this.bottomLeftCellVec.Length; i++) {
			this.bottomLeftCell[i] = this.MyGrid[(int)this.bottomLeftCellVec[i].x, (int)this.bottomLeftCellVec[i].y];
			this.upperRightCell[i] = this.MyGrid[(int)this.upperRightCellVec[i].x, (int)this.upperRightCellVec[i].y];
		}
		
		doors = new GridCell[doorVecs.Length];
		for (int i = 0; i < this.doorVecs.Length; i++) {
			doors[i] = MyGrid[(int)doorVecs[i].x, (int)doorVecs[i].y];
		}

		//----Calculate grid width and height, and set up the overhead and camera zoom-----
		int bottomLeftXCoord=10000, bottomLeftZCoord=10000, upperRightXCoord=0, upperRightZCoord=0;
		for (int i = 0; i < bottomLeftCell.Length; i++) {
			if (getBottomLeft(i).xCoordinate < bottomLeftXCoord) bottomLeftXCoord = bottomLeftCell[i].xCoordinate;
			if (bottomLeftCell[i].zCoordinate < bottomLeftZCoord) bottomLeftZCoord = bottomLeftCell[i].zCoordinate;
			if (upperRightCell[i].xCoordinate > upperRightXCoord) upperRightXCoord = upperRightCell[i].xCoordinate;
			if (upperRightCell[i].zCoordinate > upperRightZCoord) upperRightZCoord = upperRightCell[i].zCoordinate;
		}
		// Width and height are coordinate differences, so a room one cell wide has gridWidth 0.
		gridWidth = upperRightXCoord - bottomLeftXCoord;
		gridHeight = upperRightZCoord - bottomLeftZCoord;

		// Rotate when the room is taller (in z) than it is wide (in x).
		rotate90Degs = gridHeight > gridWidth;

		//The center of our room is the midpoint of the corners.
		centerPosition = GridManager.gridManager.grids[0][bottomLeftXCoord, bottomLeftZCoord].position + GridManager.gridManager.grids[0][upperRightXCoord, upperRightZCoord].position;
		centerPosition *= 0.5f;
		//assume a 0.4 increase for each increase of 1 to (max-10)
		int max = Mathf.Max(gridHeight, gridWidth) - 10;
		// e.g. a largest side of 20 gives 38.5 + 0.4*10 = 42.5. Sides of 5 or less clamp to 36.5,
		// and sides of 102 or more clamp to 75.
		cameraHeight = 38.5f + 0.4f*max;
		cameraHeight = Mathf.Clamp(cameraHeight, 36.5f, 75f);

		roomOverheads = new Renderer[bottomLeftCell.Length];
		// If the count doesn't match the number of rectangles, all offsets are replaced with zero
		// offsets and any editor values are dropped.
		if (roomOverheadOffsets.Length != bottomLeftCell.Length) {
			roomOverheadOffsets = new RoomOverheadOffset[bottomLeftCell.Length];
			for (int i = 0; i < roomOverheadOffsets.Length; i++) roomOverheadOffsets[i] = new RoomOverheadOffset();
		}

		for (int i = 0; i < bottomLeftCell.Length; i++) {
			Vector3 overheadPos = (bottomLeftCell[i].position + upperRightCell[i].position);
			// After the halving below, the centre moves by (xMax - xMin)/2 while the scale grows
			// by xMin + xMax. e.g. xMin 1 and xMax 3 move the centre +1 and widen by 4, so the
			// left edge grows by 1 and the right edge by 3.
			overheadPos.x += -roomOverheadOffsets[i].xMin + roomOverheadOffsets[i].xMax;
			overheadPos.z += -roomOverheadOffsets[i].zMin + roomOverheadOffsets[i].zMax; //add the offsets
			overheadPos *= 0.5f;
			// y is set after the halving so the height isn't halved.
			overheadPos.y = roomOverheadHeight;
			roomOverheads[i] = Instantiate(roomOverheadPrefab, overheadPos, Quaternion.identity) as Renderer;
			// The +1 makes the overhead cover the end cells as well as the span between their
			// centres.
			roomOverheads[i].transform.localScale = new Vector3(upperRightCell[i].position.x-bottomLeftCell[i].position.x+1
			                                                    + roomOverheadOffsets[i].TotalX, 0, upperRightCell[i].position.z-bottomLeftCell[i].position.z+1
				                                                + roomOverheadOffsets[i].TotalZ);
			roomOverheads[i].transform.parent = transform;
			roomOverheads[i].name = "RoomOverhead," + roomId;
			roomOverheads[i].gameObject.SetActive(false);
			// colorFrom ends up as the last overhead's tint. With no rectangles it stays the
			// default Color, which has alpha 0.
			colorFrom = roomOverheads[i].material.GetColor("_TintColor");
		}
		// The glow fades between this invisible copy of the tint and the tint itself.
		colorTo = colorFrom;
		colorTo.a = 0f;
	}

	void Update () {
		if (overheadGlowEnabled) {
			foreach (Renderer roomOverhead in roomOverheads) {
				// PingPong over 1 second times .5 keeps t in 0..0.5, so the glow reaches at most
				// halfway to full tint. It uses real time, so it runs regardless of the time
				// scale.
				roomOverhead.material.SetColor("_TintColor"
				                               , Color.Lerp(colorTo, colorFrom, Mathf.PingPong(Time.realtimeSinceStartup, 1f)*.5f));
			}
		}
	}

	public void ToggleOverheadGlow(bool enable) {
		overheadGlowEnabled = enable;
		foreach (Renderer roomOverhead in roomOverheads) {
			// Reset to transparent so an enabled glow starts from invisible.
			roomOverhead.material.SetColor("_TintColor", new Color(colorTo.r, colorTo.g, colorTo.b, 0f));
			roomOverhead.enabled = enable;
			roomOverhead.gameObject.SetActive(enable);
		}
	}

	[System.Serializable]
	public class RoomOverheadOffset {
		public int xMin, zMin, xMax, zMax;
		public RoomOverheadOffset() {}
		public int TotalX { get { return xMin+xMax; } }
		public int TotalZ { get { return zMin+zMax; } }
	}
	
	public void FindDoors() {
		List<Vector2> doorList = new List<Vector2>();
		GridManager.Grid grid = ((GridManager)FindObjectOfType(typeof(GridManager))).grids[0];
		for (int c = 0; c < bottomLeftCellVec.Length; c++) {
			// Find where x and z start and end.
			int cxmin = getBottomLeft(c).xCoordinate;
			int cxmax = getUpperRight(c).xCoordinate;
			int czmin = getBottomLeft(c).zCoordinate;
			int czmax = getUpperRight(c).zCoordinate;
			
			for (int ax = cxmin; ax <= cxmax; ax++) {
				for (int az = czmin; az <= czmax; az++) {
					// Rectangles can overlap, so the same door cell can be reached twice.
					if (grid[ax, az].isDoor && !IsDoorAlreadyInList(doorList, new Vector2(ax, az))) {
						doorList.Add(new Vector2(ax, az));
					}
				}
			}
		}
		doorVecs = doorList.ToArray();
	}
	
	//only to be used on the editor. Use the tacticalPositions field instead in-game.
	public void FindTacticalPositions() {
		List<TacticalPosition> tacticalPositionList = new List<TacticalPosition>();
		GridManager gm = (GridManager)FindObjectOfType(typeof(GridManager));
		TacticalPosition[] tacPositions = FindObjectsOfType(typeof(TacticalPosition)) as TacticalPosition[];
		foreach (TacticalPosition tp in tacPositions) {
			GridCell cell = gm.closestCell(tp.transform.position);
			if (cell.MyRoom() == this) {
				tacticalPositionList.Add(tp);
			}
		}
		tacticalPositions = tacticalPositionList.ToArray();
	}
	
	private bool IsDoorAlreadyInList(List<Vector2> list, Vector2 vec) {
		foreach (Vector2 other in list) {
			if (other.x == vec.x && other.y == vec.y) {
				return true;
			}
		}
		return false;
	}

	//gets the characters (in the form of occupant lists) in this room
	public List<Character> getAllOccupants() {
		List<Character> occupants = new List<Character>();
		GridManager.Grid grid = GridManager.gridManager.grids[0];
		for (int c = 0; c < bottomLeftCellVec.Length; c++) {
			// Find where x and z start and end.
			int cxmin = getBottomLeft(c).xCoordinate;
			int cxmax = getUpperRight(c).xCoordinate;
			int czmin = getBottomLeft(c).zCoordinate;
			int czmax = getUpperRight(c).zCoordinate;
			
			for (int ax = cxmin; ax <= cxmax; ax++)  
				for (int az = czmin; az <= czmax; az++)
					occupants.AddRange(grid[ax, az].occupants);
			
		}
		return occupants;
	}

	public void seeAllCells() {
		GridManager.Grid grid = GridManager.gridManager.grids[0];
		for (int c = 0; c < bottomLeftCellVec.Length; c++) {
			// Find where x and z start and end.
			int cxmin = getBottomLeft(c).xCoordinate;
			int cxmax = getUpperRight(c).xCoordinate;
			int czmin = getBottomLeft(c).zCoordinate;
			int czmax = getUpperRight(c).zCoordinate;
			
			for (int ax = cxmin; ax <= cxmax; ax++)  
				for (int az = czmin; az <= czmax; az++)
					grid[ax, az].seen();
		}
	}
	
	/// <summary>
	/// Only passable cells are returned.
	/// </summary>
	public List<GridCell> allCellsInRoom() {
		List<GridCell> cells = new List<GridCell>();
		GridManager.Grid grid = GridManager.gridManager.grids[0];
		for (int c = 0; c < bottomLeftCellVec.Length; c++) {
			// Find where x and z start and end.
			int cxmin = getBottomLeft(c).xCoordinate;
			int cxmax = getUpperRight(c).xCoordinate;
			int czmin = getBottomLeft(c).zCoordinate;
			int czmax = getUpperRight(c).zCoordinate;
			
			for (int ax = cxmin; ax <= cxmax; ax++)  
				for (int az = czmin; az <= czmax; az++) {
					GridCell cell = grid[ax, az];
					if (cell.isPassable()) cells.Add(cell);
				}
		}
		return cells;
	}

	public List<CharacterPlacement> placesWithCoverFromPlayers() {
		List<CharacterPlacement> charPlacements = new List<CharacterPlacement>();
		GridManager.Grid grid = GridManager.gridManager.grids[0];
		for (int c = 0; c < bottomLeftCellVec.Length; c++) {
			// Find where x and z start and end.
			int cxmin = getBottomLeft(c).xCoordinate;
			int cxmax = getUpperRight(c).xCoordinate;
			int czmin = getBottomLeft(c).zCoordinate;
			int czmax = getUpperRight(c).zCoordinate;
			
			for (int ax = cxmin; ax <= cxmax; ax++)  
				for (int az = czmin; az <= czmax; az++) {
					GridCell cell = grid[ax,az];
					if (!cell.isPassable()) continue;
					// If the first living player in this room gives a leaning cell, that player
					// alone decides this cell. In the half-cover case, the loop only stops once a
					// placement is added.
					foreach (PlayerCharacter pc in GameManager.m.playerCharacters) { //we make sure any player is a danger
						if (pc.isDead()) continue;
						GridCell playerCell = pc.MyGridCell;
						// Players outside this room are not a threat here.
						if (playerCell.MyRoom() != this) continue;
						float angleToFace = cell.angleToFaceCell(playerCell);
						GridCell leanCell = cell.cellLeaningIntoForCover(angleToFace); //preferably, the NPC is crouching and not blocked by something like a coffee bar
						if (leanCell != null) {
							if (!LineHelper.shotBlocked(leanCell, pc.MyGridCell)) {
								charPlacements.Add(new CharacterPlacement(cell, angleToFace));
							}
							break;
						} else {
							//can only have half cover?
							if (!LineHelper.shotBlocked(cell, pc.MyGridCell) && cell.hasHalfCoverFromCell(playerCell)) {
								charPlacements.Add(new CharacterPlacement(cell, angleToFace));
								break;
							}
						}
					}
				}
		}
		return charPlacements;
	}

	public void unseeAllCells() {
		GridManager.Grid grid = GridManager.gridManager.grids[0];
		for (int c = 0; c < bottomLeftCellVec.Length; c++) {
			// Find where x and z start and end.
			int cxmin = getBottomLeft(c).xCoordinate;
			int cxmax = getUpperRight(c).xCoordinate;
			int czmin = getBottomLeft(c).zCoordinate;
			int czmax = getUpperRight(c).zCoordinate;
			
			for (int ax = cxmin; ax <= cxmax; ax++)  
				for (int az = czmin; az <= czmax; az++)
					grid[ax, az].unseen();
		}
	}

	//see whether all the characters in this room are inactive
	//this SHOULD be false if a heavy is present
	public bool isClear() {
		List<Character> occupants = getAllOccupants();
		foreach (Character temp in occupants) {
			if (temp.isDead()) continue;
			// Dead characters are skipped, and only enemies make the room not clear.
			if (temp.isEnemy()) {
				return false;
			}
		}
		return true;
	}

}
