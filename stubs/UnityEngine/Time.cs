// Stand-in for UnityEngine.Time: the clock PlayerLoop advances one frame at a time.
namespace UnityEngine
{
	public class Time
	{
		static float s_DeltaTime;
		static float s_Time;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;
		static int s_FrameCount;
		static float s_RealtimeSinceStartup;
		static float s_LevelLoadTime;

		public static float deltaTime
		{
			get { return s_DeltaTime; }
		}

		public static float time
		{
			get { return s_Time; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		public static float realtimeSinceStartup
		{
			get { return s_RealtimeSinceStartup; }
		}

		public static float timeSinceLevelLoad
		{
			get { return s_Time - s_LevelLoadTime; }
		}

		internal static void Advance(float dt)
		{
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
			// Unlike Unity, where realtimeSinceStartup follows the wall clock, it moves here only
			// by the unscaled dt that each Advance call is given.
			s_RealtimeSinceStartup += dt;
			s_FrameCount++;
		}

		internal static void LevelLoaded()
		{
			s_LevelLoadTime = s_Time;
		}

		internal static void Reset()
		{
			s_DeltaTime = 0f;
			s_Time = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_FrameCount = 0;
			s_RealtimeSinceStartup = 0f;
			s_LevelLoadTime = 0f;
		}
	}
}
