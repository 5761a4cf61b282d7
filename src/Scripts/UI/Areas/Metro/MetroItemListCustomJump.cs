/*
 * Clicks call the list's ScrollUp or ScrollDown, as up selects, unless the slider is scrolling.
 */
using UnityEngine;

public class MetroItemListCustomJump : MonoBehaviour
{

	public MetroItemListCustom list;
	public bool up;
	
	private void OnClick()
	{
		if(MetroUISlider.Instance.NotScrolling())
		{
		if(up)
			list.ScrollUp();
		else
			list.ScrollDown();
		}
	}
}
