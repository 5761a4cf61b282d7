/*
 * Describes one squad slot in the squad list. Its five stats are averages over four squad members
 * read from saves named "Sq" + squadIndex + "Squaddie1" to "Squaddie4". The defaults are used
 * while the squad's own save is missing or not created. Selecting a created squad makes it current
 * and refreshes both it and the previously selected entry. Selecting an empty slot, or buying one,
 * starts squad creation.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Data Squad")]
public class MetroListDataSquad : MetroListDataItem 
{
	public int startingLevel = 1;
	
	public string defaultGun;
	public string defaultUniform;
	public string defaultVest;
	public string defaultHelmet;
	
	public int defaultAccuracy = 50;	
	public int defaultReaction = 50;	
	public int defaultHealth = 50;
	public int defaultSpeed = 50;
	public int defaultEvasion = 50;
	public int defaultSpecial = 50;
	
	public int squadIndex;
	
	public float accuracy;
	public float reaction;
	public float health;
	public float speed;
	public float evasion;
	
	public string defaultCustomName;
	
	public override int GetStatCount()
	{
		return 5;
	}
	
	public override string GetStatName(int aIndex)
	{
		switch(aIndex)
		{
			case 0:
		    {
				return LocStrings.strings["accuracy"];
			}
			case 1:
		    {
				return LocStrings.strings["reaction"];
			}
			case 2:
		    {
				return LocStrings.strings["health"];
			}
			case 3:
		    {
				return LocStrings.strings["speed"];
			}
			case 4:
		    {
				return LocStrings.strings["evasion"];
			}
		}
		
		return "Error";
	}
	
	/// <summary>
	/// Stats are on a 0..100 scale: members with accuracy 40, 60, 50 and 70 average 55, giving
	/// 0.55, and an uncreated squad shows the default 50 as 0.5.
	/// </summary>
	public override float GetStatValue(int aIndex)
	{
		switch(aIndex)
		{
			case 0:
		    {
				return avgAccuracy() / 100.0f;
			}
			case 1:
		    {
				return avgReaction() / 100.0f;
			}
			case 2:
		    {
				return avgHealth() / 100.0f;
			}
			case 3:
		    {
				return avgSpeed() / 100.0f;
			}
			case 4:
		    {
				return avgEvasion() / 100.0f;
			}
		}
		
		return 0;
	}
	
	public override string GetStatDesc(int aIndex)
	{
		// Multiplies the bar value back to the 0..100 average, so 0.55 prints "55".
		return string.Empty + GetStatValue(aIndex) * 100; 
	}
	
	public override bool IsSelected()
	{
		MetroSaveDataSquad squad = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + squadIndex);
		
		if(squad != null && squad.isCreated && PlayerValues.CurrentlySelectedSquadIndex == squadIndex)
		{
			return true;
		}
		
		return false;
	}
	
	public override void OnSelect()
	{
		MetroSaveDataSquad squad = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + squadIndex);
		MetroSaveDataSquad selectedSquad = (MetroSaveDataSquad)MetroData.Instance.GetSave("SelectedSquad");
		
		// Looked up before SquadIndex is overwritten below, so this is the entry that was selected
		// until now and still needs redrawing.
		MetroListDataItem selectedSquadLibraryItem = MetroData.Instance.Get("Squads", "Squad" + selectedSquad.SquadIndex);
		
		// A missing or uncreated squad cannot be selected and starts creation instead.
		if(squad != null && squad.isCreated)
		{
			selectedSquad.SquadIndex = squadIndex;
			PlayerValues.CurrentlySelectedSquadIndex = squadIndex;
			
			selectedSquad.RefreshLinks();
			
			// Unity's bool conversion skips the refresh when no list item exists for that index.
			if(selectedSquadLibraryItem)
			{
				selectedSquadLibraryItem.RefreshLinks();
			}
			
			MetroData.Instance.SaveAll();
			MetroUISlider.Instance.ScrollTo("SquadPanel");
		}
		else
		{
			startSquadCreation();
		}
		
		// Runs in both branches so this entry's own views redraw too.
		base.OnSelect();
	}
	
	public void startSquadCreation()
	{
		MetroUISlider.Instance.ScrollTo("PortraitPanel1");
		
		// Creation data is started before the first creation manager rebuilds meshes and portraits
		// and reads the names.
		MetroSquadCreationData.startCreation(squadIndex);
		MetroUISlider.Instance.squadCreationManagers[0].refreshMeshes();
		MetroUISlider.Instance.squadCreationManagers[0].refreshPortraits();
		MetroUISlider.Instance.squadCreationManagers[0].setFirstNameText(MetroSquadCreationData.getCurrentFirstName());
		MetroUISlider.Instance.squadCreationManagers[0].setLastNameText(MetroSquadCreationData.getCurrentLastName());
	}
	
	public float avgAccuracy()
	{
		MetroSaveDataSquad squad = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + squadIndex);
		
		float retVal = 0.0f;
		
		if(squad != null && squad.isCreated)
		{
			// Averages over exactly four members, numbered 1 to 4 in the save key.
			for(int i = 0; i < 4; i++)
			{
				MetroSaveDataSquaddie squaddie = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + squadIndex + "Squaddie" + (i + 1));
				retVal += squaddie.accuracy;
			}
			
			return retVal / 4.0f;
		}
		
		return defaultAccuracy;
	}
	
	public float avgSpeed()
	{
		MetroSaveDataSquad squad = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + squadIndex);
		
		float retVal = 0.0f;
		
		if(squad != null && squad.isCreated)
		{
			for(int i = 0; i < 4; i++)
			{
				MetroSaveDataSquaddie squaddie = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + squadIndex + "Squaddie" + (i + 1));
				retVal += squaddie.speed;
			}
			
			return retVal / 4.0f;
		}
		
		return defaultSpeed;
	}
	
	public float avgReaction()
	{
		MetroSaveDataSquad squad = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + squadIndex);
		
		float retVal = 0.0f;
		
		if(squad != null && squad.isCreated)
		{
			for(int i = 0; i < 4; i++)
			{
				MetroSaveDataSquaddie squaddie = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + squadIndex + "Squaddie" + (i + 1));
				retVal += squaddie.reaction;
			}
			
			return retVal / 4.0f;
		}
		
		return defaultReaction;
	}
	
	public float avgEvasion()
	{
		MetroSaveDataSquad squad = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + squadIndex);
		
		float retVal = 0.0f;
		
		if(squad != null && squad.isCreated)
		{
			for(int i = 0; i < 4; i++)
			{
				MetroSaveDataSquaddie squaddie = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + squadIndex + "Squaddie" + (i + 1));
				retVal += squaddie.evasion;
			}
			
			return retVal / 4.0f;
		}
		
		return defaultEvasion;
	}
	
	public float avgHealth()
	{
		MetroSaveDataSquad squad = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + squadIndex);
		
		float retVal = 0.0f;
		
		if(squad != null && squad.isCreated)
		{
			for(int i = 0; i < 4; i++)
			{
				MetroSaveDataSquaddie squaddie = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + squadIndex + "Squaddie" + (i + 1));
				retVal += squaddie.health;
			}
			
			return retVal / 4.0f;
		}
		
		return defaultHealth;
	}
	
	public override void OnPurchase (int aColor)
	{
		// Purchase bookkeeping runs first, then the player goes straight into creating the new
		// squad.
		base.OnPurchase (aColor);
		
		startSquadCreation();
	}
}
