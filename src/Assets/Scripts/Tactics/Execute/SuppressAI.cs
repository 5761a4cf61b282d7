using UnityEngine;
using System.Collections.Generic;

//suppressing fire: the soldier holds his cell facing one way and pins down every cell he sees there for the
//whole turn; he does not aim at anyone
public class SuppressAI : CharacterAI
{
	public List<GridCell> suppressedCells = new List<GridCell>();
	GridCell source;
	
	public SuppressAI(PlayerCharacter _character, float rot) : base(_character)
	{
		endPlace = new CharacterPlacement(_character.MyGridCell, rot);
		ableToShoot = false;
	}
	
	public override void beginRound()
	{
		base.beginRound();
		character.directionOfView = endPlace.rot;
		character.desiredDirectionOfView = endPlace.rot;
		source = character.MyGridCell;
		foreach (GridCell cell in FieldOfViewHelper.visibleCells(source, null, character.angleOfView, endPlace.rot, character.maxVisionDistance))
		{
			if (cell == source || !cell.isPassable())
			{
				continue;
			}
			cell.applySuppression(source);
			suppressedCells.Add(cell);
		}
	}
	
	public override void nextFrameTick()
	{
	}
	
	void liftSuppression()
	{
		foreach (GridCell cell in suppressedCells)
		{
			cell.unapplySuppression(source);
		}
		suppressedCells.Clear();
	}
	
	public override void endTurn()
	{
		base.endTurn();
		liftSuppression();
	}
	
	public override void onDeath()
	{
		base.onDeath();
		liftSuppression();
	}
}
