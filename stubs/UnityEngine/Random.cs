// Stand-in for the Unity engine's Random: only the members the game's scripts call.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		/// <summary>The host's seed, for draws that repeat from run to run.</summary>
		internal static void Seed(int seed)
		{
			generator = new System.Random(seed);
		}

		// 0..1, both ends included.
		public static float value { get { return generator.Next(0, 0x1000001) / (float)0x1000000; } }

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1; min when max == min; max+1..min when max < min.
		public static int Range(int min, int max)
		{
			if (min < max)
				return generator.Next(min, max);
			if (min > max)
				return min - generator.Next(0, min - max);
			return min;
		}

		// Old name of Range (float).
		public static float RandomRange(float min, float max)
		{
			return Range(min, max);
		}
	}
}
