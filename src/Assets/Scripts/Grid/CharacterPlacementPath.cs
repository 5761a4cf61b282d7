using UnityEngine;
using System.Collections.Generic;

public class CharacterPlacementPath
{
	public List<CharacterPlacement> placements = new List<CharacterPlacement>();
	
	public CharacterPlacementPath()
	{
	}
	
	public CharacterPlacementPath copy()
	{
		CharacterPlacementPath newPath = new CharacterPlacementPath();
		foreach (CharacterPlacement place in placements)
		{
			newPath.AddPlace(place.copy());
		}
		return newPath;
	}
	
	public void AddPlace(CharacterPlacement place)
	{
		placements.Add(place);
	}
	
	//appends the cells of another path, skipping its first cell when it is already this path's end
	public void AddCellsFromPath(CharacterPlacementPath path)
	{
		foreach (CharacterPlacement place in path.placements)
		{
			if (placements.Count > 0 && lastCell() == place.cell)
			{
				continue;
			}
			AddPlace(place.copy());
		}
	}
	
	public void Clear()
	{
		placements.Clear();
	}
	
	public int Length()
	{
		return placements.Count;
	}
	
	//length walked along the path, in cells (diagonal steps count their real length)
	public float physicalLength()
	{
		float total = 0f;
		for (int i = 1; i < placements.Count; i++)
		{
			total += GridCell.LinearDistanceBetweenCells(placements[i-1].cell, placements[i].cell);
		}
		return total;
	}
	
	public GridCell firstCell()
	{
		return placements[0].cell;
	}
	
	public GridCell lastCell()
	{
		return placements[placements.Count-1].cell;
	}
	
	public GridCell secondLastCell()
	{
		return placements[placements.Count-2].cell;
	}
	
	public CharacterPlacement lastPlacement()
	{
		return placements[placements.Count-1];
	}
	
	public bool containsCell(GridCell cell)
	{
		foreach (CharacterPlacement place in placements)
		{
			if (place.cell == cell)
			{
				return true;
			}
		}
		return false;
	}
	
	//keepEndRotation: the new end takes over the rotation chosen for the removed end
	public void removeLastCell(bool keepEndRotation = true)
	{
		CharacterPlacement removed = placements[placements.Count-1];
		placements.RemoveAt(placements.Count-1);
		if (keepEndRotation && placements.Count > 0 && removed.isFramePoint)
		{
			CharacterPlacement newEnd = lastPlacement();
			newEnd.rot = removed.rot;
			newEnd.isFramePoint = true;
			newEnd.holdsRotation = removed.holdsRotation;
		}
	}
	
	public void removeFirstCell()
	{
		placements.RemoveAt(0);
	}
	
	public void makeFramePoint(int index, bool holdsRotation)
	{
		placements[index].isFramePoint = true;
		placements[index].holdsRotation = holdsRotation;
	}
	
	//every placement that is not a frame point faces the way it moves, or keeps looking the way
	//the last holding frame point looked
	public void recalculateRotations()
	{
		bool holding = false;
		float heldRot = 0f;
		for (int i = 0; i < placements.Count; i++)
		{
			CharacterPlacement place = placements[i];
			if (place.isFramePoint)
			{
				holding = place.holdsRotation;
				heldRot = place.rot;
				continue;
			}
			if (holding)
			{
				place.rot = heldRot;
			}
			else if (i < placements.Count-1)
			{
				place.rot = place.cell.angleToFaceCell(placements[i+1].cell);
			}
			else if (i > 0)
			{
				place.rot = placements[i-1].cell.angleToFaceCell(place.cell);
			}
		}
	}
}
