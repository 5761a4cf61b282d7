/*
 * One squad's saved details, stored in PlayerPrefs as JSON under a key equal to this GameObject's
 * name, so each squad object needs a distinct name.
 */
using System.Collections;
using UnityEngine;

public class MetroSaveDataSquad : MetroSaveDataItem
{
	public int squadIndex;
	public string teamName = string.Empty;
	public bool isCreated;
	public int owned;
	
	public int SquadIndex
	{
		get
		{
			return squadIndex;
		}
		set
		{
			squadIndex = value;
		}
	}
	
	// Same values TeamInfo reads and writes, under the key "Squad{N}" (this object's name)
	public override void Load()
	{
		if (PlayerPrefs.HasKey(gameObject.name))
		{
			Hashtable hash = MiniJSON.jsonDecode(PlayerPrefs.GetString(gameObject.name)) as Hashtable;
			
			if (hash != null)
			{
				// A save without SquadIndex leaves the current value, but the other three keys
				// must be present.
				if (hash["SquadIndex"] != null)
				{
					squadIndex = int.Parse(hash["SquadIndex"].ToString());
				}
				teamName = hash["SquadName"].ToString();
				owned = int.Parse(hash["Owned"].ToString());
				isCreated = int.Parse(hash["Created"].ToString()) == 1;
			}
		}
	}
	
	public override void Save()
	{
		Hashtable hash = new Hashtable();
		hash.Add("SquadIndex", squadIndex);
		hash.Add("SquadName", teamName);
		hash.Add("Owned", owned);
		// The created flag is stored as 1 or 0 and read back as true only when it equals 1.
		if (isCreated)
		{
			hash.Add("Created", 1);
		}
		else
		{
			hash.Add("Created", 0);
		}
		PlayerPrefs.SetString(gameObject.name, hash.toJson());
	}
}
