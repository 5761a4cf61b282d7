/*
 * Fills one grid card from its MetroCardDisplayData and reports clicks to the owning list. Refresh
 * looks up named child parts and sets only those that exist, so a prefab may omit any of them.
 * display must already be assigned.
 */
using UnityEngine;

public class MetroItemListCustomCard : MonoBehaviour
{
	
	public MetroItemListCustom parentList;
	public object item;
	public MetroCardDisplayData display;
	public Color textColor;
	
	public void Refresh()
	{
		TextMesh name = MetroHelper.GetComponent<TextMesh>(transform, "Name");
		if(name != null)
		{
			// The name is wrapped in a rich-text color tag built from textColor's hex form.
			name.text = "<color='#" + LocalizedUILabel.ColorToHex(textColor) + "'>" +  display.name + "</color>";
		}
		UILabel count = MetroHelper.GetComponent<UILabel>(transform, "Count");
		if(count != null)
		{
			count.text = display.subText;
		}
		TextMesh desc = MetroHelper.GetComponent<TextMesh>(transform, "Description");
		if(desc != null)
		{
			desc.text = display.shortDescription;
		}
		// A cost of 0 blanks the cost text and hides the silver icon. A cost such as 50 shows 50
		// followed by the localized per-use string.
		if(display.silverCost == 0)
		{
			TextMesh silverCost = MetroHelper.GetComponent<TextMesh>(transform, "SilverCost");
			if(silverCost != null)
			{
				silverCost.text = string.Empty;
			}
			UISprite silverIcon = MetroHelper.GetComponent<UISprite>(transform, "SilverIcon");
			if(silverIcon != null)
			{
				silverIcon.enabled = false;
			}
		}
		else
		{
			TextMesh silverCost = MetroHelper.GetComponent<TextMesh>(transform, "SilverCost");
			if(silverCost != null)
			{
				silverCost.text = display.silverCost + " " + LocStrings.strings["perUse"];
			}
			UISprite silverIcon = MetroHelper.GetComponent<UISprite>(transform, "SilverIcon");
			if(silverIcon != null)
			{
				silverIcon.enabled = true;
			}
		}
		UISprite icon = MetroHelper.GetComponent<UISprite>(transform, "Icon");
		if(icon != null)
		{
			icon.atlas = display.atlas;
			icon.spriteName = display.iconName;
		}
		
		Transform wrench = MetroHelper.GetChild(transform, "Wrench");
		if(wrench != null)
		{
			wrench.gameObject.SetActive(display.showWrench);
		}
	}
	
	private void OnClick()
	{
		// Clicks are ignored while the slider scrolls, when this component is disabled, or when no
		// list or callback is set.
		if(MetroUISlider.Instance.NotScrolling() && enabled && parentList != null && parentList.onSelectItem != null)
		{
			parentList.onSelectItem(item);
		}
	}
}
