// Stand-in for UnityEngine.Application: level loading through PlayerLoop, quitting, and what the game asks of the player.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static bool s_IsLoadingLevel;

		public static string loadedLevelName
		{
			get { return s_LoadedLevelName; }
		}

		public static bool isLoadingLevel
		{
			get { return s_IsLoadingLevel; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		// the level is loaded at the end of the frame
		public static void LoadLevel(string name)
		{
			PlayerLoop.pendingLevel = name;
		}

		public static void Quit()
		{
			PlayerLoop.quitRequested = true;
		}

		internal static void Reset()
		{
			s_LoadedLevelName = "";
			s_IsLoadingLevel = false;
		}
	}
}
