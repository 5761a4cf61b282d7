using UnityEngine;

// A real-time clock for the parts of the game that must keep going while Time.timeScale is slowed or frozen
// (planning runs at a timeScale of 0.0001). Ticked once per frame by GameManager.
public class GarnotixTimer
{
	public static float time;
	public static float deltaTime;

	private static float lastRealtime = -1f;

	public static void Tick()
	{
		float now = Time.realtimeSinceStartup;
		if (lastRealtime < 0f)
		{
			deltaTime = 0f;
		}
		else
		{
			deltaTime = now - lastRealtime;
		}
		lastRealtime = now;
		time += deltaTime;
	}
}
