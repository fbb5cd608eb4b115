// Stand-in for the Unity engine (UnityEngine.BoxCollider): a box collider's centre and size.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			return LocalBoxToWorld(center, size, out min, out max);
		}
	}
}
