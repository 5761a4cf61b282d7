/*
 * Runs the catch as two stages: checkChoice feeds input to the path until drawing finishes, then
 * to the throw, whose origin is the path's last cell. undo steps back through the stages, and
 * confirming needs both parts legal.
 */
using UnityEngine;

//the catch: first the path (three seconds of it), then the cell to throw at from where the path ends
public class ChooseCatch : Choice
{
	public ChooseWaypointPath choosePath;
	public ChooseThrownLocation chooseThrow;
	public bool choosingForThrow;
	public PlayerCharacter activeCharacter;
	
	public static float moveTime = 3f;
	
	public ChooseCatch(PlayerCharacter _activeCharacter, float throwDistance, bool isFlash):base()
	{
		activeCharacter = _activeCharacter;
		choosePath = new ChooseWaypointPath(activeCharacter);
		// Both constructors cap the path at moveTime, 3 seconds.
		choosePath.timeToMove = moveTime;
		chooseThrow = new ChooseThrownLocation(activeCharacter, throwDistance, isFlash);
	}
	
	public ChooseCatch(ChooseCatch oldChoice, bool isFlash):base()
	{
		activeCharacter = oldChoice.activeCharacter;
		choosePath = new ChooseWaypointPath(oldChoice.choosePath);
		choosePath.timeToMove = moveTime;
		// The old throw target is kept; the throw's initialize drops it if it is not allowed from
		// the new origin.
		chooseThrow = new ChooseThrownLocation(activeCharacter, oldChoice.chooseThrow.maxThrowDistance, oldChoice.chooseThrow.cellToThrowTo, isFlash);
	}
	
	public override void initialize()
	{
		base.initialize();
		choosingForThrow = false;
		choosePath.initialize();
	}
	
	public override void checkChoice()
	{
		if (choosingForThrow)
		{
			chooseThrow.checkChoice();
		}
		else
		{
			choosePath.checkChoice();
			if (choosePath.finishedDrawing)
			{
				choosePath.finishedDrawing = false;
				switchToThrowChoice();
			}
		}
	}
	
	public void switchToThrowChoice()
	{
		if (!choosingForThrow)
		{
			choosingForThrow = true;
			// Allowed throw cells are worked out from where the path ends, not from where the
			// soldier stands.
			chooseThrow.throwFromCell = choosePath.path.lastCell();
			chooseThrow.initialize();
		}
	}
	
	public void switchToMoveChoice()
	{
		if (choosingForThrow)
		{
			// The throw markers go back to the pool before the path is redrawn.
			chooseThrow.clearOutAllowedCells();
			choosingForThrow = false;
			choosePath.initialize();
		}
	}
	
	public override bool legalToConfirm()
	{
		return choosePath.legalToConfirm() && chooseThrow.legalToConfirm();
	}
	
	public override void choiceConfirmed()
	{
		if (!legalToConfirm())
		{
			return;
		}
		AudioController.Play(activeCharacter.voiceType + "Confirm", 0.7f, 0.1f);
		base.choiceConfirmed();
		choosePath.choiceConfirmed();
		// The origin is taken again from the confirmed path just before the throw confirms, which
		// runs assignAI.
		chooseThrow.throwFromCell = choosePath.path.lastCell();
		chooseThrow.choiceConfirmed();
		NGUI_TacOverlay.tacOverlay.undoButton.SetActive(false);
	}
	
	public override void choiceCanceled()
	{
		base.choiceCanceled();
		choosePath.choiceCanceled();
		chooseThrow.choiceCanceled();
		NGUI_TacOverlay.tacOverlay.undoButton.SetActive(false);
	}
	
	public void undo()
	{
		// Undo clears the throw target first, then leaves the throw stage; only in the path stage
		// does it undo path steps.
		if (choosingForThrow)
		{
			if (chooseThrow.cellToThrowTo != null)
			{
				chooseThrow.unselectLocation();
			}
			else
			{
				switchToMoveChoice();
			}
		}
		else
		{
			choosePath.undoLastAction();
		}
	}
}
