// Stand-in for the game's servers: what the app server and the coop relay share, an HTTP listener
// on 127.0.0.1 at a port, served on a background thread that hands each request to the server.
using System;
using System.Net;
using System.Threading;

namespace GameServer
{
	public abstract class LocalServer : IDisposable
	{
		public int Port { get; private set; }

		HttpListener m_Listener;
		Thread m_Thread;

		protected LocalServer(int port)
		{
			Port = port;
		}

		// The port from the given setting, unset when it is not set to a number.
		protected static int PortSetting(string setting, int unset)
		{
			int port;
			return int.TryParse(Environment.GetEnvironmentVariable(setting), out port) ? port : unset;
		}

		public void Start()
		{
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			m_Listener.Start();
			m_Thread = new Thread(Serve);
			m_Thread.IsBackground = true;
			m_Thread.Start();
		}

		public void Stop()
		{
			if (m_Listener == null)
			{
				return;
			}
			m_Listener.Close();
			m_Listener = null;
			m_Thread.Join();
		}

		public void Dispose()
		{
			Stop();
		}

		void Serve()
		{
			HttpListener listener = m_Listener;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Answer(context);
			}
		}

		// Called on the listener's thread for each request, one after another.
		protected abstract void Answer(HttpListenerContext context);
	}
}
