using UnityEngine;

/// The script of the "LoadingLand" scene: loads the level asked for
public class LoadScreen : MonoBehaviour
{
	public static string levelToLoad = "MetroUI";
	public static string levelComingFrom = string.Empty;
	public static string missionLocation = string.Empty;
	
	void Start()
	{
		GameManager.clearStaticVariables();
		Application.LoadLevel(levelToLoad);
	}
}
