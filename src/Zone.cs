using UnityEngine;

// An area of the grid made of one or more rectangles of cells, each given by its bottom left and upper right cell
// coordinates. The base of Room; also used on its own for the whole level and for the enemies' areas of operations.
public class Zone : MonoBehaviour
{
	public Vector2[] bottomLeftCellVec;
	public Vector2[] upperRightCellVec;
	
	[System.NonSerialized]
	public GridCell[] bottomLeftCell;
	[System.NonSerialized]
	public GridCell[] upperRightCell;
	[System.NonSerialized]
	public int gridWidth;
	[System.NonSerialized]
	public int gridHeight;
	[System.NonSerialized]
	public Vector3 centerPosition;
	
	public GridManager.Grid MyGrid
	{
		get
		{
			return GridManager.gridManager.grids[0];
		}
	}
	
	//a Room works these out in its own Start
	void Start()
	{
		this.bottomLeftCell = new GridCell[this.bottomLeftCellVec.Length];
		this.upperRightCell = new GridCell[this.upperRightCellVec.Length];
		int bottomLeftXCoord = 10000, bottomLeftZCoord = 10000, upperRightXCoord = 0, upperRightZCoord = 0;
		for (int i = 0; i < this.bottomLeftCellVec.Length; i++)
		{
			this.bottomLeftCell[i] = getBottomLeft(i);
			this.upperRightCell[i] = getUpperRight(i);
			if (bottomLeftCell[i].xCoordinate < bottomLeftXCoord) bottomLeftXCoord = bottomLeftCell[i].xCoordinate;
			if (bottomLeftCell[i].zCoordinate < bottomLeftZCoord) bottomLeftZCoord = bottomLeftCell[i].zCoordinate;
			if (upperRightCell[i].xCoordinate > upperRightXCoord) upperRightXCoord = upperRightCell[i].xCoordinate;
			if (upperRightCell[i].zCoordinate > upperRightZCoord) upperRightZCoord = upperRightCell[i].zCoordinate;
		}
		gridWidth = upperRightXCoord - bottomLeftXCoord;
		gridHeight = upperRightZCoord - bottomLeftZCoord;
		
		centerPosition = MyGrid[bottomLeftXCoord, bottomLeftZCoord].position + MyGrid[upperRightXCoord, upperRightZCoord].position;
		centerPosition *= 0.5f;
	}
	
	public GridCell getBottomLeft(int rect)
	{
		return MyGrid[(int)bottomLeftCellVec[rect].x, (int)bottomLeftCellVec[rect].y];
	}
	
	public GridCell getUpperRight(int rect)
	{
		return MyGrid[(int)upperRightCellVec[rect].x, (int)upperRightCellVec[rect].y];
	}
	
	public bool IsCellWithinZone(GridCell cell)
	{
		for (int i = 0; i < bottomLeftCellVec.Length; i++)
		{
			if (cell.xCoordinate >= (int)bottomLeftCellVec[i].x && cell.xCoordinate <= (int)upperRightCellVec[i].x &&
				cell.zCoordinate >= (int)bottomLeftCellVec[i].y && cell.zCoordinate <= (int)upperRightCellVec[i].y)
			{
				return true;
			}
		}
		return false;
	}
}
