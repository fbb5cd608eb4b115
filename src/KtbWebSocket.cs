using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// 協力プレイの通信 (the WebSocket to the coop server of the room). Text messages are sent in
/// order from a queue (sends made before the connection is open wait in it) and the received
/// ones are queued for the owner (CoopManager) to take on the main thread.
/// </summary>
public class KtbWebSocket : Singleton<KtbWebSocket>
{
	private ClientWebSocket socket;
	private BlockingCollection<string> sendQueue;
	private readonly ConcurrentQueue<string> receiveQueue = new ConcurrentQueue<string>();
	private volatile bool dropped;

	/// <summary>接続 (url: ws://host:port/room)</summary>
	public void Connect(string url)
	{
		Close();
		receiveQueue.Clear();
		dropped = false;
		socket = new ClientWebSocket();
		sendQueue = new BlockingCollection<string>();
		ClientWebSocket ws = socket;
		BlockingCollection<string> queue = sendQueue;
		Task connect = ws.ConnectAsync(new Uri(url), CancellationToken.None);
		Task.Run(() => SendLoop(ws, connect, queue));
		Task.Run(() => ReceiveLoop(ws, connect));
	}

	public bool IsConnected()
	{
		return socket != null && socket.State == WebSocketState.Open;
	}

	/// <summary>
	/// 切断されたか: the connection ended, or never opened, without Close (the coop server is gone).
	/// </summary>
	public bool IsDropped()
	{
		return dropped;
	}

	/// <summary>送信 (順番に送られる)</summary>
	public void Send(string text)
	{
		if (sendQueue != null && !sendQueue.IsAddingCompleted)
		{
			sendQueue.Add(text);
		}
	}

	/// <summary>受信したメッセージを一つ取り出す</summary>
	public bool TryReceive(out string text)
	{
		return receiveQueue.TryDequeue(out text);
	}

	/// <summary>
	/// 切断. The messages queued before are still sent before the socket closes.
	/// </summary>
	public void Close()
	{
		if (socket == null)
		{
			return;
		}
		sendQueue.CompleteAdding();
		socket = null;
		sendQueue = null;
	}

	protected override void OnDestroy()
	{
		Close();
		base.OnDestroy();
	}

	private static async Task SendLoop(ClientWebSocket ws, Task connect, BlockingCollection<string> queue)
	{
		try
		{
			await connect.ConfigureAwait(false);
			foreach (string text in queue.GetConsumingEnumerable())
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				await ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
			}
			await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("[KtbWebSocket] send: " + e.Message);
		}
	}

	private async Task ReceiveLoop(ClientWebSocket ws, Task connect)
	{
		byte[] buffer = new byte[8192];
		MemoryStream message = new MemoryStream();
		try
		{
			await connect.ConfigureAwait(false);
			while (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseSent)
			{
				WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					break;
				}
				message.Write(buffer, 0, result.Count);
				if (result.EndOfMessage)
				{
					receiveQueue.Enqueue(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
					message.SetLength(0);
				}
			}
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("[KtbWebSocket] receive: " + e.Message);
		}
		if (ws == socket)
		{
			dropped = true;
		}
		ws.Dispose();
	}
}
