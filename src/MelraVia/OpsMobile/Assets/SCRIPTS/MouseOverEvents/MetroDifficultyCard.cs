/*
 * Shows one difficulty of a mission: a lock cover with the stars needed when the player's total
 * falls short, and otherwise the stars earned.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Difficulty Card")]
public class MetroDifficultyCard : MonoBehaviour
{
	private const int maxStars = 4;
	
	public int difficulty = 1;		// 1 - 5
	
	public void SetData(MetroListDataMission aMission)
	{
		// difficulty is 1-based, so it is shifted down by one to index the unlock list and the
		// rating
		int starsToUnlock = aMission.difficultyUnlocks[difficulty - 1];
		bool locked = PlayerValues.totalStars < starsToUnlock;
		
		GameObject lockedCover = MetroHelper.GetChild(transform, "DifficultyLocked").gameObject;
		lockedCover.SetActive(locked);
		MetroHelper.GetComponent<UILabel>(lockedCover.transform, "NumStarsText").text = string.Empty + starsToUnlock;
		
		// stars earned on this difficulty so far
		int rating = MetroData.Instance.CreateMissionObject().GetRating(aMission.transform.parent.name, aMission.gameObject.name, difficulty - 1);
		for(int i = 1; i <= maxStars; i++)
		{
			// e.g. unlocked with rating 2 shows Star1 and Star2 and hides Star3 and Star4
			MetroHelper.GetChild(transform, "Star" + i).gameObject.SetActive(!locked && rating >= i);
		}
	}
}
