/*
 * Shows items as a paged grid of cards and slides between pages. Items and their display data
 * arrive as two parallel lists, from onRefreshData or SetItems. UpdateList fills one of two card
 * sets, each parented under its own page object, starting at currIndex. ScrollDown and ScrollUp,
 * called by the prev and next jump buttons, move currIndex, fill the hidden page and start a
 * slide. Update eases both pages and swaps the page and card references when the slide ends. Card
 * clicks reach onSelectItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MetroItemListCustom : MonoBehaviour, IRefreshable
{
	
	/// <summary>
	/// Each card array holds 16 item slots at indices 0 to 15, then the previous-page button at 16
	/// and the next-page button at 17.
	/// </summary>
	private const int prevCard = 16;
	private const int nextCard = 17;
	
	public GameObject cardPrefab;
	public GameObject nextPrefab;
	public GameObject prevPrefab;
	
	public Action<object> onSelectItem;
	public List<object> items = new List<object>();
	public List<MetroCardDisplayData> itemDisplays = new List<MetroCardDisplayData>();
	public DataDelegate onRefreshData;

	public float cardHeight = 160f;
	private GameObject[] currCards = new GameObject[18];
	private GameObject[] nextCards = new GameObject[18];
	
	
	private GameObject currPage;
	private GameObject nextPage;
	private Vector3 currDest;
	private Vector3 nextDest;
	private bool slide;
	
	public float slideSpeed = 3f;
	

	private int currIndex;
	
	/// <summary>
	/// Cards are destroyed on disable, so they are rebuilt here before Refresh fills them.
	/// currIndex survives the disable, and its parity picks which page object is shown and filled.
	/// </summary>
	private void OnEnable()
	{
		CreateCards(); 
		Refresh();
		if(currIndex % 2 == 0)
		{
			nextPage.SetActive(false);
			currPage.SetActive(true);
			UpdateList(currCards, currIndex, 0f);
		}
		else
		{
			nextPage.SetActive(true);
			currPage.SetActive(false);
			UpdateList(nextCards, currIndex, 0f);
		} 
		
	}
	
	/// <summary>
	/// Reuses a child page named CurrPage or NextPage if one exists, else creates it, and snaps
	/// both pages back to the origin.
	/// </summary>
	private void CreateCards()
	{
		currPage = MetroHelper.GetChild(transform, "CurrPage")? 
			MetroHelper.GetChild(transform, "CurrPage").gameObject:null;
		currPage = currPage? currPage : new GameObject("CurrPage");
		currPage.transform.parent = transform;
		currPage.transform.localPosition = new Vector3(0f,0f,0f);
		currPage.transform.localScale = new Vector3(1f,1f,1f);
		InitCards(currCards, currPage.transform);
		nextPage = MetroHelper.GetChild(transform, "NextPage")? 
			MetroHelper.GetChild(transform, "NextPage").gameObject:null;
		nextPage = nextPage? nextPage : new GameObject("NextPage");
		nextPage.transform.parent = transform;
		nextPage.transform.localPosition = new Vector3(0f,0f,0f);
		nextPage.transform.localScale = new Vector3(1f,1f,1f);
		InitCards(nextCards, nextPage.transform);
	}
	
	private void OnDisable()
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
	}
	
	private void Update()
	{
		if(slide)
		{
			// Lerping by deltaTime*slideSpeed of the remaining gap each frame gives an easing that
			// slows near the end: at 60 fps and speed 3, about 5% of the gap closes per frame.
			currPage.transform.localPosition = Vector3.Lerp(currPage.transform.localPosition, currDest, Time.deltaTime * slideSpeed);
			nextPage.transform.localPosition = Vector3.Lerp(nextPage.transform.localPosition, nextDest, Time.deltaTime * slideSpeed);
			
			// The easing never lands exactly, so the slide ends once the current page is within 2
			// units vertically. The roles then swap, and the page that slid away is hidden.
			if(Mathf.Abs(currPage.transform.localPosition.y - currDest.y) < 2f)
			{
				GameObject temp = currPage;
				currPage = nextPage;
				nextPage = temp;
				slide = false;
				GameObject[] tempCards = currCards;
				currCards = nextCards;
				nextCards = tempCards;
				nextPage.SetActive(false);
			}
		}
	}
	
	private void InitCards(GameObject[] aCards, Transform aParent)
	{
		// For generic, non-special cards
		for(int i = 0; i < prevCard; i++)
		{ 
			if(aCards[i] == null)
			{
				aCards[i] = (GameObject)Instantiate(cardPrefab);
				aCards[i].transform.parent = aParent;
			} 
			aCards[i].transform.localPosition = GetPos(i, 0f); 
			aCards[i].transform.localScale = new Vector3(1f,1f,1f);
			aCards[i].SetActive(false);
		}
		if(aCards[prevCard]) { Destroy(aCards[prevCard]); }
		aCards[prevCard] = (GameObject)Instantiate(prevPrefab); 
		aCards[prevCard].transform.parent = aParent;
		// Prev takes grid slot 0 and next takes slot 15. Slot 0 holds an item only on the first
		// page, when prev is hidden.
		aCards[prevCard].transform.localPosition = GetPos(0, 0); 
		aCards[prevCard].transform.localScale = new Vector3(1f,1f,1f);
		aCards[prevCard].SetActive(false);
		if(aCards[nextCard]) { Destroy(aCards[nextCard]); }
		aCards[nextCard] = (GameObject)Instantiate(nextPrefab); 
		aCards[nextCard].transform.parent = aParent;
		aCards[nextCard].transform.localPosition = GetPos(prevCard-1, 0);  
		aCards[nextCard].transform.localScale = new Vector3(1f,1f,1f);
		aCards[nextCard].SetActive(false);
		
		// Both button prefabs must carry MetroItemListCustomJump, since the component is used
		// without a null check; it routes their clicks back to this list.
		MetroItemListCustomJump jump = aCards[prevCard].GetComponent<MetroItemListCustomJump>();
		jump.list = this;
		jump = aCards[nextCard].GetComponent<MetroItemListCustomJump>();
		jump.list = this;
	}
	
	/// <summary>
	/// A null onRefreshData empties the list. Mismatched counts are only logged and leave the
	/// current items in place.
	/// </summary>
	public void Refresh()
	{
		if(onRefreshData != null)
		{
			List<object> itms = new List<object>();
			List<MetroCardDisplayData> disps = new List<MetroCardDisplayData>();
			onRefreshData(out itms, out disps);
			if(itms.Count != disps.Count)
			{
				Debug.Log("Data and display counts don't match up! " + 
					itms.Count + " vs. " + disps.Count);
			} 
			else
			{
				SetItems(itms, disps);	
			} 
		}
		else
		{
			SetItems(new List<object>(), new List<MetroCardDisplayData>());	
		}
	}
	
	/// <summary>
	/// The first page holds 15 items and later pages hold 14, because prev takes a slot. So the
	/// step is 15 from index 0 and 14 after that: 0, 15, 29, 43. The result is clamped to the last
	/// item.
	/// </summary>
	public void ScrollDown()
	{
		currIndex = Mathf.Clamp(currIndex + (currIndex == 0? 15 : 14), 0, items.Count - 1);
		nextPage.SetActive(true);
		UpdateList(nextCards, currIndex, 0f);
		nextPage.transform.localPosition = new Vector3(0f, -726f, 0f);
		nextDest = new Vector3(0f,0f,0f);
		currPage.transform.localPosition = new Vector3(0f, 0f, 0f);
		currDest = new Vector3(0f,726f,0f);
		slide = true;
	}
	
	public void ScrollUp()
	{
		// Reverses ScrollDown's steps: 29 goes back 14 to 15, and 15 goes back 15 to 0, the only
		// start index with a 15-item page.
		currIndex = Mathf.Clamp(currIndex - (currIndex == 15? 15 : 14), 0, items.Count - 1);
		nextPage.SetActive(true);
		UpdateList(nextCards, currIndex, 0f);
		nextPage.transform.localPosition = new Vector3(0f, 726f, 0f);
		nextDest = new Vector3(0f,0f,0f);
		currPage.transform.localPosition = new Vector3(0f, 0f, 0f);
		currDest = new Vector3(0f,-726f,0f);
		slide = true;
	}
	
	/// <summary>
	/// With a start above 0, prev takes slot 0 and 14 items fill slots 1 to 14; at 0, items fill
	/// slots 0 to 14. Next shows only if items remain past the last one placed. For example, with
	/// 40 items from index 15, items 15 to 28 are shown and next appears.
	/// </summary>
	private void UpdateList(GameObject[] aCards, int aStartIndex, float aOffset)
	{
		int itemsOnPage = 14; // # of items to show
		int indexOffset = 0; // have to index above the prev/next buttons
		
		
		HideCards(aCards);

		if(aStartIndex > 0)
		{
			aCards[prevCard].SetActive(true);			
			indexOffset = 1;
		}
		else
		{
			aCards[prevCard].SetActive(false);
			itemsOnPage = 15;
		}
		
		int counter = 0;
		for(int i = aStartIndex; i < items.Count && counter < itemsOnPage; counter++, i++)
		{
			MetroItemListCustomCard card = aCards[counter].GetComponent<MetroItemListCustomCard>();
			card.display = itemDisplays[i];
			card.item = items[i];
			card.parentList = this;
			card.Refresh();
			aCards[counter].SetActive(true);
			aCards[counter].transform.localPosition = GetPos(counter + indexOffset, 0f);
		}
		if(aStartIndex + counter < items.Count)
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
		for(int i = 0; i < aCards.Length; i++)
		{
			aCards[i].SetActive(false);
		}
		aCards[nextCard].SetActive(false);
		aCards[prevCard].SetActive(false);
	}
	
	private int GetIndexOffset(int aIndex)
	{
		int indexOffset = 0;
		indexOffset += Mathf.Max(0, ((aIndex + 1) / prevCard) * 2);
		return indexOffset;
	}
	
	/// <summary>
	/// Lays slots out in 4 columns, 236 units apart starting at x 15, and rows cardHeight+15 apart
	/// going down from y 313. Slot 6 is column 2, row 1, at (487, 138) with height 160.
	/// </summary>
	private Vector3 GetPos(int aIndex, float aOffset)
	{
		int cdx = aIndex % 4; // sides
		int row = aIndex /4; // Top & bottom
		return new Vector3(15 + 221 * cdx + 15 * cdx, 313f - cardHeight*row - 15*row + aOffset, 0f);
	}
	
	
	public void SetItems(List<object> aItems, List<MetroCardDisplayData> aDisplay) 
	{
		items.Clear();
		items.AddRange(aItems);
		itemDisplays.Clear();
		itemDisplays.AddRange(aDisplay);
		CreateCards();
		UpdateList(currCards, currIndex, 0f);
	}
	
	public delegate void DataDelegate(out List<object> aItems, out List<MetroCardDisplayData> aDisplayData);
}
