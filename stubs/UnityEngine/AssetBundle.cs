// Stand-in for the Unity engine (UnityEngine.AssetBundle): a bundle is a folder read as Resources reads its own.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		string m_Folder;

		public Object Load(string name)
		{
			return Resources.LoadFrom(m_Folder, name, typeof(Object));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Destroyed = true;
		}
	}
}
