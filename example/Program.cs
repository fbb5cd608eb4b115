using System;
using System.IO;
using System.Threading;
using App.Network;
using UnityEngine;

// The host's part: it stands where the Unity player would start the boot scene. It starts the game
// server stand-in on 127.0.0.1 (answering from example/replies) and the coop relay stand-in beside
// it (the coop server a room reply names), boots the game and runs frames until the out-game title
// is up.
public static class Program
{
	//!< Frames the boot may take before it counts as failed (30 frames a game second).
	const int FrameBudget = 900;

	public static int Main(string[] args)
	{
		using (GameServer.AppServer server = new GameServer.AppServer(FindReplies()))
		using (GameServer.CoopRelay relay = new GameServer.CoopRelay())
		{
			server.Start();
			NetworkManager.APP_HOST = server.Host;
			Console.WriteLine("[Host] game server stand-in on " + server.Host + " (replies: " + server.Folder + ")");
			relay.Start();
			Console.WriteLine("[Host] coop relay stand-in on ws://" + relay.Host + ":" + relay.Port + "/");

			Host.Boot();
			for (int frame = 0; frame < FrameBudget; frame++)
			{
				if (Host.IsTitleShown())
				{
					string faults = EngineLoop.exceptions.Count > 0 ? ", " + EngineLoop.exceptions.Count + " exceptions from game code" : "";
					Console.WriteLine("[Host] the out-game title is shown (frame " + frame + ", view " + Host.TitleView().name + faults + ")");
					return 0;
				}
				EngineLoop.RunFrame();
				Thread.Sleep(1);
			}
			Console.WriteLine("[Host] the title was not reached within " + FrameBudget + " frames");
			return 1;
		}
	}

	// The setting GAME_REPLIES_PATH, else example/replies of the checkout, found above the program's folder.
	static string FindReplies()
	{
		string setting = Environment.GetEnvironmentVariable("GAME_REPLIES_PATH");
		if (!string.IsNullOrEmpty(setting)) return setting;
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			string path = Path.Combine(d.FullName, "example", "replies");
			if (Directory.Exists(path)) return path;
		}
		return Path.Combine(AppContext.BaseDirectory, "replies");
	}
}
