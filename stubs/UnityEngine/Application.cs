// Stand-in for UnityEngine.Application: level loading through PlayerLoop and what the game asks of the player.
namespace UnityEngine
{
	public class Application
	{
		internal static string s_LoadedLevelName = "";

		public static string loadedLevelName
		{
			get { return s_LoadedLevelName; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		// the level is loaded at the end of the frame
		public static void LoadLevel(string name)
		{
			PlayerLoop.pendingLevel = name;
		}

		internal static void Reset()
		{
			s_LoadedLevelName = "";
		}
	}
}
