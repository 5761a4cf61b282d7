/*
 * Runs one shared modal dialog. The static Show and ShowPanel calls fill its texts, arrange its
 * buttons and store the callbacks, and ClickOK or ClickCancel runs a callback and then closes the
 * box. Slider paging is turned off while the box is open and turned back on when it closes. The
 * box also serves as a purchase prompt with a silver cost and quantity arrows. It also serves as
 * an in-app purchase progress box, whose result arrives later through PurchaseSuccessful or
 * PurchaseFailed.
 */
using System;
using UnityEngine;

public class MetroMessageBox : MonoBehaviour
{
	/// <summary>
	/// Set in Start, and every static method reads it, so Show cannot work before the dialog's
	/// Start has run.
	/// </summary>
	public static MetroMessageBox instance = null;
	
	private Action		onOK;
	private Action		onCancel;
	
	private string		okPanel;
	private string		cancelPanel;
	
	private MetroListDataItem itemToBuy;
	/// <summary>
	/// Quantity for the purchase prompt; ClickOK multiplies it by the item's silver cost, and
	/// ChangeQuantity only moves it within 1 to 98.
	/// </summary>
	public static int currQty;
	public MetroIapCard iapCard;
	private Color orange = new Color32(242, 111, 33, 255);

	private GameObject	cancelButton;
	private GameObject 	okButton;

	void Start()
	{
		instance = this;
		MetroHelper.GetChild(transform, "InvisibleThis").gameObject.SetActive(true);
		cancelButton = MetroHelper.GetChild(transform, "CancelButton").gameObject;
		okButton = MetroHelper.GetChild(transform, "OKButton").gameObject;
		gameObject.SetActive(false);
	}
	
	public void ClickOK()
	{
		
		// In in-app purchase mode the box stays open with no buttons and a wait message.
		// PurchaseSuccessful or PurchaseFailed later clears iapCard and brings back an OK button,
		// and the next OK click closes the box.
		if(iapCard != null)
		{
			//this is make shift and hacktastic but ratehr than spend lots of time creating a new object to handle IAPs
			//just going to take over this class and spin myself in a circle.
			cancelButton.SetActive(false);
			okButton.SetActive(false);
			MetroHelper.GetComponent<TextMesh>(instance.transform, "Label").text = LocStrings.strings["pleaseWait"];
			
			IapManager.Instance.BuyTheThing(iapCard, true);

			//if we're in the editor then just say you bought the thing for testing purposes.
			if(Application.isEditor)
			{
				iapCard.BoughtTheThing();
				PurchaseSuccessful();
			}

			return;
		}
		
		// Example: 3 units at 50 silver need 150; with 120 silver the click does nothing and the
		// box stays open.
		if(itemToBuy && currQty * itemToBuy.silverCost > MetroData.Instance.Silver)
		{
			//dont do anything if you dont have enough money!
			return;
		}
		
		// The callback runs before the box hides, so if the callback calls Show again, the next
		// line hides that new box.
		if(onOK != null)
			onOK();
		instance.gameObject.SetActive(false);
		MetroUISlider.Instance.enableSliding = true;
	}
	
	public void ClickCancel()
	{	
		if(onCancel != null)
			onCancel();
		instance.gameObject.SetActive(false);
		MetroUISlider.Instance.enableSliding = true;
	}
	
