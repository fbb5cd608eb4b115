// Stand-in for the Unity engine (UnityEngine.Collider): a collider's enabled and trigger flags and its shape.
// Rays test against its box in world space, and overlapping boxes send the trigger messages (Physics); nothing collides.
namespace UnityEngine
{
	public class Collider : Component
	{
		static Collider() { EngineLoop.s_PhysicsStep = Physics.Step; }

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// The axis-aligned world box around the shape; false for a collider with no shape.
		internal virtual bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			min = max = Vector3.zero;
			return false;
		}

		// The axis-aligned world box around the shape; an empty box at the object for no shape.
		public Bounds bounds
		{
			get
			{
				Vector3 min, max;
				if (!GetWorldBox(out min, out max)) return new Bounds(transform.position, Vector3.zero);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		// The world box around a local box (centre, size) of this collider's transform.
		internal bool LocalBoxToWorld(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
		{
			Transform t = transform;
			Vector3 pos = t.position;
			Quaternion rot = t.rotation;
			Vector3 s = t.lossyScale;
			min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 c = new Vector3(
					center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * size.x,
					center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * size.y,
					center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
				Vector3 w = pos + rot * new Vector3(c.x * s.x, c.y * s.y, c.z * s.z);
				min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
				max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
			}
			return true;
		}
	}
}
