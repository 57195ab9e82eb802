// Replacement for ProudNet (Nettention.Proud): Message, the buffer an RMI is written into and read from in order, and Marshaler.
using System;
using System.Text;

namespace Nettention.Proud
{
	public class Message
	{
		private byte[] m_data;
		private int m_length;

		// Kept as set; this replacement writes the same bytes in either mode.
		public bool SimplePacketMode;

		public int ReadOffset;

		public Message()
		{
			m_data = new byte[64];
		}

		public Message(byte[] data, int length)
		{
			m_data = new byte[Math.Max(length, 1)];
			Buffer.BlockCopy(data, 0, m_data, 0, length);
			m_length = length;
		}

		public int Length
		{
			get { return m_length; }
		}

		public byte[] Data
		{
			get
			{
				var copy = new byte[m_length];
				Buffer.BlockCopy(m_data, 0, copy, 0, m_length);
				return copy;
			}
		}

		private void WriteBytes(byte[] bytes, int count)
		{
			if (m_length + count > m_data.Length)
				Array.Resize(ref m_data, Math.Max(m_data.Length * 2, m_length + count));
			Buffer.BlockCopy(bytes, 0, m_data, m_length, count);
			m_length += count;
		}

		private bool CanRead(int count)
		{
			return count >= 0 && ReadOffset + count <= m_length;
		}

		public void Write(int value)
		{
			WriteBytes(BitConverter.GetBytes(value), 4);
		}

		public bool Read(out int value)
		{
			value = 0;
			if (!CanRead(4))
				return false;
			value = BitConverter.ToInt32(m_data, ReadOffset);
			ReadOffset += 4;
			return true;
		}

		// An RMI ID goes on the wire as two bytes, as ProudNet's does.
		public void Write(RmiID value)
		{
			WriteBytes(BitConverter.GetBytes((ushort)value), 2);
		}

		public bool Read(out RmiID value)
		{
			value = RmiID.RmiID_None;
			if (!CanRead(2))
				return false;
			value = (RmiID)BitConverter.ToUInt16(m_data, ReadOffset);
			ReadOffset += 2;
			return true;
		}

		// A string is its UTF-8 byte count then the bytes; null is written as -1.
		public void Write(string value)
		{
			if (value == null)
			{
				Write(-1);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			Write(bytes.Length);
			WriteBytes(bytes, bytes.Length);
		}

		public bool Read(out string value)
		{
			value = null;
			int saved = ReadOffset;
			int count;
			if (!Read(out count))
				return false;
			if (count == -1)
				return true;
			if (!CanRead(count))
			{
				ReadOffset = saved;
				return false;
			}
			value = Encoding.UTF8.GetString(m_data, ReadOffset, count);
			ReadOffset += count;
			return true;
		}
	}

	// The generated proxies and stubs marshal each argument through these, in the order of the RMI's parameters.
	public static class Marshaler
	{
		public static void Write(Message msg, int value)
		{
			msg.Write(value);
		}

		public static bool Read(Message msg, out int value)
		{
			return msg.Read(out value);
		}

		public static void Write(Message msg, string value)
		{
			msg.Write(value);
		}

		public static bool Read(Message msg, out string value)
		{
			return msg.Read(out value);
		}
	}
}
