/*
 * On a tap while the menu is not scrolling, logs an analytics event and calls the confirmation
 * manager method named by methodToCall, by name and with no delay.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Squad Confirmation Button")]
public class MetroSquadConfirmationButton : MonoBehaviour
{
    public string methodToCall;

    void OnClick()
    {
        if (MetroUISlider.Instance.NotScrolling())
        {
            Apsalar.SendEvent("clk_sqdcreat_" + methodToCall);
            MetroUISlider.Instance.squadConfirmationManager.Invoke(methodToCall, 0);
        }
    }
}
