/*
 * Stores and restores one soldier's profile as a JSON object in PlayerPrefs under a key built from
 * squadID and soldierID, so both IDs must be set before Load or Save. Load decodes the stored
 * string with MiniJSON into the public fields, and Save builds a Hashtable from those same fields
 * and writes it back under the same key. GetLoadout and SetLoadout convert between the stored
 * loadout strings and a Loadout object. mySoldierPreviews filters the inherited refreshList down
 * to its soldier preview entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetroSaveDataSquaddie : MetroSaveDataItem
{
	public int squadID;
	public int soldierID;
	public string name;
	public string firstName;
	public string lastName;
	public int portrait;
	public int specID;
	public int level;
	public int experience;
	public int skillPoints;
	
	public string gun; //this holds a name for a copy
	/// <summary>
	/// Load parses this from "GunID" with no presence check, so every stored record needs that key,
	/// unlike the optional "Gun".
	/// </summary>
	public int gunId;
	public string uniform;
	public string vest;
	public string helmet;
	public int accuracy;
	public int reaction;
	public int health;
	public int speed;
	public int evasion;
	public int special;
	public bool hasSecondSlot;
	public string loadout;
	public string invSlot0;
	public string invSlot1;
	public int lifetimeKills;
	public int lifetimeAssists;
	public int lifetimeDamageTaken;
	public int lifetimeSpecialActions;
	public int uniformColor;
	public int vestColor;
	public int helmetColor;
	/// <summary>
	/// -1 means no patch; MetroSoldierMeshes.RefreshGuns adds a patch only for 0 or 1.
	/// </summary>
	public int patchID = -1;	
	
    public MetroSaveDataSquaddie()
    {
    }
	
	/// <summary>
	/// A new Loadout is built from the loadout string and both inventory slot strings, while
	/// SetLoadout below only writes the loadout string and leaves invSlot0 and invSlot1 as they
	/// are.
	/// </summary>
	public Loadout GetLoadout()
	{
		return new Loadout(loadout, invSlot0, invSlot1);
	}
	
	public void SetLoadout(Loadout aLoadout)
	{
		loadout = aLoadout.Save();
	}
	
	/// <summary>
	/// If the key is absent or the JSON does not decode to a Hashtable, every field keeps its
	/// current value.
	/// </summary>
	public override void Load()
	{
		if (PlayerPrefs.HasKey("Squad" + squadID + "Soldier" + soldierID))
		{
			string json = PlayerPrefs.GetString("Squad" + squadID + "Soldier" + soldierID);
			
			Hashtable hash = MiniJSON.jsonDecode(json) as Hashtable;
			
			if (hash != null)
			{
				firstName = hash["FirstName"].ToString();
				lastName = hash["LastName"].ToString();
				name = firstName + " " + lastName;
				experience = int.Parse(hash["Experience"].ToString());
				level = int.Parse(hash["Level"].ToString());
				skillPoints = int.Parse(hash["SkillPoints"].ToString());
				portrait = int.Parse(hash["Mugshot"].ToString());
				// Reset before the optional read so a patch from an earlier record does not carry
				// over when "PatchID" is missing.
				patchID = -1;
				if (hash["PatchID"] != null){
					patchID = int.Parse(hash["PatchID"].ToString());
				}
				specID = int.Parse(hash["Spec"].ToString());
				health = int.Parse(hash["HealthLv"].ToString());
				speed = int.Parse(hash["SpeedLv"].ToString());
				accuracy = int.Parse(hash["AccuracyLv"].ToString());
				evasion = int.Parse(hash["EvasionLv"].ToString());
				reaction = int.Parse(hash["ReactionLv"].ToString());
				special = int.Parse(hash["SpecialLv"].ToString());
				lifetimeKills = int.Parse(hash["LifetimeKills"].ToString());
				lifetimeAssists = int.Parse(hash["LifetimeAssists"].ToString());
				lifetimeDamageTaken = int.Parse(hash["LifetimeDamageTaken"].ToString());
				lifetimeSpecialActions = int.Parse(hash["LifetimeSpecialActions"].ToString());
				// When "HasSecondSlot" is missing, hasSecondSlot keeps its current value instead
				// of being reset; Save writes it as 1 or 0.
				if (hash.Contains("HasSecondSlot"))
				{
					int val = int.Parse(hash["HasSecondSlot"].ToString());
					hasSecondSlot = (val == 1);
				}
				bool hasGun = hash["Gun"] != null;
				if (hasGun)
				{
					gun = hash["Gun"].ToString();
				}
				else
				{
					gun = "gunSOPMOD1"; //hardcoded fallback 
				}
				gunId = int.Parse(hash["GunID"].ToString());
				// A missing "Loadout" leaves the current loadout string in place.
				if (hash["Loadout"] != null)
				{
					loadout = hash["Loadout"].ToString();
				}
				
				invSlot0 = hash["InvSlot0"].ToString();
				invSlot1 = hash["InvSlot1"].ToString();
				uniform = hash["Uniform"].ToString();
				vest = hash["Vest"].ToString();
				helmet = hash["Helmet"].ToString();
				// A missing color key gives -1, the same default used for each of the three
				// colors.
				uniformColor = (hash.ContainsKey("UniformColor") ? int.Parse(hash["UniformColor"].ToString()) : -1);
				vestColor = (hash.ContainsKey("VestColor") ? int.Parse(hash["VestColor"].ToString()) : -1);
				helmetColor = (hash.ContainsKey("HelmetColor") ? int.Parse(hash["HelmetColor"].ToString()) : -1);
				
			}
		}
	}
	
	public override void Save()
	{
		// Every field is written on each save, so the stored record is replaced as a whole rather
		// than merged.
		Hashtable hash = new Hashtable();
		hash.Add("FirstName", firstName);
		hash.Add("LastName", lastName);
		hash.Add("Spec", specID);
		hash.Add("SkillPoints", skillPoints);
		hash.Add("Experience", experience);
		hash.Add("Level", level);
		hash.Add("Mugshot", portrait);
		hash.Add("PatchID", patchID);
		hash.Add("HealthLv", health);
		hash.Add("SpeedLv", speed);
		hash.Add("AccuracyLv", accuracy);
		hash.Add("SpecialLv", special);
		hash.Add("EvasionLv", evasion);
		hash.Add("ReactionLv", reaction);
		hash.Add("LifetimeKills", lifetimeKills);
		hash.Add("LifetimeAssists", lifetimeAssists);
		hash.Add("LifetimeDamageTaken", lifetimeDamageTaken);
		hash.Add("LifetimeSpecialActions", lifetimeSpecialActions);
		if (hasSecondSlot)
		{
			hash.Add("HasSecondSlot", 1);
		}
		else
		{
			hash.Add("HasSecondSlot", 0);
		}
		
		
		hash.Add("Gun", gun);
		hash.Add("GunID", gunId);
		hash.Add("Loadout", loadout);
		
		hash.Add("InvSlot0", invSlot0);
		hash.Add("InvSlot1", invSlot1);
		hash.Add("Uniform", uniform);
		hash.Add("Vest", vest);
		hash.Add("Helmet", helmet);
		hash.Add("UniformColor", uniformColor);
		hash.Add("VestColor", vestColor);
		hash.Add("HelmetColor", helmetColor);
		
		// With squadID 2 and soldierID 3 the key is "Squad2Soldier3", the same key Load reads.
		PlayerPrefs.SetString("Squad" + squadID + "Soldier" + soldierID, hash.toJson());
	}
	
	/// <summary>
	/// Returns the refreshList entries that are MetroSoldierPreview, in list order, or an empty
	/// list if there are none.
	/// </summary>
	public List<MetroSoldierPreview> mySoldierPreviews()
	{
		List<MetroSoldierPreview> previews = new List<MetroSoldierPreview>();
		foreach (IRefreshable item in refreshList)
		{
			MetroSoldierPreview preview = item as MetroSoldierPreview;
			if (preview != null)
			{
				previews.Add(preview);
			}
		}
		return previews;
	}
}
