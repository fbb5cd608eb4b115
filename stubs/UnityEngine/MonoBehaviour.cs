// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): a script component. EngineLoop calls its
// Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy and steps its coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_EnabledState;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		// By the name of a method of this script returning IEnumerator; StopCoroutine(name) stops it.
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, true);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return EngineLoop.StartCoroutine(this, null, methodName);
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { null });
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, null);
		}
	}
}
