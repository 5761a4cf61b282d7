// Stand-in for the Google Play Games plugin's Gpg.Game API: the player stays signed out, so nothing is shown.
using UnityEngine;

public static class Gpg
{
	public static class Game
	{
		public static void ShowAchievements()
		{
			Debug.Log("Gpg: not signed in to Google Play Games; achievements not shown");
		}
	}
}
