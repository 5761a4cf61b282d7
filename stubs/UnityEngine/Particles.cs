// Stand-in for UnityEngine.ParticleSystem: keeps its play state (with children, as Unity's Play/Stop do); emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool m_Playing;

		/// <summary>
		/// Stays true until Stop is called. Unity stops a system that doesn't loop by itself.
		/// </summary>
		public bool isPlaying { get { return m_Playing; } }

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			if (withChildren)
			{
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
					ps.m_Playing = true;
			}
			m_Playing = true;
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			if (withChildren)
			{
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
					ps.m_Playing = false;
			}
			m_Playing = false;
		}

		// no particles are kept, so there is nothing to remove
		public void Clear()
		{
		}
	}
}
