/*
 * Shows one attachment choice at a time from a list the workbench supplies, and cycles through the
 * list with wrap-around. The chosen entry goes to the workbench's Attach, and then the pop-up
 * hides itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// Pop-up to pick the attachment for one slot of the gun on the workbench.
/// Its buttons send ButtonPressed: "PrevChoice", "NextChoice", "EquipChoice".
[AddComponentMenu("MetroUI/Equipmentpicker")]
public class MetroEquipmentpicker : MonoBehaviour
{
	public static MetroEquipmentpicker Instance = null;
	
	public static bool IsActive
	{
		get { return Instance != null && Instance.gameObject.activeSelf; }
	}
	
	private MetroWorkbenchDetailsPanel workbench;
	private List<MetroListDataAttachment> choices;
	private int currChoice;
	
	void Awake()
	{
		Instance = this;
		gameObject.SetActive(false);
	}
	
	/// aChoices: null stands for no attachment
	public static void Show(bool aShow, MetroWorkbenchDetailsPanel aWorkbench, List<MetroListDataAttachment> aChoices)
	{
		Instance.workbench = aWorkbench;
		Instance.choices = aChoices;
		// Each Show starts again at the first entry of the list.
		Instance.currChoice = 0;
		Instance.gameObject.SetActive(aShow);
		if(aShow)
		{
			Instance.ShowChoice();
		}
	}
	
	private void ButtonPressed(string buttonId)
	{
		if(buttonId == "PrevChoice")
		{
			// Adding Count keeps the left side non-negative, because C# % keeps the sign: with 3
			// choices, stepping back from 0 gives 2.
			currChoice = (currChoice + choices.Count - 1) % choices.Count;
			ShowChoice();
		}
		else if(buttonId == "NextChoice")
		{
			currChoice = (currChoice + 1) % choices.Count;
			ShowChoice();
		}
		else if(buttonId == "EquipChoice")
		{
			workbench.Attach(choices[currChoice]);
			// Hiding also clears the workbench and list references.
			Show(false, null, null);
		}
	}
	
	private void ShowChoice()
	{
		MetroListDataAttachment choice = choices[currChoice];
		UILabel label = MetroHelper.GetComponent<UILabel>(transform, "ChoiceName");
		// A null entry shows the localized no-attachment text. Any other entry uses a localized
		// name keyed by its object name, or the raw object name when no key exists.
		if(choice == null)
		{
			label.text = LocStrings.strings["noAttachment"];
		}
		else if(LocStrings.strings.ContainsKey(choice.gameObject.name))
		{
			label.text = LocStrings.strings[choice.gameObject.name];
		}
		else
		{
			label.text = choice.gameObject.name;
		}
	}
}
