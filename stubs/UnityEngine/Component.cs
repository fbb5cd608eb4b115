// Stand-in for the Unity engine (UnityEngine.Component): a part of a GameObject; asks its GameObject.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Forwards every lookup to its GameObject; GetComponentInParent climbs the parents and skips
	/// objects inactive in the hierarchy.
	/// </summary>
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		// This object's or the nearest parent's, active ones only.
		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.activeInHierarchy ? t.GetComponent<T>() : null;
				if (c != null) return c;
			}
			return null;
		}

		// Old shortcuts to the object's other components.
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return gameObject.animation; } }
		public Collider collider { get { return gameObject.collider; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}
}
