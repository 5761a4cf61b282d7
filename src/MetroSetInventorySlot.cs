/*
 * On click, stores this component's slot number as MetroData's current item slot.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/OnClick Set Inventory Slot")]
public class MetroSetInventorySlot : MonoBehaviour
{
	public int inventorySlot = 1;
	
	void OnClick()
	{
		MetroData.Instance.CurrentItemSlot = inventorySlot;
	}
}
