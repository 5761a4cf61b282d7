/*
 * Lays a tab's items out as pages of cards on a four-by-four grid and slides between two page
 * objects. Refresh reads the items, UpdateList fills a page from a start index, and ScrollUp and
 * ScrollDown fill the hidden page and start a slide that Update ends by swapping the pages.
 * OnEnable builds or reuses both pages; OnDisable destroys all cards and goes back to the first
 * page.
 */
using UnityEngine;
using System.Collections.Generic;

/// Pages of cards for the items of a tab; a card jumps to the item's panel in the tab
[AddComponentMenu("MetroUI/Item List")]
public class MetroItemList : MonoBehaviour
{
	/// <summary>
	/// slots of the previous and next buttons in each card array, after the 16 grid cards; both
	/// arrays hold 18
	/// </summary>
	private const int prevCard = 16;
	private const int nextCard = 17;
	
	public GameObject		cardPrefab;
	public GameObject		nextPrefab;
	public GameObject		prevPrefab;
	
	public MetroItemListTab	detailTab;
	
	private GameObject[]	currCards = new GameObject[18];
	private GameObject[]	nextCards = new GameObject[18];
	
	private GameObject		currPage;
	private GameObject		nextPage;
	
	private Vector3			currDest;
	private Vector3			nextDest;
	
	private bool slide;
	public int currIndex;
	public float slideSpeed = 3f;
	
	public List<MetroListDataItem> activeItems = new List<MetroListDataItem>();
	public List<int> panelIndex = new List<int>();
	
	private void InitCards(GameObject[] aCards, Transform aParent)
	{
		// grid cards are made once and only reset after that, while the two buttons are always
		// destroyed and rebuilt, previous on grid slot 0 and next on slot 15
		for(int j = 0; j < prevCard; j++)
		{
			if(aCards[j] == null)
			{
				aCards[j] = (GameObject)Instantiate(cardPrefab);
				aCards[j].transform.parent = aParent;
			}
			
			aCards[j].transform.localPosition = GetPos(j);
			aCards[j].transform.localScale = new Vector3(1f,1f,1f);
			aCards[j].SetActive(false);
		}
		
		if(aCards[prevCard])
			Destroy(aCards[prevCard]);
		
		aCards[prevCard] = (GameObject)Instantiate(prevPrefab);
		aCards[prevCard].transform.parent = aParent;
		aCards[prevCard].transform.localPosition = GetPos(0);
		aCards[prevCard].transform.localScale = new Vector3(1f,1f,1f);
		aCards[prevCard].SetActive(false);
		
		if(aCards[nextCard])
			Destroy(aCards[nextCard]);
		
		aCards[nextCard] = (GameObject)Instantiate(nextPrefab);
		aCards[nextCard].transform.parent = aParent;
		aCards[nextCard].transform.localPosition = GetPos(15);
		aCards[nextCard].transform.localScale = new Vector3(1f,1f,1f);
		aCards[nextCard].SetActive(false);
		
		aCards[prevCard].GetComponent<MetroListJump>().list = this;
		aCards[nextCard].GetComponent<MetroListJump>().list = this;
	}
	
	void OnEnable()
	{
		currPage = MetroHelper.GetChild(transform, "CurrPage") ?
						MetroHelper.GetChild(transform, "CurrPage").gameObject :
						new GameObject("CurrPage");
		currPage.transform.parent = transform;
		currPage.transform.localPosition = new Vector3(0,0,0);
		currPage.transform.localScale = new Vector3(1f,1f,1f);
		InitCards(currCards, currPage.transform);
		
		nextPage = MetroHelper.GetChild(transform, "NextPage") ?
						MetroHelper.GetChild(transform, "NextPage").gameObject :
						new GameObject("NextPage");
		nextPage.transform.parent = transform;
		nextPage.transform.localPosition = new Vector3(0,0,0);
		nextPage.transform.localScale = new Vector3(1f,1f,1f);
		InitCards(nextCards, nextPage.transform);
		
		Refresh();
		
		nextPage.SetActive(false);
		currPage.SetActive(true);
		UpdateList(currCards, currIndex);
	}
	
	void OnDisable()
	{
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
		
		currDest = Vector3.zero;
		nextDest = Vector3.zero;
		slide = false;
		currIndex = 0;
	}
	
