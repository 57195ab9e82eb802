// Replacement for ProudNet (Nettention.Proud): NetClient, connecting to a NetServer over TCP; received RMIs reach the stubs in FrameMove, on the caller's thread.
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;

namespace Nettention.Proud
{
	public class NetClient : RmiHost
	{
		public delegate void JoinServerCompleteDelegate(ErrorInfo info);
		public delegate void LeaveServerDelegate(ErrorInfo info);

		// Called from FrameMove: when the connection attempt ends (info.errorType Ok or TCPConnectFailure),
		// and when a joined server connection is lost (DisconnectFromRemote).
		public JoinServerCompleteDelegate JoinServerCompleteHandler;
		public LeaveServerDelegate LeaveServerHandler;

		// One connection attempt and what it received; a Disconnect leaves the old session's leftovers unread.
		private class Session
		{
			public Connection connection;
			public HostID hostID = HostID.HostID_None;
			public readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
		}

		private volatile Session m_session;

		// Starts connecting; false if already connected or connecting. The result comes to JoinServerCompleteHandler.
		public bool Connect(string host, int port)
		{
			if (m_session != null)
				return false;
			var session = new Session();
			m_session = session;
			var thread = new Thread(() => Run(session, host, port));
			thread.IsBackground = true;
			thread.Name = "NetClient " + host + ":" + port;
			thread.Start();
			return true;
		}

		private void Run(Session session, string host, int port)
		{
			Connection connection;
			byte[] hello;
			try
			{
				var tcp = new TcpClient();
				tcp.Connect(host, port);
				connection = new Connection(tcp);
			}
			catch (Exception e) when (e is SocketException || e is ArgumentException)
			{
				session.events.Enqueue(() => Joined(session, new ErrorInfo(ErrorType.TCPConnectFailure, e.Message)));
				return;
			}
			session.connection = connection;
			if (m_session != session)
			{
				connection.Close();
				return;
			}
			hello = connection.Receive();
			if (hello == null || hello.Length != 4)
			{
				connection.Close();
				session.events.Enqueue(() => Joined(session, new ErrorInfo(ErrorType.TCPConnectFailure, "no answer from server")));
				return;
			}
			HostID hostID = (HostID)BitConverter.ToInt32(hello, 0);
			session.events.Enqueue(() =>
			{
				session.hostID = hostID;
				Joined(session, new ErrorInfo(ErrorType.Ok, null));
			});
			while (true)
			{
				byte[] payload = connection.Receive();
				if (payload == null)
					break;
				session.events.Enqueue(() => Dispatch(HostID.HostID_Server, payload));
			}
			session.events.Enqueue(() => Left(session));
		}

		private void Joined(Session session, ErrorInfo info)
		{
			if (info.errorType != ErrorType.Ok)
				m_session = null;
			if (JoinServerCompleteHandler != null)
				JoinServerCompleteHandler(info);
		}

		private void Left(Session session)
		{
			m_session = null;
			session.connection.Close();
			if (LeaveServerHandler != null)
				LeaveServerHandler(new ErrorInfo(ErrorType.DisconnectFromRemote, null));
		}

		// Raises the join/leave events and hands each received RMI to the attached stubs, in arrival order.
		public void FrameMove()
		{
			Session session = m_session;
			if (session == null)
				return;
			Action action;
			while (m_session == session && session.events.TryDequeue(out action))
				action();
		}

		public void Disconnect()
		{
			Session session = m_session;
			m_session = null;
			if (session != null && session.connection != null)
				session.connection.Close();
		}

		public bool HasServerConnection()
		{
			Session session = m_session;
			return session != null && session.hostID != HostID.HostID_None;
		}

		public HostID GetLocalHostID()
		{
			Session session = m_session;
			return session == null ? HostID.HostID_None : session.hostID;
		}

		// A client talks to the server only.
		public override bool Send(HostID[] remotes, RmiContext rmiContext, Message msg)
		{
			Session session = m_session;
			if (session == null || session.hostID == HostID.HostID_None)
				return false;
			bool sent = true;
			foreach (HostID remote in remotes)
			{
				if (remote == HostID.HostID_Server)
					sent &= session.connection.Send(msg.Data);
				else
					sent = false;
			}
			return sent;
		}
	}
}
