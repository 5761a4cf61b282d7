namespace Sage
{
	public static class SageMath
	{
		// Wraps a value into [min, max), e.g. an angle into [0, 360)
		public static float WrapValue(this float value, float min, float max)
		{
			float range = max - min;
			float wrapped = (value - min) % range;
			if (wrapped < 0f)
			{
				wrapped += range;
			}
			return wrapped + min;
		}
	}
}
