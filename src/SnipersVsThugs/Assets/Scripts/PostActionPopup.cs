using UnityEngine;

public class PostActionPopup : MonoBehaviour
{
	// Rounds fired by the squad during the mission
	public static int roundsUsed;
}
