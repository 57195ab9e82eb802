// Replacement for ProudNet (Nettention.Proud): NetServer, taking client connections on 127.0.0.1; joins, leaves and received RMIs are handled one at a time on the server's own thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Nettention.Proud
{
	public class NetServer : RmiHost
	{
		public delegate void ClientJoinDelegate(HostID clientHostID);
		public delegate void ClientLeaveDelegate(HostID clientHostID, ErrorInfo info);

		public ClientJoinDelegate ClientJoinHandler;
		public ClientLeaveDelegate ClientLeaveHandler;

		private TcpListener m_listener;
		private readonly Dictionary<HostID, Connection> m_clients = new Dictionary<HostID, Connection>();
		private int m_nextHostID = (int)HostID.HostID_Last + 1;
		private BlockingCollection<Action> m_work;
		private bool m_stopped;

		// The port listened on (the one the system chose when started on port 0).
		public int Port { get; private set; }

		public void Start(int port)
		{
			m_listener = new TcpListener(IPAddress.Loopback, port);
			m_listener.Start();
			Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			m_work = new BlockingCollection<Action>();
			m_stopped = false;
			var listener = m_listener;
			var work = m_work;
			StartThread("NetServer accept " + Port, () => AcceptLoop(listener, work));
			StartThread("NetServer work " + Port, () =>
			{
				foreach (Action action in work.GetConsumingEnumerable())
				{
					// A handler that throws is reported; the server goes on with the next one.
					try
					{
						action();
					}
					catch (Exception e)
					{
						Warn("a handler threw " + e);
					}
				}
			});
		}

		private static void StartThread(string name, ThreadStart body)
		{
			var thread = new Thread(body);
			thread.IsBackground = true;
			thread.Name = name;
			thread.Start();
		}

		// Ends when the server stops, even before the loop first waits on the listener.
		private void AcceptLoop(TcpListener listener, BlockingCollection<Action> work)
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = listener.AcceptTcpClient();
				}
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				var connection = new Connection(tcp);
				HostID hostID;
				lock (m_clients)
				{
					// Accepted as the server stopped: the client is let go as the others were.
					if (m_stopped)
					{
						connection.Close();
						return;
					}
					hostID = (HostID)m_nextHostID++;
					m_clients[hostID] = connection;
				}
				if (!connection.Send(BitConverter.GetBytes((int)hostID)))
				{
					Drop(hostID, connection);
					continue;
				}
				Post(work, () =>
				{
					if (ClientJoinHandler != null)
						ClientJoinHandler(hostID);
				});
				StartThread("NetServer client " + (int)hostID, () =>
				{
					while (true)
					{
						byte[] payload = connection.Receive();
						if (payload == null)
							break;
						Post(work, () => Dispatch(hostID, payload));
					}
					if (Drop(hostID, connection))
					{
						Post(work, () =>
						{
							if (ClientLeaveHandler != null)
								ClientLeaveHandler(hostID, new ErrorInfo(ErrorType.DisconnectFromRemote, null));
						});
					}
				});
			}
		}

		private static void Post(BlockingCollection<Action> work, Action action)
		{
			try
			{
				work.Add(action);
			}
			catch (InvalidOperationException)
			{
				// stopped
			}
		}

		private bool Drop(HostID hostID, Connection connection)
		{
			connection.Close();
			lock (m_clients)
			{
				Connection current;
				if (!m_clients.TryGetValue(hostID, out current) || current != connection)
					return false;
				m_clients.Remove(hostID);
				return true;
			}
		}

		public void Stop()
		{
			if (m_listener == null)
				return;
			m_listener.Stop();
			m_listener = null;
			KeyValuePair<HostID, Connection>[] clients;
			lock (m_clients)
			{
				m_stopped = true;
				clients = m_clients.ToArray();
				m_clients.Clear();
			}
			foreach (var pair in clients)
				pair.Value.Close();
			m_work.CompleteAdding();
		}

		// True when the message went to every one of the remotes.
		public override bool Send(HostID[] remotes, RmiContext rmiContext, Message msg)
		{
			byte[] payload = msg.Data;
			bool sent = true;
			foreach (HostID remote in remotes)
			{
				Connection connection;
				lock (m_clients)
				{
					if (!m_clients.TryGetValue(remote, out connection))
						connection = null;
				}
				sent &= connection != null && connection.Send(payload);
			}
			return sent;
		}
	}
}
