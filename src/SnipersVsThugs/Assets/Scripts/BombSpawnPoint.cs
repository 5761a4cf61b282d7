using UnityEngine;
using System.Collections.Generic;

// Where a bomb may be placed. The bomb covers the grid cells listed in bombCellVecs, or the cell under the point.
public class BombSpawnPoint : MonoBehaviour
{
	public Bomb bombPrefab;
	public Vector2[] bombCellVecs = new Vector2[0];
	
	public Bomb Spawn()
	{
		Bomb bomb = Instantiate(bombPrefab, new Vector3(Mathf.RoundToInt(transform.position.x), -0.5f, Mathf.RoundToInt(transform.position.z)), transform.rotation) as Bomb;
		
		List<GridCell> cells = new List<GridCell>();
		if (bombCellVecs.Length == 0)
		{
			cells.Add(GridManager.gridManager.closestCell(transform.position));
		}
		else
		{
			foreach (Vector2 cellVec in bombCellVecs)
			{
				cells.Add(GridManager.gridManager.getCell(cellVec));
			}
		}
		
		bomb.Init(cells);
		return bomb;
	}
}
