/*
 * Keeps the equipment catalogue and the per-item counts in static dictionaries. LoadInventoryItems
 * parses the pipe-separated itemTypes resource into allEquipment, then calls
 * LoadInventoryEquipmentStates. That method rebuilds equipmentStatus from PlayerPrefs JSON and
 * gives zero counts to any catalogue item missing from the save. SaveInventoryEquipmentStates
 * writes the same format back. The availability queries read equipmentStatus, so loading must come
 * first; each new Inventory reloads both dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;


public class Inventory  {
	
	public class InventoryEquipmentPiece
	{
		public bool isStock;
		public int owned;
		public int equipped;
		
		/// <summary>
		/// False only when owned equals equipped; for example, 3 owned and 1 equipped counts as
		/// available.
		/// </summary>
		public bool Available { get { return (owned - equipped) == 0 ? false : true; } }
	};
	
	public static Dictionary<string, EquipmentPiece> allEquipment;
	public static Dictionary<string, InventoryEquipmentPiece> equipmentStatus;

	public Dictionary<string, int> consumables;
	public bool isSquadInventory;
	
	public Inventory ()
	{
		LoadInventoryItems();
	}
	
	
	
	public static void LoadInventoryItems()
	{
		ScDebug.Log("Loading inventory items");
		
		
		TextAsset csvItemFile = Resources.Load("itemTypes", typeof(TextAsset)) as TextAsset;
		
		StringReader reader = new StringReader(csvItemFile.text);
		
		string line = reader.ReadLine();
		
		allEquipment = new Dictionary<string, EquipmentPiece>();
		
		while(line != null)
		{
			// Every line kept here needs at least five fields, with numeric prices in fields 2 and
			// 3, or the indexing or int.Parse throws.
			if(line.StartsWith("//") || line.Length == 0) 
			{
				line = reader.ReadLine();
				continue;
			}
			
			// the format is : equipmentId | type | silverPrice | goldPrice | isStock
			string[] ss = line.Split('|');
			
			// create an equipment piece
			EquipmentPiece p = new EquipmentPiece();

			p.equipmentId = ss[0];
			
			p.silverPrice = int.Parse(ss[2]);

			p.goldPrice = int.Parse(ss[3]);
			
			p.equipmentType = StringToEquipmentType(ss[1]);
			
			p.isStock = ss[4] == "T";
			
			// A repeated equipmentId makes Dictionary.Add throw.
			allEquipment.Add(p.equipmentId, p);
			
			line = reader.ReadLine();
			if (line == null) { break; }
		}
		reader.Close();
		
		
		// now, load the saved equipment states
		LoadInventoryEquipmentStates();
	}

	
	public static void LoadInventoryEquipmentStates()
	{
		equipmentStatus = new Dictionary<string, InventoryEquipmentPiece>();
		
		if(PlayerPrefs.HasKey("InventoryEquipmentStates"))
		{
			Hashtable allEquipmentStates = MiniJSON.jsonDecode(PlayerPrefs.GetString("InventoryEquipmentStates")) as Hashtable;
		
			foreach(string key in allEquipmentStates.Keys)
			{
				// Each saved value is "owned,equipped,stockFlag", with 1 meaning stock, as written
				// by SaveInventoryEquipmentStates.
				string[] vals = allEquipmentStates[key].ToString().Split(',');
				InventoryEquipmentPiece p = new InventoryEquipmentPiece();
				
				p.owned = int.Parse(vals[0]);
				p.equipped = int.Parse(vals[1]);
				p.isStock = int.Parse(vals[2]) == 1;
				
				// Saved ids are kept even if the catalogue no longer lists them.
				equipmentStatus.Add(key, p);
			}
			
			// also, check to see if there is any equipment listed here that isn't loaded into the dictionary yet...  this can happen if new items are added to the game that a user doesn't have saved in his inventory
			foreach(string key in allEquipment.Keys)
			{
				if(!allEquipmentStates.ContainsKey(key))
				{
					// then we need to add it
					InventoryEquipmentPiece p = new InventoryEquipmentPiece();
				
					p.owned = 0;
					p.equipped = 0;
					p.isStock = allEquipment[key].isStock;
				
					equipmentStatus.Add(key, p);	
				}
			}
		}
		else
		{
			// just add all equipment at default values
			foreach(string key in allEquipment.Keys)
			{
				InventoryEquipmentPiece p = new InventoryEquipmentPiece();
				
				p.owned = 0;
				p.equipped = 0;
				p.isStock = allEquipment[key].isStock;
				
				equipmentStatus.Add(key, p);	
	
			}			
		}
	}
	
	
	public static void SaveInventoryEquipmentStates()
	{
		Hashtable allEquipmentStates = new Hashtable();
		
		foreach(string key in equipmentStatus.Keys)
		{
			// For example, owned 2, equipped 1 and stock give "2,1,1".
			string equipStates = equipmentStatus[key].owned.ToString() + "," + equipmentStatus[key].equipped.ToString() + "," + (equipmentStatus[key].isStock ? 1 : 0).ToString();
			
			allEquipmentStates.Add(key, equipStates);
		}
		
		PlayerPrefs.SetString("InventoryEquipmentStates", MiniJsonExtensions.toJson(allEquipmentStates));
	}
	
	
	/// <summary>
	/// Matches exact, case-sensitive names. Any other string becomes Consumable.
	/// </summary>
	public static EquipmentPiece.EquipmentType StringToEquipmentType(string s)
	{
		if(s == "uniform")
			return EquipmentPiece.EquipmentType.Uniform;
		if(s == "bodyArmor")
			return EquipmentPiece.EquipmentType.BodyArmor;
		if(s == "helmet")
			return EquipmentPiece.EquipmentType.Helmet;
		if(s == "gun")
			return EquipmentPiece.EquipmentType.Gun;
		if(s == "stock")
			return EquipmentPiece.EquipmentType.Stock;
		if(s == "trigger")
			return EquipmentPiece.EquipmentType.Trigger;
		if(s == "sightsOptics")
			return EquipmentPiece.EquipmentType.SightsOptics;
		if(s == "grip")
			return EquipmentPiece.EquipmentType.Grip;
		if(s == "railSystem")
			return EquipmentPiece.EquipmentType.RailSystem;
		if(s == "magazine")
			return EquipmentPiece.EquipmentType.Magazine;
		if(s == "muzzle")
			return EquipmentPiece.EquipmentType.Muzzle;
		if(s == "upperRail")
			return EquipmentPiece.EquipmentType.UpperRail;
		if(s == "sideRail")
			return EquipmentPiece.EquipmentType.SideRail;
		if(s == "barrel")
			return EquipmentPiece.EquipmentType.Barrel;
		if(s == "kitItem")
			return EquipmentPiece.EquipmentType.KitItem;
			
		//set to consumable by default
		return EquipmentPiece.EquipmentType.Consumable;
	}
	
	
	/// <summary>
	/// Scans every catalogue entry; an empty list means no item has that type.
	/// </summary>
	public static List<string> AllEquipmentIdsOfType(EquipmentPiece.EquipmentType desiredType)
	{
		List<string> allEquipmentOfType = new List<string>();
		
		foreach(string key in allEquipment.Keys)
		{
			if(allEquipment[key].equipmentType == desiredType)
				allEquipmentOfType.Add(key);
		}
		
		return allEquipmentOfType;		
	}

	public static List<EquipmentPiece> AllEquipmentPiecesOfType(EquipmentPiece.EquipmentType desiredType)
	{
		List<EquipmentPiece> allEquipmentOfType = new List<EquipmentPiece>();
		
		foreach(string key in allEquipment.Keys)
		{
			if(allEquipment[key].equipmentType == desiredType)
				allEquipmentOfType.Add(allEquipment[key]);
		}
		
		return allEquipmentOfType;		
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for an id missing from equipmentStatus.
	/// </summary>
	public static bool isItemAvailable(string itemID)
	{	
		return equipmentStatus[itemID].Available;
	}
	
	public static bool isItemAvailable(EquipmentPiece eP)
	{
		string itemID = eP.equipmentId;
		
		return isItemAvailable(itemID);
	}
	
	public static int numAvailableInInventory(string itemID)
	{
		// Owned minus equipped; for example, 5 owned with 2 equipped gives 3.
		return equipmentStatus[itemID].owned - equipmentStatus[itemID].equipped;
	}
	
	public static int numAvailableInInventory(EquipmentPiece eP)
	{
		string itemID = eP.equipmentId;
		
		return numAvailableInInventory(itemID);
	}

}
