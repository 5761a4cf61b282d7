/*
 * Builds one detail panel per visible item of a data list, placing panels side by side 957 units
 * apart. Awake builds from the data component, else from rawData, else from a lookup by
 * dataString. OnEnable compares visible-item counts and rebuilds after changes made while
 * disabled.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MetroUI/Data List Tab")]
public class MetroItemListTab : MonoBehaviour
{
	public MetroListData data;
	public string dataString;
	public List<MetroListDataItem> rawData;
	public GameObject detailPanelPrefab;
	public bool showHidden;
	
	private int lastItemCount = -1;
	private int frameRefreshed = -1;
	
	public void SetData(MetroListData aData)
	{
		aData.CheckData();
		SetData(aData.data);
		data = aData;
	}
	
	
	public void SetData(List<MetroListDataItem> aData)
	{
		// Clear previous
		for(int i = transform.childCount - 1; i >= 0; i--)
		{
			// DestroyImmediate removes the old panels at once, whereas Destroy would wait until
			// the frame ends and leave them beside the new ones.
			DestroyImmediate(transform.GetChild(i).gameObject);
		}
		
		int dispCount = 0;
		int dataCount = -1;
		// Create new prefabs
		for(int i = 0; i < aData.Count; i++)
		{
			// don't show non-inventory consumables
			if(!aData[i].globalConsumable && dataString == "Consumables")
				continue;
			if(!showHidden && aData[i].HiddenObject)
				continue;
			// dataCount counts filtered items, "None" included, and names the panels, while
			// dispCount places them. For [A, None, B], B is named Panel2 but sits at x 957.
			dataCount++;
			if(aData[i].name == "None") { continue; }
			GameObject newObj = (GameObject)Instantiate(detailPanelPrefab);
			newObj.name = gameObject.name + "Panel" + dataCount;
			newObj.transform.parent = transform;
			newObj.transform.localScale = new Vector3(1f,1f,1f);
			newObj.transform.localPosition = new Vector3(dispCount * 957, 0, 0);
			if(newObj.GetComponent<MetroDetailPanel>()) {
				newObj.GetComponent<MetroDetailPanel>().SetData(aData[i]); 
			} 
			if(newObj.GetComponent<MetroMissionPanel>()) {
				newObj.GetComponent<MetroMissionPanel>().SetData(aData[i]); 
			} 
			dispCount++;
		}
		lastItemCount = dispCount;
		rawData = aData;
		frameRefreshed = Time.frameCount;
	}
	
	private void OnEnable()
	{
		if(data == null && dataString != string.Empty)
		{
			data = MetroData.Instance.GetMetroListData(dataString);
			SetData(data);
		}
		// There is nothing to compare before a first build, and a build made this same frame is
		// already current.
		if(lastItemCount == -1 || frameRefreshed == -1 || frameRefreshed == Time.frameCount || data == null)
			return;
		// check if new data has object that should be shown
		int checkNum = 0;
		for(int i = 0; i < data.data.Count; i++)
		{
			if(data.data[i].HiddenObject)
				continue;
			checkNum++;
		}
		if(checkNum != lastItemCount)
		{
			SetData(data);
			MetroUISlider.Instance.RefreshAllTabs();
		}
	}
	
	private void Awake()
	{
		if(data) { SetData(data); }
		else if(rawData != null) { SetData(rawData); }
		else {
			data = MetroData.Instance.GetMetroListData(dataString);
			SetData(data);
		}
	}
	
	private void Start()
	{
		
	}
	
}
