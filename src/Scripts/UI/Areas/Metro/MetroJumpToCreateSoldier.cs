/*
 * On click, when not scrolling, marks this soldier as the one being created and scrolls to its
 * 1-based portrait panel (index 0 opens PortraitPanel1). It then refreshes that manager's meshes
 * and portraits.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/OnClick Jump To CreateSoldier")]
public class MetroJumpToCreateSoldier : MonoBehaviour
{
	public int soldierIndex;
	
	private void OnClick() {
		if(MetroUISlider.Instance.NotScrolling() && enabled) {
			Apsalar.SendEvent("clk_jumpTo_create_soldier" + soldierIndex);
			MetroSquadCreationData.currentMan = soldierIndex;
			MetroUISlider.Instance.ScrollTo("PortraitPanel" + (soldierIndex + 1));
			MetroUISlider.Instance.squadCreationManagers[soldierIndex].refreshMeshes();
			MetroUISlider.Instance.squadCreationManagers[soldierIndex].refreshPortraits();
		}
	}
}
