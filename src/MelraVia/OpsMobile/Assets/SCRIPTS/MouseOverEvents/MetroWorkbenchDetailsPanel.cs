/*
 * Shows one custom gun on the workbench and edits its attachments and colours. SetData stores the
 * gun's weapon data and save record, and Refresh writes the name and rebuilds the 3D preview from
 * that record. ButtonPressed opens the colour or equipment picker; Attach and SetColor change the
 * record, save all data, refresh the gun database links and redraw. GetPartId, SetPartId and
 * HasSlot map an attachment type to its id field or its slot flag.
 */
using UnityEngine;
using System.Collections.Generic;

/// The workbench: one custom gun with its attachments and colours
[AddComponentMenu("MetroUI/Workbench Details Panel")]
public class MetroWorkbenchDetailsPanel : MonoBehaviour
{
	public MetroListDataWeapon data;
	public MetroGunSaveInfo customGun;
	
	private GameObject previewObj;
	/// <summary>
	/// set by the last Equip button; Attach(null) reads it to know which part to take off
	/// </summary>
	private MetroListDataAttachment.AttachmentType pickType;
	
	public void SetData(MetroListDataWeapon aData, MetroGunSaveInfo aGun)
	{
		data = aData;
		customGun = aGun;
		Refresh();
	}
	
	public void Refresh()
	{
		MetroHelper.GetComponent<UILabel>(transform, "GunName").text = customGun.customName;
		LoadPreview();
	}
	
