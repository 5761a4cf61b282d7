/*
 * One card in an item list: SetData fills its name and icon from either a custom gun or a list
 * item, and a tap scrolls the menu to the card's detail panel, or, for an armory gun, loads the
 * gun onto the workbench and scrolls there.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Item Card")]
public class MetroItemCard : MonoBehaviour
{
	public MetroWorkbenchDetailsPanel workbench;
	public int equippedBy;
	
	private string detailPanelName;
	private MetroGunSaveInfo gun;
	private int soldierID;
	
	public void SetData(string aDetailPanelName, MetroGunSaveInfo aGun, int aSoldierID)
	{
		detailPanelName = aDetailPanelName;
		gun = aGun;
		soldierID = aSoldierID;
		
		Show(aGun.customName, MetroData.Instance.Get("Guns", aGun.baseGunId));
	}
	
	public void SetData(string aDetailPanelName, MetroListDataItem aItem)
	{
		detailPanelName = aDetailPanelName;
		// clearing the gun keeps OnClick on the detail-panel path when a card is reused for a
		// plain item
		gun = null;
		soldierID = 0;
		
		if(LocStrings.strings.ContainsKey(aItem.gameObject.name))
		{
			Show(LocStrings.strings[aItem.gameObject.name], aItem);
		}
		else
		{
			Show(aItem.gameObject.name, aItem);
		}
	}
	
	private void Show(string aName, MetroListDataItem aItem)
	{
		MetroHelper.GetComponent<TextMesh>(transform, "Name").text = aName;
		UISprite icon = MetroHelper.GetComponent<UISprite>(transform, "Icon");
		icon.atlas = aItem.getIconAtlas();
		icon.spriteName = aItem.icon;
	}
	
	void OnClick()
	{
		// taps are ignored while the slider is still moving or the card is disabled
		if(MetroUISlider.Instance.NotScrolling() && enabled)
		{
			if(gun != null && soldierID == 0 && workbench != null)
			{
				// armory: the gun goes onto the workbench
				MetroUISlider.Instance.ScrollTo(workbench.gameObject.name);
				workbench.SetData((MetroListDataWeapon)MetroData.Instance.Get("Guns", gun.baseGunId), gun);
			}
			else
			{
				MetroUISlider.Instance.ScrollTo(detailPanelName);
			}
		}
	}
}
