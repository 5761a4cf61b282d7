/*
 * On click, sends an analytics event and opens the Gpg achievements screen.
 */
using UnityEngine;

public class MetroGameCenterButton : MonoBehaviour
{
	void OnClick()
	{
		Apsalar.SendEvent("clk_game_center");
		Gpg.Game.ShowAchievements();
	}
}