	private void LoadPreview()
	{
		if(previewObj != null)
		{
			// the old preview goes, so each Refresh leaves a single PreviewObj
			Destroy(previewObj);
		}
		// the preview comes from Resources at data.previewResourceString and sits under the
		// ItemDescription child at data.previewPosition
		previewObj = (GameObject)GameObject.Instantiate(Resources.Load(data.previewResourceString) as GameObject);
		previewObj.name = "PreviewObj";
		previewObj.transform.parent = MetroHelper.GetChild(transform, "ItemDescription");
		previewObj.transform.localPosition = data.previewPosition;
		
		// Strip the default parts and put on the ones of this gun
		Gun gunObj = previewObj.GetComponent<Gun>();
		gunObj.DetachPart(EquipmentPiece.EquipmentType.Barrel);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.GasSystem);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.Grip);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.Magazine);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.RailSystem);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.SideRail);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.SightsOptics);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.Stock);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.Trigger);
		gunObj.DetachPart(EquipmentPiece.EquipmentType.UpperRail);
		
		gunObj.SetColor(EquipmentPiece.EquipmentType.Gun, customGun.baseGunColor);
		// grip, suppressor, optic, IR device and light load by their id with an MK_ prefix and
		// take their saved colour; ids left empty are skipped
		if(customGun.gripId != string.Empty)
		{
			gunObj.AttachPart("MK_" + customGun.gripId, customGun.gripColor);
		}
		if(customGun.suppId != string.Empty)
		{
			gunObj.AttachPart("MK_" + customGun.suppId, customGun.suppColor);
		}
		if(customGun.sightsId != string.Empty)
		{
			gunObj.AttachPart("MK_" + customGun.sightsId, customGun.sightsColor);
		}
		if(customGun.irId != string.Empty)
		{
			gunObj.AttachPart("MK_" + customGun.irId, customGun.irColor);
		}
		if(customGun.lightId != string.Empty)
		{
			gunObj.AttachPart("MK_" + customGun.lightId, customGun.lightColor);
		}
		if(customGun.triggerId != string.Empty)
		{
			// trigger and gas system load by plain id with -1 for colour; SetColor has no case for
			// them either
			gunObj.AttachPart(customGun.triggerId, -1);
		}
		if(customGun.gasId != string.Empty)
		{
			gunObj.AttachPart(customGun.gasId, -1);
		}
		
		previewObj.transform.localScale = new Vector3(data.previewScale, data.previewScale, data.previewScale);
		MetroHelper.SetChildLayers(previewObj.transform, 0);
		
		// the White child's fullscreen view gets the panel, then focuses and spins the new preview
		MetroFullscreenView view = MetroHelper.GetComponent<MetroFullscreenView>(transform, "White");
		view.myDetailPanel = transform;
		view.SetFocus(previewObj);
		view.rotate = true;
	}
	
	/// Buttons "Color<part>" open the colour picker, "Equip<attachment type>" the equipment picker
	private void ButtonPressed(string buttonId)
	{
		if(buttonId.StartsWith("Color"))
		{
			MetroColorpicker.Show(this, buttonId.Substring("Color".Length));
		}
		else if(buttonId.StartsWith("Equip"))
		{
			// the text after Equip must be an AttachmentType name in the same case, e.g.
			// EquipOptic gives Optic; any other text makes Enum.Parse throw
			pickType = (MetroListDataAttachment.AttachmentType)System.Enum.Parse(typeof(MetroListDataAttachment.AttachmentType), buttonId.Substring("Equip".Length));
			// a gun with no slot of that type opens no picker
			if(!HasSlot(pickType))
			{
				return;
			}
			
			// no attachment first, then the owned ones of that type
			List<MetroListDataAttachment> choices = new List<MetroListDataAttachment>();
			// null stands first for fitting nothing; Attach(null) then takes the part off
			choices.Add(null);
			MetroSaveDataInventory inv = MetroData.Instance.CreateInventoryObject();
			foreach(string id in inv.GetCategory("Attachments"))
			{
				MetroListDataAttachment attachment = (MetroListDataAttachment)MetroData.Instance.Get("Attachments", id);
				// ids not found in the data and repeats of an owned id are left out, so each
				// attachment appears once
				if(attachment != null && attachment.attachmentType == pickType && !choices.Contains(attachment))
				{
					choices.Add(attachment);
				}
			}
			MetroEquipmentpicker.Show(true, this, choices);
		}
	}
	
	public bool HasSlot(MetroListDataAttachment.AttachmentType aType)
	{
		switch(aType)
		{
			case MetroListDataAttachment.AttachmentType.Grip:
				return data.gripSlot;
			case MetroListDataAttachment.AttachmentType.Optic:
				return data.opticSlot;
			case MetroListDataAttachment.AttachmentType.Suppressor:
				return data.suppressorSlot;
			case MetroListDataAttachment.AttachmentType.IRDevice:
				return data.irSlot;
			case MetroListDataAttachment.AttachmentType.Trigger:
				return data.triggerSlot;
			case MetroListDataAttachment.AttachmentType.Light:
				return data.lightSlot;
			case MetroListDataAttachment.AttachmentType.GasSystem:
				return data.gasSystemSlot;
		}
		// types not listed here have no slot on any gun
		return false;
	}
	
	/// Puts the attachment on the gun, the one it had goes back to the inventory;
	/// null takes off the attachment of the type being picked
	public void Attach(MetroListDataAttachment aAttachment)
	{
		// e.g. grip B picked while grip A is fitted: B leaves the inventory, A goes back under
		// Attachments, and gripId becomes B; with null, nothing is removed, the fitted part is
		// returned and its id cleared
		MetroListDataAttachment.AttachmentType type = (aAttachment != null) ? aAttachment.attachmentType : pickType;
		string newId = (aAttachment != null) ? aAttachment.gameObject.name : string.Empty;
		string oldId = GetPartId(type);
		
		MetroSaveDataInventory inv = MetroData.Instance.CreateInventoryObject();
		if(newId != string.Empty)
		{
			inv.Remove(newId);
		}
		if(oldId != string.Empty)
		{
			inv.AddItem(oldId, "Attachments");
		}
		SetPartId(type, newId);
		
		// the record is saved and the gun links refreshed before Refresh rebuilds the preview from
		// customGun
		MetroData.Instance.SaveAll();
		MetroData.Instance.GetSave("GunDatabase").RefreshLinks();
		Refresh();
	}
	
	private string GetPartId(MetroListDataAttachment.AttachmentType aType)
	{
		switch(aType)
		{
			case MetroListDataAttachment.AttachmentType.Grip:
				return customGun.gripId;
			case MetroListDataAttachment.AttachmentType.Optic:
				return customGun.sightsId;
			case MetroListDataAttachment.AttachmentType.Suppressor:
				return customGun.suppId;
			case MetroListDataAttachment.AttachmentType.IRDevice:
				return customGun.irId;
			case MetroListDataAttachment.AttachmentType.Trigger:
				return customGun.triggerId;
			case MetroListDataAttachment.AttachmentType.Light:
				return customGun.lightId;
			case MetroListDataAttachment.AttachmentType.GasSystem:
				return customGun.gasId;
		}
		// unmatched types count as having nothing fitted, and SetPartId ignores them
		return string.Empty;
	}
	
	private void SetPartId(MetroListDataAttachment.AttachmentType aType, string aId)
	{
		switch(aType)
		{
			case MetroListDataAttachment.AttachmentType.Grip:
				customGun.gripId = aId;
				break;
			case MetroListDataAttachment.AttachmentType.Optic:
				customGun.sightsId = aId;
				break;
			case MetroListDataAttachment.AttachmentType.Suppressor:
				customGun.suppId = aId;
				break;
			case MetroListDataAttachment.AttachmentType.IRDevice:
				customGun.irId = aId;
				break;
			case MetroListDataAttachment.AttachmentType.Trigger:
				customGun.triggerId = aId;
				break;
			case MetroListDataAttachment.AttachmentType.Light:
				customGun.lightId = aId;
				break;
			case MetroListDataAttachment.AttachmentType.GasSystem:
				customGun.gasId = aId;
				break;
		}
	}
	
	/// Colours one part: Gun, Grip, Suppressor, Optic, IRDevice or Light
	public void SetColor(string aPart, int aColor)
	{
		// an unknown part name changes no colour but still saves and redraws
		switch(aPart)
		{
			case "Gun":
				customGun.baseGunColor = aColor;
				break;
			case "Grip":
				customGun.gripColor = aColor;
				break;
			case "Suppressor":
				customGun.suppColor = aColor;
				break;
			case "Optic":
				customGun.sightsColor = aColor;
				break;
			case "IRDevice":
				customGun.irColor = aColor;
				break;
			case "Light":
				customGun.lightColor = aColor;
				break;
		}
		
		MetroData.Instance.SaveAll();
		MetroData.Instance.GetSave("GunDatabase").RefreshLinks();
		Refresh();
	}
}
