/*
 * Offers grenade targets around one origin: initialize lists the allowed cells around originCell,
 * placing a pooled marker on each; checkChoice turns a single still tap on one into cellToThrowTo;
 * confirming or cancelling returns the markers. A legal confirm calls parentTactic.assignAI, so
 * parentTactic must be set first.
 */
using UnityEngine;
using System.Collections.Generic;

//the cell a grenade is thrown at: any open cell within throwing distance with a clear line from the thrower
public class ChooseThrownLocation : Choice
{
	public PlayerCharacter character;
	public float maxThrowDistance;
	public GridCell cellToThrowTo;
	public bool isFlash;
	//where he throws from; his own cell unless he moves first
	public GridCell throwFromCell;
	public Camera gameCam;
	public List<GridCell> allowedCells;
	List<PooledObject> allowedIndicators = new List<PooledObject>();
	
	public ChooseThrownLocation(PlayerCharacter _character, float _maxThrowDistance, bool _isFlash):base()
	{
		character = _character;
		maxThrowDistance = _maxThrowDistance;
		isFlash = _isFlash;
	}
	
	public ChooseThrownLocation(PlayerCharacter _character, float _maxThrowDistance, GridCell _cellToThrowTo, bool _isFlash):base()
	{
		character = _character;
		maxThrowDistance = _maxThrowDistance;
		cellToThrowTo = _cellToThrowTo;
		isFlash = _isFlash;
	}
	
	public GridCell originCell()
	{
		return (throwFromCell != null) ? throwFromCell : character.MyGridCell;
	}
	
	public override void initialize()
	{
		base.initialize();
		gameCam = GameManager.m.gameCamera.camera;
		findAllowedCells();
		// A target kept from an earlier plan survives only if it is still allowed from the current
		// origin.
		if (cellToThrowTo != null && !allowedCells.Contains(cellToThrowTo))
		{
			cellToThrowTo = null;
		}
	}
	
	public void findAllowedCells()
	{
		// Old markers go back to the pool first, so repeated calls do not stack them.
		clearOutAllowedCells();
		allowedCells = new List<GridCell>();
		GridCell origin = originCell();
		// The scan covers a square reaching this far each way, and the distance test trims it to a
		// circle; a distance of 2.5 scans −3 to +3 in x and z.
		int reach = Mathf.CeilToInt(maxThrowDistance);
		for (int x = origin.xCoordinate - reach; x <= origin.xCoordinate + reach; x++)
		{
			for (int z = origin.zCoordinate - reach; z <= origin.zCoordinate + reach; z++)
			{
				GridCell cell = GridManager.gridManager.getCell(x, z);
				if (cell == null || cell == origin || !cell.isPassable())
				{
					continue;
				}
				if (GridCell.LinearDistanceBetweenCells(origin, cell) > maxThrowDistance)
				{
					continue;
				}
				if (LineHelper.shotBlocked(origin, cell))
				{
					continue;
				}
				allowedCells.Add(cell);
				allowedIndicators.Add(PoolManager.p.SpawnPooledObject("AllowedCell", cell.position + new Vector3(0.0f, 0.1f, 0.0f), Quaternion.identity));
			}
		}
	}
	
	public override void checkChoice()
	{
		base.checkChoice();
		GarnotixInput.Tick();
		if (choiceMade)
			return;
		
		// Taps are ignored while the camera moves or with more than one finger down, so panning
		// and pinching pick no cell.
		if (GameManager.m.gameCamera.isCameraMoving())
			return;
		
		if (Input.touchCount > 1)
			return;
		
		if (GarnotixInput.GetMouseButtonUp() && !GarnotixInput.FingerMovedSinceFirstDown() && !UICamera.hoveredObject)
		{
			RaycastHit hit;
			if (Physics.Raycast(gameCam.ScreenPointToRay(GarnotixInput.lastPosition), out hit, 1000f, LayerMasks.onlyPassableGrid))
			{
				GridCell potentialCell = DrawnPath.Vec3ToGridCell(hit.point);
				// A tap on a cell outside the allowed list changes nothing.
				if (potentialCell != null && allowedCells.Contains(potentialCell))
				{
					selectLocation(potentialCell);
				}
			}
		}
	}
	
	public void selectLocation(GridCell cell)
	{
		cellToThrowTo = cell;
	}
	
	public void unselectLocation()
	{
		cellToThrowTo = null;
	}
	
	public void clearOutAllowedCells()
	{
		foreach (PooledObject indicator in allowedIndicators)
		{
			indicator.ReturnToPool();
		}
		allowedIndicators.Clear();
	}
	
	public override bool legalToConfirm()
	{
		return cellToThrowTo != null;
	}
	
	public override void choiceConfirmed()
	{
		clearOutAllowedCells();
		// Markers are cleared even when confirming fails; with no target, choiceMade stays false
		// and no AI is assigned.
		if (legalToConfirm())
		{
			base.choiceConfirmed();
			parentTactic.assignAI();
		}
	}
	
	public override void choiceCanceled()
	{
		clearOutAllowedCells();
		base.choiceCanceled();
	}
}
