/*
 * Handles the purchase tap on a detail panel, ignored while the slider scrolls or the component is
 * disabled: an item with a store id goes to IapManager, any other opens an OK/Cancel box whose OK
 * runs Purchase.
 */
using UnityEngine;

/// The purchase button of a detail panel: real money through the store, silver through the message box
[AddComponentMenu("MetroUI/OnClick Purchase Item")]
public class MetroPurchaseItemEvent : MonoBehaviour
{
	public MetroListDataItem dataItem;
	public MetroDetailPanel panel;
	
	void OnClick()
	{
		if(MetroUISlider.Instance.NotScrolling() && enabled)
		{
			if(dataItem.iapId != string.Empty)
			{
				IapManager.Instance.BuyTheThing(dataItem, panel);
				return;
			}
			
			string itemName = LocStrings.strings.ContainsKey(dataItem.gameObject.name) ? LocStrings.strings[dataItem.gameObject.name] : dataItem.gameObject.name;
			MetroMessageBox.Show(LocStrings.strings["buyItem"].Replace("{itemName}", itemName), dataItem.description, MetroMsg.OKCancel,
				Purchase, LocStrings.strings["buy"].ToUpper(), null, "Cancel", dataItem, 1);
		}
	}
	
	private void Purchase()
	{
		// Buys once per unit of the quantity chosen in the message box, each with the panel's
		// selected colour, then refreshes the panel once.
		for(int i = 0; i < MetroMessageBox.currQty; i++)
		{
			dataItem.OnPurchase(panel.selectedColor);
		}
		panel.RefreshPurchaseData();
	}
}
