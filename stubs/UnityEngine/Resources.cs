// Stand-in for the Unity engine (UnityEngine.Resources): assets read from a folder (rootPath).
// A path is looked for as "<path>.prefab.json" (a prefab: see Serialization.cs), "<path>.asset.json" (a data
// object: {"type": "ClassName", "fields": {...}}) or a file "<path>" or "<path>.<any extension>" (a TextAsset
// of its bytes). Art that is not there is a blank object of the asked type (when no type is asked, of the
// kind the path's extension names, else a blank GameObject).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_Root;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		// The asset folder: set here, or by the environment variable UNITY_RESOURCES_PATH, or else the
		// checkout's src/Resources found above the program's folder.
		public static string rootPath
		{
			get
			{
				if (s_Root == null) s_Root = FindRoot();
				return s_Root;
			}
			set
			{
				s_Root = value;
				ClearCache();
			}
		}

		static string FindRoot()
		{
			string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
			if (!string.IsNullOrEmpty(env)) return env;
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string p = Path.Combine(d.FullName, "src", "Resources");
				if (Directory.Exists(p)) return p;
			}
			return Path.Combine(AppContext.BaseDirectory, "Resources");
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return LoadFrom(rootPath, path, systemTypeInstance);
		}

		internal static Object LoadFrom(string folder, string path, Type type)
		{
			return Read(Path.Combine(folder, path), type);
		}

		// One object for each file read (and for each missing path and type), as Unity keeps a loaded asset.
		static Object Cached(string key, Func<Object> read)
		{
			Object found;
			if (s_Cache.TryGetValue(key, out found) && found) return found;
			found = read();
			s_Cache[key] = found;
			return found;
		}

		// The kind of asset a path's extension names, for art that is not there.
		static readonly Dictionary<string, Type> s_Kinds = new Dictionary<string, Type>
		{
			{ ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".tga", typeof(Texture2D) }, { ".psd", typeof(Texture2D) },
			{ ".mat", typeof(Material) }, { ".anim", typeof(AnimationClip) },
			{ ".wav", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) },
			{ ".txt", typeof(TextAsset) }, { ".bytes", typeof(TextAsset) }, { ".json", typeof(TextAsset) }, { ".csv", typeof(TextAsset) },
			{ ".prefab", typeof(GameObject) }, { ".fbx", typeof(GameObject) }, { ".asset", typeof(Object) },
		};

		// A path may carry its asset's extension ("Card/card_1.png", "Stage/00000001.asset"); prefab and data
		// files are then looked for without it ("Stage/00000001.asset.json").
		static Object Read(string file, Type type)
		{
			Type kind;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string bare = s_Kinds.TryGetValue(ext, out kind) ? file.Substring(0, file.Length - ext.Length) : file;
			string name = Path.GetFileName(bare);
			bool component = typeof(Component).IsAssignableFrom(type);
			if ((type.IsAssignableFrom(typeof(GameObject)) || component) && File.Exists(bare + ".prefab.json"))
			{
				GameObject go = (GameObject)Cached(bare + ".prefab.json", () => Serialization.BuildPrefab(JObject.Parse(File.ReadAllText(bare + ".prefab.json")), name));
				return component ? go.GetComponent(type) : go;
			}
			if (File.Exists(bare + ".asset.json"))
			{
				JObject j = JObject.Parse(File.ReadAllText(bare + ".asset.json"));
				Type t = GameObject.FindType((string)j["type"], typeof(Object));
				if (t != null && type.IsAssignableFrom(t))
				{
					return Cached(bare + ".asset.json", () =>
					{
						Object asset = (Object)Activator.CreateInstance(t, true);
						asset.name = name;
						Serialization.SetFields(asset, j["fields"] as JObject, null);
						return asset;
					});
				}
			}
			string dir = Path.GetDirectoryName(file);
			if (type.IsAssignableFrom(typeof(TextAsset)) && (kind == null || kind == typeof(TextAsset)) && Directory.Exists(dir))
			{
				string text = File.Exists(file) ? file : null;
				foreach (string f in Directory.GetFiles(dir, name + ".*"))
				{
					if (text == null && !f.EndsWith(".prefab.json") && !f.EndsWith(".asset.json")) text = f;
				}
				if (text != null) return Cached(text, () => new TextAsset { name = name, m_Bytes = File.ReadAllBytes(text) });
			}
			Type blank = type == typeof(Object) && kind != null ? kind : type;
			return Cached(bare + "|" + blank.FullName, () => Placeholder(name, blank));
		}

		// Art that is not there.
		static Object Placeholder(string name, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject)) return new GameObject(name, false);
			if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, false).AddComponent(type);
			if (type.IsAbstract) return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		public static void UnloadUnusedAssets()
		{
		}

		internal static void ClearCache()
		{
			s_Cache.Clear();
		}
	}
}
