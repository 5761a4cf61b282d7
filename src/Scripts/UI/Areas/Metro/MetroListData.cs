/*
 * Collects a list's data items, either as set in the inspector or from components on direct
 * children, and sorts the collected ones. Awake gathers this list's items. It then appends the
 * items of each entry in compoundDataList, gathering that entry's items first if it has none. Tabs
 * read the result through data.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MetroUI/Data List")]
public class MetroListData : MonoBehaviour
{
	public List<MetroListData> compoundDataList;
	public List<MetroListDataItem> data = new List<MetroListDataItem>();
	public string associatedInventory = string.Empty;
	public MetroItemListTab forceStartTab;
	public bool dontSort;
	
	private void Awake()
	{
		CheckData();
		if(compoundDataList.Count > 0)
		{
			for(int i = 0; i < compoundDataList.Count; i++)
			{
				if(compoundDataList[i].data.Count == 0) {
					compoundDataList[i].CheckData();
				}
				data.AddRange(compoundDataList[i].data);
			}
		}
	}
	
	private void Start()
	{
		
	}
	
	private bool checkedData;
	public void CheckData()
	{
		if(checkedData) {
			return;
		}
		// The flag is set before any work because forceStartTab.SetData calls CheckData again,
		// which would otherwise recurse.
		checkedData = true;
		// A list already filled in the inspector is kept as it is and is not sorted.
		if(data.Count <= 0)
		{
			for(int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if(child != null)
				{
					MetroListDataItem item = child.gameObject.GetComponent<MetroListDataItem>();
					if(item != null)
					{
						data.Add(item);
					}
				}
			}
			if(compoundDataList.Count == 0 && forceStartTab) {
				forceStartTab.SetData(this);
			}
			if(!dontSort) {
				// The comparer below needs the localized names.
				LocStrings.Init();
				data.Sort(  
					
					delegate (MetroListDataItem item1, MetroListDataItem item2)
					{
					MetroListDataAttachment att1;
					MetroListDataAttachment att2;
					att1 = item1 as MetroListDataAttachment;
					att2 = item2 as MetroListDataAttachment;
					// Two attachments of different types sort by type, and two squads sort by
					// object name. Everything else, same-type attachments included, sorts by stars
					// required, then silver cost, then localized name when both have one, else
					// object name.
					if(att1 != null && att2 != null) //att1 isn't null and neither is att2 then.. 
					{
						if(att1.attachmentType != att2.attachmentType) //..and if attachments aren't of the same type..
						{
							//sort the two.
							return att1.attachmentType.CompareTo(att2.attachmentType);
						}
					}
					else 
					{
						//does bases ("Squad")
						MetroListDataSquad squad1;
						MetroListDataSquad squad2;
						squad1 = item1 as MetroListDataSquad;
						squad2 = item2 as MetroListDataSquad;
						if(squad1 != null && squad2 != null)
						{
							return squad1.gameObject.name.CompareTo(squad2.gameObject.name);
						}
					}
					//compares our two data items.
					if(item1.starsRequired > item2.starsRequired)
					{
						return 1;
					} 
					// if the stars rquired are the same, then...
					if(item1.starsRequired == item2.starsRequired)
					{
						//if the silver cost is different..
						if(item1.silverCost != item2.silverCost)
						{
							//sort by those.
							return item1.silverCost.CompareTo(item2.silverCost);
						} 
						//otherwise, sort by name.
						else 
						{
							if(LocStrings.strings.ContainsKey(item1.gameObject.name)
								&& LocStrings.strings.ContainsKey(item2.gameObject.name))
							{
								return LocStrings.strings[item1.gameObject.name].CompareTo(
									LocStrings.strings[item2.gameObject.name]);	
							}
							else
							{
								return item1.gameObject.name.CompareTo(item2.gameObject.name);
							}
						}
					} 
					// Reached when item1 needs fewer stars: stars 1 against 2 gives -1, and 2
					// against 1 gives 1.
					return -1;	
					});
			}
		}
	}
	
	
}
