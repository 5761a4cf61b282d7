using UnityEngine;

/// <summary>
/// The game's debug log.
/// </summary>
public class ScDebug
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}
}
