using UnityEngine;

/// <summary>
/// Only enabling the script is needed so you can take it off later
/// if you want it only to appear on some initial setup
/// </summary>
[AddComponentMenu("MetroUI/OnClick Jump To Panel If Have Guns")]
public class MetroJumpIfHaveGuns : MonoBehaviour
{
	public string panelName;
	
	private void OnClick()
	{
		// A click is ignored while the slider scrolls or the component is disabled. The event is
		// sent before the jump.
		if(MetroUISlider.Instance.NotScrolling() && enabled)
		{
			Apsalar.SendEvent("clk_jumpTo_" + panelName);
			MetroSaveDataGuns gunInventory = (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");
				MetroUISlider.Instance.ScrollTo(panelName);
		}
	}
}
