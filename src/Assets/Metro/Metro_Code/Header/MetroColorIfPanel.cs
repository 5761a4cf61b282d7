using UnityEngine;

/// Colours a header nav label: highlighted while its panel is shown, greyed while disabled
[AddComponentMenu("MetroUI/Color If Panel")]
public class MetroColorIfPanel : MonoBehaviour
{
	public bool buttonDisabled;
	
	public Color normalColor = Color.white;
	public Color currentColor = new Color32(242, 111, 33, 255);
	public Color disabledColor = Color.grey;
	
	void Update()
	{
		UILabel label = GetComponent<UILabel>();
		if(buttonDisabled)
		{
			label.color = disabledColor;
		}
		else if(MetroUISlider.Instance.GetCurrPanel() == GetComponent<MetroJumpToEvent>().panelName)
		{
			label.color = currentColor;
		}
		else
		{
			label.color = normalColor;
		}
	}
}
