using UnityEngine;
using System.Collections.Generic;

// Stays where he is and keeps facing the nearest known soldier.
public class MaintainPosition : AIBehavior
{
	public MaintainPosition(EnemyCharacter _enemy) : base(_enemy)
	{
	}
	
	public override float score()
	{
		GridCell myCell = this.enemy.MyGridCell;
		List<GridCell> threats = threatCells();
		choose(myCell, nearest(myCell, threats));
		
		if (exposure(myCell, threats) > 0)
		{
			return 0.3f;
		}
		return 0.3f + 0.3f * this.enemy.personality.caution;
	}
}