	/// <summary>
	/// Each call overwrites every stored callback, item and card, so only the latest caller's
	/// handlers run; the OK text is wrapped in an orange rich-text color tag.
	/// </summary>
	public static void Show(string aHeaderText, string aText, MetroMsg aMsgType = MetroMsg.OKCancel, Action aOnOK = null, string aOKText = "OK", Action aOnCancel = null, string aCancelText = "Cancel", MetroListDataItem item = null, int quantity = 0, MetroIapCard _iapCard = null)
	{	
		instance.onOK 		= aOnOK;
		instance.onCancel 	= aOnCancel;
		instance.itemToBuy	= item;
		instance.iapCard	= _iapCard;
		currQty				= quantity;
		
		MetroHelper.GetComponent<TextMesh>(instance.transform, "Header").text = aHeaderText;
		MetroHelper.GetComponent<TextMesh>(instance.transform, "Label").text = aText;
		MetroHelper.GetComponent<TextMesh>(instance.transform, "OKLabel").text = "<color=#f26f21ff>"  + aOKText + "</color>";
		MetroHelper.GetComponent<TextMesh>(instance.transform, "CancelLabel").text = aCancelText;
		
		Transform left = MetroHelper.GetChild(instance.transform, "OKButton");
		Transform right = MetroHelper.GetChild(instance.transform, "CancelButton");
		
		// With both buttons, OK sits at x -148 and Cancel at 148; a single visible button is
		// centred at x 0. Any other message type leaves the layout as it was.
		if(aMsgType == MetroMsg.CancelOnly)
		{
			left.gameObject.SetActive(false);
			right.gameObject.SetActive(true);
			right.localPosition = new Vector3(0, right.localPosition.y, right.localPosition.z);
		}
		else if(aMsgType == MetroMsg.OKCancel)
		{
			left.gameObject.SetActive(true);
			right.gameObject.SetActive(true);
			left.localPosition = new Vector3(-148, left.localPosition.y, left.localPosition.z);
			right.localPosition = new Vector3(148, right.localPosition.y, right.localPosition.z);
		}
		else if(aMsgType == MetroMsg.OKOnly)
		{
			left.gameObject.SetActive(true);
			right.gameObject.SetActive(false);
			left.localPosition = new Vector3(0, left.localPosition.y, left.localPosition.z);
		}
		
		instance.gameObject.SetActive(true);
		MetroUISlider.Instance.enableSliding = false;
		
		if(instance.itemToBuy)
		{
			MetroHelper.GetChild(instance.transform, "PurchaseStuff").gameObject.SetActive(true);
			MetroHelper.GetChild(instance.transform, "SilverCost").GetComponent<UILabel>().text = instance.itemToBuy.silverCost.ToString();
			
			// Multi-purchase items start the amount label at 1 and show the arrows used to change
			// the quantity.
			if(item.multiPurchase)
			{	//only multi-purchasables get the amount buttons
				MetroHelper.GetChild(instance.transform, "Amount").GetComponent<UILabel>().text = "1";
				MetroHelper.GetChild(instance.transform, "LeftArrow").gameObject.SetActive(true);
				MetroHelper.GetChild(instance.transform, "RightArrow").gameObject.SetActive(true);
				MetroHelper.GetChild(instance.transform, "QTYLabel").gameObject.SetActive(true);
			}
			else
			{
				MetroHelper.GetChild(instance.transform, "LeftArrow").gameObject.SetActive(false);
				MetroHelper.GetChild(instance.transform, "RightArrow").gameObject.SetActive(false);
				MetroHelper.GetChild(instance.transform, "QTYLabel").gameObject.SetActive(false);
				MetroHelper.GetChild(instance.transform, "Amount").GetComponent<UILabel>().text = string.Empty;
			}
			
			
		}
		else
		{
			MetroHelper.GetChild(instance.transform, "PurchaseStuff").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Both buttons scroll the slider: the panel names are stored on the instance, and ScrollOK or
	/// ScrollCancel move to them when clicked.
	/// </summary>
	public static void ShowPanel(string aHeaderText, string aText, MetroMsg aMsgType = MetroMsg.OKCancel, string aOKPanel = null, string aOKText = "OK", string aCancelPanel = "", string aCancelText = "Cancel")
	{
		instance.okPanel = aOKPanel;
		instance.cancelPanel = aCancelPanel;
		Show(aHeaderText, aText, aMsgType, instance.ScrollOK, aOKText, instance.ScrollCancel, aCancelText);
	}
	
	/// <summary>
	/// Reuses the open box as a result notice: only OK shows, and because callbacks and iapCard are
	/// cleared, the next OK click just closes it.
	/// </summary>
	public static void PurchaseSuccessful()
	{
		instance.gameObject.SetActive(true);
		instance.cancelButton.SetActive(false);
		instance.okButton.SetActive(true);
		instance.onOK = null;
		instance.onCancel = null;
		instance.iapCard = null;
		
		MetroHelper.GetComponent<TextMesh>(instance.transform, "Label").text = LocStrings.strings["purchaseSuccessful"];
		MetroHelper.GetComponent<TextMesh>(instance.transform, "OKLabel").text = "<color=#f26f21ff>" +LocStrings.strings["confirm"]+ "</color>";
	}

	/// <summary>
	/// Same as PurchaseSuccessful, except the label shows the given error text.
	/// </summary>
	public static void PurchaseFailed(string error)
	{
		instance.gameObject.SetActive(true);

		instance.cancelButton.SetActive(false);
		instance.okButton.SetActive(true);
		instance.onOK = null;
		instance.onCancel = null;
		instance.iapCard = null;
		
		MetroHelper.GetComponent<TextMesh>(instance.transform, "Label").text = error;
		MetroHelper.GetComponent<TextMesh>(instance.transform, "OKLabel").text = "<color=#f26f21ff>" +LocStrings.strings["confirm"]+ "</color>";
	}
	
	private void ScrollOK()
	{
		// An empty panel name means no scroll; empty is the cancel default in ShowPanel.
		if(okPanel != string.Empty)
			MetroUISlider.Instance.ScrollTo(okPanel);
	}
	
	private void ScrollCancel()
	{
		if(cancelPanel != string.Empty)
			MetroUISlider.Instance.ScrollTo(cancelPanel);
	}
	
	private void ButtonPressed(string buttonId)
	{
		if(buttonId == "LeftArrow")
			ChangeQuantity(-1);
		else if(buttonId == "RightArrow")
			ChangeQuantity(1);
	}
	
	/// <summary>
	/// Applies diff only if the result stays within 1 to 98, then updates the total cost and amount
	/// labels and greys the buy label when silver falls short. Example: quantity 2, cost 40, silver
	/// 100 and diff +1 give 3 and 120, so the label turns grey.
	/// </summary>
	private void ChangeQuantity(int diff)
	{
		if(currQty + diff <= 0)
			return;
		if(currQty + diff >= 99)
			return;
		
		currQty += diff;
		MetroHelper.GetChild(instance.transform, "SilverCost").GetComponent<UILabel>().text = (itemToBuy.silverCost * currQty).ToString();
		MetroHelper.GetChild(instance.transform, "Amount").GetComponent<UILabel>().text = currQty.ToString();
		
		if(currQty * itemToBuy.silverCost > MetroData.Instance.Silver)
			MetroHelper.GetComponent<TextMesh>(instance.transform, "OKLabel").text = "<color='grey'>"+LocStrings.strings["buy"].ToUpper()+"</color>";
		else
			MetroHelper.GetComponent<TextMesh>(instance.transform, "OKLabel").text = "<color=#f26f21ff>"+LocStrings.strings["buy"].ToUpper()+"</color>";
	}

	
}
