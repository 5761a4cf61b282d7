/*
 * Fills a mission card from mission data and keeps its UAV line current. SetData sets the texts,
 * flag, level art, scene to load, lock state and five difficulty cards. It also links the panel to
 * refreshes of the selected squad save, and OnDestroy removes that link. Update reads the
 * inventory every frame to show how many UAV consumables are held.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MetroMissionPanel : MonoBehaviour, IRefreshable
{
	void OnDestroy()
	{
		MetroData.Instance.GetSave("SelectedSquad").RemoveRefreshLink(this);
	}
	
	public MetroListDataMission data;
	
	void Update()
	{
		MetroSaveDataInventory inventory = MetroData.Instance.CreateInventoryObject();
		
		TextMesh useUAVText = MetroHelper.GetComponent<TextMesh>(transform, "UseUAVText");
		MetroSelectToggle toggle = MetroHelper.GetComponent<MetroSelectToggle>(transform, "UseUAV");
		
		// The localized text holds a {numUAVs} placeholder, which is replaced with the count.
		int numUAVs = inventory.HasItem("conUAV");
		if(numUAVs > 0)
		{
			useUAVText.text = LocStrings.strings["numUAVsAvailable"];
			useUAVText.text = useUAVText.text.Replace("{numUAVs}", string.Empty + numUAVs);
		}
		else
		{
			useUAVText.text = LocStrings.strings["noUAVs"];
		}
	}
	
	public void SetData(MetroListDataItem aData)
	{
		// The cast throws if the item is not mission data.
		data = (MetroListDataMission) aData;
		
		TextMesh title = MetroHelper.GetComponent<TextMesh>(transform, "OpTitle");
		TextMesh objective = MetroHelper.GetComponent<TextMesh>(transform, "OpObjective");
		TextMesh missionType = MetroHelper.GetComponent<TextMesh>(transform, "MissionType");
		UITexture art = MetroHelper.GetComponent<UITexture>(transform, "Art");
		UISprite flag = MetroHelper.GetComponent<UISprite>(transform, "Flag");
		MetroSceneEvent loadLevel = MetroHelper.GetComponent<MetroSceneEvent>(transform, "Continue");
		
		title.text = LocStrings.strings[data.localizedLocationString].ToUpper();
		objective.text = LocStrings.strings[data.localizedMissionString].ToUpper();
		
		// Modes other than these two leave the previous text in place.
		switch(data.missionType)
		{
		case GameManager.GameMode.BombDefusal:
			missionType.text = LocStrings.strings["bombDefusal"];
			break;
		case GameManager.GameMode.TerroristHunt:
			missionType.text = LocStrings.strings["terroristHunt"];
			break;
		}
		
		loadLevel.sceneName = data.levelID;
		flag.spriteName = data.flagSpriteName;
		// IDs containing BLD anywhere lose their first four characters, so an ID of BLD_abc loads
		// MapImages/ART_abc; other IDs are used unchanged.
		if ( data.levelID.Contains( "BLD" ) )
		{
			art.material = Resources.Load ( "MapImages/ART_"+data.levelID.Remove ( 0, 4 ), typeof(Material) ) as Material;
		}
		else
		{
			art.material = Resources.Load ( "MapImages/ART_"+data.levelID, typeof(Material) ) as Material;
		}
		art.uvRect = new Rect(0, 0, 0.6445313f, 0.7617188f);
		
		// Removing first keeps the panel linked only once, even when SetData runs again.
		MetroData.Instance.GetSave("SelectedSquad").RemoveRefreshLink(this);
		MetroData.Instance.GetSave("SelectedSquad").AddRefreshLink(this);
		
		int totalStars = PlayerValues.totalStars;
		// A locked mission hides every child and then shows only Locked with the required star
		// count. An unlocked mission shows every child, Locked included, so Locked is turned off
		// afterwards.
		if(totalStars < data.starsRequired)
		{
			for(int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
			
			GameObject locked = MetroHelper.GetChild(transform, "Locked").gameObject;
			MetroHelper.GetComponent<UILabel>(locked.transform, "NumStarsText").text = string.Empty + data.starsRequired;
			locked.SetActive(true);
		}
		else
		{
			for(int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(true);
			}
			MetroHelper.GetChild(transform, "Locked").gameObject.SetActive(false);
		}

		// update difficulties and locks
		for(int i = 1; i <= 5; i++)
		{
			MetroHelper.GetComponent<MetroDifficultyCard>(transform, "Difficulty" + i).SetData(data);
		}
		MetroHelper.GetComponent<MetroSceneEvent>(transform, "Continue").mission = data;
		
		Refresh();
	
	}
	
	public void Refresh()
	{
	}
}
