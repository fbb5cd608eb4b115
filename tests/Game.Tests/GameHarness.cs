using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using App.Network;
using Newtonsoft.Json;
using UnityEngine;

// The engine stand-in and the game's managers are static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test's world: a fresh engine, and the game server stand-in on 127.0.0.1 answering from a
/// folder of replies that the test writes. Dispose drops every object again.
/// </summary>
public sealed class GameHarness : IDisposable
{
	static GameServer.AppServer s_Server;

	public GameServer.AppServer Server { get { return s_Server; } }

	public GameHarness()
	{
		EngineLoop.Reset();
		if (s_Server == null)
		{
			string folder = Path.Combine(Path.GetTempPath(), "game-replies-" + Environment.ProcessId);
			// The saved prefs go to a file of this run's own, empty at first.
			string prefs = Path.Combine(Path.GetTempPath(), "game-prefs-" + Environment.ProcessId + ".json");
			File.Delete(prefs);
			Environment.SetEnvironmentVariable("CRYPTO_PREFS_FILE", prefs);
			s_Server = new GameServer.AppServer(folder, FreePort());
			s_Server.Start();
		}
		if (Directory.Exists(s_Server.Folder)) Directory.Delete(s_Server.Folder, true);
		Directory.CreateDirectory(s_Server.Folder);
		s_Server.Received.Clear();
		NetworkManager.APP_HOST = s_Server.Host;
	}

	/// <summary>Stores the reply the server gives for an API path (e.g. "ajax/user/register").</summary>
	public void Reply(string path, object reply)
	{
		string file = Path.Combine(s_Server.Folder, path + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, reply as string ?? JsonConvert.SerializeObject(reply));
	}

	/// <summary>Whether the server has been sent a request for the API path.</summary>
	public bool Sent(string path)
	{
		return s_Server.Received.Exists(r => r.Key == path);
	}

	/// <summary>A live object with the given components, as a scene would hold it.</summary>
	public static GameObject Create(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type type in components) go.AddComponent(type);
		return go;
	}

	/// <summary>Runs frames until the condition holds (replies from the server take real time).</summary>
	public static bool RunUntil(Func<bool> condition, int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) return true;
			EngineLoop.RunFrame();
			// A reply or a relayed packet can take a while on a cold machine: later frames wait longer.
			Thread.Sleep(i < 100 ? 1 : 10);
		}
		return condition();
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}
}
