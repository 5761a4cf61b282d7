// Stand-in for the Audio Toolkit's AudioObject: one playing sound (nothing is heard); keeps its id, volume and start, and tells its play time.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	public string audioID;
	public float volume = 1f;
	public float delay;
	public float playStartTime;

	// seconds played so far (sound plays in real time, whatever the time scale)
	public float audioTime
	{
		get { return Mathf.Max(0f, Time.realtimeSinceStartup - playStartTime - delay); }
	}
}
