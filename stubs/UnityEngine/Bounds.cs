// Stand-in for the Unity engine (UnityEngine.Bounds): an axis-aligned box by centre and size.
namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 c;
		Vector3 s;

		public Bounds(Vector3 center, Vector3 size) { c = center; s = size; }

		internal Vector3 min { get { return c - s * 0.5f; } }
		internal Vector3 max { get { return c + s * 0.5f; } }
	}
}
