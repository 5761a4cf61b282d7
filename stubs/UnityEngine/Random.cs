// Stand-in for UnityEngine.Random: one seedable generator behind every value it hands out.
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random s_Generator = new System.Random(System.Environment.TickCount);

		public static int seed
		{
			set { s_Generator = new System.Random(value); }
		}

		// 0 to 1, both included
		public static float value
		{
			get { return (float)s_Generator.NextDouble(); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// max excluded, unless min == max
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return s_Generator.Next(min, max);
			return s_Generator.Next(max + 1, min + 1);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}
	}
}
