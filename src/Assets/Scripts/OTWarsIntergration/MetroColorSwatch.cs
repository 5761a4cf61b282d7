using UnityEngine;

/// A colour to pick: for the item of a detail panel, or else for the colour picker
[AddComponentMenu("MetroUI/Color Swatch")]
public class MetroColorSwatch : MonoBehaviour
{
	public Color color;
	public MetroDetailPanel panel;
	
	void OnClick()
	{
		if(MetroUISlider.Instance.NotScrolling())
		{
			if(panel != null)
			{
				panel.selectedColor = MetroColorpicker.ColorToInt(color);
			}
			else
			{
				MetroColorpicker.Instance.PickColor(MetroColorpicker.ColorToInt(color));
			}
		}
	}
}
