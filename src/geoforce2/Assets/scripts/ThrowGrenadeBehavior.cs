/*
 * Scores and sets up a grenade throw for one enemy. score() treats each opponent's cell as a
 * possible target. It drops any cell that is beyond maxThrowDistance, within the inner blast
 * radius plus one, or behind cover. It also drops any cell with a living fellow enemy inside the
 * outer radius. Of the rest, it keeps in targetCell the one with the most opponents inside the
 * outer radius. createAI builds the throw from that cell, so score() must run first; with no
 * target kept they give 0 and null.
 */
using UnityEngine;
using System.Collections.Generic;

// Lobs the enemy's one grenade at the spot that catches most soldiers, when they are near enough and his friends clear.
public class ThrowGrenadeBehavior : AIBehavior
{
	public float maxThrowDistance = 10f;
	
	GridCell targetCell;
	
	public ThrowGrenadeBehavior(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		this.targetCell = null;
		Grenade grenade = this.enemy.itemOne as Grenade;
		if (grenade == null || this.enemy.cannotMove())
		{
			return 0;
		}
		
		GridCell myCell = this.enemy.MyGridCell;
		List<GridCell> threats = new List<GridCell>();
		foreach (Character opponent in opponents())
		{
			threats.Add(whereIs(opponent));
		}
		
		int bestCount = 0;
		foreach (GridCell target in threats)
		{
			float distance = GridCell.LinearDistanceBetweenCells(myCell, target);
			if (distance > this.maxThrowDistance || distance <= grenade.innerEffectRadius + 1 || LineHelper.shotBlocked(myCell, target))
			{
				continue;
			}
			if (friendsInBlast(target, grenade))
			{
				continue;
			}
			int count = 0;
			foreach (GridCell other in threats)
			{
				if (GridCell.LinearDistanceBetweenCells(target, other) <= grenade.outerEffectRadius)
				{
					count++;
				}
			}
			if (count > bestCount)
			{
				this.targetCell = target;
				bestCount = count;
			}
		}
		if (this.targetCell == null)
		{
			return 0;
		}
		
		// Worked: three opponents in the blast and aggression 0.5 give 0.5 + 0.25 * 2 + 0.15 =
		// 1.15.
		return 0.5f + 0.25f * (bestCount - 1) + 0.3f * this.enemy.personality.aggression;
	}
	
	bool friendsInBlast(GridCell target, Grenade grenade)
	{
		foreach (EnemyCharacter friend in GameManager.m.enemyCharacters)
		{
			if (friend.isDead())
			{
				continue;
			}
			if (GridCell.LinearDistanceBetweenCells(friend.MyGridCell, target) <= grenade.outerEffectRadius)
			{
				return true;
			}
		}
		return false;
	}
	
	public override CharacterAI createAI()
	{
		if (this.targetCell == null)
		{
			return null;
		}
		return new ThrowGrenadeAI(this.enemy, this.enemy.itemOne as Grenade, this.targetCell);
	}
}
