using UnityEngine;

// A scripted happening of a level, set per difficulty on the LevelManager and run by the GameManager on every tick
// of the simulated round. Each level's events derive from it and do their work in runFrameTick.
public class MissionEvent : MonoBehaviour
{
	public virtual void runFrameTick()
	{
	}
}
