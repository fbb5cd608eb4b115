// Stand-in for the Unity engine (the player loop): the live objects and the frame that runs them.
// The host (example, tests) calls RunFrame/RunFrames; Reset drops every object between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// Game time added each frame (Time.deltaTime).
		public static float frameTime = 1f / 30f;

		// Exceptions thrown by game code during frames: logged and kept here, the frame goes on (as Unity does).
		public static readonly List<Exception> exceptions = new List<Exception>();

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_StartPending = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> s_DelayedDestroys = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static string s_PendingLevel;
		static List<MonoBehaviour> s_LevelWake;

		// Set by the physics stand-in: run once a frame before Update (where Unity sends trigger messages).
		internal static Action s_PhysicsStep;
		// Set by the gesture stand-in (InputTouches): run once a frame before Update, where the plugin reads the touches.
		internal static Action s_GestureStep;
		static bool s_InFrame;

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static void RunFrame()
		{
			s_InFrame = true;
			try
			{
				Time.Advance(frameTime);
				RunStarts();
				if (s_PhysicsStep != null) s_PhysicsStep();
				if (s_GestureStep != null) s_GestureStep();
				foreach (MonoBehaviour mb in RunningBehaviours()) if (IsRunning(mb)) Call(mb, "Update");
				StepCoroutines(false);
				foreach (MonoBehaviour mb in RunningBehaviours()) if (IsRunning(mb)) Call(mb, "LateUpdate");
				StepCoroutines(true);
				for (int i = 0; i < s_DelayedDestroys.Count; i++)
				{
					if (s_DelayedDestroys[i].Key > Time.time) continue;
					QueueDestroy(s_DelayedDestroys[i].Value, 0f);
					s_DelayedDestroys.RemoveAt(i--);
				}
				FlushDestroys();
				if (s_PendingLevel != null) LoadPendingLevel();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		// Drops every object, coroutine and pending call, and sets Time and the random numbers back.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_StartPending.Clear();
			s_Coroutines.Clear();
			s_DestroyQueue.Clear();
			s_DelayedDestroys.Clear();
			s_PendingLevel = null;
			s_LevelWake = null;
			exceptions.Clear();
			Time.Reset();
			Random.Reset();
			Input.Reset();
			Resources.ClearCache();
			PlayerPrefs.Clear();
			Application.loadedLevelName = "";
		}

		// ---- the live objects ----

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
		}

		// The started scripts of live objects that are active and enabled, in creation order.
		static List<MonoBehaviour> RunningBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects)
			{
				foreach (Component c in go.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_EnabledState && mb.m_Started) list.Add(mb);
				}
			}
			return list;
		}

		static bool IsRunning(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_EnabledState;
		}

		// A script added to (or woken on) an active live object: Awake, then OnEnable if enabled.
		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Awoken || mb.m_Destroyed || !mb.gameObject.m_Live || !mb.gameObject.activeInHierarchy) return;
			if (s_LevelWake != null) { s_LevelWake.Add(mb); return; }
			mb.m_Awoken = true;
			s_StartPending.Add(mb);
			Call(mb, "Awake");
			Enable(mb);
		}

		internal static void Enable(MonoBehaviour mb)
		{
			if (mb.m_EnabledState || !mb.m_Awoken || mb.m_Destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
			mb.m_EnabledState = true;
			Call(mb, "OnEnable");
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_EnabledState) return;
			mb.m_EnabledState = false;
			Call(mb, "OnDisable");
		}

		// The object and those under it that follow its active flag, parents first.
		static List<GameObject> Following(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			AddFollowing(go, list);
			return list;
		}

		static void AddFollowing(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_Children)
			{
				if (child.gameObject.m_ActiveSelf) AddFollowing(child.gameObject, list);
			}
		}

		// activeInHierarchy of the object changed: wake and enable, or disable and stop coroutines.
		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (GameObject o in Following(go))
			{
				foreach (Component c in o.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					if (active)
					{
						if (mb.m_Awoken) Enable(mb);
						else Wake(mb);
					}
					else
					{
						Disable(mb);
						StopCoroutines(mb, null);
					}
				}
			}
		}

		// ---- messages ----

		// A method of that name (private ones and those of base classes too): without parameters, or else
		// with one when a message may carry a value.
		internal static MethodInfo FindMethod(Type type, string name, bool withValue)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo>();
			string key = withValue ? name + "/1" : name;
			MethodInfo found;
			if (byName.TryGetValue(key, out found)) return found;
			for (int args = 0; args <= (withValue ? 1 : 0) && found == null; args++)
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition) { found = m; break; }
					}
				}
			}
			byName[key] = found;
			return found;
		}

		// Calls a message by reflection; Start (or a message) returning IEnumerator runs as a coroutine.
		internal static bool Call(MonoBehaviour mb, string name)
		{
			return Call(mb, FindMethod(mb.GetType(), name, false), null);
		}

		internal static bool Call(MonoBehaviour mb, MethodInfo m, object arg)
		{
			if (m == null) return false;
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
				IEnumerator routine = r as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Report(e);
			}
			return true;
		}

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- Start ----

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour mb in s_StartPending.ToArray())
				{
					if (mb.m_Destroyed) { s_StartPending.Remove(mb); continue; }
					if (!mb.m_EnabledState) continue;
					s_StartPending.Remove(mb);
					mb.m_Started = true;
					any = true;
					Call(mb, "Start");
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine(owner, routine, methodName);
			if (routine == null) { co.m_Done = true; return co; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.m_Done = true;
				return co;
			}
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine to its next yield; a yielded enumerator runs nested at once.
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = y;
				co.m_YieldFrame = Time.frameCount;
				WaitForSeconds wfs = y as WaitForSeconds;
				if (wfs != null) co.m_ResumeTime = Time.time + wfs.m_Seconds;
				Coroutine other = y as Coroutine;
				if (other != null && other.m_Done) co.m_Wait = null;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			s_Coroutines.Remove(co);
			// Those waiting for this one go on at once.
			foreach (Coroutine w in s_Coroutines.ToArray())
			{
				if (!w.m_Done && w.m_Wait == co) { w.m_Wait = null; Step(w); }
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				object w = co.m_Wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is WaitForSeconds) ready = Time.frameCount > co.m_YieldFrame && Time.time >= co.m_ResumeTime;
				else if (w is Coroutine) ready = ((Coroutine)w).m_Done;
				else ready = Time.frameCount > co.m_YieldFrame;
				if (ready) Step(co);
			}
		}

		// Stops the owner's coroutines: all, or those started by that method name.
		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Owner == owner && (methodName == null || methodName == co.m_MethodName))
				{
					co.m_Done = true;
					s_Coroutines.Remove(co);
				}
			}
		}

		// ---- Destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed || s_DestroyQueue.Contains(obj)) return;
			if (delay > 0f) s_DelayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
			else s_DestroyQueue.Add(obj);
		}

		static void FlushDestroys()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] queue = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object obj in queue) DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (!go.m_Live) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
				List<GameObject> all = new List<GameObject>();
				AddAll(go, all);
				foreach (GameObject o in all)
				{
					foreach (Component c in o.m_Components.ToArray()) EndBehaviour(c);
				}
				foreach (GameObject o in all)
				{
					o.m_Destroyed = true;
					foreach (Component c in o.m_Components) c.m_Destroyed = true;
					s_Objects.Remove(o);
				}
				go.transform.SetParentRaw(null);
			}
			else if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				EndBehaviour(comp);
				comp.m_Destroyed = true;
				if (comp.gameObject != null) comp.gameObject.m_Components.Remove(comp);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void AddAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_Children) AddAll(child.gameObject, list);
		}

		static void EndBehaviour(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed) return;
			Disable(mb);
			StopCoroutines(mb, null);
			if (mb.m_Awoken) Call(mb, "OnDestroy");
			s_StartPending.Remove(mb);
		}

		// ---- levels ----

		internal static void LoadLevel(string name)
		{
			s_PendingLevel = name;
			if (!s_InFrame) LoadPendingLevel();
		}

		static void LoadPendingLevel()
		{
			string name = s_PendingLevel;
			s_PendingLevel = null;
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			}
			Application.loadedLevelName = name;
			// As a level's objects all load before any wakes, those the host makes wake when it is done.
			List<MonoBehaviour> wake = s_LevelWake = new List<MonoBehaviour>();
			try
			{
				if (Application.sceneLoader != null) Application.sceneLoader(name);
			}
			finally
			{
				s_LevelWake = null;
			}
			foreach (MonoBehaviour mb in wake) Wake(mb);
		}
	}
}
