/*
 * Edits the current soldier in MetroSquadCreationData through its static getters and setters, and
 * mirrors that data in the panel's labels, portrait and class widgets. Name editing opens a touch
 * keyboard that Update polls every frame, cleaning the text and writing it back until the keyboard
 * closes. nextSoldier moves the slider to the next soldier's panel and refreshes that panel's
 * manager, or moves to the confirmation screen when toNextMan returns false.
 */
using UnityEngine;

/// One soldier's creation panel ("PortraitPanel1" - "PortraitPanel4"): specialisation, portrait and names.
/// Its buttons call the parameterless methods by name (MetroSquadCreationButton).
public class MetroSquadCreationManager : MonoBehaviour
{
	private const int numPortraits = 16;
	private const int maxNameLength = 12;
	
	public static string alphabetAndAccents = "QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnm'-";
	public static string alphabetAndAccentsAndNumbers = " 0123456789QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnm'/-";
	
	public MetroSoldierPreview soldierPreview;
	public UITexture portrait;
	public UILabel firstNameText;
	public UILabel lastNameText;
	public TextMesh classText;
	public GameObject[] classDetails;		// one per specialisation, in CharacterInfo.EnumeratedSpec order
	
	private TouchScreenKeyboard nameKeyboard;
	private bool editingFirstName;
	private string oldName;
	
	void Update()
	{
		if(nameKeyboard != null)
		{
			// Capitalises the first letter; e.g. "smith" becomes "Smith".
			if(nameKeyboard.text.Length > 0 && char.IsLower(nameKeyboard.text[0]))
			{
				nameKeyboard.text = char.ToUpper(nameKeyboard.text[0]) + nameKeyboard.text.Substring(1);
			}
			
			if(nameKeyboard.text.Length > maxNameLength)
			{
				nameKeyboard.text = nameKeyboard.text.Substring(0, maxNameLength);
			}
			
			for(int i = 0; i < nameKeyboard.text.Length; i++)
			{
				// Deletes any character not in alphabetAndAccents and restarts the scan from the
				// start (i = -1, then ++), so no character is skipped; e.g. "O'Neil2" loses the 2,
				// and spaces and digits are removed too.
				if(!alphabetAndAccents.Contains(nameKeyboard.text.Substring(i, 1)))
				{
					nameKeyboard.text = nameKeyboard.text.Remove(i, 1);
					i = -1;
				}
			}
			
			string newName = nameKeyboard.text;
			// On done, cancel or loss of focus the keyboard is dropped, an empty name falls back
			// to the one in place when editing began, and sliding is enabled again.
			if(nameKeyboard.done || nameKeyboard.wasCanceled || !nameKeyboard.active)
			{
				if(newName == string.Empty)
				{
					newName = oldName;
				}
				nameKeyboard = null;
				MetroUISlider.Instance.enableSliding = true;
			}
			
			// The cleaned text is saved every frame while typing, not only when the keyboard
			// closes.
			if(editingFirstName)
			{
				MetroSquadCreationData.setCurrentFirstName(newName);
				setFirstNameText(newName);
			}
			else
			{
				MetroSquadCreationData.setCurrentLastName(newName);
				setLastNameText(newName);
			}
		}
	}
	
	public void refreshMeshes()
	{
		soldierPreview.Refresh();
		// the preview dresses the soldier by his save; the skin goes by the portrait picked here
		MetroSoldierMeshes.Instance.SetSkinColor(soldierPreview.squaddieIndex - 1, MetroSquadCreationData.getCurrentPortrait());
	}
	
	public void refreshPortraits()
	{
		portrait.material = (Material)Resources.Load("Portraits/Mug" + MetroSquadCreationData.getCurrentPortrait(), typeof(Material));
		showClassDetail();
	}
	
	public void setFirstNameText(string aName)
	{
		firstNameText.text = aName;
	}
	
	public void setLastNameText(string aName)
	{
		lastNameText.text = aName;
	}
	
	public void showClassDetail()
	{
		int spec = MetroSquadCreationData.getCurrentSpecialization();
		classText.text = LocStrings.strings[CharacterInfo.SpecNameFromInt(spec)];
		for(int i = 0; i < classDetails.Length; i++)
		{
			classDetails[i].SetActive(i == spec);
		}
	}
	
	public void nextSpecialization()
	{
		MetroSquadCreationData.toNextSpecialization();
		showClassDetail();
	}
	
	public void prevSpecialization()
	{
		MetroSquadCreationData.toPrevSpecialization();
		showClassDetail();
	}
	
	public void nextPortrait()
	{
		changePortrait(1);
	}
	
	public void prevPortrait()
	{
		changePortrait(-1);
	}
	
	// steps over the portraits the soldiers before this one have
	private void changePortrait(int aStep)
	{
		int mug = MetroSquadCreationData.getCurrentPortrait();
		bool taken = true;
		while(taken)
		{
			// Adding numPortraits lets a step of -1 wrap; e.g. 0 becomes 15, and 15 + 1 becomes 0.
			mug = (mug + aStep + numPortraits) % numPortraits;
			taken = false;
			// Only soldiers before currentMan count as taken, so a later soldier may still hold
			// the chosen portrait.
			for(int i = 0; i < MetroSquadCreationData.currentMan; i++)
			{
				if(MetroSquadCreationData.soldiers[i].portrait == mug)
				{
					taken = true;
				}
			}
		}
		MetroSquadCreationData.setCurrentPortrait(mug);
		refreshPortraits();
		refreshMeshes();
	}
	
	public void editFirstName()
	{
		editName(true, MetroSquadCreationData.getCurrentFirstName());
	}
	
	public void editLastName()
	{
		editName(false, MetroSquadCreationData.getCurrentLastName());
	}
	
	private void editName(bool aFirstName, string aName)
	{
		// A second edit request is ignored while a keyboard is open.
		if(nameKeyboard == null)
		{
			editingFirstName = aFirstName;
			oldName = aName;
			MetroUISlider.Instance.enableSliding = false;
			nameKeyboard = new TouchScreenKeyboard(aName, TouchScreenKeyboardType.NamePhonePad, false, false, false, false, LocStrings.strings["mustEnterName"]);
		}
	}
	
	public void nextSoldier()
	{
		if(MetroSquadCreationData.toNextMan())
		{
			int man = MetroSquadCreationData.currentMan;
			// Panels are numbered from 1, so index man opens "PortraitPanel" + (man + 1).
			MetroUISlider.Instance.ScrollTo("PortraitPanel" + (man + 1));
			// The next panel's manager is refreshed, not this one, because currentMan now points
			// at its soldier.
			MetroSquadCreationManager next = MetroUISlider.Instance.squadCreationManagers[man];
			next.refreshMeshes();
			next.refreshPortraits();
			next.setFirstNameText(MetroSquadCreationData.getCurrentFirstName());
			next.setLastNameText(MetroSquadCreationData.getCurrentLastName());
		}
		else
		{
			// all four made: confirm the squad
			MetroSquadConfirmationManager confirmation = MetroUISlider.Instance.squadConfirmationManager;
			MetroUISlider.Instance.ScrollTo(confirmation.gameObject.name);
			confirmation.refresh();
		}
	}
	
	public void startOver()
	{
		MetroSquadCreationData.startOver();
	}
	
	public void completeCreation()
	{
		MetroSquadCreationData.completeCreation();
	}
}
