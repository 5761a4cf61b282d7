/*
 * Builds the level's cell grids and answers lookups into them. InitializeGrids builds a grid by
 * raycasting down at each cell position, and GenerateGridFromTexture2D builds one where each pixel
 * colour picks a cell type. Both fill a flat cells array and spawn objects only for impassable
 * cells. Later queries such as getCell, closestCell, RaiseDoors and ToggleRenderers all work on
 * grids[0]. They also rely on Awake having published the instance through the static gridManager
 * field.
 */
using UnityEngine;
using System;

public class GridManager : MonoBehaviour 
{	
	[System.Serializable]
	public class Grid
	{
		public string name = "Default Grid"; public float cellSize = 1f; 
		
		public int cellsWide  = 10, cellsLong  = 10; public Vector3 firstCellPosition =  new Vector3(0,-0.5f,0);
		public float heightLevel; public GridCell[] cells;
		
		/// <summary>
		/// Cells are stored row-major with z as the row, so in a 10-wide grid (3,2) sits at index
		/// 2*10+3 = 23. Indices are not checked against cellsWide or cellsLong here.
		/// </summary>
		public GridCell this[int xIndex, int zIndex] 
		{ 
			get{
				return cells[zIndex * cellsWide + xIndex];
			}
			set{
				cells[zIndex * cellsWide + xIndex] = value; 
			}
		}
		
		public GridCell GetCellInverted(int xIndex, int zIndex) 
		{ 
			return cells[zIndex * cellsWide + xIndex];
		}
		
		/// <summary>
		/// The copy is shallow. The size and position settings are duplicated, but the new grid
		/// refers to the same cells array, so a cell change made through either grid shows in both.
		/// </summary>
		public Grid Copy()
		{
			Grid newGrid = new Grid();
			
			newGrid.name = this.name;
			
			newGrid.cellSize = this.cellSize;
			
			newGrid.cellsLong = this.cellsLong;

			newGrid.cellsWide = this.cellsWide;
			
			newGrid.firstCellPosition = this.firstCellPosition;
			
			newGrid.heightLevel = this.heightLevel;
			
			newGrid.cells = this.cells;
			
			return newGrid;
		}
	}
	
	public static GridManager gridManager;
	
	private void Awake()
	{
		gridManager = this;
	}

	private void Update()
	{

	}
	
	public GridCellWorld cellPrefab;
	
	public GridCellWorld halfCellPrefab;
	
	public GridCellWorld impassableCellPrefab;
	
	public GridCellWorld blackCellPrefab;
	
	public GridCellWorld doorCellPrefab;
	
	public GridCellWorld penetrableCellPrefab;
	
	public GridCellWorld openDoorCellPrefab;
	
	public FogOfWar fogOfWar;
	
	public Grid[] grids;
	
