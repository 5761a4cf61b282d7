// The start's scene builders: each scene that the game loads by name gets the objects that its code looks up or
// dereferences, and nothing more.
using UnityEngine;

public static class Scenes
{
	public const string First = "MetroUI";

	public static void Load(string name)
	{
		switch (name)
		{
		case "LoadingLand":
			new GameObject("LoadScreen", typeof(LoadScreen));
			break;
		case "MetroUI":
			MenuScene.Build();
			break;
		case "AfterActionReportUI":
			AfterActionScene.Build();
			break;
		case "Kabul1":
		case "Kabul2":
		case "Turkey1":
		case "China1":
		case "Germany1":
		case "BLD_Kabul1":
		case "BLD_Turkey1":
		case "BLD_China1":
		case "BLD_Germany1":
			MissionScene.Build(false);
			break;
		case "TutorialLand2":
			MissionScene.Build(true);
			break;
		}
	}
}
