// Stand-in for the Unity engine (UnityEngine.Gizmos): editor drawing; keeps the colour, draws nothing.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
