/*
 * Base for save-data components: each loads itself in Awake and, on RefreshLinks, calls Refresh on
 * every registered non-null screen.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MetroSaveDataItem : MonoBehaviour
{
	[System.NonSerialized]
	protected List<IRefreshable> refreshList = new List<IRefreshable>();
	
	protected void Awake()
	{
		Load();
	}
	
	public abstract void Load();
	
	public abstract void Save();
	
	public void AddRefreshLink(IRefreshable aRefreshObject)
	{
		refreshList.Add(aRefreshObject);
	}
	
	public void RemoveRefreshLink(IRefreshable aRefreshObject)
	{
		refreshList.Remove(aRefreshObject);
	}
	
	public void RefreshLinks()
	{
		// screens may re-link themselves while refreshing
		IRefreshable[] links = refreshList.ToArray();
		// Walking a copy keeps links added or removed during Refresh from shifting the list being
		// walked.
		for (int i = 0; i < links.Length; i++)
		{
			if (links[i] != null)
			{
				links[i].Refresh();
			}
		}
	}
}
