// Stand-in for NGUI (EventDelegate): a method of a script, named in a prefab, that a widget calls.
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public void Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName)) {
			return;
		}
		MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		method?.Invoke(target, null);
	}
}
