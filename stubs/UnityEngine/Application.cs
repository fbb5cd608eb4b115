// Stand-in for the Unity engine (UnityEngine.Application): levels are not stored; LoadLevel drops the objects
// not kept by DontDestroyOnLoad (at the end of the frame when called in one) and calls the host's sceneLoader
// to build the named level's objects; scripts added there wake (Awake, OnEnable) once it returns, as a level's
// objects all load before any wakes.
using System;

namespace UnityEngine
{
	public static class Application
	{
		// Set by the host: builds the objects of the named level.
		public static Action<string> sceneLoader;

		public static bool isPlaying { get { return true; } }

		public static string loadedLevelName { get; internal set; } = "";

		public static int targetFrameRate { get; set; } = -1;

		public static void LoadLevel(string name)
		{
			EngineLoop.LoadLevel(name);
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}
	}
}
