// Stand-in for the game's server (the app server at NetworkManager.APP_HOST): a plain HTTP server
// on 127.0.0.1 that answers each API path with the JSON reply stored for that path in a folder
// (<folder>/ajax/user/register.json for /ajax/user/register), filled by the example or a test
// with its own input. It computes nothing of the game's rules; a path with no stored reply gets
// 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace GameServer
{
	public class AppServer : LocalServer
	{
		/// <summary>
		/// Port from the setting GAME_SERVER_PORT, 18080 when unset (the default of GAME_APP_HOST
		/// on the game's side).
		/// </summary>
		public static int DefaultPort
		{
			get { return PortSetting("GAME_SERVER_PORT", 18080); }
		}

		public string Folder { get; private set; }
		//!< The address the game's GAME_APP_HOST should name.
		public string Host { get { return "http://127.0.0.1:" + Port + "/"; } }

		/// <summary>
		/// The requests received so far: the path and the body sent (empty for none).
		/// </summary>
		public readonly List<KeyValuePair<string, string>> Received = new List<KeyValuePair<string, string>>();

		public AppServer(string folder, int port = 0)
			: base((port > 0) ? port : DefaultPort)
		{
			Folder = folder;
		}

		protected override void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.Trim('/');
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			lock (Received)
			{
				Received.Add(new KeyValuePair<string, string>(path, body));
			}

			string file = Path.Combine(Folder, path + ".json");
			HttpListenerResponse response = context.Response;
			if (path.Length > 0 && !path.Contains("..") && File.Exists(file))
			{
				byte[] reply = File.ReadAllBytes(file);
				response.StatusCode = 200;
				response.ContentType = "application/json; charset=utf-8";
				response.ContentLength64 = reply.Length;
				response.OutputStream.Write(reply, 0, reply.Length);
			}
			else
			{
				response.StatusCode = 404;
			}
			response.Close();
		}
	}
}
