// Stand-in for the Unity engine (UnityEngine.RaycastHit): what a ray or cast hit, and where.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		internal float distance;
	}
}
