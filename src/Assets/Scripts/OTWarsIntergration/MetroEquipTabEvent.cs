using UnityEngine;

/// The equip (or swap) button of a detail panel on an equip tab
[AddComponentMenu("MetroUI/OnClick Equip")]
public class MetroEquipTabEvent : MonoBehaviour
{
	public int consumableSlot;
	public MetroListDataItem data;
	public int equippedBy;
	public MetroGunSaveInfo gunData;
	public int soldierID;
	public MetroWorkbenchDetailsPanel workbench;
	
	void OnClick()
	{
		if(MetroUISlider.Instance.NotScrolling() && enabled)
		{
			MetroDetailPanel panel = GetPanel();
			int soldier = (soldierID != 0) ? soldierID : panel.equipTab.soldierID;
			
			if(gunData != null)
			{
				EquipGun(soldier);
				return;
			}
			
			MetroListDataItem item = (data != null) ? data : panel.data;
			MetroListDataAttachment attachment = item as MetroListDataAttachment;
			if(attachment != null && workbench != null)
			{
				// attachments go onto the gun on the workbench
				if(MetroData.Instance.CreateInventoryObject().HasItem(item.gameObject.name) > 0)
				{
					workbench.Attach(attachment);
					MetroUISlider.Instance.ScrollTo(workbench.gameObject.name);
				}
				return;
			}
			// gear that costs silver is put on only from the inventory
			if(item is MetroListDataGear && item.silverCost > 0 && MetroData.Instance.CreateInventoryObject().HasItem(item.gameObject.name) == 0)
			{
				return;
			}
			
			// consumables go into the slot picked on the soldier's panel
			item.OnEquip(soldier, (consumableSlot != 0) ? consumableSlot : MetroData.Instance.CurrentItemSlot);
			item.RefreshLinks();
		}
	}
	
	private MetroDetailPanel GetPanel()
	{
		Transform t = transform;
		while(t.GetComponent<MetroDetailPanel>() == null)
		{
			t = t.parent;
		}
		return t.GetComponent<MetroDetailPanel>();
	}
	
	private void EquipGun(int aSoldier)
	{
		int squad = PlayerValues.CurrentlySelectedSquadIndex;
		MetroSaveDataSquaddie squaddie = MetroData.Instance.GetSquaddie(squad, aSoldier);
		
		// swap: the soldier holding this gun gets the one being replaced
		if(equippedBy != 0 && equippedBy != aSoldier)
		{
			MetroSaveDataSquaddie holder = MetroData.Instance.GetSquaddie(squad, equippedBy);
			holder.gun = squaddie.gun;
			holder.gunId = squaddie.gunId;
		}
		squaddie.gun = gunData.baseGunId;
		squaddie.gunId = gunData.gunIndex;
		
		MetroData.Instance.SaveAll();
		
		if(equippedBy != 0 && equippedBy != aSoldier)
		{
			MetroData.Instance.GetSquaddie(squad, equippedBy).RefreshLinks();
		}
		squaddie.RefreshLinks();
		MetroData.Instance.GetSave("SelectedSquad").RefreshLinks();
		// the gun lists rebuild the equip tab, this button with it
		MetroData.Instance.GetSave("GunDatabase").RefreshLinks();
	}
}
