// Stand-in for Unity's engine: Random, the engine's random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		// A float in [min, max].
		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}

		// An int in [min, max); when max < min, one in (max, min].
		public static int Range(int min, int max)
		{
			if (max == min) return min;
			if (max < min) return generator.Next(max + 1, min + 1);
			return generator.Next(min, max);
		}
	}
}
