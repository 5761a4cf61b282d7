/*
 * Handles a click on a list's paging arrow: once the slider has stopped scrolling, it logs an
 * analytics event and scrolls the owned-weapon list if one is set, otherwise the item list, up or
 * down.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/OnClick Jump List")]
public class MetroListJump : MonoBehaviour
{
	public MetroOwnedWeaponList ownedWeapList;
	public MetroItemList list;		// which list to jump (to scroll)
	public bool up;					// if false then down

	void OnClick()
	{
		if(MetroUISlider.Instance.NotScrolling())
			{

			if(up)
				Apsalar.SendEvent("clk_scoll_list_up");
			else
				Apsalar.SendEvent("clk_scroll_list_down");

			if(ownedWeapList)
			{
				if(up)
					ownedWeapList.ScrollUp();
				else
					ownedWeapList.ScrollDown();
			}
			else
			{
				if(up)
					list.ScrollUp();
				else
					list.ScrollDown();
			}
		}
	}
}
