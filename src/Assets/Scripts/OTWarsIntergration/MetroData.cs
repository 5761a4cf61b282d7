/*
 * Keeps one shared data holder that owns a persistent "Data" GameObject built from the "Data"
 * resource, whose child categories hold MetroListDataItem entries and whose "Save" child holds
 * MetroSaveDataItem entries. Gold, Silver and XP are read and written straight through
 * PlayerPrefs. List lookups walk a category's children by name. Save items are found, or created
 * on demand, under "Save", and SaveAll asks each one to save itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetroData {
	
	private static MetroData instance = null;
	
	private Transform dataRoot = null;
	
	private MetroData() {
	}
		
	public static MetroData Instance {
		get {
			if (instance == null) {
				instance = new MetroData();
			}
			// dataRoot is checked again even when the instance already exists, so if the Data
			// object has been destroyed, a new one is instantiated from Resources and kept alive
			// across scene loads.
			if (instance.dataRoot == null) {
				GameObject data = GameObject.Instantiate(Resources.Load("Data") as GameObject) as GameObject;
	            GameObject.DontDestroyOnLoad(data);
				data.name = "Data";
				instance.dataRoot = data.transform;
			}
			return instance;
		}
		// Setting null makes the next get build a fresh instance together with a new Data object.
		set {
			instance = value;
		}
	}
	
	public static bool IsInstantiated {
		get {
			// Unlike the Instance getter, this creates nothing, and it also needs a scene object
			// named "Data" to be findable.
			return ((instance != null) && (instance.dataRoot != null) && (GameObject.Find("Data") != null));
		}
	}
	
	public int Gold {
		get {
			return PlayerPrefs.GetInt("GoldAmount", 0);
		}
		
		set {
			PlayerPrefs.SetInt("GoldAmount", value);
		}
	}
	
	public int Silver {
		get {
			// With no stored key Silver starts at PlayerValues.DEFAULT_SILVER, while Gold and XP
			// start at 0.
			return PlayerPrefs.GetInt("SilverAmount", PlayerValues.DEFAULT_SILVER); // starting amount of cash
		}
		
		set {
			PlayerPrefs.SetInt("SilverAmount", value);
		}
	}
	
	public int XP {
		get {
			// XP is stored under the key "GPAmount".
			return PlayerPrefs.GetInt("GPAmount", 0);
		}
		
		set {
			PlayerPrefs.SetInt("GPAmount", value);
		}
	}


    public int CurrentItemSlot {
        get;
        set;
    }

	public MetroListDataItem Get (string aCategory, string aName) {
		Transform category = MetroHelper.GetChild (dataRoot, aCategory);
		if (category == null) {
			UnityEngine.Debug.Log ("Couldn't find data category: " + aCategory);
			return null;
		}
		for (int i = 0; i < category.childCount; i++) {
			GameObject child = category.GetChild(i).gameObject;
			MetroListDataItem data = child.GetComponent<MetroListDataItem>();
			// A child needs both the component and an exact name match, and the first such child
			// wins when names repeat.
			if ((data) && (child.name == aName)) {
				return data;
			}
		}
		UnityEngine.Debug.Log ("Could not find data item: " + aCategory + "\\" + aName);
		return null;
	}

	public MetroSaveDataItem GetSave (string aName) {
        // The "Save" child is created first, so lookups on fresh data search an empty container
        // and do not find nothing to search.
        CheckSaveRoot();
		Transform saveItems = MetroHelper.GetChild (dataRoot, "Save");
		if (saveItems != null) {
			for (int i = 0; i < saveItems.childCount; i++) {
				MetroSaveDataItem saveData = saveItems.GetChild(i).GetComponent<MetroSaveDataItem>();
				if ((saveData) && (saveData.name == aName)) {
					return saveData;
				}
			}
		}
		return null;
	}
	
	public List<MetroListDataItem> GetCategory (string aCategory) {
		Transform category = MetroHelper.GetChild (dataRoot, aCategory);
		if (category == null) {
			UnityEngine.Debug.Log ("Couldn't find data category: " + aCategory);
			return null;
		}
		// The category object is expected to carry a MetroListData component.
		return category.gameObject.GetComponent<MetroListData>().data;
	}
	
	public MetroListData GetMetroListData (string aCategory) {
		Transform category = MetroHelper.GetChild (dataRoot, aCategory);
		if (category == null) {
			UnityEngine.Debug.Log ("Couldn't find data category: " + aCategory);
			return null;
		}
		return category.gameObject.GetComponent<MetroListData>();
	}
	
	public MetroSaveDataSquaddie GetSquaddie(int aSquadID, int aSoldierID) {
		// Save names follow "Sq{squad}Squaddie{soldier}", so squad 2, soldier 3 gives
		// "Sq2Squaddie3". The result is null if no such item exists, and the cast throws if the
		// item is another save type.
		return (MetroSaveDataSquaddie)GetSave ("Sq" + aSquadID + "Squaddie" + aSoldierID);
	}
	
	public MetroSaveDataSquaddie GetSquaddie(int aSoldierID) {
		// The squad comes from the "SelectedSquad" save item, which must already exist for
		// SquadIndex to be read.
		MetroSaveDataSquad squadData = (MetroSaveDataSquad)GetSave ("SelectedSquad");
		int squadID = squadData.SquadIndex;
		return (MetroSaveDataSquaddie)GetSave ("Sq" + squadID + "Squaddie" + aSoldierID);
	}
	
	public string GetSquaddieName (int aSoldierID) {
		MetroSaveDataSquaddie squaddieData = GetSquaddie(((MetroSaveDataSquad)GetSave ("SelectedSquad")).SquadIndex, aSoldierID);
		return squaddieData.firstName + " " + squaddieData.lastName;
	}
	
	
	private void CheckSaveRoot() {
	    if (dataRoot.FindChild("Save") == null) {
	        GameObject saveData = new GameObject("Save");
	        saveData.transform.parent = dataRoot;;    
	    }
	}
	
	/// <summary>
	/// Caches the "Save" transform the first time CreateSaveItem needs it.
	/// </summary>
	private Transform saveRoot;
	
	public void SaveAll () {
        CheckSaveRoot();
		Transform saveItems = dataRoot.FindChild("Save");
		for (int i = 0; i < saveItems.childCount; i++) {
			// Each child is looked up again by name through GetSave, which returns the first child
			// carrying that name.
			MetroSaveDataItem saveData = GetSave(saveItems.GetChild(i).name).GetComponent<MetroSaveDataItem>();
			if (saveData) {
				saveData.Save();
			}
		}
	}
	
	public MetroSaveDataInventory CreateInventoryObject() {
		MetroSaveDataInventory inv = CreateSaveItem<MetroSaveDataInventory>("Inventory");
		return inv;
	}
	
	public MetroSaveDataMissions CreateMissionObject() {
		MetroSaveDataMissions missions = CreateSaveItem<MetroSaveDataMissions>("Progression");
		return missions;
	}
	
	
	/// <summary>
	/// Find-or-create: it returns the existing save item of that name, or else adds a new
	/// GameObject with component T under the save root.
	/// </summary>
	private T CreateSaveItem<T>(string aName) where T:MetroSaveDataItem
	{
		if (saveRoot == null) {
			saveRoot = MetroHelper.GetChild(dataRoot, "Save");	
		}
		
		if (saveRoot == null) {
			saveRoot = new GameObject("Save").transform;
			saveRoot.parent = dataRoot;
		}
		
		// The cast throws if an item with this name exists but is a different save type.
		T saveItem = (T)GetSave(aName);
		if (saveItem == null) {
			// As it doesn't exist, create it
			GameObject saveObj = new GameObject(aName);
			saveItem = saveObj.AddComponent<T>();
	        saveObj.transform.parent = saveRoot;  
		}
		return saveItem;
	}

}
