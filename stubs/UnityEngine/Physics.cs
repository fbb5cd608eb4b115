// Stand-in for the Unity engine (UnityEngine.Physics): ray and sphere casts against the enabled colliders of active
// objects, each taken as its axis-aligned box in world space. Once a frame (Step) rigid bodies move by their velocity
// and overlapping colliders send the trigger messages; there are no forces and no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		const int IgnoreRaycastLayer = 2;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, false))
			{
				if (!found || h.distance < hitInfo.distance) hitInfo = h;
				found = true;
			}
			return found;
		}

		public static bool Raycast(Ray ray, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		// Every collider the sphere touches on its way; as in the Unity 4 the game is written for (Component.renderer),
		// not those it overlaps at the start (MoveObject casts from inside its own box).
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
		{
			return Cast(origin, direction.normalized, radius, maxDistance, ~(1 << IgnoreRaycastLayer), false).ToArray();
		}

		// Casts a ray, or a sphere of the radius (each box grown by it), against each collider's world box.
		// A plain ray does not see a box it starts inside.
		static List<RaycastHit> Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, int layerMask, bool startInside)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 min, max;
				if (!c.GetWorldBox(out min, out max)) continue;
				Vector3 grow = new Vector3(radius, radius, radius);
				float enter, exit;
				if (!Slab(origin, dir, min - grow, max + grow, out enter, out exit)) continue;
				if (exit < 0f || enter > maxDistance) continue;
				if (enter < 0f && !startInside) continue;
				float d = Mathf.Max(enter, 0f);
				RaycastHit h = new RaycastHit();
				h.collider = c;
				h.distance = d;
				h.point = origin + dir * d;
				hits.Add(h);
			}
			return hits;
		}

		// Trigger pairs that overlapped in the last step, by the two colliders' instance ids.
		static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

		// Called by EngineLoop once a frame, before Update.
		internal static void Step()
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (!rb.isKinematic && !rb.sleeping && rb.velocity != Vector3.zero) rb.transform.position = rb.transform.position + rb.velocity * Time.deltaTime;
			}

			List<Collider> live = new List<Collider>();
			List<Vector3> mins = new List<Vector3>(), maxs = new List<Vector3>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				Vector3 min, max;
				if (!c.enabled || !c.GetWorldBox(out min, out max)) continue;
				live.Add(c);
				mins.Add(min);
				maxs.Add(max);
			}

			// Two colliders touch as triggers when one is a trigger and one moves (an awake rigid body or a character controller).
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (!Moving(a) && !Moving(b)) continue;
					if (mins[i].x > maxs[j].x || mins[j].x > maxs[i].x || mins[i].y > maxs[j].y || mins[j].y > maxs[i].y || mins[i].z > maxs[j].z || mins[j].z > maxs[i].z) continue;
					now[PairKey(a, b)] = new[] { a, b };
				}
			}

			Dictionary<long, Collider[]> before = touching;
			touching = now;
			foreach (KeyValuePair<long, Collider[]> p in now) Send(before.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter", p.Value[0], p.Value[1]);
			// A pair that stopped touching while both are still there says so; one taken away or switched off says nothing.
			foreach (KeyValuePair<long, Collider[]> p in before)
			{
				if (now.ContainsKey(p.Key)) continue;
				if (live.Contains(p.Value[0]) && live.Contains(p.Value[1])) Send("OnTriggerExit", p.Value[0], p.Value[1]);
			}
		}

		static long PairKey(Collider a, Collider b)
		{
			return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
		}

		// What moves the collider: its rigid body (on it or a parent), or the collider itself if it is a character controller.
		static Component Body(Collider c)
		{
			if (c is CharacterController) return c;
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody rb = t.GetComponent<Rigidbody>();
				if (rb != null) return rb;
			}
			return null;
		}

		// A sleeping rigid body moves nothing until woken.
		static bool Moving(Collider c)
		{
			Component body = Body(c);
			Rigidbody rb = body as Rigidbody;
			return body != null && (rb == null || !rb.sleeping);
		}

		// Each side hears of the other, on the collider's object and on its rigid body's object if that is another.
		static void Send(string message, Collider a, Collider b)
		{
			Tell(message, a, b);
			if (a != null && b != null) Tell(message, b, a);
		}

		static void Tell(string message, Collider self, Collider other)
		{
			if (self == null || other == null) return;
			GameObject go = self.gameObject;
			go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Component body = Body(self);
			if (body != null && body.gameObject != go && go != null) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		// Where the line origin + dir * t enters and leaves the box (t may be negative); false if it misses.
		static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter, out float exit)
		{
			enter = float.NegativeInfinity;
			exit = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
				float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
				float hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
				if (Mathf.Abs(di) < 1e-12f)
				{
					if (oi < lo || oi > hi) return false;
					continue;
				}
				float t1 = (lo - oi) / di;
				float t2 = (hi - oi) / di;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				enter = Mathf.Max(enter, t1);
				exit = Mathf.Min(exit, t2);
				if (enter > exit) return false;
			}
			return true;
		}
	}
}
