// Stand-in for the Unity engine (UnityEngine.Bounds): an axis-aligned box by centre and size.
namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 c;
		Vector3 s;

		public Bounds(Vector3 center, Vector3 size) { c = center; s = size; }

		public Vector3 extents { get { return s * 0.5f; } }
	}
}
