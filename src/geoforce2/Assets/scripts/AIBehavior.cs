using UnityEngine;
using System.Collections.Generic;

// Base of the enemy behaviours held by a BehaviorSelector. score() says how much the behaviour wants to run
// this round (0 = not at all) and may pick a destination; createAI() returns the round's AI carrying it out.
public abstract class AIBehavior
{
	public EnemyCharacter enemy;
	
	protected GridCell chosenCell;
	protected float chosenRot;
	
	public AIBehavior(EnemyCharacter _enemy)
	{
		this.enemy = _enemy;
	}
	
	public abstract float score();
	
	public virtual CharacterAI createAI()
	{
		if (this.chosenCell == null)
		{
			return null;
		}
		return this.enemy.moveToCell(this.chosenCell, this.chosenRot);
	}
	
	protected List<Character> opponents()
	{
		return this.enemy.knowledge.knownOpponents();
	}
	
	protected GridCell whereIs(Character opponent)
	{
		return this.enemy.knowledge.lastKnownCell(opponent);
	}
	
	//the cells the enemy fears: where he knows soldiers are, else his best lead
	protected List<GridCell> threatCells()
	{
		List<GridCell> cells = new List<GridCell>();
		foreach (Character opponent in opponents())
		{
			cells.Add(whereIs(opponent));
		}
		if (cells.Count == 0)
		{
			GridCell lead = this.enemy.knowledge.leadCell();
			if (lead != null)
			{
				cells.Add(lead);
			}
		}
		return cells;
	}
	
	protected GridCell nearest(GridCell from, List<GridCell> cells)
	{
		GridCell best = null;
		float bestDistance = float.MaxValue;
		foreach (GridCell cell in cells)
		{
			float distance = GridCell.LinearDistanceBetweenCells(from, cell);
			if (distance < bestDistance)
			{
				best = cell;
				bestDistance = distance;
			}
		}
		return best;
	}
	
	protected float distanceToNearest(GridCell from, List<GridCell> cells)
	{
		GridCell near = nearest(from, cells);
		return (near == null) ? float.MaxValue : GridCell.LinearDistanceBetweenCells(from, near);
	}
	
	//open to fire from the cell: a clear line and no half cover
	protected bool exposedTo(GridCell cell, GridCell from)
	{
		if (cell == from || LineHelper.shotBlocked(from, cell))
		{
			return false;
		}
		return !cell.hasHalfCoverFromCell(from);
	}
	
	protected int exposure(GridCell cell, List<GridCell> from)
	{
		int count = 0;
		foreach (GridCell threat in from)
		{
			if (exposedTo(cell, threat))
			{
				count++;
			}
		}
		return count;
	}
	
	protected bool canShootFrom(GridCell cell, GridCell target)
	{
		return GridCell.LinearDistanceBetweenCells(cell, target) <= this.enemy.maxVisionDistance && !LineHelper.shotBlocked(cell, target);
	}
	
	protected bool canShootAnyFrom(GridCell cell, List<GridCell> targets)
	{
		foreach (GridCell target in targets)
		{
			if (canShootFrom(cell, target))
			{
				return true;
			}
		}
		return false;
	}
	
	protected float faceAngle(GridCell from, GridCell to)
	{
		if (to == null || from == to)
		{
			return this.enemy.directionOfView;
		}
		return from.angleToFaceCell(to);
	}
	
	protected float healthFraction()
	{
		return (float)this.enemy.health / this.enemy.maxHealth;
	}
	
	protected void choose(GridCell cell, GridCell faceTowards)
	{
		this.chosenCell = cell;
		this.chosenRot = faceAngle(cell, faceTowards);
	}
}
