using UnityEngine;

//the path for a sprint or a ghost move: drawn like any other, reaching as far as that move goes in a turn
public class ChooseSprintPath : ChooseWaypointPath
{
	public ChooseSprintPath(PlayerCharacter _character, float _distanceMultiplier) : base(_character)
	{
		distanceMultiplier = _distanceMultiplier;
	}
	
	public ChooseSprintPath(PlayerCharacter _character, GridCell secondWaypointCell, float secondRotation, float _distanceMultiplier) : base(_character, secondWaypointCell, secondRotation)
	{
		distanceMultiplier = _distanceMultiplier;
	}
	
	public ChooseSprintPath(ChooseSprintPath oldChoice) : base(oldChoice)
	{
	}
}
