using UnityEngine;
using System.Collections.Generic;

//a path drawn in the tutorial: only a path ending on the goal cell can be confirmed; the tutorial's look
//directions are fixed on the cells it names, and with autoRotate the end turns to the goal rotation by itself
public class ChooseTutorialPath : ChooseWaypointPath
{
	public class TutorialPathSettings
	{
		public bool autoRotate;
		public Vector2 goalCell;
		public float goalCellRotation;
		public List<CharacterPlacement> midLineRotations;
	}
	
	public TutorialPathSettings settings;
	
	public ChooseTutorialPath(PlayerCharacter _character, TutorialPathSettings _settings) : base(_character)
	{
		settings = _settings;
	}
	
	public ChooseTutorialPath(PlayerCharacter _character, TutorialPathSettings _settings, GridCell secondWaypointCell, float secondRotation) : base(_character, secondWaypointCell, secondRotation)
	{
		settings = _settings;
		applySettings();
	}
	
	public GridCell goal
	{
		get
		{
			return GridManager.gridManager.getCell(settings.goalCell);
		}
	}
	
	public override void checkChoice()
	{
		base.checkChoice();
		if (finishedDrawing)
		{
			finishedDrawing = false;
			applySettings();
		}
	}
	
	//fixes the look directions the tutorial asks for on the cells of the path
	public void applySettings()
	{
		if (settings.midLineRotations != null)
		{
			foreach (CharacterPlacement midPlace in settings.midLineRotations)
			{
				for (int i = 0; i < path.Length()-1; i++)
				{
					if (path.placements[i].cell == midPlace.cell)
					{
						path.placements[i].rot = midPlace.rot;
						path.makeFramePoint(i, true);
					}
				}
			}
		}
		if (settings.autoRotate && path.lastCell() == goal)
		{
			path.lastPlacement().rot = settings.goalCellRotation;
			path.makeFramePoint(path.Length()-1, false);
		}
		path.recalculateRotations();
	}
	
	public override bool legalToConfirm()
	{
		return base.legalToConfirm() && path.lastCell() == goal;
	}
}
