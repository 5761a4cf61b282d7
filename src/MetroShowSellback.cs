/*
 * Runs the sell-back panel. A click points both custom lists at this component's data and sell
 * callbacks, then scrolls to the panel. GetGunList offers owned guns that no soldier is using,
 * priced by base cost plus attachments, and GetItemList offers inventory items outside the Squads
 * category along with their counts. A sale adds the resale share of the value to silver, removes
 * the entry from its save, refreshes the list and saves everything. An empty list gets a single
 * "None" card with null data, which the sell handlers ignore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MetroShowSellback : MonoBehaviour
{
	/// <summary>
	/// Share of full value paid on resale; the int cast truncates, so a value of 333 pays 249
	/// rather than 249.75.
	/// </summary>
	const float resellValue = 0.75f;
	
	public MetroItemListCustom gunList;
	public MetroItemListCustom itemList;
	public string panelName;
	public UIAtlas blankAtlas;
	
    void OnClick()
    {		
		if (MetroUISlider.Instance.NotScrolling() && enabled)
		{
			
			gunList.onRefreshData = GetGunList;
			gunList.onSelectItem = OnSellGun;
			
			itemList.onRefreshData = GetItemList;
			itemList.onSelectItem = OnSellItem;
			
			MetroUISlider.Instance.ScrollTo(panelName);
		}
    }
	
	public void GetGunList(out List<object> aData, out List<MetroCardDisplayData> aDisplay)
	{
		aData = new List<object>();
		aDisplay = new List<MetroCardDisplayData>();
		
		MetroSaveDataGuns save = (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");
		List<MetroGunSaveInfo> weapons = new List<MetroGunSaveInfo>();
		foreach (var item in MetroSaveDataGuns.GunSave)
		{
			MetroListDataWeapon gun = ((MetroListDataWeapon)(MetroData.Instance.Get("Guns", item.Value.baseGunId)));
			
            int ownerSquadID = 0;
            int ownerSquaddieId = 0;
            // Only the in-use flag matters here; the owner IDs it reports are not used.
            bool InUse = MetroOwnedWeaponList.GunIdInUse(item.Value.gunIndex, out ownerSquaddieId, out ownerSquadID);
			
			//only display guns not owned by players or loadouts
			if (!InUse)
			{
				aData.Add(item.Value);
				// The card shows the full gun value, not the resale amount.
				aDisplay.Add(new MetroCardDisplayData(item.Value.customName, gun.getIconAtlas(), gun.icon, string.Empty, false, string.Empty, GetGunValue(item.Value)));
			}
		}
		
		if (aData.Count <= 0)
		{
			aData.Add(null);
			aDisplay.Add(new MetroCardDisplayData("None", blankAtlas, "Blank", string.Empty, false, string.Empty, 0));
		}
	}
	
	public void OnSellGun(object aData)
	{
		//have nothing selected
		if (aData == null)
		{
			return;
		}
		
		MetroGunSaveInfo toSell = (MetroGunSaveInfo)aData;
		MetroListDataWeapon item = ((MetroListDataWeapon)(MetroData.Instance.Get("Guns", toSell.baseGunId)));
				
		
		MetroSaveDataGuns save = (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");
		
		MetroData.Instance.Silver += (int)(GetGunValue(toSell) * resellValue);
		MetroHeaderBar.Instance.Silver = MetroData.Instance.Silver;
		
		// The gun is removed before Refresh so that GetGunList rebuilds the list without it;
		// SaveAll then persists both the silver and the removal.
		save.Remove(toSell);
		
		gunList.Refresh();
		MetroData.Instance.SaveAll();
	}
	
	public void GetItemList(out List<object> aData, out List<MetroCardDisplayData> aDisplay)
	{
		aData = new List<object>();
		aDisplay = new List<MetroCardDisplayData>();
	
		MetroSaveDataInventory save = (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");
		
		string[] categories = save.GetCategories();
		
		for (int catIndex = 0; catIndex < categories.Length; catIndex++)
		{
			// The Squads category is never offered for sale.
			if (categories[catIndex] == "Squads")
			{
				continue;
			}
			
			InventoryItem[] catItems = save.GetCategoryItems(categories[catIndex]);
			for (int i = 0; i < catItems.Length; i++)
			{
				MetroListDataItem item = MetroData.Instance.Get(categories[catIndex], catItems[i].name);
				string displayName = item.name;
	            // The display name is the abbreviated localized string if there is one, then the
	            // full localized string, then the raw item name.
	            if (LocStrings.strings.ContainsKey(item.name + "_abbrev"))
	            {
	                displayName = LocStrings.strings[item.name + "_abbrev"];
	            }
	            else if (LocStrings.strings.ContainsKey(item.name))
	            {
	                displayName = LocStrings.strings[item.name];
	            }
	
				aData.Add(item); //list uses MetroListDataItem to display, so make it match
				// The item count is shown as the card's text, and the price shown is the full
				// silverCost.
				aDisplay.Add(new MetroCardDisplayData(displayName, item.getIconAtlas(), item.icon, string.Empty + catItems[i].count, false, string.Empty, item.silverCost));
			}
		}
	
		if (aData.Count <= 0)
		{
			aData.Add(null);
			aDisplay.Add(new MetroCardDisplayData("None", blankAtlas, "Blank", string.Empty, false, string.Empty, 0));
		}
	}
	
	public void OnSellItem(object aData)
	{
		//have nothing selected
		if (aData == null)
		{
			return;
		}
		
		MetroListDataItem toSell = aData as MetroListDataItem;
		MetroSaveDataInventory save = (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");
		
		MetroData.Instance.Silver += (int)(toSell.silverCost * resellValue);
		MetroHeaderBar.Instance.Silver = MetroData.Instance.Silver;
		
		save.Remove(toSell.name);
		
		itemList.Refresh();
		
		MetroData.Instance.SaveAll();
	}
	
	/// <summary>
	/// Sums the base gun's silverCost and the silverCost of each of the seven attachment slots
	/// whose id is non-empty and resolves to an item. Base 500 with sights 100 and suppressor 150
	/// gives 750, which sells for 562.
	/// </summary>
	int GetGunValue(MetroGunSaveInfo aGun)
	{
		int val = MetroData.Instance.Get("Guns", aGun.baseGunId).silverCost;
		
		MetroListDataItem attach = null;
		// An empty id is skipped, and a lookup that returns null adds nothing.
		if (aGun.gasId != string.Empty)
		{
			attach = MetroData.Instance.Get("Attachments", aGun.gasId);
		}
		if (attach != null)
		{
			val += attach.silverCost;
		}
		
		attach = null;
		if (aGun.gripId != string.Empty)
		{
			attach = MetroData.Instance.Get("Attachments", aGun.gripId);
		}
		if (attach != null)
		{
			val += attach.silverCost;
		}
		
		attach = null;
		if (aGun.irId != string.Empty)
		{
			attach = MetroData.Instance.Get("Attachments", aGun.irId);
		}
		if (attach != null)
		{
			val += attach.silverCost;
		}
		
		attach = null;
		if (aGun.lightId != string.Empty)
		{
			attach = MetroData.Instance.Get("Attachments", aGun.lightId);
		}
		if (attach != null)
		{
			val += attach.silverCost;
		}
		
		attach = null;
		if (aGun.sightsId != string.Empty)
		{
			attach = MetroData.Instance.Get("Attachments", aGun.sightsId);
		}
		if (attach != null)
		{
			val += attach.silverCost;
		}
		
		attach = null;
		if (aGun.suppId != string.Empty)
		{
			attach = MetroData.Instance.Get("Attachments", aGun.suppId);
		}
		if (attach != null)
		{
			val += attach.silverCost;
		}
		
		attach = null;
		if (aGun.triggerId != string.Empty)
		{
			attach = MetroData.Instance.Get("Attachments", aGun.triggerId);
		}
		if (attach != null)
		{
			val += attach.silverCost;
		}
		
		return val;
	}
}
