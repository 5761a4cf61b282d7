/*
 * Scrolls to a named panel on click, closing any fullscreen view first. The first jump to
 * CampaignPanel offers the tutorial instead, and MainPanel is reached only once a squad exists.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/OnClick Jump To Panel")]
public class MetroJumpToEvent : MonoBehaviour
{
	public string panelName;
	public bool disableFullscreenOnJump;
	
	private void OnClick()
	{
		// With disableFullscreenOnJump set, an open fullscreen view lets the click through even
		// during a scroll.
		if(enabled && (MetroUISlider.Instance.NotScrolling() ||
			(disableFullscreenOnJump && MetroFullscreenView.ActiveInstance != null)))
		{
			Apsalar.SendEvent("clk_jumpTo_" + panelName);
			
			if(MetroFullscreenView.ActiveInstance != null)
			{
				MetroFullscreenView.ActiveInstance.SetFullscreen(false);	
			}
			
			// Special case for training
			if(panelName == "CampaignPanel" && 
				!PlayerPrefs.HasKey("TrainingPrompt"))
			{
				// The key is stored before asking, so the question appears once. Either answer's
				// callback does the navigation, hence the return.
				PlayerPrefs.SetInt("TrainingPrompt",1);
				MetroMessageBox.Show(LocStrings.strings["tutorial?"], 
					LocStrings.strings["startTutorialQuestion"], MetroMsg.OKCancel,                    
					EnterTheTrainingZone,
					LocStrings.strings["yes"], 
					ToCampaignPanel, 
					LocStrings.strings["no"], null);
				return;
			}
			
			// Special case for MainPanel
			if(panelName == "MainPanel")
			{
				// Squads are saved as Squad1 to Squad5. If none is created, the click does
				// nothing.
				bool squadReady = false;
				// look through all squads, make sure at least one is created
				for (int i = 1; i < 6; i++)
				{
						MetroSaveDataSquad squadData =
							(MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + i);
						if(squadData.isCreated)
						{
							squadReady = true;
							break;
						}
				}
				if(!squadReady)
				{
					return;
				}
			}
			MetroUISlider.Instance.ScrollTo(panelName);
		}
	}
	
	public void EnterTheTrainingZone()
	{
		PlayerValues.tutorialMode = true;
		MetroTab.lastPanel = "MainPanel"; //on clicking 'return' it should return to main panel.
		LoadScreen.levelToLoad = "TutorialLand2";
		Application.LoadLevel("LoadingLand");
	}
	
	public void ToCampaignPanel()
	{
		MetroUISlider.Instance.ScrollTo("CampaignPanel");
	}
}
