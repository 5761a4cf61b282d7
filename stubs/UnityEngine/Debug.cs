// Stand-in for UnityEngine.Debug: log lines go to stderr (so they stay apart from the start's answers on stdout); nothing is drawn.
using System;

namespace UnityEngine
{
	public class Debug
	{
		// errors and exceptions logged since the start (or the last time a test set it back to 0)
		public static int errorCount;

		static string Text(object message)
		{
			return message != null ? message.ToString() : "Null";
		}

		public static void Log(object message)
		{
			Console.Error.WriteLine(Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			errorCount++;
			Console.Error.WriteLine("Error: " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			errorCount++;
			Console.Error.WriteLine("Exception: " + exception);
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}
	}
}
