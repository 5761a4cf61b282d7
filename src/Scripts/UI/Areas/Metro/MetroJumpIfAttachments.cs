/*
 * Jumps to a panel for one attachment type only if the player has such an attachment. On click,
 * when not scrolling, it logs an analytics event. It scrolls if any inventory attachment has type
 * ofType, or else if the workbench gun already fills that slot. Otherwise it shows an OK-only
 * message.
 */
using UnityEngine;

public class MetroJumpIfAttachments : MonoBehaviour
{
	public string panelName;
	public MetroListDataAttachment.AttachmentType ofType;
	public MetroWorkbenchDetailsPanel workbench;
	
	private void OnClick()
	{
		
		
		if(MetroUISlider.Instance.NotScrolling() && enabled)
		{
			Apsalar.SendEvent("clk_jumpTo_" + panelName);
			// cache inventory data
			MetroSaveDataInventory invData = MetroData.Instance.CreateInventoryObject();
			
			// verify inventory slot type
			foreach(string detKey in invData.GetCategory("Attachments"))
			{	
				// The cast throws if a stored entry isn't an attachment; a null result is skipped.
				MetroListDataAttachment  attachInventory = 
					(MetroListDataAttachment)MetroData.Instance.Get("Attachments",detKey);
				if(attachInventory != null && 
					attachInventory.attachmentType == ofType)
				{
					MetroUISlider.Instance.ScrollTo(panelName);
					return;
				}
			}
			//Check if the current gun has an attachment of the specified type.
			bool hasAttachment = false;
			
			// Each type maps to one id field of the workbench gun, and an empty id means the slot
			// is empty. Any unlisted type stays false. workbench must be set for this branch.
			if(ofType == MetroListDataAttachment.AttachmentType.GasSystem && workbench.customGun.gasId != string.Empty)
				hasAttachment = true;
			else if(ofType == MetroListDataAttachment.AttachmentType.Grip && workbench.customGun.gripId != string.Empty)
				hasAttachment = true;
			else if(ofType == MetroListDataAttachment.AttachmentType.IRDevice && workbench.customGun.irId != string.Empty)
				hasAttachment = true;
			else if(ofType == MetroListDataAttachment.AttachmentType.Light && workbench.customGun.lightId != string.Empty)
				hasAttachment = true;
			else if(ofType == MetroListDataAttachment.AttachmentType.Optic && workbench.customGun.sightsId != string.Empty)
				hasAttachment = true;
			else if(ofType == MetroListDataAttachment.AttachmentType.Suppressor && workbench.customGun.suppId != string.Empty)
				hasAttachment = true;
			else if(ofType == MetroListDataAttachment.AttachmentType.Trigger && workbench.customGun.triggerId != string.Empty)
				hasAttachment = true;
			
			if(hasAttachment)
			{
				MetroUISlider.Instance.ScrollTo(panelName); 
			} 
			else 
			{
				MetroMessageBox.ShowPanel
					(LocStrings.strings["noAttachment"], LocStrings.strings["youHaveNoAttachments"], 
					 MetroMsg.OKOnly, string.Empty, 
					 LocStrings.strings["ok"], string.Empty, 
					 LocStrings.strings["ok"]);
			} 
		}
	}
}
