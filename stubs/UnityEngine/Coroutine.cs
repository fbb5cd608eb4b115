// Stand-in for the Unity engine (UnityEngine.Coroutine): a running coroutine, stepped by EngineLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps nested routines on a stack with their pending wait.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_YieldFrame;
		internal float m_ResumeTime;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_MethodName = methodName;
			if (routine != null) m_Stack.Push(routine);
		}
	}
}
