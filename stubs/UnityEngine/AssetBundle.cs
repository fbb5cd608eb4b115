// Stand-in for the Unity engine (UnityEngine.AssetBundle): a bundle is a folder read as Resources reads its own.
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		string m_Folder;

		// A folder, absolute or under Resources.rootPath.
		public static AssetBundle CreateFromFile(string path)
		{
			return new AssetBundle { m_Folder = Path.Combine(Resources.rootPath, path), name = Path.GetFileName(path) };
		}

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
