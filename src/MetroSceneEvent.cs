/*
 * Drives the mission start button. Each frame it checks the difficulty toggles and, when the
 * selection changes, shows the best recorded time for this mission at that difficulty. On click it
 * pushes the UAV choice, difficulty and mission into GameManager, the mission save and
 * PlayerValues. It then sends an analytics event and loads the loading scene with sceneName as its
 * target.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MetroUI/OnClick Load Scene")]
public class MetroSceneEvent : MonoBehaviour
{
	public string sceneName;
	public MetroSelectToggle useUAV;
	public MetroSelectToggle[] difficulty;
	public MetroListDataMission mission;
	public MetroListDataMission nextMission;
	
	public TextMesh lblBestTime;
	public Color bestTimeColor;
	/// <summary>
	/// Caches the difficulty last shown so the label is rebuilt only on a change; -1 forces a
	/// rebuild on the first frame that has a selection.
	/// </summary>
	public int difficultySetTo = -1;
	
	void Update()
	{
		for (int i = 0; i < difficulty.Length; i++)
		{
			if (difficulty[i].selected)
			{
				int curDifficulty = difficulty[i].gameObject.GetComponent<MetroDifficultyCard>().difficulty;
				if (difficultySetTo != curDifficulty)
				{
					difficultySetTo = curDifficulty;
					MetroSaveDataMissions missions = MetroData.Instance.CreateMissionObject();
					// Difficulty cards are numbered from 1 and the mission save from 0, so card 2
					// reads slot 1; the mission is identified by its parent's name (category) and
					// its own name.
					int rating = missions.GetRating(mission.transform.parent.name, mission.gameObject.name, curDifficulty - 1);
					if (rating > 0)
					{
						float missionTime = missions.GetTime(mission.transform.parent.name, mission.gameObject.name, curDifficulty - 1);
						
						//want prettier numbers, 20.563 -> 20.56
						int precisionDigits = Mathf.RoundToInt(missionTime * 100.0f);
						missionTime = precisionDigits / 100.0f;
						
						// A stored time that rounds to 0 is shown as N/A.
						if (missionTime > 0)
						{
							lblBestTime.text = "<color='#" + LocalizedUILabel.ColorToHex(bestTimeColor) + "'>" + LocStrings.strings["bestTime"] + ": " + missionTime + " " + LocStrings.strings["secondsAbbrev"] + "</color>";
						}
						else
						{
							lblBestTime.text = "<color='#" + LocalizedUILabel.ColorToHex(bestTimeColor) + "'>" + LocStrings.strings["bestTime"] + ": N/A</color>";
						}
					}
					else
					{
						lblBestTime.text = string.Empty;
					}
				}
			}
		}
	}
	
	void OnClick()
	{
		if (MetroUISlider.Instance.NotScrolling())
		{
			if (useUAV)
			{
				GameManager.useUav = useUAV.selected;
			}
			
			// Defaults to 1 when no toggle is selected; if several are selected, the last one in
			// the array wins.
			int diff = 1;
			for (int i = 0; i < difficulty.Length; i++)
			{
				if (difficulty[i].selected)
				{
					diff = difficulty[i].gameObject.GetComponent<MetroDifficultyCard>().difficulty;
				}
			}
			
			GameManager.difficulty = diff;
			
			if (mission != null)
			{
				GameManager.currGameMode = mission.missionType;
				MetroSaveDataMissions save = MetroData.Instance.CreateMissionObject();
				save.activeMissionCategory = mission.transform.parent.name;
				save.activeMissionName = mission.gameObject.name;
				save.activeMissionDifficulty = diff - 1;
				save.Save();
				
				
				PlayerValues.currentMissionDifficulty = save.activeMissionDifficulty;
				PlayerValues.currentMissionLocation = save.activeMissionCategory;
				PlayerValues.currentMissionName = save.activeMissionName;
				
				
			}
		
			// With PlayerValues location short "X" and mission "M" the id is "terr_X_M"; these
			// values are updated above only when mission is set.
			string missionNameForApsalar = "terr_" + PlayerValues.currMissionLocationShort() + "_";
			missionNameForApsalar += PlayerValues.currentMissionName;
			Dictionary<string, object> eventArgs = new Dictionary<string, object>();
			eventArgs.Add("mission_id", missionNameForApsalar);
			Apsalar.SendEvent(eventArgs, "clk_begin_mission");
			
			PlayerValues.tutorialMode = false;
			MetroTab.lastPanel = transform.parent.name;
			LoadScreen.levelToLoad = sceneName;
			// The scene named in sceneName is not loaded directly; LoadingLand is loaded and
			// LoadScreen.levelToLoad carries the target.
			Application.LoadLevel("LoadingLand");
		}
	}
}
