// Stand-in for the Unity engine (UnityEngine.ScriptableObject): a data object; in the asset folder it is a
// "<path>.asset.json" file naming its class and field values (see Resources).
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T o = (T)System.Activator.CreateInstance(typeof(T), true);
			o.name = "";
			return o;
		}
	}
}
