// Stand-in for the Unity engine (UnityEngine.Shader): a shader known by name, and the global values the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		// Every name finds a shader (the same one each time); nothing is drawn with it.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!found.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				found[name] = s;
			}
			return s;
		}

		public static void SetGlobalColor(string propertyName, Color color) { globals[propertyName] = color; }
		public static void SetGlobalVector(string propertyName, Vector4 vec) { globals[propertyName] = vec; }
		public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
	}
}
