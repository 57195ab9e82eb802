// Stand-in for Unity's engine: Random, the engine's random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();
		static int currentSeed;

		public static int seed
		{
			get { return currentSeed; }
			set
			{
				currentSeed = value;
				generator = new System.Random(value);
			}
		}

		// A float in [0, 1).
		public static float value { get { return (float)generator.NextDouble(); } }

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
