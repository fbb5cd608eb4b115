// Stand-in for the Unity engine (UnityEngine.SphereCollider): a sphere collider's centre and radius.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		// The sphere keeps its shape: its radius grows with the largest scale axis.
		internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			float d = 2f * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			Vector3 c = transform.position + transform.rotation * new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
			min = c - new Vector3(d, d, d) * 0.5f;
			max = c + new Vector3(d, d, d) * 0.5f;
			return true;
		}
	}
}
