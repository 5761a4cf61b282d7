/*
 * Lets the player rename a custom gun with the touch keyboard. A click opens the keyboard on the
 * label's text and turns off slider paging. Update cleans the text each frame and mirrors it on
 * the label. When the keyboard closes, the name is stored on the workbench's gun and saved.
 */
using System;
using UnityEngine;

public class MetroNameGunEvent : MonoBehaviour
{
	private TouchScreenKeyboard keyboard;
	private UILabel nameLabel;
	private string oldName;
	private string gunName;
	public MetroWorkbenchDetailsPanel workbench;
	private bool activated;

	void Start()
	{
		nameLabel = GetComponent<UILabel>();
		gunName = nameLabel.text;
	}

	void OnClick()
	{
		if(MetroUISlider.Instance.NotScrolling())
		{
		
			Apsalar.SendEvent("clk_name_gun");

			oldName = nameLabel.text;
			gunName = oldName;
			keyboard = new TouchScreenKeyboard(gunName, TouchScreenKeyboardType.NamePhonePad, false, false, false, false, "Name your gun!");
		
			MetroUISlider.Instance.enableSliding = false;
			activated = true;
		}
	}
		
	void Update()
	{
		if(keyboard != null)
		{
			// Each frame the first letter is uppercased and the text is cut to 20 characters.
			if(keyboard.text.Length > 0 && char.IsLower(keyboard.text[0]))
			{
				keyboard.text = char.ToUpper(keyboard.text[0]) + keyboard.text.Substring(1);
			}
			
			if(keyboard.text.Length > 20)
			{
				keyboard.text = keyboard.text.Substring(0, 20);
			}
			
			//sanitize input
			for(int j = 0; j < keyboard.text.Length; j++)
			{
				if(!MetroSquadCreationManager.alphabetAndAccentsAndNumbers.Contains(keyboard.text.Substring(j, 1)))
				{
					keyboard.text = keyboard.text.Remove(j, 1);
					// After a removal the scan restarts at index 0, because the loop increment
					// turns -1 into 0.
					j = -1;
				}
			}
			gunName = keyboard.text;
			
			// A few exact names set a PlayerPrefs flag and play a sound.
			if(gunName == "I Love Pluto Nash")
			{
				PlayerPrefs.SetInt("MuricaCheat", 1);
				AudioController.Play("MuricaEagleScreech");
			}
			
			if(gunName == "Ryan Gosling is Ugly")
			{
				PlayerPrefs.SetInt("Shoutgun", 1);
				AudioController.Play("MuricaEagleScreech");
			}
			
			if(gunName == "Spooky Gourd Helmet")
			{
				PlayerPrefs.SetInt("Pumpy", 1);
				AudioController.Play("MuricaEagleScreech");
			}
			
			if(gunName == "Fear The Gun Dot Com")
			{
				PlayerPrefs.SetInt("FearTheGun", 1);
				AudioController.Play("MuricaEagleScreech");
			}
			
			nameLabel.text = keyboard.text;
			
			if(keyboard.done || keyboard.wasCanceled || !keyboard.active)
			{
				// An empty or cancelled entry restores the name held before the click, and that
				// name is still saved.
				if(keyboard.text == string.Empty || keyboard.wasCanceled)
				{
					nameLabel.text = oldName;
					gunName = oldName;
				}
				
				workbench.customGun.customName = gunName;
				MetroData.Instance.SaveAll();
				nameLabel.text = gunName;
				keyboard = null;
				
				MetroUISlider.Instance.enableSliding = true;
			}
		}
		else
		{
			// Once the keyboard is gone, a started session clears its flag and sliding is turned
			// back on.
			if(keyboard == null && activated)
			{
				activated = false;
				MetroUISlider.Instance.enableSliding = true;
			}
		}

	}
}
