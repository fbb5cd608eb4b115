// Stand-in for the Unity engine (UnityEngine.Touch): a finger on the screen, by its position.
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
	}
}