	/// <summary>
	/// Builds each configured grid by probing the scene. Each cell position is raycast from above,
	/// and the hit height decides passability. With allPassable true, every cell becomes passable
	/// at height 0 whatever the probe found. Cells built here never get gridCellWorld set.
	/// </summary>
	public void InitializeGrids(bool allPassable)
	{
		int i = 0;
		
		foreach(Grid g in grids)
		{	
			g.cells = new GridCell[g.cellsWide * g.cellsLong];
			
			g.heightLevel =  g.firstCellPosition.y;
			
			ScDebug.Log(g.cellsLong+ " LONG!!");
			
			GameObject grid = new GameObject(g.name);
			
			grid.transform.parent = transform;
			
			for (int x = 0; x < g.cellsWide; x++)
			{
				for (int z = 0; z < g.cellsLong; z++)
				{
					
					float hitHeight = CastFromHeight(50,new Vector3(g.firstCellPosition.x+x*g.cellSize,g.heightLevel,g.firstCellPosition.z+z*g.cellSize));

					bool passable = true;
					
					// A miss makes the cell blocked, with its object raised to height 3. A hit
					// within 0.1 of y=0 counts as floor, and any other hit becomes a height-1
					// obstacle.
					if(hitHeight == -1)
					{	
						passable = false;
						hitHeight = 3;
					}
					else
					{
						if(hitHeight > -0.1f && hitHeight < 0.1f)
						{
							passable = true;
							
							hitHeight = 0;
						}
						else
						{	passable = false;
							
							hitHeight = 1;	
						}
					}	
					
					if(allPassable)
					{
						passable = true;
						
						hitHeight = 0;
					}
					
					if(!passable)
					{
						// The object starts at hitHeight-1 and is later translated up by the same
						// height. A height-1 cell therefore starts at y 0 and ends at y 1.
						GridCellWorld spawnedGridCell = Instantiate(passable?cellPrefab:impassableCellPrefab, new Vector3(g.firstCellPosition.x+x*g.cellSize,hitHeight-1, g.firstCellPosition.z+z*g.cellSize), Quaternion.identity) as GridCellWorld;
						
						g[x,z] = new GridCell();
						
						spawnedGridCell.transform.localScale = Vector3.one*g.cellSize;
						
						spawnedGridCell.transform.parent = grid.transform;
						
						spawnedGridCell.name = g.name + " ("+ x + "," + z+ ")";
						
						g[x,z].xCoordinate = x;
						
						g[x,z].zCoordinate = z;
						
						g[x,z].passable = passable;
						
						g[x,z].height = hitHeight;
						
						spawnedGridCell.transform.localScale = new Vector3(1,2,1);
						
						spawnedGridCell.transform.Translate(Vector3.up*g[x,z].height);
						
						spawnedGridCell.gameObject.layer = LayerMasks.impassableGridLayer;
					}
					else
					{
						g[x,z] = new GridCell();
						
						g[x,z].xCoordinate = x;
						
						g[x,z].zCoordinate = z;
						
						g[x,z].passable = true;
					}
				}
			}
			
			ScDebug.Log("Created " + g.cellsWide + "x"+g.cellsLong + " grid named " + g.name);
			
			i++;
		}
	
	}
	
