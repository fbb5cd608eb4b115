// Stand-in for the Unity engine (UnityEngine.Object): the base of every engine object.
// A destroyed object compares equal to null and tests false, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextID;
		readonly int m_InstanceID = ++s_NextID;
		string m_Name = "";
		internal bool m_Destroyed;

		// A component's name is its GameObject's.
		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : m_Name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && !ReferenceEquals(c.gameObject, null)) c.gameObject.name = value;
				else m_Name = value;
			}
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public static Object Instantiate(Object original)
		{
			return Serialization.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Serialization.Clone(original, true, position, rotation);
		}

		// Taken away at the end of the frame (OnDisable, OnDestroy).
		public static void Destroy(Object obj)
		{
			EngineLoop.QueueDestroy(obj, 0f);
		}

		// Taken away at the end of the first frame when t seconds of game time have passed.
		public static void Destroy(Object obj, float t)
		{
			EngineLoop.QueueDestroy(obj, t);
		}

		// The older name of Destroy.
		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineLoop.DestroyNow(obj);
		}

		// The object's root stays when Application.LoadLevel drops the others.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null) go = c.gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// The live, active components of a type.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in EngineLoop.s_Objects)
			{
				if (!go.activeInHierarchy) continue;
				T g = go as T;
				if (g != null) { list.Add(g); continue; }
				foreach (Component c in go.m_Components)
				{
					T t = c as T;
					if (t != null) list.Add(t);
				}
			}
			return list.ToArray();
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}
}
