// Stand-in for the Unity engine (UnityEngine.Random): random numbers from one shared generator.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// A run started over (EngineLoop.Reset) draws the same numbers each time.
		internal static void Reset()
		{
			rng = new System.Random(0);
		}

		// A float in min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)rng.NextDouble();
		}

		// An int in min..max-1; min itself when the range is empty.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return rng.Next(min, max);
		}
	}
}
