// Stand-in for the Unity engine (UnityEngine.Time): game time, advanced by EngineLoop a fixed step each frame.
namespace UnityEngine
{
	public static class Time
	{
		static double s_Time;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			deltaTime = step;
			s_Time += step;
			frameCount++;
		}

		internal static void Reset()
		{
			s_Time = 0;
			deltaTime = 0f;
			frameCount = 0;
		}
	}
}
