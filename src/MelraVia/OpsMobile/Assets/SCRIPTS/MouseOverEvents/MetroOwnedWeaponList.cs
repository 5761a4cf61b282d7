/*
 * Shows the player's saved guns as pages of cards in a four-column grid and animates paging
 * between two page objects. OnEnable builds or reuses both pages, and Refresh gathers the saved
 * guns. SetItems filters them by who holds them and fills the parallel activeItems and itemOwner
 * lists. UpdateList then draws a page from a start index. ScrollUp and ScrollDown fill the hidden
 * page and start a slide, and Update moves both pages and swaps them when the slide ends.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MetroUI/Owned Weapon List")]
public class MetroOwnedWeaponList : MonoBehaviour, IRefreshable
{
	/// <summary>
	/// Each card array has 18 slots: 0 to 15 hold gun cards, 16 the previous-page arrow and 17 the
	/// next-page arrow.
	/// </summary>
	private const int prevCard = 16;
	private const int nextCard = 17;
	
	public GameObject		cardPrefab;
	public GameObject		nextPrefab;
	public GameObject		prevPrefab;

	public MetroListData	data;
	public GameObject detailTab;
	public string useInventoryCategory;
	
	public int soldierID;
	public MetroWorkbenchDetailsPanel workbench;
	public bool includeEquippedGuns;
	
	private GameObject[]	currCards = new GameObject[18];
	private GameObject[]	nextCards = new GameObject[18];
	
	private GameObject		currPage;
	private GameObject		nextPage;
	
	public Vector3			currDest;
	public Vector3			nextDest;
	
	public bool slide;
	public int currIndex;
	public float slideSpeed = 3f;
	public bool showGlobalConsumables = true;
	
	/// <summary>
	/// Parallel to activeItems: the 1-based squad member holding each gun, or 0 when none holds it.
	/// </summary>
	public List<int> itemOwner = new List<int>();
	public List<MetroGunSaveInfo> activeItems = new List<MetroGunSaveInfo>();

	private void InitCards(GameObject[] aCards, Transform aParent)
	{	
		// Gun card slots are only filled when empty, so cards survive repeated calls; each card is
		// reset to its grid cell and hidden.
		for(int j = 0; j < prevCard; j++)
		{
			if(aCards[j] == null)
			{
				aCards[j] = (GameObject)Instantiate(cardPrefab);
				aCards[j].transform.parent = aParent;
			}
			
			aCards[j].transform.localPosition = GetPos(j, 0);
			aCards[j].transform.localScale = new Vector3(1f,1f,1f);
			aCards[j].SetActive(false);
		}
		
		// The arrows are always recreated: the previous arrow goes in grid cell 0 and the next
		// arrow in cell 15, the bottom-right of the 4x4 grid.
		if(aCards[prevCard])
			Destroy(aCards[prevCard]);
		
		aCards[prevCard] = (GameObject)Instantiate(prevPrefab);
		aCards[prevCard].transform.parent = aParent;
		aCards[prevCard].transform.localPosition = GetPos(0, 0);
		aCards[prevCard].transform.localScale = new Vector3(1f,1f,1f);
		aCards[prevCard].SetActive(false);
		
		if(aCards[nextCard])
			Destroy(aCards[nextCard]);
		
		aCards[nextCard] = (GameObject)Instantiate(nextPrefab);
		aCards[nextCard].transform.parent = aParent;
		aCards[nextCard].transform.localPosition = GetPos(15, 0);
		aCards[nextCard].transform.localScale = new Vector3(1f,1f,1f);
		aCards[nextCard].SetActive(false);
		
		// Pointing the arrows' jump components at this list makes their clicks call ScrollUp or
		// ScrollDown here.
		MetroListJump jump = aCards[prevCard].GetComponent<MetroListJump>();
		jump.ownedWeapList = this;
		jump = aCards[nextCard].GetComponent<MetroListJump>();
		jump.ownedWeapList = this;
	}

	void OnDestroy()
	{
		MetroData.Instance.GetSave("GunDatabase").RemoveRefreshLink(this);
	}

	void OnEnable()
	{
		// Only lists with a category listen for gun save changes; removing before adding keeps a
		// single link.
		if(useInventoryCategory != string.Empty)
		{
			MetroData.Instance.GetSave("GunDatabase").RemoveRefreshLink(this);
			MetroData.Instance.GetSave("GunDatabase").AddRefreshLink(this);		
		}
		
		// Existing CurrPage and NextPage children are reused, or created if absent, and both are
		// reset to the list's origin.
		currPage = MetroHelper.GetChild(transform, "CurrPage") ?
						MetroHelper.GetChild(transform, "CurrPage").gameObject :
						null;

		currPage = currPage ? currPage : new GameObject("CurrPage");
		currPage.transform.parent = transform;
		currPage.transform.localPosition = new Vector3(0,0,0);
		currPage.transform.localScale = new Vector3(1f,1f,1f);
		InitCards(currCards, currPage.transform);
		
		nextPage = MetroHelper.GetChild(transform, "NextPage") ?
						MetroHelper.GetChild(transform, "NextPage").gameObject :
						null;
		
		nextPage = nextPage ? nextPage : new GameObject("NextPage");
		nextPage.transform.parent = transform;
		nextPage.transform.localPosition = new Vector3(0,0,0);
		nextPage.transform.localScale = new Vector3(1f,1f,1f);
		InitCards(nextCards, nextPage.transform);
		
		Refresh();
		
		nextPage.SetActive(false);
		currPage.SetActive(true);
		UpdateList(currCards, 0, 0);
	}

	void OnDisable()
	{
		// Every card, arrows included, is destroyed, so the next OnEnable builds them anew.
		for(int i = 0; i < currCards.Length; i++)
		{
			Destroy(currCards[i].gameObject);
			currCards[i] = null;
		}
		
		for(int i = 0; i < nextCards.Length; i++)
		{
			Destroy(nextCards[i].gameObject);
			nextCards[i] = null;
		}
		
		currDest	= Vector3.zero;
		nextDest	= Vector3.zero;
		slide = false;
		
		currIndex = 0;
	}
	
	public void Refresh()
	{	
		if(useInventoryCategory == "Guns")
		{
			//gather up all the saved guns.
			MetroSaveDataGuns s = (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");
			List<MetroGunSaveInfo> aitems = new List<MetroGunSaveInfo>();
			// Every saved gun is taken from the static GunSave table, and SetItems does the
			// filtering.
			foreach(KeyValuePair<int, MetroGunSaveInfo> kvp in MetroSaveDataGuns.GunSave)
			{
				aitems.Add(kvp.Value);
			}
			SetItems(aitems);
			
			// the cards on show follow the guns (none while the list is off)
			if(currCards[0] != null)
			{
				UpdateList(currCards, currIndex, 0);
			}
		}
	}
	
	public static bool GunIdInUse(int gunId, out int gunOwner, out int squadOwner)
	{
		gunOwner = 0;
		squadOwner = 0;
		
		// Squads and members are numbered from 1 in the outputs; both stay 0 when no member of a
		// created squad holds the gun.
		for(int j = 0; j < PlayerValues.numTotalTeams; j++)
		{
			MetroSaveDataSquad squad = (MetroSaveDataSquad) MetroData.Instance.GetSave("Squad" + ( j+1 ) );
			if(squad == null) continue;
			if(!squad.isCreated) continue;
			
			for(int k = 0; k < 4; k++)
			{
				MetroSaveDataSquaddie singleGuy = MetroData.Instance.GetSquaddie(j+1, k+1);
				if(singleGuy == null)
				{
					Debug.Log("THIS CANT HAPPEN");
					continue;
				}
				
				if(singleGuy.gunId == gunId)
				{
					gunOwner = k+1;
					squadOwner = j+1;
					return true;
				}
			}
		}

		return false;
	}

	void Update()
	{
		if(slide)
		{
			currPage.transform.localPosition = Vector3.Lerp(currPage.transform.localPosition, currDest, Time.deltaTime * slideSpeed);
			nextPage.transform.localPosition = Vector3.Lerp(nextPage.transform.localPosition, nextDest, Time.deltaTime * slideSpeed);
			
			// The slide ends once the current page is within 2 units of its target on y. The pages
			// and card arrays then swap, so currPage names the page now on screen.
			if(Mathf.Abs(currPage.transform.localPosition.y - currDest.y) < 2)
			{
				GameObject tempPage = currPage;
				currPage = nextPage;
				nextPage = tempPage;
				slide = false;
				
				GameObject[] tempCards = currCards;
				currCards = nextCards;
				nextCards = tempCards;
				
				nextPage.SetActive(false);
			}
		}
	}
	
	public void ScrollDown()
	{
		// The first page holds 15 guns and later pages hold 14. So the step is 15 from index 0 and
		// 14 after that: 0 becomes 15, then 29, capped at the last gun.
		currIndex = Mathf.Clamp(currIndex + (currIndex == 0 ? 15:14), 0, activeItems.Count-1);
		
		nextPage.SetActive(true);
		UpdateList(nextCards, currIndex, 0);
		
		// The new page starts one page height (726) below and slides up to 0, while the current
		// page moves up out of view.
		nextPage.transform.localPosition = new Vector3(0, -(314 + 412), 0);
		nextDest = new Vector3(0,0,0);
		
		currPage.transform.localPosition = new Vector3(0, 0, 0);
		currDest = new Vector3(0,314 + 412,0);
		
		slide = true;
	}
	
	public void ScrollUp()
	{
		// Mirrors ScrollDown: 29 goes back to 15, and 15 goes back to 0.
		currIndex = Mathf.Clamp(currIndex - (currIndex == 15?15:14), 0, activeItems.Count-1);
		
		nextPage.SetActive(true);
		UpdateList(nextCards, currIndex, 0);
		
		nextPage.transform.localPosition = new Vector3(0, (314 + 412), 0);
		nextDest = new Vector3(0,0,0);
		
		currPage.transform.localPosition = new Vector3(0,0,0);
		currDest = new Vector3(0,-(314 + 412),0);
		
		slide = true;
	}
	
	private void UpdateList(GameObject[] aCards, int aStartIndex, float aOffset)
	{
		// Start index 0 shows 15 gun cards in cells 0 to 14 and no previous arrow. Any other start
		// shows the previous arrow in cell 0 and 14 guns in cells 1 to 14. The next arrow appears
		// when guns remain after the last card drawn.
		int numCards = 14;
		int indexOffset = 0;
		
		HideCards(aCards);
		if(aStartIndex > 0)
		{
			aCards[prevCard].SetActive(true);
			indexOffset = 1;
		}
		else
		{
			aCards[prevCard].SetActive(false);
			numCards = 15;
		}
		
		int j = 0;
		for(int i = aStartIndex;i < activeItems.Count && j < numCards; ++j, ++i)
		{
			
			MetroItemCard card = aCards[j].GetComponent<MetroItemCard>();
			// Each card's panel name is the detail tab's name plus Panel plus the gun index, for
			// example XPanel3 for index 3 under a tab named X.
			card.SetData((detailTab == null ? string.Empty : detailTab.name) + "Panel" + i, activeItems[i], soldierID);
			card.workbench = workbench;
			card.equippedBy = itemOwner[i];
			
			aCards[j].SetActive(true);
			// The Count label shows the holder's name, or stays blank for an unheld gun.
			MetroHelper.GetComponent<UILabel>(aCards[j].transform, "Count").text = itemOwner[i] == 0 ? string.Empty : MetroData.Instance.GetSquaddieName(itemOwner[i]);
			aCards[j].transform.localPosition = GetPos(j + indexOffset, 0);
		}
		
		if(aStartIndex + j < activeItems.Count)
		{
			aCards[nextCard].SetActive(true);
		}
		else
		{
			aCards[nextCard].SetActive(false);
		}
	}
	
	private void HideCards(GameObject[] aCards)
	{
		for(int i = 0; i < aCards.Length; ++i)
		{
			aCards[i].SetActive(false);
		}
		
		aCards[nextCard].SetActive(false);
		aCards[prevCard].SetActive(false);
	}

	private int GetIndexOffset(int aIndex)
	{
		int offset = 0;
		
		offset += Mathf.Max(0, (aIndex + 1) / prevCard * 2);
		return offset;
	}
	
	/// <summary>
	/// Cells run four to a row, 236 units apart across and 175 apart down from y 313. Cell 5 is
	/// column 1, row 1, at (251, 138).
	/// </summary>
	private Vector3 GetPos(int aIndex, float aOffset)
	{
		int x = aIndex % 4;
		int y = aIndex / 4;
		
		return new Vector3(15 + 221 * x + 15 * x, 313 + -160 * y + -15 * y + aOffset, 0.0f);
	}
	
	public void SetItems(List<MetroGunSaveInfo> aItems)
	{
		//only include guns that aren't equipped elsewhere
		itemOwner.Clear();
		activeItems.Clear();
		int currSquad = ((MetroSaveDataSquad)MetroData.Instance.GetSave("SelectedSquad")).SquadIndex;
		
		List<MetroListDataItem> aItemsNormalish = new List<MetroListDataItem>();
		foreach(MetroGunSaveInfo g in aItems)
		{
			int gunOwner = 0;
			int squadOwner = 0;
			bool inUse = GunIdInUse(g.gunIndex, out gunOwner, out squadOwner);
			
			// Guns held by anyone are dropped unless includeEquippedGuns is set; the next check
			// then keeps a held gun only when its holder is in the selected squad.
			if(inUse && !includeEquippedGuns)
				continue;
			
			//show guns that arent being used by someone else OR if they are in use, only show guns that are in use by the selected squad
			if(squadOwner == 0 || squadOwner == currSquad)
			{
				itemOwner.Add(gunOwner);
				activeItems.Add(g);
				aItemsNormalish.Add(MetroData.Instance.Get ( "Guns", g.baseGunId ));
			}
			
		}
		
		//this is bad bad bad hacks hacks hacks bleh
		if(soldierID != 0)
		{
			//basically we send each gun along to the equiptab.
			MetroItemListTab tab = MetroUISlider.Instance.GetTab("EquipTab").tab.GetComponent<MetroItemListTab>();
			tab.showHidden = true;	// bleh
			tab.SetData(aItemsNormalish);
			
			// The equip tab's panels are matched to guns by index i, so tab.rawData has to line up
			// with activeItems and itemOwner.
			for(int i = 0; i < tab.rawData.Count; i++)
			{
				MetroDetailPanel detailPanel = MetroHelper.GetComponent<MetroDetailPanel>(tab.gameObject.transform, "EquipTabPanel" + i);

				MetroEquipTabEvent aEvent = MetroHelper.GetComponent<MetroEquipTabEvent>(detailPanel.transform, "PurchasableButton");
				if(aEvent == null)
				{
					aEvent = MetroHelper.GetChild(detailPanel.transform, "PurchasableButton").gameObject.AddComponent<MetroEquipTabEvent>();
				}
				// Each panel's button gets the gun, its holder, the soldier and the workbench,
				// with the consumable slot and item data cleared.
				aEvent.consumableSlot = 0;
				aEvent.data = null;
				aEvent.equippedBy = this.itemOwner[i];
				aEvent.gunData = this.activeItems[i];
				aEvent.soldierID = this.soldierID;
				aEvent.workbench = this.workbench;
				
				detailPanel.equipTab = MetroEquipTab.Instance;
				detailPanel.customGun = aEvent.gunData;
				detailPanel.equippedBy = aEvent.equippedBy;
				detailPanel.SetData(tab.rawData[i]);
				MetroUISlider.Instance.RefreshTab("EquipTab");
			}
		}
	}
}
