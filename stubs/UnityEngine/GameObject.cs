// Stand-in for the Unity engine (UnityEngine.GameObject): a named object holding components, live in the
// scene (a prefab loaded by Resources is a template that is not live: it runs nothing until instantiated).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Live;
		internal bool m_DontDestroyOnLoad;
		Transform m_Transform;

		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
		/// any other value.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept here, while Unity throws when the tag set is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object", true)
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool live)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.gameObject = this;
			m_Components.Add(m_Transform);
			m_Live = live;
			if (live) EngineLoop.Register(this);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (m_Live && !m_Destroyed && was != now) EngineLoop.ActiveChanged(this, now);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) EngineLoop.Wake(mb);
			return c;
		}

		// By class name.
		public Component AddComponent(string className)
		{
			Type t = FindType(className, typeof(Component));
			if (t == null) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
			return AddComponent(t);
		}

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		// A class by full or short name, from the loaded assemblies.
		internal static Type FindType(string className, Type baseType)
		{
			Type found;
			string key = className + "|" + baseType.Name;
			if (s_Types.TryGetValue(key, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className, false);
				if (t != null && baseType.IsAssignableFrom(t)) { found = t; break; }
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (found != null) break;
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && t.Name == className && baseType.IsAssignableFrom(t)) { found = t; break; }
				}
			}
			if (found != null) s_Types[key] = found;
			return found;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c.GetType().Name == type) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
			{
				T t = c as T;
				if (t != null) list.Add(t);
			}
			return list.ToArray();
		}

		// Searches this object and those under it, active ones only.
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			AddInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		static void AddInChildren<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
			{
				T t = c as T;
				if (t != null) list.Add(t);
			}
			foreach (Transform child in go.m_Transform.m_Children) AddInChildren(child.gameObject, includeInactive, list);
		}

		// ---- old component shortcuts ----

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		// Poses the object as the clip at that time: nothing is animated here.
		public void SampleAnimation(AnimationClip clip, float time)
		{
		}

		// ---- finding live objects ----

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineLoop.s_Objects)
			{
				// A tag that is not defined just finds nothing here, while Unity's
				// FindGameObjectsWithTag throws for a tag the project does not define.
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			}
			return list.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// Calls the method of that name on every script of this object.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed && EngineLoop.Call(mb, EngineLoop.FindMethod(mb.GetType(), methodName, true), value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
