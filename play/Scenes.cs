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
			Menu();
			break;
		}
	}

	static void Menu()
	{
		new GameObject("GameCenterButton", typeof(MetroGameCenterButton));
	}
}
