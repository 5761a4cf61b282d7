/*
 * On a tap while the menu is not scrolling, logs an analytics event and invokes the method named
 * by methodToCall on the assigned squad creation manager, with no delay.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Squad Creation Button")]
public class MetroSquadCreationButton : MonoBehaviour
{
    public string methodToCall;
    public MetroSquadCreationManager squadCreationManager;

    void OnClick()
    {
        if (MetroUISlider.Instance.NotScrolling())
        {
            Apsalar.SendEvent("clk_sqdcreat_" + methodToCall);
            squadCreationManager.Invoke(methodToCall, 0);
        }
    }
}
