// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): saved keys, kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return s_Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			s_Values.Remove(key);
		}

		internal static void Clear()
		{
			s_Values.Clear();
		}
	}
}
