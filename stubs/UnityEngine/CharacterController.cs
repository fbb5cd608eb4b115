// Stand-in for the Unity engine (UnityEngine.CharacterController): an upright capsule that moves its object as told,
// without colliding or sliding (nothing while disabled); moving down, it stands on the top of a solid (not trigger)
// collider beneath it.
namespace UnityEngine
{
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;

		public void Move(Vector3 motion)
		{
			if (!enabled) return;
			Vector3 next = transform.position + motion;
			if (motion.y < 0f)
			{
				float bottom = transform.position.y + stepOffset;
				foreach (Collider c in Object.FindObjectsOfType<Collider>())
				{
					Vector3 min, max;
					if (c == this || c is CharacterController || c.isTrigger || !c.enabled || !c.GetWorldBox(out min, out max)) continue;
					if (next.x < min.x || next.x > max.x || next.z < min.z || next.z > max.z) continue;
					if (max.y <= bottom && max.y > next.y) next.y = max.y;
				}
			}
			transform.position = next;
		}

		// Moves along the ground at a speed per second; the upward part is ignored.
		public void SimpleMove(Vector3 speed)
		{
			transform.position = transform.position + new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
		}

		internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			float d = 2f * radius;
			return LocalBoxToWorld(center, new Vector3(d, Mathf.Max(height, d), d), out min, out max);
		}
	}
}
