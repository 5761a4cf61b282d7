/*
 * Base shop entry for list items: holds price, unlock and display settings, reads ownership from
 * the saved inventory, and defines virtual stat methods that subclasses override (the base reports
 * no stats). OnPurchase spends silver and records the item in the inventory, the gun database via
 * addGun, or a PlayerPrefs counter, then sends analytics events, refreshes linked views and saves.
 * OnEquip writes the item into a squad member's slot by category, which comes from the parent
 * object's name. UI objects register through AddRefreshLink so that RefreshLinks can tell them to
 * redraw.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MetroUI/Data Item")]
public class MetroListDataItem : MonoBehaviour
{
	/// <summary>
	/// This field hides the inherited Object.name, so name can differ from gameObject.name;
	/// inventory keys use gameObject.name, while OnEquip stores this field.
	/// </summary>
	public string name;
	public string description;
	public string icon;
	public int silverCost;
	
	public int starsRequired;
	
	/// In this case, pass a PlayerPrefs string.
	/// MetroListDataItem structure will read a PlayerPrefs value to check for IAP status
	public string iapLock;
	
	public bool owned;
	
	public bool invisibleBeforeStarThreshold;
	
	/// <summary>
	/// The star gate is checked first: with invisibleBeforeStarThreshold set and too few stars, the
	/// item stays hidden. Otherwise a non-empty iapLock hides it until that PlayerPrefs key holds a
	/// non-zero int.
	/// </summary>
	public bool HiddenObject
	{
		get
		{
			if(invisibleBeforeStarThreshold && starsRequired > PlayerValues.totalStars)
			{
				return true;
			}
			
			if(iapLock != string.Empty)
			{
				return PlayerPrefs.GetInt(iapLock, 0) == 0;
			}
			
			return false;
		}
	}
	
	public string iapId;
	
	/// We can use a string here if ff the item's prefs string is meant to accumulate more over time.
	/// For example, if it supports both bullet and gun string, we would pass "gun"
	public string personalPlayerPref = string.Empty;
	
	/// If statement to control whether or not the item can be bought multiple times
	public bool multiPurchase = true;
	
	/// count = 1 by default, should be used for consumables
	public int count = 1;
	
	public string previewResourceString;
	public string previewSquadImage;
	public Vector3 previewPosition = new Vector3(463,-212,-40);
	public float previewScale = 500.0f;
	
	/// For items where its icon is too small and needs to be scaled up
	public float iconScaleMultiplier = 1.0f;
	
	public bool globalConsumable;
	
	public bool isGun;
	
	public int playerPrefsQty;
	
	/// <summary>
	/// Ownership is read once here from the inventory count for gameObject.name; any item that
	/// costs no silver is treated as owned.
	/// </summary>
	private void Start () 
	{
		MetroSaveDataInventory inv = (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");
		owned = (inv.HasItem(gameObject.name) > 0);
		if(silverCost <= 0)
		{
			owned = true;
		}
	}
	
	/// <summary>
	/// Shared palette of ten colours, separate from the per-instance colorOptions.
	/// </summary>
	public static Color[] colors = new Color[]
	{
		new Color(79.0f/255.0f, 103.0f/255.0f, 75.0f/255.0f),
		new Color(190.0f/255.0f, 182.0f/255.0f, 132.0f/255.0f),
		new Color(183.0f/255.0f, 79.0f/255.0f, 79.0f/255.0f),
		new Color(132.0f/255.0f, 171.0f/255.0f, 190.0f/255.0f),
		new Color(1,0,1),
		new Color(0,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
	};
	
	public enum ItemAtlas
	{
		none,
		gun,
		consumables,
		gear,
	}
	
	public Color[] colorOptions = new Color[10];
	
	public ItemAtlas myAtlas;
	
	public virtual int GetStatCount()
	{
		return 0;
	}
	
	public virtual string GetStatName(int aIndex)
	{
		return "Default";
	}
	
	public virtual string GetStatDesc(int aIndex)
	{
		return string.Empty;
	}
	
	public virtual float GetStatValue(int aIndex)
	{
		return 1.0f;
	}
	
	/// <summary>
	/// Reads weapon fields through an as-cast, so it must be called on a MetroListDataWeapon. With
	/// no baseGunId in includedParts, a new record is built from the weapon's stats, keyed by its
	/// object name, and added with an empty second argument. Otherwise includedParts itself is
	/// stored under this item's name, and the stats copied above are not used.
	/// </summary>
	public void addGun()
	{
		MetroSaveDataGuns gunDB = (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");
		MetroGunSaveInfo gunInfo = new MetroGunSaveInfo();
		
		MetroListDataWeapon myGun = this as MetroListDataWeapon;
		
		gunInfo.accuracy = myGun.accuracy;
		gunInfo.weight = myGun.weight;
		gunInfo.noise = myGun.noise;
		gunInfo.damage = myGun.damage;
		gunInfo.fireDelay = myGun.fireDelay;
		gunInfo.originalGunId = myGun.gameObject.name;
		
		if(gameObject.GetComponent<MetroListDataWeapon>().includedParts.baseGunId == string.Empty)
		{
			gunInfo.baseGunId = gameObject.name;
			gunDB.Add(gunInfo, string.Empty);
		}
		else
		{
			gunInfo = gameObject.GetComponent<MetroListDataWeapon>().includedParts;
			gunInfo.originalGunId = myGun.gameObject.name;
			gunDB.Add(gunInfo, name);
		}
		
	}
	
    /// <summary>
    /// Items with no personalPlayerPref go into the inventory (or the gun database for guns) and
    /// count as a virtual purchase. Items that have one only add playerPrefsQty to their savItem_
    /// counter in PlayerPrefs. Both paths deduct silverCost, report the spend, refresh links and
    /// save.
    /// </summary>
    public virtual void OnPurchase(int aColor)
    {
		if(personalPlayerPref == string.Empty)
		{
			Dictionary<string, object> apsalarInfo = new Dictionary<string, object>();
			if(isGun)
			{
				apsalarInfo.Add("type", "Weapon");
			    addGun();
			}
			else
			{
				apsalarInfo.Add("type", GetCategory());
			    MetroSaveDataInventory inv = (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");
			    // A held item is added again only when multiPurchase allows repeats.
			    if(inv.HasItem(gameObject.name) == 0 || multiPurchase)
			    {
					inv.AddItem(gameObject.name, GetCategory(), aColor);
			    }
			}
			    
			apsalarInfo.Add("item", gameObject.name);
			// These before-purchase values are captured while silver and the purchase counter are
			// still unchanged, which is why the deduction and the increment come later.
			apsalarInfo.Add("stars_before_purchase", PlayerValues.totalStars);
			apsalarInfo.Add("virtual_money_before_purchase", PlayerValues.silver);
			int numPrevVirtualPurchases = PlayerValues.totalVirtPurchases;
			int numPrevRealPurchases = PlayerValues.totalRealPurchases;
			
			apsalarInfo.Add("num_prev_virtual_purchases", string.Empty + numPrevVirtualPurchases);
			apsalarInfo.Add("num_prev_real_purchases", string.Empty + numPrevRealPurchases);
			apsalarInfo.Add("num_completed_missions", PlayerValues.totalCompletedMissions);
			apsalarInfo.Add("num_squads", PlayerValues.numTotalTeams);
			apsalarInfo.Add("num_sessions_total", PlayerValues.totalLaunches);
			
			Apsalar.SendEvent(apsalarInfo, @"purchase_virtual_all");
			// The category event carries the same fields minus type, since the category is already
			// in its event name.
			apsalarInfo.Remove("type");
			
		    Apsalar.SendEvent(apsalarInfo, "purchase_virtual_" + GetCategory());
			
		    MetroData.Instance.Silver -= silverCost;
			
			Dictionary<string, object> apsalarInfo2 = new Dictionary<string, object>();
			
			apsalarInfo2.Add("spent_on", GetCategory());
			apsalarInfo2.Add("amount", string.Empty + silverCost);
			
			Apsalar.SendEvent(apsalarInfo2, "virtual_currency_spent");
			
			PlayerValues.totalVirtPurchases++;
			MetroHeaderBar.Instance.UpdateBar();
		}
		else
		{
			PlayerPrefs.SetInt("savItem_" + personalPlayerPref, PlayerPrefs.GetInt("savItem_" + personalPlayerPref, 0) + playerPrefsQty);
			
			MetroData.Instance.Silver -= silverCost;

			Dictionary<string, object> apsalarInfo2 = new Dictionary<string, object>();
			
			apsalarInfo2.Add("spent_on", GetCategory());
			apsalarInfo2.Add("amount", silverCost);
			
			Apsalar.SendEvent(apsalarInfo2, "virtual_currency_spent");
			
			MetroHeaderBar.Instance.UpdateBar();
		}
		
		RefreshLinks();
		
		MetroData.Instance.SaveAll();
    }
	
	public virtual void BoughtTheThing()
	{
		MetroSaveDataInventory inv = (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");
		if(inv.HasItem(gameObject.name) == 0 || multiPurchase)
		{
			inv.AddItem(gameObject.name, GetCategory());
		}
	}
	
	/// <summary>
	/// Consumables use aConsumableSlot 1 for invSlot0 and any other value for invSlot1. Gear
	/// categories swap in this item and return the previous piece to the inventory. Any other
	/// category logs and returns before anything is saved.
	/// </summary>
	public virtual void OnEquip(int aSoldier, int aConsumableSlot = 0)
	{
		MetroSaveDataSquaddie squaddie = MetroData.Instance.GetSquaddie(PlayerValues.CurrentlySelectedSquadIndex, aSoldier);
		MetroSaveDataInventory inv = (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");
		
		string unequipped = string.Empty;
		
		string category = GetCategory();
		
		if(category == "Consumables")
		{
			if(aConsumableSlot == 1)
			{
				squaddie.invSlot0 = name;
			}
			else
			{
				squaddie.invSlot1 = name;
			}
		}
		else if(category == "GearHelmets")
		{
			unequipped = squaddie.helmet;
			squaddie.helmet = name;
		}
		else if(category == "GearUniforms")
		{
			unequipped = squaddie.uniform;
			squaddie.uniform = name;
		}
		else if(category == "GearVests")
		{
			unequipped = squaddie.vest;
			squaddie.vest = name;
		}
		else
		{
			Debug.Log("didnt equip nothin'");
			return;
		}
		
		MetroSaveDataSquad currSquad = (MetroSaveDataSquad)MetroData.Instance.GetSave("SelectedSquad");
		currSquad.RefreshLinks();
		
		// The equipped item leaves the inventory, and the replaced piece, if any, goes back under
		// the same category.
		inv.Remove(name);
		if(unequipped != string.Empty)
		{
			inv.AddItem(unequipped, category);
		}
		
		MetroData.Instance.SaveAll();
	}
	
	public virtual void OnSelect()
	{
		RefreshLinks();
	}
	
	public virtual bool IsSelected()
	{
		return false;
	}
	
	List<IRefreshable> refreshList = new List<IRefreshable>();
	
	public void AddRefreshLink(IRefreshable aRefreshObject)
	{
		refreshList.Add(aRefreshObject);
	}
	
	public void RemoveRefreshLink(IRefreshable aRefreshObject)
	{
		refreshList.Remove(aRefreshObject);
	}
	
	/// <summary>
	/// Null entries are skipped but stay in the list until RemoveRefreshLink removes them.
	/// </summary>
	public void RefreshLinks()
	{
		for(int i = 0; i < refreshList.Count; i++)
		{
			if(refreshList[i] != null)
			{
				refreshList[i].Refresh();
			}
		}
	}
	
	/// <summary>
	/// Needs a parent transform; its name is the category string used by OnEquip, the inventory and
	/// analytics.
	/// </summary>
	public string GetCategory()
	{
		return transform.parent.name;
	}
	
	/// <summary>
	/// Returns null for ItemAtlas.none, matching hasIconAtlas.
	/// </summary>
	public UIAtlas getIconAtlas()
	{
		switch(myAtlas)
		{
			case ItemAtlas.gun:
				return MetroUISlider.Instance.gunAtlas;
			case ItemAtlas.gear:
				return MetroUISlider.Instance.gearAtlas;
			case ItemAtlas.consumables:
				return MetroUISlider.Instance.consumablesAtlas;
		}
		
		return null;	
	}
	
	public bool hasIconAtlas()
	{
		if(myAtlas == ItemAtlas.none)
			return false;
		return true;
	}
}
