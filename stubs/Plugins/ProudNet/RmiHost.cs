// Replacement for ProudNet (Nettention.Proud): what NetClient and NetServer share, attaching proxies and stubs and handing received RMIs to the stubs.
using System;
using System.Collections.Generic;

namespace Nettention.Proud
{
	public abstract class RmiHost : IRmiHost
	{
		private readonly List<RmiStub> m_stubs = new List<RmiStub>();

		public void AttachProxy(RmiProxy proxy)
		{
			proxy.core = this;
		}

		public void AttachStub(RmiStub stub)
		{
			stub.core = this;
			m_stubs.Add(stub);
		}

		public virtual bool IsSimplePacketMode()
		{
			return false;
		}

		public abstract bool Send(HostID[] remotes, RmiContext rmiContext, Message msg);

		public void ShowNotImplementedRmiWarning(string rmiName)
		{
			Warn("RMI " + rmiName + " has no handler");
		}

		public void PostCheckReadMessage(Message msg, string rmiName)
		{
			if (msg.ReadOffset != msg.Length)
				Warn("RMI " + rmiName + " read " + msg.ReadOffset + " of " + msg.Length + " bytes");
		}

		// Offers the message to each attached stub in turn until one takes it.
		protected void Dispatch(HostID remote, byte[] payload)
		{
			var msg = new Message(payload, payload.Length);
			foreach (var stub in m_stubs)
			{
				msg.ReadOffset = 0;
				if (stub.ProcessReceivedMessage(new ReceivedMessage(remote, msg), null))
					return;
			}
			msg.ReadOffset = 0;
			RmiID rmiID;
			msg.Read(out rmiID);
			Warn("no stub takes RMI " + (int)rmiID + " from host " + (int)remote);
		}

		protected static void Warn(string text)
		{
			Console.Error.WriteLine("[ProudNet] warning: " + text);
		}
	}
}
