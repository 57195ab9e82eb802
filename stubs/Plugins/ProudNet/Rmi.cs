// Replacement for ProudNet (Nettention.Proud): host IDs, RMI IDs, RmiContext, RmiProxy, RmiStub and what a stub reads a call from.
using System;
using System.Diagnostics;

namespace Nettention.Proud
{
	// The server is HostID_Server; clients get IDs from HostID_Last + 1 (3) up.
	public enum HostID
	{
		HostID_None = 0,
		HostID_Server = 1,
		HostID_Last = 2,
	}

	public enum RmiID
	{
		RmiID_None = 0,
	}

	public enum EncryptMode
	{
		EM_None,
		EM_Secure,
		EM_Fast,
	}

	public enum CompressMode
	{
		CM_None,
	}

	public enum ErrorType
	{
		Ok,
		TCPConnectFailure,
		DisconnectFromRemote,
		DisconnectFromLocal,
	}

	public class ErrorInfo
	{
		public ErrorType errorType;
		public string comment;

		public ErrorInfo(ErrorType type, string comment)
		{
			errorType = type;
			this.comment = comment;
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(comment) ? errorType.ToString() : errorType + ": " + comment;
		}
	}

	public class RmiContext
	{
		// Every message goes over the one TCP connection, so every send is reliable.
		public static RmiContext ReliableSend
		{
			get { return new RmiContext(); }
		}

		public HostID sentFrom = HostID.HostID_None;
		public bool relayed;
		public object hostTag;
		public EncryptMode encryptMode = EncryptMode.EM_None;
		public CompressMode compressMode = CompressMode.CM_None;
	}

	// What a proxy sends through and a stub reports to: the NetClient or NetServer it is attached to.
	public interface IRmiHost
	{
		bool IsSimplePacketMode();
		bool Send(HostID[] remotes, RmiContext rmiContext, Message msg);
		void ShowNotImplementedRmiWarning(string rmiName);
		void PostCheckReadMessage(Message msg, string rmiName);
	}

	public abstract class RmiProxy
	{
		public IRmiHost core;

		public abstract RmiID[] GetRmiIDList();

		public bool RmiSend(HostID[] remotes, RmiContext rmiContext, Message msg, string rmiName, RmiID rmiID)
		{
			if (core == null)
				return false;
			return core.Send(remotes, rmiContext, msg);
		}
	}

	public class ReceivedMessage
	{
		public HostID RemoteHostID;
		public Message ReadOnlyMessage;
		public bool IsRelayed;
		public EncryptMode EncryptMode = EncryptMode.EM_None;
		public CompressMode CompressMode = CompressMode.CM_None;

		public ReceivedMessage(HostID remote, Message msg)
		{
			RemoteHostID = remote;
			ReadOnlyMessage = msg;
		}
	}

	public class BeforeRmiSummary
	{
		public RmiID rmiID;
		public string rmiName;
		public HostID hostID;
		public object hostTag;
	}

	public class AfterRmiSummary
	{
		public RmiID rmiID;
		public string rmiName;
		public HostID hostID;
		public object hostTag;
		public long elapsedTime;
	}

	public abstract class RmiStub
	{
		public delegate void BeforeRmiInvocationDelegate(BeforeRmiSummary summary);
		public delegate void AfterRmiInvocationDelegate(AfterRmiSummary summary);

		public IRmiHost core;

		// When set, the stub reports each call it takes (NotifyCallFromStub) / times each handler (the summaries).
		public bool enableNotifyCallFromStub;
		public bool enableStubProfiling;

		public abstract RmiID[] GetRmiIDList { get; }

		// Reads the RMI ID and arguments and calls the handler; false if the message is not one of this stub's RMIs.
		public abstract bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag);

		public virtual void NotifyCallFromStub(RmiID rmiID, string methodName, string parameters)
		{
			Console.WriteLine("[ProudNet] RMI " + methodName + "(" + (int)rmiID + ") " + parameters);
		}

		public void ShowUnknownHostIDWarning(HostID remoteHostID)
		{
			Console.Error.WriteLine("[ProudNet] warning: message from unknown host " + (int)remoteHostID);
		}
	}

	public static class PreciseCurrentTime
	{
		private static readonly Stopwatch s_clock = Stopwatch.StartNew();

		public static long GetTimeMs()
		{
			return s_clock.ElapsedMilliseconds;
		}
	}
}
