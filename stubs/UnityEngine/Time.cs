// Stand-in for the Unity engine (UnityEngine.Time): game time, advanced by EngineLoop a fixed step each frame
// (scaled by timeScale; unscaledDeltaTime is the step itself).
namespace UnityEngine
{
	public static class Time
	{
		static double s_Time;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			s_Time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			s_Time = 0;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
