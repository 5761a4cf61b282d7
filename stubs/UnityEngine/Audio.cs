// Stand-in for UnityEngine audio (AudioClip, AudioSource): keeps clip, volume and play state; plays no sound.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;

		public AudioClip clip;
		public float volume = 1f;

		public bool isPlaying { get { return m_Playing; } }

		public void Play()
		{
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