	/// <summary>
	/// Replaces all grids with one grid decoded from the texture, one cell per pixel, using the
	/// default origin and cell size 1. The logged passable percentage counts only white pixels. The
	/// method ends by resetting sound absorption on every cell, which needs the loop to have filled
	/// every slot.
	/// </summary>
	public void GenerateGridFromTexture2D(Texture2D tex)
	{
		Color[] cols = tex.GetPixels(0);
		
		int counter = 0;
		
		foreach(Color c in cols) { if(c== Color.white) counter++; }
		
		ScDebug.Log("percentage of cells that are passable: " + (float)counter*100/cols.Length + "%");
		
		Grid g = new Grid();
		
		g.cellsWide = tex.width;
		
		g.cellsLong = tex.height;
		
		g.cells = new GridCell[g.cellsWide * g.cellsLong];
		
		g.heightLevel =  0.5f;
		
		
		GameObject grid = new GameObject(tex.name);
		
		grid.transform.parent = transform;
		
		for(int i=0; i<cols.Length; i++)
		{
			// The cell types are: 0 floor (the only passable type), 1 block at height 1, 2 and 5
			// blocks at 1.5, 3 door, 4 block at 0.5, and 6 open door.
			int type = ColorToCellType(cols[i]);
			
			float hitHeight = 0;
			bool passable = true;
			bool canSeeThrough = false;
			bool isOpenDoor = false;
			bool isDoorCell = false;
			
			GridCellWorld prefab = null;
			
			int x = 0, z = 0;
			
			// Pixel i maps to x = i mod width and z = i div width. For example, width 8 and i 19
			// give (3,2).
			XZFromI(g.cellsWide,g.cellsLong,i,ref x,ref z);
			
			if(type == 0)
			{
				hitHeight = 0;
				passable = true;
				prefab = cellPrefab;
				canSeeThrough = true;
			}
			else if(type == 1)
			{
				hitHeight = 1;
				passable = false;
				prefab = halfCellPrefab;
				canSeeThrough = true;
			}
			else if(type == 2)
			{
				hitHeight = 1.5f;
				passable = false;
				prefab = impassableCellPrefab;
				
				canSeeThrough = false;
			}
			else if(type == 3)
			{
				hitHeight = 1.5f;
				passable = false;
				prefab = doorCellPrefab;
				canSeeThrough = false;
				isDoorCell = true;
			}
			else if(type == 4)
			{
				hitHeight = 0.5f;
				passable = false;
				prefab = penetrableCellPrefab;
				canSeeThrough = true;
			}
			else if(type == 5)
			{
				hitHeight = 1.5f;
				passable = false;
				if(blackCellPrefab != null)
				{
					prefab = blackCellPrefab;
				}
				else
				{
					prefab = impassableCellPrefab;
				}
				canSeeThrough = false;
			}
			else if(type == 6)
			{
				hitHeight = 1.5f;
				passable = false;
				prefab = openDoorCellPrefab;
				isOpenDoor = true;
				isDoorCell = true;
				
				canSeeThrough = false;
			}
			
			if(!passable)
			{
				GridCellWorld spawnedGridCell = Instantiate(prefab, new Vector3(g.firstCellPosition.x+x*g.cellSize,hitHeight-1, g.firstCellPosition.z+z*g.cellSize), Quaternion.identity) as GridCellWorld;
						
				g[x,z] = new GridCell();

				g[x,z].gridCellWorld = spawnedGridCell;
				
				// Open doors keep their object but lose its collider.
				if(isDoorCell && isOpenDoor) spawnedGridCell.GetComponent<Collider>().enabled = false;
				
				spawnedGridCell.transform.localScale = Vector3.one*g.cellSize;
						
				spawnedGridCell.transform.parent = grid.transform;
						
				spawnedGridCell.name = grid.name + " ("+ x + "," + z+ ")";
				
				g[x,z].xCoordinate = x;
						
				g[x,z].zCoordinate = z;
				
				g[x,z].height = hitHeight;
						
				g[x,z].passable = passable;
				
				g[x,z].isDoor = isDoorCell;
				

				if(isOpenDoor) g[x,z].myDoorState =  GridCell.doorState.Open;
						
				// Full-height cells are stretched to a y scale of 4. Type 3 doors go on the
				// passable layer, while every other 1.5-height cell goes on the impassable layer.
				if(hitHeight == 1.5f)
				{
					
					spawnedGridCell.transform.localScale = new Vector3(1,4,1);
					
					if(type != 3)
					{
						spawnedGridCell.gameObject.layer = LayerMasks.impassableGridLayer;
					}
					else
					{
						spawnedGridCell.gameObject.layer = LayerMasks.passableGridLayer;
					}
				}
				else if(hitHeight == 1)
				{
					spawnedGridCell.gameObject.layer = LayerMasks.impassableGridLayer;
				}
				else if(hitHeight == 0.5f)
				{
					spawnedGridCell.gameObject.layer = LayerMasks.impassableGridLayer;
				}
			}
			
			else
			{
				g[x,z] = new GridCell();
				
				g[x,z].xCoordinate = x;
						
				g[x,z].zCoordinate = z;
						
				g[x,z].passable = true;
				
				g[x,z].height = hitHeight;
			}
		}
		
		//visual floor plane
		
		GridCellWorld floorPlane = Instantiate(cellPrefab, Vector3.zero,Quaternion.identity) as GridCellWorld;
		
		// The floor is centred on the grid: a 10x10 texture puts it at origin + (5,0,5). Its scale
		// of cellsWide+1 by cellsLong+1 makes it one unit larger than the grid each way.
		floorPlane.transform.position = g.firstCellPosition
										+ new Vector3(g.cellsWide*0.5f,0,g.cellsLong*0.5f);
							
		floorPlane.transform.parent = grid.transform;
						
		floorPlane.name = grid.name + " Floor";
						
		
		floorPlane.transform.localScale = new Vector3(g.cellsWide+1,1,g.cellsLong+1);
		
		grids = new Grid[1]; grids[0] = g;
		
		setUpDefaultSoundAbsorption();
	}
	
	/// <summary>
	/// Subtracts width repeatedly: each full row raises z by one, and the remainder becomes x. z is
	/// added to, so callers pass it in as 0.
	/// </summary>
	private void XZFromI(int width, int height, int i, ref int x, ref int z)
	{
		while(i >= width)
		{
			i -= width; z += 1; 
		}
		
		x = i;
	}
	
	/// <summary>
	/// Compares the colour against fixed colours: (1,1,0) gives 3 and (1,0,1) gives 6. Any colour
	/// that matches none of them becomes type 0, passable floor.
	/// </summary>
	private int ColorToCellType(Color c)
	{
		if(c == Color.white) return 0;
		if(c == Color.green) return 1;
		if(c == Color.red) return 2;
		if(c == Color.black) return 5;
		if(c == Color.blue) return 4;

		
		if(c == new Color(1,1,0)) return 3;
		
		if(c == new Color(1,0,1)) return 6;
	
		
		return 0;
	}
	
