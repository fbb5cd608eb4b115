// Stand-in for the Unity engine (UnityEngine.Screen): the screen size and sleep setting, which a host or test may set.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}
