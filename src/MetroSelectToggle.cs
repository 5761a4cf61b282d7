/*
 * Clickable toggle that recolors a sprite and an optional label and shows or hides linked objects.
 * With a non-empty toggleGroup it acts like a radio button: selecting it clears each listed
 * member, and a request to deselect it is turned back into selected. Start may override the
 * initial selected value from the current game mode and then applies it through Toggle. Clicks
 * call Toggle with the opposite state, except for a UAV toggle when no UAV is in the inventory.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/OnClick Toggle Select")]
public class MetroSelectToggle : MonoBehaviour
{
	public UISprite colorChange;

    public TextMesh labelToRecolor;
	public string localizedString;
	
    public Color selectedColor = new Color(0,1,0,1);
	public Color selectedLabelColor = new Color(0, 1, 0, 1);
	public MetroSelectToggle[] toggleGroup;
	public bool isUAV;
	public bool selected;
    public GameObject[] thingsToMakeActive;
	public bool selectedIfTerroristHunt;
	public bool selectedIfBombDefusal;

    /// <summary>
    /// Captured in Start from the sprite; other group members read it to restore this toggle when
    /// they deselect it.
    /// </summary>
    private Color startColor;
	private Color startLabelColor;
	
    void Start()
    {
        if (!colorChange)
        {
            Debug.Log("No object given to MetroSelectToggle.");
            Destroy(gameObject);
            return;
        }

        startColor = colorChange.color;
		
		startLabelColor = Color.white;

		// If both game-mode flags are set, the bomb defusal check wins and the terrorist hunt flag
		// is ignored.
		if (selectedIfBombDefusal)
		{
			if (GameManager.currGameMode == GameManager.GameMode.BombDefusal)
			{
				selected = true;
			}
			else
			{
				selected = false;
			}
		}
		else if (selectedIfTerroristHunt)
		{
			if (GameManager.currGameMode == GameManager.GameMode.TerroristHunt)
			{
				selected = true;
			}
			else
			{
				selected = false;
			}
		}

		
		Toggle(selected);
		
		// For an unselected toggle in a group, Toggle changes nothing, so Start itself sets the
		// plain label and hides the linked objects.
		if (!selected)
		{
			if (localizedString != null && !localizedString.Equals(string.Empty) && labelToRecolor != null)
			{
				labelToRecolor.text = LocStrings.strings[localizedString];
			}
			
            if (thingsToMakeActive != null && thingsToMakeActive.Length > 0)
            {
                foreach (var item in thingsToMakeActive)
                {
                    item.SetActive(false);
                }
            }
		}
		else
		{
            if (thingsToMakeActive != null && thingsToMakeActive.Length > 0)
            {
                foreach (var item in thingsToMakeActive)
                {
                    item.SetActive(true);
                }
            }
		}
    }

    void OnClick()
    {
        if (MetroUISlider.Instance.NotScrolling())
        {
			// The UAV click event is sent even when the click is then refused for lack of stock.
			if (isUAV)
			{
				Apsalar.SendEvent("clk_use_UAV");
				MetroSaveDataInventory save = MetroData.Instance.CreateInventoryObject();
				if (save.HasItem("conUAV") <= 0) //no actual value of UAV available
				{
					return;
				}
			}
			else
			{
				Apsalar.SendEvent("clk_toggle_" + name);
			}
			
            // In a group, clicking the selected toggle keeps it selected, because Toggle turns the
            // false request back into true.
            Toggle(!selected);
        }

    }

    public void Toggle(bool aTo)
    {
        if (toggleGroup.Length > 0)
        {
            if (aTo)
            {
                if (!selected)
                {
                    // Every listed member is reset to its start color, plain label and hidden
                    // objects; if the list also holds this toggle, it is recolored again just
                    // below.
                    for (int i = 0; i < toggleGroup.Length; i++)
                    {
                        toggleGroup[i].colorChange.color = toggleGroup[i].startColor;
                        toggleGroup[i].selected = false;
                        if (toggleGroup[i].labelToRecolor != null)
                        {
							toggleGroup[i].labelToRecolor.text = LocStrings.strings[toggleGroup[i].localizedString];
                        }

                        if (toggleGroup[i].thingsToMakeActive != null && toggleGroup[i].thingsToMakeActive.Length > 0)
                        {
                            foreach (var item in toggleGroup[i].thingsToMakeActive)
                            {
                                item.SetActive(false);
                            }
                        }
                    }

                    if (thingsToMakeActive != null && thingsToMakeActive.Length > 0)
                    {
                        foreach (var item in thingsToMakeActive)
                        {
                            item.SetActive(true);
                        }
                    }
                }

                colorChange.color = selectedColor;
                if (labelToRecolor != null)
                {
					labelToRecolor.text = "<color='#" + LocalizedUILabel.ColorToHex(selectedLabelColor) + "'>" + LocStrings.strings[localizedString] + "</color>";
                }
            }
            else
            {
                // Forcing aTo to true keeps one group member selected, and nothing is recolored.
                if (selected)
                {
                    aTo = true;
                }
            }
        }
        else
        {
            if (aTo)
            {
                colorChange.color = selectedColor;
                if (labelToRecolor != null)
                {
					// A UAV toggle without a group keeps its label text unchanged in both states.
					if (!isUAV)
					{
						labelToRecolor.text = "<color='#" + LocalizedUILabel.ColorToHex(selectedLabelColor) + "'>" + LocStrings.strings[localizedString] + "</color>";
					}
                }


            }
            else
            {
                colorChange.color = startColor;
                if (labelToRecolor != null)
                {
					if (!isUAV)
					{
						labelToRecolor.text = LocStrings.strings[localizedString];
					}
                }


            }
        }

        selected = aTo;
    }


}
