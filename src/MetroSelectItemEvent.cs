/*
 * Forwards a click to the assigned list item's OnSelect unless the slider is scrolling.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/OnClick Select Item")]
public class MetroSelectItemEvent : MonoBehaviour
{
	public MetroListDataItem dataItem;
	
	void OnClick()
	{		
		if (MetroUISlider.Instance.NotScrolling())
		{
			dataItem.OnSelect();
		}
	}
}
