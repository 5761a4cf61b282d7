using UnityEngine;

public class MetroMessageBoxEvent : MonoBehaviour
{
	public bool OK;						// true if this is the ok button
	public MetroMessageBox msgBox;		// message box that owns this event

	/// <summary>
	/// Logs the click to analytics, then forwards it to the owning box.
	/// </summary>
	void OnClick()
	{
		if(OK)
		{
			Apsalar.SendEvent("clk_message_box_ok_");
			msgBox.ClickOK();
		}
		else
		{
			Apsalar.SendEvent("clk_message_box_cancel");
			msgBox.ClickCancel();
		}
	}
}
