/*
 * Counts owned items by name, each with a category and a color, and stores them in PlayerPrefs as
 * one JSON object. Items are matched by exact name with a linear search. Adding raises a count and
 * removing lowers it, dropping the entry at zero, and both notify linked screens. Nothing is
 * persisted until Save is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventoryItem
{
	public string name;
	public string category;
	public int count;
	public int color;
}

public class MetroSaveDataInventory : MetroSaveDataItem
{
	[System.NonSerialized]
	List<InventoryItem> items = new List<InventoryItem>();
	
	const string saveKey = "Inventory";
	
	// The format is : { "itemId" : "category,count,color" }
	public override void Load()
	{
		items = new List<InventoryItem>();
		
		if (PlayerPrefs.HasKey(saveKey))
		{
			Hashtable hash = MiniJSON.jsonDecode(PlayerPrefs.GetString(saveKey)) as Hashtable;
			
			if (hash != null)
			{
				foreach (string key in hash.Keys)
				{
					string[] vals = hash[key].ToString().Split(',');
					InventoryItem item = new InventoryItem();
					item.name = key;
					item.category = vals[0];
					item.count = int.Parse(vals[1]);
					item.color = int.Parse(vals[2]);
					items.Add(item);
				}
			}
		}
	}
	
	public override void Save()
	{
		Hashtable hash = new Hashtable();
		
		for (int i = 0; i < items.Count; i++)
		{
			hash.Add(items[i].name, items[i].category + "," + items[i].count + "," + items[i].color);
		}
		
		PlayerPrefs.SetString(saveKey, hash.toJson());
	}
	
	InventoryItem Find(string aName)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].name == aName)
			{
				return items[i];
			}
		}
		return null;
	}
	
	/// Returns how many of the item are owned
	public int HasItem(string aName)
	{
		// Unknown names give 0, so the result serves both as a count and as an owned test.
		InventoryItem item = Find(aName);
		if (item == null)
		{
			return 0;
		}
		return item.count;
	}
	
	public void AddItem(string aName, string aCategory, int aColor = -1)
	{
		InventoryItem item = Find(aName);
		if (item == null)
		{
			item = new InventoryItem();
			item.name = aName;
			item.category = aCategory;
			items.Add(item);
		}
		// A new entry starts at count 0 and becomes 1 here; the color is overwritten on every add,
		// with -1 when none is given.
		item.count++;
		item.color = aColor;
		
		RefreshLinks();
	}
	
	/// Removes one of the item
	public void Remove(string aName)
	{
		InventoryItem item = Find(aName);
		if (item == null)
		{
			return;
		}
		
		item.count--;
		// Once the entry is dropped, HasItem returns 0 and its category leaves GetCategories
		// unless another item still uses it.
		if (item.count <= 0)
		{
			items.Remove(item);
		}
		
		RefreshLinks();
	}
	
	public string[] GetCategories()
	{
		List<string> categories = new List<string>();
		// Each category comes back once, in the order it first appears in the list.
		for (int i = 0; i < items.Count; i++)
		{
			if (!categories.Contains(items[i].category))
			{
				categories.Add(items[i].category);
			}
		}
		return categories.ToArray();
	}
	
	public InventoryItem[] GetCategoryItems(string aCategory)
	{
		List<InventoryItem> catItems = new List<InventoryItem>();
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].category == aCategory)
			{
				// The array holds the live item objects, so changing one changes the inventory.
				catItems.Add(items[i]);
			}
		}
		return catItems.ToArray();
	}
	
	public IEnumerable<string> GetCategory(string aCategory)
	{
		List<string> names = new List<string>();
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].category == aCategory)
			{
				names.Add(items[i].name);
			}
		}
		return names;
	}
}
