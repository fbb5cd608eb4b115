// Stand-in for the coop server (the WebSocket server a room names in RoomModel.UserLobby.wsHost and
// wsPorts): a plain relay on 127.0.0.1. A client joins a room by connecting to
// ws://127.0.0.1:<port>/<room id>; each text message it sends is passed as is to the other
// clients of that room. It reads nothing of the packets but whom they are from (the game's "from"),
// and keeps nothing but who is in which room. When a member's socket ends (it left, or its game
// dropped), the others of the room are told that this member left, as its own CLIENT_STATUS LEAVE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class CoopRelay : LocalServer
	{
		/// <summary>
		/// Port from the setting COOP_RELAY_PORT, 18081 when unset (the port a room's wsPorts
		/// should name).
		/// </summary>
		public static int DefaultPort
		{
			get { return PortSetting("COOP_RELAY_PORT", 18081); }
		}

		//!< The host a room's wsHost should name.
		public string Host { get { return "127.0.0.1"; } }

		class Client
		{
			public WebSocket Socket;
			public int UserId;		//!< the "from" of its packets, 0 until it sent one
			public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
		}

		readonly Dictionary<string, List<Client>> m_Rooms = new Dictionary<string, List<Client>>();

		public CoopRelay(int port = 0)
			: base((port > 0) ? port : DefaultPort)
		{
		}

		protected override void Answer(HttpListenerContext context)
		{
			if (!context.Request.IsWebSocketRequest)
			{
				context.Response.StatusCode = 400;
				context.Response.Close();
				return;
			}
			string room = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Trim('/'));
			Task.Run(() => Join(context, room));
		}

		async Task Join(HttpListenerContext context, string room)
		{
			Client client = new Client();
			try
			{
				client.Socket = (await context.AcceptWebSocketAsync(null).ConfigureAwait(false)).WebSocket;
			}
			catch (Exception)
			{
				return;
			}
			lock (m_Rooms)
			{
				List<Client> members;
				if (!m_Rooms.TryGetValue(room, out members))
				{
					m_Rooms[room] = members = new List<Client>();
				}
				members.Add(client);
			}
			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();
			try
			{
				while (client.Socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await client.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						await client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (result.EndOfMessage)
					{
						if (client.UserId == 0)
						{
							client.UserId = FromOf(message.ToArray());
						}
						await Pass(room, client, message.ToArray()).ConfigureAwait(false);
						message.SetLength(0);
					}
				}
			}
			catch (Exception)
			{
			}
			if (client.UserId != 0)
			{
				string left = "{\"type\":\"Coop_Model_ClientStatus\",\"from\":" + client.UserId + ",\"to\":0,\"seq\":0,\"ack\":false,\"room\":true,\"body\":{\"status\":" + Leave + "}}";
				await Pass(room, client, Encoding.UTF8.GetBytes(left)).ConfigureAwait(false);
			}
			lock (m_Rooms)
			{
				m_Rooms[room].Remove(client);
			}
			client.Socket.Dispose();
		}

		//!< CoopManager.ClientStatus.LEAVE, the status a member that left has.
		const int Leave = 6;

		// The sender's user id of a packet ({"from": id, ...}), 0 when it names none.
		static int FromOf(byte[] message)
		{
			try
			{
				JToken from = JObject.Parse(Encoding.UTF8.GetString(message))["from"];
				return (from != null) ? (int)from : 0;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		// Each of the others of the room gets the message, one send at a time per socket.
		async Task Pass(string room, Client from, byte[] message)
		{
			List<Client> others;
			lock (m_Rooms)
			{
				others = m_Rooms[room].FindAll(c => c != from);
			}
			foreach (Client to in others)
			{
				await to.SendLock.WaitAsync().ConfigureAwait(false);
				try
				{
					await to.Socket.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
				}
				catch (Exception)
				{
				}
				finally
				{
					to.SendLock.Release();
				}
			}
		}
	}
}
