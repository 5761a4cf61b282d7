/*
 * Describes a playable mission in the list. Equipping it, whatever aSoldier is, logs the mode,
 * stores the game mode and level ID in static fields, and then loads the LoadingLand scene, so
 * both values are already set when the scene change is requested.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Data Mission")]
public class MetroListDataMission : MetroListDataItem 
{
	public GameManager.GameMode missionType;
	
	public string opTitle;
	public string opObjective;
	public string opLocation;
	
	public string flagSpriteName;
	
	public string levelID;
	
	public string localizedLocationString;
	public string localizedMissionString;
	public Texture missionTex;
	public int[] difficultyUnlocks = new int[5];
	
	public MetroListDataMission nextMission;
	
	public override void OnEquip(int aSoldier, int aConsumableSlot = 0)
	{
		if(missionType == GameManager.GameMode.BombDefusal)
		{
			Debug.Log("setting type to bomb defusal");
		}
		else
		{
			Debug.Log("setting type to terrorist hunt");
		}
		
		GameManager.currGameMode = missionType;
		
		LoadScreen.levelToLoad = levelID;
		
		Application.LoadLevel("LoadingLand");
	}
}
