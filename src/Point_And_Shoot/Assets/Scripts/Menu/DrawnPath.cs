/*
 * Lets the player drag a movement route over the passable grid, turning pointer samples into a
 * chain of grid cells and drawing a flat ribbon mesh along the stroke. A StartDrawing overload
 * seeds drawnPoints, flattened to curveYPos; the CharacterPlacementPath overload also sets
 * placementPath, allowedCells and the length limit that Tick needs. Tick is called every frame:
 * while the pointer is held it appends, trims or reroutes points, and on release it returns the
 * finished path. currPath, RebuildPath and currentLength scan drawnPoints from startDrawnNode,
 * snap each point to a cell and bridge gaps with A* routes, so drawnPoints and placementPath must
 * be kept in step after every edit.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawnPath : MonoBehaviour
{
	//drawing vars
	public List<Vector3> drawnPoints;
	/// <summary>
	/// Edge points of the ribbon, one per curve sample, rebuilt by BuildVertices; index i on both
	/// arrays forms one cross-section of the strip.
	/// </summary>
	public Vector3[] leftVertices;
	public Vector3[] rightVertices;
	/// <summary>
	/// Sample count along the curve: the mesh gets twice this many vertices and (meshCurvePoints -
	/// 1) * 2 triangles, so 500 samples give 1000 vertices and 998 triangles.
	/// </summary>
	public int meshCurvePoints = 500;
	public float curveWidth = 0.2f;
	/// <summary>
	/// World units. A new sample is appended only when at least this far from the last drawn point,
	/// and an earlier point closer than this to the pointer cuts the stroke back to that point.
	/// </summary>
	public float minimumDistance = 0.3f;
    /// <summary>
    /// Compared against physicalLength sums and currentLength in Tick; StartDrawing overwrites it
    /// with maxLength.
    /// </summary>
    public float pathLengthLimit = 10f;
    /// <summary>
    /// Every drawn point and mesh vertex is flattened to this height, so distance checks work in
    /// the XZ plane only.
    /// </summary>
    public const float curveYPos = -0.4f;
	public MeshRenderer myMeshRenderer;
	public MeshFilter myMeshFilter;
    public CharacterPlacementPath placementPath;
    public int initialPathLength;
    /// <summary>
    /// True while a stroke is in progress; StartDrawing sets it, so the press that began drawing
    /// keeps drawing without a second press.
    /// </summary>
    public bool fingerDown;
    /// <summary>
    /// Index in drawnPoints where scanning for new cells starts. Points before it are already
    /// folded into placementPath; it is reset to the path's last index whenever drawnPoints is
    /// rebuilt from cell centres.
    /// </summary>
    public int startDrawnNode;
    /// <summary>
    /// Tick ignores any sample whose cell is not in this list.
    /// </summary>
    public List<GridCell> allowedCells;

	// Use this for initialization
	void Awake()
	{
		// ClearMesh and BuildVertices both rely on the MeshFilter cached here.
		myMeshRenderer = GetComponent<MeshRenderer>();
		myMeshFilter = GetComponent<MeshFilter>();
	}

    /// <summary>
    /// Starts a stroke from one point with no placement path; Tick also reads placementPath and
    /// allowedCells, which this overload leaves unset.
    /// </summary>
    public void StartDrawing(Vector3 startingPoint)

	{
		List<Vector3> pointList = new List<Vector3>();
		pointList.Add(startingPoint);
		StartDrawing(pointList.ToArray());
	}

    /// <summary>
    /// Seeds the stroke with the centre of every cell already in the path, so drawing resumes at
    /// the path's end.
    /// </summary>
    public void StartDrawing(CharacterPlacementPath cpp, float maxLength, List<GridCell> _allowedCells)
    {
        List<Vector3> pointList = new List<Vector3>();
        foreach(CharacterPlacement place in cpp.placements)
        {
            pointList.Add(place.cell.position);
        }
        StartDrawing(pointList.ToArray());
        placementPath = cpp;
        initialPathLength = placementPath.Length();
        pathLengthLimit = maxLength;
        allowedCells = _allowedCells;
        foreach(GridCell allowedCell in allowedCells)
        {
            // Scene-view debug rays marking each allowed cell for 4 seconds.
            Debug.DrawRay(allowedCell.position, new Vector3(.1f,.5f,.1f)*4f, Color.green, 4f);
        }
        ScDebug.Log("max length is " + maxLength);
    }

    /// <summary>
    /// Copies points with y forced to curveYPos. startDrawnNode is set to the last copied point, so
    /// later scans begin at the path's end instead of walking the seeded cells again.
    /// </summary>
    public void StartDrawing(Vector3[] previousPoints)
	{
		drawnPoints = new List<Vector3>();

		for (int i = 0; i < previousPoints.Length; ++i)
		{
			drawnPoints.Add(new Vector3(previousPoints[i].x, curveYPos, previousPoints[i].z));
		}
        startDrawnNode = drawnPoints.Count - 1;
        fingerDown = true;

	}

	/// <summary>
	/// Returns null on every frame except a release, when it returns the rebuilt placementPath; an
	/// early null also skips the mesh rebuild for that frame.
	/// </summary>
	public CharacterPlacementPath Tick()
	{

		// A new press restarts drawing only when no UI object is under the pointer
		// (UICamera.hoveredObject).
		if (!fingerDown && GarnotixInput.GetMouseButtonDown() && !UICamera.hoveredObject)
		{
			fingerDown = true;
            ScDebug.Log("Start");
		}

		// On release the ribbon is cleared and the drawn points not yet folded in are turned into
		// cells by RebuildPath.
		if (fingerDown && GarnotixInput.GetMouseButtonUp())
		{
			fingerDown = false;
            ClearMesh();
            return RebuildPath();
		}

        //finger down
        if (fingerDown)
        {
            RaycastHit rayOutput;

            // Casts from the pointer against the passable-grid layer up to 1000 units; a miss
            // makes no edits but the ribbon is still rebuilt below.
            if (Physics.Raycast(GameManager.m.gameCamera.camera.ScreenPointToRay(Input.mousePosition), out rayOutput, 1000f, LayerMasks.onlyPassableGrid))
            {
                Vector3 mousePos = rayOutput.point;
                mousePos.y = curveYPos;

                // Samples off the grid or on cells outside allowedCells are rejected for this
                // frame.
                if(Vec3ToGridCell(mousePos) == null)
                {
                    return null;
                }
                GridCell endCell = Vec3ToGridCell(mousePos);
                if(!allowedCells.Contains(endCell))
                {
                    return null;
                }

                
                // A* route from the cell of the last drawn point to the pointer's cell; null when
                // unreachable, which blocks every edit below.
                CharacterPlacementPath pcp = PathHelper.findPathAStar(Vec3ToGridCell(drawnPoints[drawnPoints.Count - 1]), endCell);
                float distance = Vector3.Distance(mousePos, drawnPoints[drawnPoints.Count - 1]);
                // Edits need a passable end cell at least minimumDistance from the last point, and
                // then a route and a room for that cell.
                if (endCell.passable && distance >= minimumDistance)
                {
                    if (pcp != null && endCell.MyRoom() != null)
                    {
                        if (drawnPoints.Count > 1)
                        {
                            //remove things based on distance
                            GridCell currNode = placementPath.placements[placementPath.placements.Count - 1].cell;
                            // Backtracking: the first earlier point within minimumDistance of the
                            // pointer, or on the pointer's cell while that cell is not the path's
                            // end, marks a loop, and every point after it is removed. Example:
                            // points A,B,C,D with the pointer back within 0.3 of B leave A,B.
                            for (int i = 0; i < drawnPoints.Count - 1; i++)
                            {
                                float tempDist = Vector3.Distance(mousePos, drawnPoints[i]);

                                GridCell tempCell = Vec3ToGridCell(drawnPoints[i]);
                                if (tempDist < minimumDistance || (endCell == tempCell && endCell != currNode))
                                {
                                    // currNode tracks the path's end cell, so a removed point
                                    // lying on it also pops that cell from placementPath, keeping
                                    // points and cells in step.
                                    while (drawnPoints.Count > i + 1)
                                    {
                                        GridCell tempPlacementCell = Vec3ToGridCell(drawnPoints[drawnPoints.Count - 1]);
                                        drawnPoints.RemoveAt(drawnPoints.Count - 1);

                                        // A path with fewer than two placements keeps its start
                                        // cell; only drawn points are removed.
                                        if (placementPath.Length() < 2)
                                        {
                                            continue;
                                        }

                                        if (tempPlacementCell == currNode)
                                        {
                                            placementPath.removeLastCell();
                                            // Popping cells can leave startDrawnNode past the end,
                                            // so it is pulled back to the new last index.
                                            if (placementPath.Length() <= startDrawnNode)
                                            {
                                                startDrawnNode = placementPath.Length() - 1;
                                            }
                                            currNode = placementPath.placements[placementPath.placements.Count - 1].cell;

                                        }
                                    }
                                    // Measured again against the trimmed end so the append check
                                    // below uses it.
                                    distance = Vector3.Distance(mousePos, drawnPoints[drawnPoints.Count - 1]);
                                    break;
                                }
                            }
                            // Also drops trailing points while the second-last point is nearer the
                            // pointer than the last one. Example: last point 1.0 away, second-last
                            // 0.6 away: the last is removed, distance becomes 0.6, and the test
                            // repeats on the new pair.
                            if (drawnPoints.Count > 1)
                            {
                                float testDist = Vector3.Distance(mousePos, drawnPoints[drawnPoints.Count - 2]);

                                while (testDist < distance && drawnPoints.Count > 1)
                                {

                                    drawnPoints.RemoveAt(drawnPoints.Count - 1);
                                    distance = testDist;
                                    if (drawnPoints.Count > 1)
                                    {
                                        testDist = Vector3.Distance(mousePos, drawnPoints[drawnPoints.Count - 2]);
                                    }
                                }
                            }
                        }
                        // A direct append needs enough distance and a clear line from the last
                        // point's cell to the pointer's cell, as reported by
                        // LineHelper.shotBlocked.
                        if (distance >= minimumDistance && !LineHelper.shotBlocked(Vec3ToGridCell(drawnPoints[drawnPoints.Count - 1]), endCell))
                        {
                            drawnPoints.Add(mousePos);
                            
                        }
                        else if (pcp != null)
                        {
                            //cut off end


                            CharacterPlacementPath tempPath = currPath();
                            // Otherwise the pointer is reached around the obstacle: a copy of the
                            // current path loses one cell at a time, with A* rerun from its new
                            // end, until copy plus route fit the limit. Example: limit 10, copy 8
                            // plus route 4 is 12, so one cell is popped; copy 7 plus a new route
                            // of 3 is 10 and the loop stops. If only one cell is left, the sample
                            // is rejected.
                            while (pcp != null &&  tempPath.physicalLength()+ pcp.physicalLength() > pathLengthLimit)
                            {
                                if (tempPath.Length() > 1)
                                {
                                    tempPath.removeLastCell();
                                    pcp = PathHelper.findPathAStar(tempPath.lastCell(), endCell);
                                }
                                else
                                {
                                    return null;
                                    
                                }


                            }
                            // A* from a shortened end can fail, which also rejects the sample.
                            if(pcp == null)
                            {
                                return null;
                            }


                            // Commits the trimmed copy and rebuilds drawnPoints from its cell
                            // centres, so the stroke restarts exactly on the path's cells.
                            placementPath.Clear();
                            placementPath = tempPath;

                          
                            drawnPoints.Clear();
                            foreach (CharacterPlacement place in placementPath.placements)
                            {
                                drawnPoints.Add(place.cell.position);
                            }
                            startDrawnNode = placementPath.Length() - 1;


                            // The route's end cell is dropped before merging; the pointer position
                            // appended afterwards is turned into a cell by later scans.
                            pcp.removeLastCell(false);
                            addPlacementsToCurrPath(pcp);

                            drawnPoints.Add(mousePos);
                        }

                        //start cutting off for length limit
                        if (drawnPoints.Count > 1 && currentLength() > pathLengthLimit)
                        {
                            ScDebug.Log("redoing path");
                            // Runs after any append when currentLength shows the whole stroke over
                            // pathLengthLimit, using the same trim and reroute as above.
                            CharacterPlacementPath tempPath = currPath();


                            // One cell is popped before the first check because the limit is
                            // already known to be exceeded.
                            tempPath.removeLastCell();
                            pcp = PathHelper.findPathAStar(tempPath.lastCell(), endCell);
                            while (pcp != null && tempPath.physicalLength() + pcp.physicalLength() > pathLengthLimit)
                            {
                                if (tempPath.Length() > 1)
                                {
                                    tempPath.removeLastCell();
                                    pcp = PathHelper.findPathAStar(tempPath.lastCell(), endCell);
                                    
                                }
                                else
                                {
                                    return null;

                                }


                            }
                            if (pcp == null)
                            {
                                return null;
                            }

                            placementPath.Clear();
                            placementPath = tempPath;


                            drawnPoints.Clear();
                            foreach (CharacterPlacement place in placementPath.placements)
                            {
                                drawnPoints.Add(place.cell.position);
                            }
                            startDrawnNode = placementPath.Length() - 1;


                            pcp.removeLastCell(false);
                            addPlacementsToCurrPath(pcp);

                            drawnPoints.Add(mousePos);
                        }
                        else
                        {
                            ScDebug.Log("current length is " + currentLength());
                        }

                        
                    }
                }

               


            }

            //create mesh from points
            BuildVertices();
        }
        return null;


    }

    void Update()
    {
    }

    /// <summary>
    /// Dropping the reference does not free a Mesh, so the old one is destroyed before an empty
    /// mesh is assigned.
    /// </summary>
    public void ClearMesh()
    {
        Destroy(myMeshFilter.sharedMesh);
        myMeshFilter.mesh = new Mesh();
    }

    /// <summary>
    /// Estimates total length without changing state: placementPath's physical length plus what the
    /// unfolded points would add. A neighbour at linear distance exactly 1 adds 1, a farther cell
    /// adds the length of its A* route, and points off the grid, on an unreachable cell, or on the
    /// current or previous end cell add nothing.
    /// </summary>
    float currentLength()
    {
        float total = placementPath.physicalLength();
        GridCell currNode = placementPath.placements[placementPath.placements.Count - 1].cell;
        GridCell oldNode;
        if (placementPath.Length() < 2)
        {
            oldNode = null;
        }
        else
        {
            oldNode = placementPath.placements[placementPath.placements.Count - 2].cell;

        }
        for (int i = startDrawnNode; i < drawnPoints.Count; i++)
        {
            GridCell tempCell = Vec3ToGridCell(drawnPoints[i]);
            // Ignoring the end cell and the one before it keeps pointer jitter between
            // neighbouring cells from adding length.
            if (tempCell == currNode || tempCell == oldNode || tempCell == null)
            {
                continue;

            }
            if (GridCell.LinearDistanceBetweenCells(tempCell, currNode) == 1f)
            {
                total += 1;
                oldNode = currNode;
                currNode = tempCell;
            }
            else
            {

                CharacterPlacementPath pathToAdd = PathHelper.findPathAStar(currNode, tempCell);

                if (pathToAdd == null)
                {
                    continue;
                }
                total += pathToAdd.physicalLength();
                // The route starts at currNode; its first cell is removed only to find the new end
                // and the cell before it, after its length was already added.
                pathToAdd.removeFirstCell();

                if (pathToAdd.Length() > 1)
                {
                    oldNode = pathToAdd.secondLastCell();
                    currNode = pathToAdd.lastCell();
                }
                else if (pathToAdd.Length() == 1)
                {
                    // A one-cell route leaves the old end as the previous cell.
                    oldNode = currNode;
                    currNode = pathToAdd.lastCell();
                }


            }
        }
        return total;
    }

	/// <summary>
	/// Folds drawnPoints from startDrawnNode into placementPath in place, following the same cell
	/// rules as currPath, and returns the same object.
	/// </summary>
	CharacterPlacementPath RebuildPath()
	{
        GridCell currNode = placementPath.placements[placementPath.placements.Count - 1].cell;
        GridCell oldNode;
        if (placementPath.Length() < 2)
        {
            oldNode = null;
        }
        else
        {
            oldNode = placementPath.placements[placementPath.placements.Count - 2].cell;

        }

		for (int i = startDrawnNode; i<drawnPoints.Count; ++i)
		{
			GridCell tempCell = Vec3ToGridCell(drawnPoints[i]);

            // Points on the end cell, on the cell before it, or off the grid add nothing; any
            // other cell is appended directly if adjacent or through an A* route.
            if (tempCell != currNode && tempCell != oldNode && tempCell != null)
            {
			    if (GridCell.LinearDistanceBetweenCells(tempCell, currNode) == 1f)
			    {
				    placementPath.AddPlace(new CharacterPlacement(tempCell, 0f));
                    currNode = placementPath.placements[placementPath.placements.Count - 1].cell;
                    oldNode = placementPath.placements[placementPath.placements.Count - 2].cell;


			    }
			    else
			    {
                
                    CharacterPlacementPath pathToAdd = PathHelper.findPathAStar(currNode, tempCell);
                    if (pathToAdd == null)
                    {
                        // An unreachable cell is skipped and scanning continues with the next
                        // point.
                        continue;
                    }
                    pathToAdd.removeFirstCell();
                    foreach (CharacterPlacement place in pathToAdd.placements)
                    {
                        placementPath.AddPlace(place);
                    }
                    currNode = placementPath.placements[placementPath.placements.Count - 1].cell;
                    oldNode = placementPath.placements[placementPath.placements.Count - 2].cell;

                }
            }

            // A point back on the cell before the end means the stroke reversed by one cell, so
            // the end is popped. Example: path ...,A,B plus a point on A gives ...,A.
            if(tempCell == oldNode)
            {
                placementPath.removeLastCell();
                currNode = placementPath.placements[placementPath.placements.Count - 1].cell;
                oldNode = placementPath.Length() < 2 ? null : placementPath.placements[placementPath.placements.Count - 2].cell;
            }
		}
		return placementPath;
	}

    /// <summary>
    /// Merges a route into a copy of the current path: a cell equal to the end is skipped, one
    /// equal to the second-last pops the end, one already on the path cuts the path back to it, and
    /// any other cell is appended as a copy. The result replaces placementPath, and drawnPoints is
    /// rebuilt from its cells. Example: path A,B,C,D merging B gives A,B.
    /// </summary>
    void addPlacementsToCurrPath(CharacterPlacementPath pathToAdd)
    {
        ScDebug.Log("adding in path");
        CharacterPlacementPath workingPath = currPath();
        foreach (CharacterPlacement place in pathToAdd.placements)
        {

            GridCell tempCell = place.cell;

            

            if(tempCell == workingPath.lastCell())
            {
                continue;
            }

            if (workingPath.Length() > 1)
            {
                GridCell oldCell = workingPath.secondLastCell();
                if(tempCell == oldCell)
                {
                    workingPath.removeLastCell();
                    continue;
                }
            }


            bool hitCell = false;
            foreach(CharacterPlacement hitPlace in workingPath.placements)
            {
                if(tempCell == hitPlace.cell)
                {
                    hitCell = true;
                    break;
                }
            }


            if(!hitCell)
            {
                workingPath.AddPlace(place.copy());
            }
            else
            {
                // hitCell guarantees tempCell is on the path, so popping stops at it.
                while(workingPath.lastCell() != tempCell)
                {
                    workingPath.removeLastCell(false);
                }
            }


        }
        placementPath.Clear();
        placementPath = workingPath;


        drawnPoints.Clear();
        foreach (CharacterPlacement place in placementPath.placements)
        {
            drawnPoints.Add(place.cell.position);
        }
        startDrawnNode = placementPath.Length() - 1;
    }

    /// <summary>
    /// Builds a new path from copies of placementPath's placements plus the cells of the unfolded
    /// points, leaving placementPath and drawnPoints untouched, so Tick can trim it and discard it
    /// on failure.
    /// </summary>
    CharacterPlacementPath currPath()
    {
        CharacterPlacementPath workingPath = new CharacterPlacementPath();
        foreach (CharacterPlacement place in placementPath.placements)
        {
            workingPath.AddPlace(place.copy());
        }
        GridCell currNode = workingPath.placements[workingPath.placements.Count - 1].cell;
        GridCell oldNode;
        if (workingPath.Length() < 2)
        {
            oldNode = null;
        }
        else
        {
            oldNode = workingPath.placements[workingPath.placements.Count - 2].cell;

        }

        for (int i = startDrawnNode; i < drawnPoints.Count; ++i)
        {
            GridCell tempCell = Vec3ToGridCell(drawnPoints[i]);

            if (tempCell != currNode && tempCell != oldNode && tempCell != null)
            {
                if (GridCell.LinearDistanceBetweenCells(tempCell, currNode) == 1f)
                {
                    workingPath.AddPlace(new CharacterPlacement(tempCell, 0f));
                    currNode = workingPath.placements[workingPath.placements.Count - 1].cell;
                    oldNode = workingPath.placements[workingPath.placements.Count - 2].cell;

                }
                else
                {

                    CharacterPlacementPath pathToAdd = PathHelper.findPathAStar(currNode, tempCell);
                    if (pathToAdd == null)
                    {
                        continue;
                    }
                    pathToAdd.removeFirstCell();
                    foreach (CharacterPlacement place in pathToAdd.placements)
                    {
                        workingPath.AddPlace(place);
                    }
                    currNode = workingPath.placements[workingPath.placements.Count - 1].cell;
                    oldNode = workingPath.placements[workingPath.placements.Count - 2].cell;

                }
            }

            // A reversal onto the previous cell pops the end, as in RebuildPath.
            if (tempCell == oldNode)
            {
                workingPath.removeLastCell();
                currNode = workingPath.placements[workingPath.placements.Count - 1].cell;
                oldNode = workingPath.Length() < 2 ? null : workingPath.placements[workingPath.placements.Count - 2].cell;
            }
        }
        return workingPath;
    }

    /// <summary>
    /// Rounds x and z to the nearest integer, so cell [x, z] of grid 0 covers half a unit around
    /// it; indices outside the grid give null. Example: (2.4, y, 3.6) maps to [2, 4], and x = -0.6
    /// rounds to -1 and gives null. Mathf.RoundToInt rounds .5 to even, so 2.5 maps to 2.
    /// </summary>
    public static GridCell Vec3ToGridCell(Vector3 pos)
    {
        int cellX = Mathf.RoundToInt(pos.x);
        int cellZ = Mathf.RoundToInt(pos.z);
        if (cellX >= GridManager.gridManager.grids[0].cellsWide || cellX < 0)
        {
            return null;
        }
        if (cellZ >= GridManager.gridManager.grids[0].cellsLong || cellZ < 0)
        {
            return null;
        }
        return GridManager.gridManager.grids[0][cellX, cellZ];
    }

    /// <summary>
    /// Samples meshCurvePoints positions on a spline through drawnPoints with iTween.PointOnPath
    /// and offsets each to both sides by half of curveWidth to make a flat strip; with fewer than
    /// two points it returns and the previous mesh stays.
    /// </summary>
    void BuildVertices()
    {
        Vector3[] pathPoints = drawnPoints.ToArray();
        if (pathPoints.Length < 2)
        {
            return;
        }

        leftVertices = new Vector3[meshCurvePoints];
        rightVertices = new Vector3[meshCurvePoints];
        float halfWidth = curveWidth * 0.5f;

        for (int i = 0; i < meshCurvePoints; i++)
        {
            float t;
            float tNext;
            // The end samples step from 0.9999 to 1 and from 0 to 0.0001 so the look-ahead stays
            // inside [0, 1]; interior samples use i / meshCurvePoints, e.g. i = 250 of 500 gives t
            // = 0.5.
            if (i == meshCurvePoints - 1)
            {
                t = 0.9999f;
                tNext = 1f;
            }
            else if (i == 0)
            {
                t = 0f;
                tNext = 0.0001f;
            }
            else
            {
                t = (float)i / (float)meshCurvePoints;
                tNext = t + 0.0001f;
            }

            Vector3 point = iTween.PointOnPath(pathPoints, t);
            point.y = curveYPos;
            Vector3 nextPoint = iTween.PointOnPath(pathPoints, tNext);
            nextPoint.y = curveYPos;
            // Direction toward a point 0.0001 further along; CurvedPath.RotateByVector3 with right
            // and left gives the two side offsets.
            Vector3 direction = (nextPoint - point).normalized;
            leftVertices[i] = point + CurvedPath.RotateByVector3(direction, Vector3.right) * halfWidth;
            rightVertices[i] = point + CurvedPath.RotateByVector3(direction, Vector3.left) * halfWidth;
        }

        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[leftVertices.Length * 2];
        Vector2[] uvs = new Vector2[vertices.Length];
        int[] triangles = new int[(leftVertices.Length - 1) * 6];

        // Sample k becomes vertices 2k (left) and 2k + 1 (right).
        for (int v = 0; v < vertices.Length; v += 2)
        {
            vertices[v] = leftVertices[v / 2];
            vertices[v + 1] = rightVertices[v / 2];
        }

        int vertexIndex = 0;
        // The quad between samples k and k + 1 uses vertices 2k, 2k+1, 2k+3 and 2k, 2k+3, 2k+2;
        // the first quad is 0,1,3 and 0,3,2.
        for (int t = 0; t < triangles.Length; t += 6)
        {
            triangles[t] = vertexIndex;
            triangles[t + 1] = vertexIndex + 1;
            triangles[t + 2] = vertexIndex + 3;
            triangles[t + 3] = vertexIndex;
            triangles[t + 4] = vertexIndex + 3;
            triangles[t + 5] = vertexIndex + 2;
            vertexIndex += 2;
        }

        mesh.vertices = vertices;
        // UVs are left at the default (0, 0).
        mesh.uv = uvs;
        mesh.triangles = triangles;
        // The previous mesh is destroyed before replacement for the same reason as in ClearMesh.
        Destroy(myMeshFilter.sharedMesh);
        myMeshFilter.mesh = mesh;
    }
}
