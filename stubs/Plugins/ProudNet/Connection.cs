// Replacement for ProudNet (Nettention.Proud): the TCP connection under NetClient and NetServer, carrying length-prefixed frames.
using System;
using System.IO;
using System.Net.Sockets;

namespace Nettention.Proud
{
	// Each frame is a 4-byte length then that many bytes. The server's first frame to a client is the
	// client's HostID (4 bytes); every frame after that, either way, is one RMI message (RmiID, then the
	// marshaled arguments).
	internal class Connection
	{
		private readonly TcpClient m_tcp;
		private readonly NetworkStream m_stream;
		private readonly object m_sendLock = new object();

		public Connection(TcpClient tcp)
		{
			m_tcp = tcp;
			m_tcp.NoDelay = true;
			m_stream = tcp.GetStream();
		}

		public bool Send(byte[] payload)
		{
			try
			{
				lock (m_sendLock)
				{
					m_stream.Write(BitConverter.GetBytes(payload.Length), 0, 4);
					m_stream.Write(payload, 0, payload.Length);
				}
				return true;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
			{
				return false;
			}
		}

		// The next frame, or null when the connection has closed.
		public byte[] Receive()
		{
			try
			{
				byte[] header = new byte[4];
				if (!ReadExact(header, 4))
					return null;
				int length = BitConverter.ToInt32(header, 0);
				if (length < 0)
					return null;
				byte[] payload = new byte[length];
				if (!ReadExact(payload, length))
					return null;
				return payload;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
			{
				return null;
			}
		}

		private bool ReadExact(byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = m_stream.Read(buffer, read, count - read);
				if (n <= 0)
					return false;
				read += n;
			}
			return true;
		}

		public void Close()
		{
			m_tcp.Close();
		}
	}
}
