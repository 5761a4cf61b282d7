/*
 * Keeps every saved custom gun in a static dictionary keyed by gun index and shared by all
 * instances, and stores it in PlayerPrefs as one JSON object of comma-joined fields. Load always
 * rebuilds the dictionary from PlayerPrefs, discarding unsaved changes, while Initialize does so
 * only when it is still null. Add and Remove change memory only and notify linked screens through
 * RefreshLinks; nothing is written until Save.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MetroSaveDataGuns : MetroSaveDataItem
{
	public static Dictionary<int, MetroGunSaveInfo> GunSave;
	
	const string saveKey = "GunDatabase";
	
	/// Loads the gun database if nothing has loaded it yet (the mission scenes use it without the menu's data)
	public static void Initialize()
	{
		if (GunSave == null)
		{
			LoadGuns();
		}
	}
	
	// The format is : { "gunIndex" : "baseGunId,originalGunId,customName,accuracy,weight,noise,damage,fireDelay,baseGunColor,
	//                    gripId,gripColor,suppId,suppColor,sightsId,sightsColor,irId,irColor,lightId,lightColor,gasId,triggerId" }
	static void LoadGuns()
	{
		// Starting empty each time means a missing key or an undecodable string leaves no guns
		// rather than stale ones.
		GunSave = new Dictionary<int, MetroGunSaveInfo>();
		
		if (PlayerPrefs.HasKey(saveKey))
		{
			Hashtable hash = MiniJSON.jsonDecode(PlayerPrefs.GetString(saveKey)) as Hashtable;
			
			if (hash != null)
			{
				foreach (string key in hash.Keys)
				{
					// Fields come back in the order Save writes them, and a value with fewer than
					// 21 fields makes the indexing throw.
					string[] vals = hash[key].ToString().Split(',');
					MetroGunSaveInfo gun = new MetroGunSaveInfo();
					gun.gunIndex = int.Parse(key);
					gun.baseGunId = vals[0];
					gun.originalGunId = vals[1];
					gun.customName = vals[2];
					gun.accuracy = int.Parse(vals[3]);
					// Floats are read and written with the invariant culture, so the decimal point
					// is always '.' and never a comma that Split would break apart.
					gun.weight = float.Parse(vals[4], CultureInfo.InvariantCulture);
					gun.noise = float.Parse(vals[5], CultureInfo.InvariantCulture);
					gun.damage = float.Parse(vals[6], CultureInfo.InvariantCulture);
					gun.fireDelay = float.Parse(vals[7], CultureInfo.InvariantCulture);
					gun.baseGunColor = int.Parse(vals[8]);
					gun.gripId = vals[9];
					gun.gripColor = int.Parse(vals[10]);
					gun.suppId = vals[11];
					gun.suppColor = int.Parse(vals[12]);
					gun.sightsId = vals[13];
					gun.sightsColor = int.Parse(vals[14]);
					gun.irId = vals[15];
					gun.irColor = int.Parse(vals[16]);
					gun.lightId = vals[17];
					gun.lightColor = int.Parse(vals[18]);
					gun.gasId = vals[19];
					gun.triggerId = vals[20];
					
					GunSave.Add(gun.gunIndex, gun);
				}
			}
		}
	}
	
	public override void Load()
	{
		LoadGuns();
	}
	
	public override void Save()
	{
		Hashtable hash = new Hashtable();
		
		foreach (KeyValuePair<int, MetroGunSaveInfo> kvp in GunSave)
		{
			MetroGunSaveInfo gun = kvp.Value;
			string vals = gun.baseGunId + "," + gun.originalGunId + "," + gun.customName + "," +
				gun.accuracy + "," + gun.weight.ToString(CultureInfo.InvariantCulture) + "," + gun.noise.ToString(CultureInfo.InvariantCulture) + "," +
				gun.damage.ToString(CultureInfo.InvariantCulture) + "," + gun.fireDelay.ToString(CultureInfo.InvariantCulture) + "," + gun.baseGunColor + "," +
				gun.gripId + "," + gun.gripColor + "," + gun.suppId + "," + gun.suppColor + "," +
				gun.sightsId + "," + gun.sightsColor + "," + gun.irId + "," + gun.irColor + "," +
				gun.lightId + "," + gun.lightColor + "," + gun.gasId + "," + gun.triggerId;
			
			hash.Add(kvp.Key.ToString(), vals);
		}
		
		PlayerPrefs.SetString(saveKey, hash.toJson());
	}
	
	/// Stores a copy of the gun under a new index and returns that index (0 is never used: it means "not a saved gun")
	public int Add(MetroGunSaveInfo aGun, string aCustomName)
	{
		Initialize();
		
		// The new index is one past the largest existing key, starting at 1: keys {1, 2, 5} give
		// 6, and an empty database gives 1.
		int index = 1;
		foreach (int key in GunSave.Keys)
		{
			if (key >= index)
			{
				index = key + 1;
			}
		}
		
		// The caller's object is copied, so later edits to it don't reach the saved gun.
		MetroGunSaveInfo gun = aGun.Copy();
		gun.gunIndex = index;
		// Name priority: the given custom name, then the localized name of the base gun, then the
		// base gun id itself.
		if (aCustomName != string.Empty)
		{
			gun.customName = aCustomName;
		}
		else if (LocStrings.strings.ContainsKey(gun.baseGunId))
		{
			gun.customName = LocStrings.strings[gun.baseGunId];
		}
		else
		{
			gun.customName = gun.baseGunId;
		}
		
		GunSave.Add(index, gun);
		RefreshLinks();
		return index;
	}
	
	public void Remove(MetroGunSaveInfo aGun)
	{
		GunSave.Remove(aGun.gunIndex);
		RefreshLinks();
	}
}
