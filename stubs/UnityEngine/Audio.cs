// Stand-in for UnityEngine.AudioClip: what Resources.Load gives for a .wav placeholder; plays no sound.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
