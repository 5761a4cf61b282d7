/*
 * Handles a tap on a class choice during squad creation: when the menu is not scrolling it logs
 * analytics events, stores the chosen class on the current soldier if choiceIndex is not negative,
 * and opens the class detail view.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Specialization Choice Panel")]
public class MetroSpecializationChoicePanel : MonoBehaviour
{
	public int choiceIndex;

    public MetroSquadCreationManager squadCreationManager;

    void OnClick()
    {
        if (MetroUISlider.Instance.NotScrolling())
        {
            if (choiceIndex >= 0)
            {
                Apsalar.SendEvent("clk_sqdcreat_" + CharacterInfo.SpecNameFromInt(choiceIndex));
                MetroSquadCreationData.setCurrentSpecialization(choiceIndex);
            }
            Apsalar.SendEvent("clk_sqdcreat_classDetail");
            //show ze class
            squadCreationManager.showClassDetail();
        }
    }

}
