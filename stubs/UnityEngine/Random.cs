// Stand-in for the Unity engine (UnityEngine.Random): random numbers from one shared generator.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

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
