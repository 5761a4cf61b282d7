/*
 * On click, sends an analytics event and asks IapManager to close its overlay.
 */
using UnityEngine;

public class MetroIapConfirmButton : MonoBehaviour
{
	void OnClick()
	{
		Apsalar.SendEvent("clk_IAP_confirm");
		IapManager.Instance.CloseOverlay();
	}
}
