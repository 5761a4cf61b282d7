// Stand-in for Prime31's PlayGameServices (Google Play game services): the player stays signed out, so no score is submitted.
using UnityEngine;

public class PlayGameServices
{
	public static void submitScore(string leaderboardId, long score)
	{
		Debug.Log("PlayGameServices: not signed in; score " + score + " for " + leaderboardId + " not submitted");
	}
}
