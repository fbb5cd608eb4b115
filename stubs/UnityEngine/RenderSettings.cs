// Stand-in for the Unity engine (UnityEngine.RenderSettings): scene render settings the game sets.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}
}
