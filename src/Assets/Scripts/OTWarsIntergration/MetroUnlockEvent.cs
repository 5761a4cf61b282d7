using UnityEngine;

/// Unlocks an item by buying it in the store
[AddComponentMenu("MetroUI/OnClick Unlock Item")]
public class MetroUnlockEvent : MonoBehaviour
{
	public MetroListDataItem dataItem;
	public MetroDetailPanel panel;
	
	void OnClick()
	{
		if(MetroUISlider.Instance.NotScrolling() && enabled)
		{
			IapManager.Instance.BuyTheThing(dataItem, panel);
		}
	}
}
