using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MetroUI/UI Slider")]
public class MetroUISlider : MonoBehaviour
{
	private const float dragThreshold = 20f;
	
	public static MetroUISlider Instance = null;
	
	public UIAtlas gunAtlas;
	public UIAtlas gearAtlas;
	public UIAtlas consumablesAtlas;
	
	public MetroSquadCreationManager[] squadCreationManagers;
	public MetroSquadConfirmationManager squadConfirmationManager;
	
	public string startPanel = "MainPanel";		// opened when no panel was left before (first start)
	public float slideSpeed = 8f;
	public float swipeDistance = 150f;			// how far a drag has to go to turn to the next panel of a tab
	public float manualHeight = 768f;			// UI units covering the height of the screen
	
	public bool enableSliding = true;			// false locks dragging (message boxes, keyboards, fullscreen views)
	
	private List<MetroTab> tabs = new List<MetroTab>();
	private Transform currPanel;
	private string currPanelName = string.Empty;
	private MetroTab currTab;
	private Vector3 dest;
	
	private bool pressed;
	private bool dragging;
	private float pressX;
	
	void Awake()
	{
		Instance = this;
		
		// every list tab under the slider is a row of panels the player can drag through
		foreach(MetroItemListTab listTab in MetroHelper.GetComponents<MetroItemListTab>(transform))
		{
			MetroTab tab = new MetroTab();
			tab.tab = listTab.gameObject;
			tabs.Add(tab);
		}
	}
	
	void Start()
	{
		RefreshAllTabs();
		ScrollTo(MetroTab.lastPanel != string.Empty ? MetroTab.lastPanel : startPanel);
		transform.localPosition = dest;
	}
	
	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			pressed = true;
			pressX = Input.mousePosition.x;
		}
		
		if(pressed && Input.GetMouseButton(0))
		{
			float dx = (Input.mousePosition.x - pressX) * manualHeight / Screen.height;
			if(!dragging && enableSliding && currTab != null && Mathf.Abs(dx) > dragThreshold)
			{
				dragging = true;
			}
			if(dragging)
			{
				transform.localPosition = new Vector3(dest.x + dx, dest.y, dest.z);
			}
		}
		else if(pressed)
		{
			pressed = false;
			if(dragging)
			{
				dragging = false;
				float dx = transform.localPosition.x - dest.x;
				if(dx < -swipeDistance)
				{
					Turn(1);
				}
				else if(dx > swipeDistance)
				{
					Turn(-1);
				}
			}
		}
		
		if(!dragging)
		{
			transform.localPosition = Vector3.Lerp(transform.localPosition, dest, Time.deltaTime * slideSpeed);
			if(Vector3.Distance(transform.localPosition, dest) < 1f)
			{
				transform.localPosition = dest;
			}
		}
	}
	
	public bool NotScrolling()
	{
		return !dragging && transform.localPosition == dest;
	}
	
	public string GetCurrPanel()
	{
		return currPanelName;
	}
	
	public void ScrollTo(string aPanelName)
	{
		Transform panel = MetroHelper.GetChild(transform, aPanelName);
		if(panel == null)
		{
			Debug.Log("Couldn't find panel: " + aPanelName);
			return;
		}
		
		currPanel = panel;
		currPanelName = aPanelName;
		currTab = null;
		for(int i = 0; i < tabs.Count; i++)
		{
			if(tabs[i].panels.Contains(panel))
			{
				currTab = tabs[i];
			}
		}
		
		// move the slider so that the panel sits where the slider itself started
		Vector3 offset = Vector3.zero;
		for(Transform t = panel; t != transform; t = t.parent)
		{
			offset += t.localPosition;
		}
		dest = new Vector3(-offset.x, -offset.y, transform.localPosition.z);
		
		// the nearest panel data up the hierarchy gives the header its crumbs
		for(Transform t = panel; t != transform; t = t.parent)
		{
			MetroPanelData panelData = t.GetComponent<MetroPanelData>();
			if(panelData != null)
			{
				MetroHeaderBar.Instance.SetCrumbs(panelData.breadcrumbs);
				break;
			}
		}
		
		// the soldier previews of the panel shown take the soldier models anew (they spawn them when enabled), once the
		// selected squad is made
		MetroSaveDataSquad selectedSquad = (MetroSaveDataSquad)MetroData.Instance.GetSave("SelectedSquad");
		bool squadCreated = ((MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + selectedSquad.SquadIndex)).isCreated;
		foreach(MetroSoldierPreview preview in MetroHelper.GetComponents<MetroSoldierPreview>(panel))
		{
			if(!preview.creationMode)
			{
				preview.gameObject.SetActive(false);
				preview.gameObject.SetActive(squadCreated);
			}
		}
	}
	
	private void Turn(int aDirection)
	{
		int index = currTab.panels.IndexOf(currPanel) + aDirection;
		if(index >= 0 && index < currTab.panels.Count)
		{
			ScrollTo(currTab.panels[index].name);
		}
	}
	
	public MetroTab GetTab(string aTabName)
	{
		for(int i = 0; i < tabs.Count; i++)
		{
			if(tabs[i].tab.name == aTabName)
			{
				return tabs[i];
			}
		}
		return null;
	}
	
	public void RefreshTab(string aTabName)
	{
		RefreshTab(GetTab(aTabName));
	}
	
	public void RefreshAllTabs()
	{
		for(int i = 0; i < tabs.Count; i++)
		{
			RefreshTab(tabs[i]);
		}
	}
	
	private void RefreshTab(MetroTab aTab)
	{
		aTab.panels.Clear();
		Transform tabTransform = aTab.tab.transform;
		for(int i = 0; i < tabTransform.childCount; i++)
		{
			aTab.panels.Add(tabTransform.GetChild(i));
		}
		aTab.panels.Sort(delegate(Transform a, Transform b)
		{
			return a.localPosition.x.CompareTo(b.localPosition.x);
		});
		
		// the tab rebuilt the panel we are on: land on its replacement, or on the last panel left
		if(aTab == currTab && !aTab.panels.Contains(currPanel))
		{
			Transform panel = MetroHelper.GetChild(tabTransform, currPanelName);
			if(panel != null)
			{
				ScrollTo(currPanelName);
			}
			else if(aTab.panels.Count > 0)
			{
				ScrollTo(aTab.panels[aTab.panels.Count - 1].name);
			}
		}
	}
}