	/// Takes the items the tab shows, with the number of the panel each one got
	public void Refresh()
	{
		activeItems.Clear();
		panelIndex.Clear();
		
		int dataCount = -1;
		for(int i = 0; i < detailTab.rawData.Count; i++)
		{
			MetroListDataItem item = detailTab.rawData[i];
			// the Consumables tab lists only global consumables; hidden items are left out unless
			// the tab shows them
			if(!item.globalConsumable && detailTab.dataString == "Consumables")
				continue;
			if(!detailTab.showHidden && item.HiddenObject)
				continue;
			// the count rises before the None check, so a None item uses up a panel number without
			// getting a card; e.g. kept items [None, A] give A panel 1
			dataCount++;
			if(item.name == "None")
				continue;
			activeItems.Add(item);
			panelIndex.Add(dataCount);
		}
	}
	
	void Update()
	{
		if(slide)
		{
			currPage.transform.localPosition = Vector3.Lerp(currPage.transform.localPosition, currDest, Time.deltaTime * slideSpeed);
			nextPage.transform.localPosition = Vector3.Lerp(nextPage.transform.localPosition, nextDest, Time.deltaTime * slideSpeed);
			
			// each frame closes a share deltaTime × slideSpeed of the gap (about 5% at 60 fps), so
			// the slide slows down; within 2 units the pages and their card arrays swap, so curr
			// again means the page in view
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
		// the first page holds 15 items and later ones 14, as the previous button takes a slot;
		// e.g. starts run 0, 15, 29, 43 going down and 43, 29, 15, 0 going up, clamped to the last
		// item
		currIndex = Mathf.Clamp(currIndex + (currIndex == 0 ? 15 : 14), 0, activeItems.Count - 1);
		
		nextPage.SetActive(true);
		UpdateList(nextCards, currIndex);
		
		nextPage.transform.localPosition = new Vector3(0, -726, 0);
		nextDest = new Vector3(0,0,0);
		
		currPage.transform.localPosition = new Vector3(0,0,0);
		currDest = new Vector3(0,726,0);
		
		slide = true;
	}
	
	public void ScrollUp()
	{
		currIndex = Mathf.Clamp(currIndex - (currIndex == 15 ? 15 : 14), 0, activeItems.Count - 1);
		
		nextPage.SetActive(true);
		UpdateList(nextCards, currIndex);
		
		nextPage.transform.localPosition = new Vector3(0, 726, 0);
		nextDest = new Vector3(0,0,0);
		
		currPage.transform.localPosition = new Vector3(0,0,0);
		currDest = new Vector3(0,-726,0);
		
		slide = true;
	}
	
	private void UpdateList(GameObject[] aCards, int aStartIndex)
	{
		int numCards = 14;
		int indexOffset = 0;
		
		for(int i = 0; i < aCards.Length; ++i)
		{
			aCards[i].SetActive(false);
		}
		
		// past the first page the previous button fills grid slot 0 and items shift one slot on,
		// leaving 14 item slots; the first page gives items 15
		if(aStartIndex > 0)
		{
			aCards[prevCard].SetActive(true);
			indexOffset = 1;
		}
		else
		{
			numCards = 15;
		}
		
		int j = 0;
		for(int i = aStartIndex; i < activeItems.Count && j < numCards; ++j, ++i)
		{
			aCards[j].GetComponent<MetroItemCard>().SetData(detailTab.gameObject.name + "Panel" + panelIndex[i], activeItems[i]);
			aCards[j].SetActive(true);
			aCards[j].transform.localPosition = GetPos(j + indexOffset);
		}
		
		// the next button shows only if items remain; e.g. 20 items from start 15 fill 5 cards,
		// and 20 is not below 20, so it stays hidden
		aCards[nextCard].SetActive(aStartIndex + j < activeItems.Count);
	}
	
	private Vector3 GetPos(int aIndex)
	{
		// four columns 236 apart and rows 175 apart going down; e.g. slot 5 is column 1, row 1, at
		// (251, 138)
		int x = aIndex % 4;
		int y = aIndex / 4;
		
		return new Vector3(15 + 236 * x, 313 - 175 * y, 0.0f);
	}
}
