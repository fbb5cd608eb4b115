// Stand-in for the Unity engine (UnityEngine.CapsuleCollider): an upright capsule collider's centre, radius and height.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			float d = 2f * radius;
			return LocalBoxToWorld(center, new Vector3(d, Mathf.Max(height, d), d), out min, out max);
		}
	}
}