	/// <summary>
	/// Casts straight down from the given height for height+1 units, ignoring cellPosition.y. With
	/// height 50, the ray covers y 50 down to y -1. Returns the hit's y, or -1 when nothing in the
	/// passable-grid mask is hit.
	/// </summary>
	public float CastFromHeight(float height, Vector3 cellPosition)
	{
		RaycastHit vHit;
		
		Vector3 origin = new Vector3(cellPosition.x, height, cellPosition.z);
		
		if(Physics.Raycast(origin,Vector3.down,out vHit,height+1,LayerMasks.onlyPassableGrid))
		{
			return vHit.point.y;
		}
		else
		{
			return -1;
		}
	}
	
	/// <summary>
	/// The first renderer found decides the new state, and every object is set to the opposite of
	/// it, so a mixed set ends up all on or all off. Cells without gridCellWorld, such as every
	/// cell from InitializeGrids, are skipped.
	/// </summary>
	public void ToggleRenderers()
	{
		bool foundBool = false, onOrOff = false;
		
		for(int i=0; i<grids[0].cells.Length;i++)
		{
			if(grids[0].cells[i] != null)
			{ 
				
				if(grids[0].cells[i].gridCellWorld != null)
				{
					if(!foundBool)
					{
						foundBool = true;
						 onOrOff = grids[0].cells[i].gridCellWorld.GetComponent<Renderer>().enabled;
						
					}
					
					grids[0].cells[i].gridCellWorld.GetComponent<Renderer>().enabled = !onOrOff;
				}
			}
			else 
			{
				ScDebug.Log(i);
			}
		}
		
		ScDebug.Log(grids[0].cells.Length);
	}
	
	/// <summary>
	/// Rounds vec.x and vec.y to indices, with vec.y used as z. Unlike the int overload, this does
	/// no range check.
	/// </summary>
	public GridCell getCell(Vector2 vec)
	{
		int x = Mathf.RoundToInt(vec.x);
		
		int z = Mathf.RoundToInt(vec.y);
		
		return (grids[0][x,z]);
	}
	
	public GridCell getCell(int x, int z)
	{	
		if(x >= 0 && z>=0 && x < grids[0].cellsWide && z < grids[0].cellsLong) 
		{
			return (grids[0][x,z]);
		}
		else
		{
			return null;
		}
	}

	public void setUpDefaultSoundAbsorption()
	{
		Grid grid = grids[0];
		
		for (int x = 0; x < grid.cellsWide; x++)
		{
			for (int z = 0; z < grid.cellsLong; z++)
			{
				grid[x,z].setDefaultSoundAbsorption();
			}
		}
	}
	
	/// <summary>
	/// Brings door passability in line with door state. Open or Broken doors become passable on the
	/// passable layer, and any other state blocks. Door cells need gridCellWorld, which only the
	/// texture builder sets.
	/// </summary>
	public void RaiseDoors()
	{
		for (int x = 0; x < grids[0].cellsWide; x++)
		{
			for (int z = 0; z < grids[0].cellsLong; z++)
			{	
				if(grids[0][x,z].isDoor)
				{
					if(grids[0][x,z].myDoorState == GridCell.doorState.Open
						|| grids[0][x,z].myDoorState == GridCell.doorState.Broken)
					{	
						(grids[0][x,z].gridCellWorld).gameObject.layer = LayerMasks.passableGridLayer;
					
						grids[0][x,z].passable = true;
					}
					else
					{	
						(grids[0][x,z].gridCellWorld).gameObject.layer = LayerMasks.impassableGridLayer;
					
						grids[0][x,z].passable = false;
					}
				}
			}
		}
	}
	
	public GridCell closestCell(Vector3 location)
	{
		// Subtracts the origin, divides by cellSize and rounds, ignoring height. With origin
		// (0,-0.5,0) and size 1, (3.4,2,6.6) gives cell (3,7). Positions outside the grid give
		// null.
		location -= grids[0].firstCellPosition;
		
		int x = Mathf.RoundToInt(location.x/grids[0].cellSize), y = Mathf.RoundToInt(location.z/grids[0].cellSize);
		
		
		
		return getCell(x,y);
	}
}
