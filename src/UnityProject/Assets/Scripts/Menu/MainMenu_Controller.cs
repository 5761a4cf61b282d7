using UnityEngine;

public class MainMenu_Controller : MonoBehaviour
{
	// Set when a squad is created: true for squad 1 (the tutorial team then uses portraits 0-3, else 4-7)
	public static bool currDebugMans;
	public static int currDebugStats;
}
