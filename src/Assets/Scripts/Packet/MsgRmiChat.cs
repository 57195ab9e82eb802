/*
 * Decodes incoming chat-protocol remote calls and hands each one to a replaceable handler
 * delegate. ProcessReceivedMessage reads an RMI ID from the front of a received message and picks
 * the case for IDs 3001 through 3015. That case unmarshals the call's arguments in a fixed order
 * and invokes the matching public delegate field with the sender's HostID and an RmiContext built
 * from the received message. Every handler field starts as a placeholder returning false, which
 * the dispatcher reports as an unimplemented RMI, so real handlers should be assigned before
 * messages arrive. Optional call tracing and before/after profiling hooks wrap each dispatch,
 * switched by the enableNotifyCallFromStub and enableStubProfiling flags from the base class.
 */
namespace mivovex
{
	using Nettention.Proud;

	/// <summary>
	/// Receiving side of the chat protocol: one public handler field and one switch case per call,
	/// with the delegate signatures declared near the bottom. Callers configure it by overwriting
	/// the handler fields; the class keeps no other state of its own.
	/// </summary>
	internal class Stub : RmiStub
	{
		/// <summary>
		/// These names serve only as labels in this class. They go to PostCheckReadMessage,
		/// NotifyCallFromStub, the profiling summaries and the not-implemented warning, while
		/// dispatch itself keys on the numeric RmiID in each case label.
		/// </summary>
		private const string RmiName_ReqLogin = "ReqLogin";
		/// <summary>
		/// Holds the same text as RmiName_ReqLogin, whose call has 3001, the lowest ID handled by
		/// this stub.
		/// </summary>
		private const string RmiName_First = "ReqLogin";
		private const string RmiName_AckLogin = "AckLogin";
		private const string RmiName_ReqChat = "ReqChat";
		private const string RmiName_AckChat = "AckChat";
		private const string RmiName_ReqChannelMove = "ReqChannelMove";
		private const string RmiName_AckChannelMove = "AckChannelMove";
		private const string RmiName_ReqGuildChat = "ReqGuildChat";
		private const string RmiName_AckGuildChat = "AckGuildChat";
		private const string RmiName_ReqMegaPhone = "ReqMegaPhone";
		private const string RmiName_AckMegaPhone = "AckMegaPhone";
		private const string RmiName_ReqSystemNotify = "ReqSystemNotify";
		private const string RmiName_AckSystemNotify = "AckSystemNotify";
		private const string RmiName_ReqWhisperChat = "ReqWhisperChat";
		private const string RmiName_AckWhisperChat = "AckWhisperChat";
		private const string RmiName_AckGmChat = "AckGmChat";
		/// <summary>
		/// Profiling hook run after a handler returns, and only when enableStubProfiling is true.
		/// Its summary carries the elapsed milliseconds measured around the handler call alone. The
		/// default body does nothing, so assigning a lambda here is how timing data is collected.
		/// </summary>
		public RmiStub.AfterRmiInvocationDelegate AfterRmiInvocation = (summary) => 
		{
		};

		/// <summary>
		/// Profiling hook run just before the handler is invoked, and only when enableStubProfiling
		/// is true. The summary holds the RMI ID, name, sender HostID and host tag, but no
		/// arguments. The default body does nothing.
		/// </summary>
		public RmiStub.BeforeRmiInvocationDelegate BeforeRmiInvocation = (summary) => 
		{
		};

		/// <summary>
		/// Handler for ID 3001, given the user sequence string, nickname, guild name and rank. An
		/// anonymous method written without a parameter list converts to any delegate signature,
		/// which is why one placeholder form fits every field. Returning false makes the dispatcher
		/// call ShowNotImplementedRmiWarning, so an assigned handler should return true once it has
		/// dealt with the call.
		/// </summary>
		public ReqLoginDelegate ReqLogin = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3002, given a result code, a channel number and a comment string, in the
		/// order they were read.
		/// </summary>
		public AckLoginDelegate AckLogin = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3003, given chat text, a rank and a chat type.
		/// </summary>
		public ReqChatDelegate ReqChat = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3004, given a name, chat text, a rank and a chat type.
		/// </summary>
		public AckChatDelegate AckChat = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3005, given a single channel number.
		/// </summary>
		public ReqChannelMoveDelegate ReqChannelMove = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3006, given a result code and the current channel number.
		/// </summary>
		public AckChannelMoveDelegate AckChannelMove = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3007, given chat text and a chat type, with no rank field, unlike 3003.
		/// </summary>
		public ReqGuildChatDelegate ReqGuildChat = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3008, given a nickname, chat text, a rank and a chat type.
		/// </summary>
		public AckGuildChatDelegate AckGuildChat = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3009, given chat text and a chat type.
		/// </summary>
		public ReqMegaPhoneDelegate ReqMegaPhone = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3010, given a nickname, chat text, a rank and a chat type, the same
		/// layout as 3008.
		/// </summary>
		public AckMegaPhoneDelegate AckMegaPhone = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3011, given the user sequence string, nickname, item resource ID string
		/// and an integer event location.
		/// </summary>
		public ReqSystemNotifyDelegate ReqSystemNotify = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3012, given the same four fields in the same order as 3011.
		/// </summary>
		public AckSystemNotifyDelegate AckSystemNotify = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3013, given a target nickname, chat text and a chat type.
		/// </summary>
		public ReqWhisperChatDelegate ReqWhisperChat = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3014, given the sender and target nicknames, chat text, both ranks and a
		/// chat type.
		/// </summary>
		public AckWhisperChatDelegate AckWhisperChat = delegate
		{
			return false;
		};

		/// <summary>
		/// Handler for ID 3015, given only chat text.
		/// </summary>
		public AckGmChatDelegate AckGmChat = delegate
		{
			return false;
		};

		/// <summary>
		/// Returns true when the leading RMI ID matches one of the cases, whatever the handler
		/// itself returned. It returns false, with the message read offset put back, when the ID
		/// cannot be read or is not one of 3001 to 3015. hostTag is not inspected here; it is only
		/// copied into the RmiContext and the profiling summaries.
		/// </summary>
		public override bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag)
		{
			HostID remote = pa.RemoteHostID;
			// A message with no known sender only triggers a warning. Processing continues, and
			// remote is still passed to the handler as HostID_None.
			if (remote == HostID.HostID_None)
			{
				base.ShowUnknownHostIDWarning(remote);
			}

			Message message = pa.ReadOnlyMessage;
			// Remembered so both failure paths can rewind the message. That leaves the message as
			// it was received for whatever code handles it next.
			int savedReadOffset = message.ReadOffset;
			RmiID rmiID = 0;
			// Too few bytes for an ID lands here. The offset is restored before returning false so
			// the partial read leaves no trace.
			if (!message.Read(out rmiID))
			{
				message.ReadOffset = savedReadOffset;
				return false;
			}

			// Every case follows the same sequence. It builds the context, reads arguments,
			// post-checks the message, optionally traces, optionally runs the before-hook, times
			// and calls the handler, warns if the handler returned false, and optionally runs the
			// after-hook. A new call added here should keep that order so the hooks and warnings
			// stay consistent.
			switch (rmiID)
			{
				// 3001 carries the user sequence, nickname, guild name and rank.
				case (RmiID)3001:
				{
					// A fresh context per call copies the sender, relay flag, host tag and the
					// encryption and compression modes of this message, so a handler can tell how
					// the call arrived.
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string userSeq;
					// Arguments must be read in the exact order the sender wrote them; swapping
					// two Read calls would misassign or misparse every later field. The Read
					// return values are not checked.
					Marshaler.Read(message, out userSeq);
					string nickName;
					Marshaler.Read(message, out nickName);
					string guildName;
					Marshaler.Read(message, out guildName);
					int rank;
					Marshaler.Read(message, out rank);
					// Runs after every argument has been consumed and before any hook or handler.
					// It passes the message along with the call name so reports from the core can
					// name the call.
					core.PostCheckReadMessage(message, RmiName_ReqLogin);
					if (enableNotifyCallFromStub)
					{
						// Built only when tracing is on. Every value is followed by a comma, so
						// userSeq "u1", nickName "Neo", guildName "G" and rank 5 give
						// "u1,Neo,G,5," with a trailing comma.
						string parameters = string.Empty;
						parameters += userSeq.ToString() + ",";
						parameters += nickName.ToString() + ",";
						parameters += guildName.ToString() + ",";
						parameters += rank.ToString() + ",";
						NotifyCallFromStub((RmiID)3001, RmiName_ReqLogin, parameters);
					}

					if (enableStubProfiling)
					{
						// A new summary object is filled for each call, so the hook can keep it
						// without it being overwritten by the next message.
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3001;
						beforeSummary.rmiName = RmiName_ReqLogin;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					// Taken whether or not profiling is enabled; only the after-hook uses it. If
					// this reads 1000 and the later clock reads 1012, elapsedTime is 12.
					long startTime = PreciseCurrentTime.GetTimeMs();
					// The delegate field is read at call time, so a handler assigned after
					// construction is the one invoked. A false return only produces the warning
					// below, and the method still returns true.
					bool implemented = ReqLogin(remote, rmiContext, userSeq, nickName, guildName, rank);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_ReqLogin);
					}

					if (enableStubProfiling)
					{
						// Elapsed time covers only the handler call, not unmarshaling, tracing or
						// the before-hook.
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3001;
						afterSummary.rmiName = RmiName_ReqLogin;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					// Leaving the switch here reaches the final return true.
					break;
				}
				// 3002 carries an integer result, the channel entered and a comment string.
				case (RmiID)3002:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					int result;
					Marshaler.Read(message, out result);
					int enterChannel;
					Marshaler.Read(message, out enterChannel);
					string comment;
					Marshaler.Read(message, out comment);
					// Passing the AckLogin name makes any report from the core refer to 3002.
					core.PostCheckReadMessage(message, RmiName_AckLogin);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += result.ToString() + ",";
						parameters += enterChannel.ToString() + ",";
						parameters += comment.ToString() + ",";
						NotifyCallFromStub((RmiID)3002, RmiName_AckLogin, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3002;
						beforeSummary.rmiName = RmiName_AckLogin;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// Arguments are passed positionally, so the result, enterChannel and comment
					// locals map onto the delegate's result, EnterChannel and comment parameters.
					bool implemented = AckLogin(remote, rmiContext, result, enterChannel, comment);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_AckLogin);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3002;
						afterSummary.rmiName = RmiName_AckLogin;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3003 carries chat text, a rank and a chat type, in that order.
				case (RmiID)3003:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string chat;
					Marshaler.Read(message, out chat);
					int rank;
					Marshaler.Read(message, out rank);
					int chatType;
					Marshaler.Read(message, out chatType);
					// The name passed here must match the case so that reports refer to 3003.
					core.PostCheckReadMessage(message, RmiName_ReqChat);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += chat.ToString() + ",";
						parameters += rank.ToString() + ",";
						parameters += chatType.ToString() + ",";
						NotifyCallFromStub((RmiID)3003, RmiName_ReqChat, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3003;
						beforeSummary.rmiName = RmiName_ReqChat;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					bool implemented = ReqChat(remote, rmiContext, chat, rank, chatType);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_ReqChat);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3003;
						afterSummary.rmiName = RmiName_ReqChat;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3004 adds a leading name string ahead of the same chat, rank and chat type
				// fields that 3003 carries.
				case (RmiID)3004:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string name;
					Marshaler.Read(message, out name);
					string chat;
					Marshaler.Read(message, out chat);
					int rank;
					Marshaler.Read(message, out rank);
					int chatType;
					Marshaler.Read(message, out chatType);
					core.PostCheckReadMessage(message, RmiName_AckChat);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += name.ToString() + ",";
						parameters += chat.ToString() + ",";
						parameters += rank.ToString() + ",";
						// With name "A", chat "hi", rank 2 and chatType 1 the trace string is
						// "A,hi,2,1,".
						parameters += chatType.ToString() + ",";
						NotifyCallFromStub((RmiID)3004, RmiName_AckChat, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3004;
						beforeSummary.rmiName = RmiName_AckChat;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					bool implemented = AckChat(remote, rmiContext, name, chat, rank, chatType);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_AckChat);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3004;
						afterSummary.rmiName = RmiName_AckChat;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3005 carries one integer channel and nothing else.
				case (RmiID)3005:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					int channel;
					Marshaler.Read(message, out channel);
					core.PostCheckReadMessage(message, RmiName_ReqChannelMove);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						// A single field still gets a trailing comma, so channel 7 traces as "7,".
						parameters += channel.ToString() + ",";
						NotifyCallFromStub((RmiID)3005, RmiName_ReqChannelMove, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3005;
						beforeSummary.rmiName = RmiName_ReqChannelMove;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// The local channel feeds the delegate parameter named nChannel; only position
					// links them.
					bool implemented = ReqChannelMove(remote, rmiContext, channel);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_ReqChannelMove);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3005;
						afterSummary.rmiName = RmiName_ReqChannelMove;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3006 carries an integer result followed by the current channel number.
				case (RmiID)3006:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					int result;
					Marshaler.Read(message, out result);
					int nowChannel;
					Marshaler.Read(message, out nowChannel);
					core.PostCheckReadMessage(message, RmiName_AckChannelMove);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += result.ToString() + ",";
						parameters += nowChannel.ToString() + ",";
						NotifyCallFromStub((RmiID)3006, RmiName_AckChannelMove, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3006;
						beforeSummary.rmiName = RmiName_AckChannelMove;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// result and nowChannel land in the delegate parameters Result and
					// nNowChannel.
					bool implemented = AckChannelMove(remote, rmiContext, result, nowChannel);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_AckChannelMove);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3006;
						afterSummary.rmiName = RmiName_AckChannelMove;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3007 carries chat text and a chat type; there is no rank field, unlike 3003.
				case (RmiID)3007:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string chat;
					Marshaler.Read(message, out chat);
					int chatType;
					Marshaler.Read(message, out chatType);
					core.PostCheckReadMessage(message, RmiName_ReqGuildChat);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += chat.ToString() + ",";
						parameters += chatType.ToString() + ",";
						NotifyCallFromStub((RmiID)3007, RmiName_ReqGuildChat, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3007;
						beforeSummary.rmiName = RmiName_ReqGuildChat;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// A false return warns with the ReqGuildChat name.
					bool implemented = ReqGuildChat(remote, rmiContext, chat, chatType);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_ReqGuildChat);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3007;
						afterSummary.rmiName = RmiName_ReqGuildChat;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3008 carries nickname, chat text, rank and chat type, the same four-field layout
				// as 3010.
				case (RmiID)3008:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string nickName;
					Marshaler.Read(message, out nickName);
					string chat;
					Marshaler.Read(message, out chat);
					int rank;
					Marshaler.Read(message, out rank);
					int chatType;
					Marshaler.Read(message, out chatType);
					core.PostCheckReadMessage(message, RmiName_AckGuildChat);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += nickName.ToString() + ",";
						parameters += chat.ToString() + ",";
						parameters += rank.ToString() + ",";
						parameters += chatType.ToString() + ",";
						NotifyCallFromStub((RmiID)3008, RmiName_AckGuildChat, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3008;
						beforeSummary.rmiName = RmiName_AckGuildChat;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// The handler receives the fields in the order they were read: nickName, chat,
					// rank, chatType.
					bool implemented = AckGuildChat(remote, rmiContext, nickName, chat, rank, chatType);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_AckGuildChat);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3008;
						afterSummary.rmiName = RmiName_AckGuildChat;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3009 carries chat text and a chat type, the same layout as 3007, but it is
				// routed to a different handler.
				case (RmiID)3009:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string chat;
					Marshaler.Read(message, out chat);
					int chatType;
					Marshaler.Read(message, out chatType);
					core.PostCheckReadMessage(message, RmiName_ReqMegaPhone);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += chat.ToString() + ",";
						parameters += chatType.ToString() + ",";
						NotifyCallFromStub((RmiID)3009, RmiName_ReqMegaPhone, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3009;
						beforeSummary.rmiName = RmiName_ReqMegaPhone;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// Routed to ReqMegaPhone, separate from ReqGuildChat even though the arguments
					// match.
					bool implemented = ReqMegaPhone(remote, rmiContext, chat, chatType);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_ReqMegaPhone);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3009;
						afterSummary.rmiName = RmiName_ReqMegaPhone;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3010 carries nickname, chat text, rank and chat type.
				case (RmiID)3010:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string nickName;
					Marshaler.Read(message, out nickName);
					string chat;
					Marshaler.Read(message, out chat);
					int rank;
					Marshaler.Read(message, out rank);
					int chatType;
					Marshaler.Read(message, out chatType);
					core.PostCheckReadMessage(message, RmiName_AckMegaPhone);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += nickName.ToString() + ",";
						parameters += chat.ToString() + ",";
						parameters += rank.ToString() + ",";
						parameters += chatType.ToString() + ",";
						NotifyCallFromStub((RmiID)3010, RmiName_AckMegaPhone, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3010;
						beforeSummary.rmiName = RmiName_AckMegaPhone;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// The handler is passed the fields in read order, matching the
					// AckMegaPhoneDelegate parameters.
					bool implemented = AckMegaPhone(remote, rmiContext, nickName, chat, rank, chatType);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_AckMegaPhone);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3010;
						afterSummary.rmiName = RmiName_AckMegaPhone;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3011 carries user sequence, nickname and item resource ID as strings, then an
				// integer event location.
				case (RmiID)3011:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string userSeq;
					Marshaler.Read(message, out userSeq);
					string nickName;
					Marshaler.Read(message, out nickName);
					string itemResID;
					Marshaler.Read(message, out itemResID);
					int eventLoc;
					Marshaler.Read(message, out eventLoc);
					// Post-check is tagged with the ReqSystemNotify name.
					core.PostCheckReadMessage(message, RmiName_ReqSystemNotify);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += userSeq.ToString() + ",";
						parameters += nickName.ToString() + ",";
						parameters += itemResID.ToString() + ",";
						parameters += eventLoc.ToString() + ",";
						NotifyCallFromStub((RmiID)3011, RmiName_ReqSystemNotify, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3011;
						beforeSummary.rmiName = RmiName_ReqSystemNotify;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// The four fields go to the handler in wire order.
					bool implemented = ReqSystemNotify(remote, rmiContext, userSeq, nickName, itemResID, eventLoc);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_ReqSystemNotify);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3011;
						afterSummary.rmiName = RmiName_ReqSystemNotify;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3012 reads exactly the same four fields in the same order as 3011; only the
				// handler and the name used in reports differ.
				case (RmiID)3012:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string userSeq;
					Marshaler.Read(message, out userSeq);
					string nickName;
					Marshaler.Read(message, out nickName);
					string itemResID;
					Marshaler.Read(message, out itemResID);
					int eventLoc;
					Marshaler.Read(message, out eventLoc);
					core.PostCheckReadMessage(message, RmiName_AckSystemNotify);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += userSeq.ToString() + ",";
						parameters += nickName.ToString() + ",";
						parameters += itemResID.ToString() + ",";
						parameters += eventLoc.ToString() + ",";
						NotifyCallFromStub((RmiID)3012, RmiName_AckSystemNotify, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3012;
						beforeSummary.rmiName = RmiName_AckSystemNotify;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// Routed to AckSystemNotify; a change to the 3011 layout would not carry over
					// here on its own.
					bool implemented = AckSystemNotify(remote, rmiContext, userSeq, nickName, itemResID, eventLoc);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_AckSystemNotify);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3012;
						afterSummary.rmiName = RmiName_AckSystemNotify;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3013 carries the target nickname first, then chat text and chat type.
				case (RmiID)3013:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string targetNick;
					Marshaler.Read(message, out targetNick);
					string chat;
					Marshaler.Read(message, out chat);
					int chatType;
					Marshaler.Read(message, out chatType);
					core.PostCheckReadMessage(message, RmiName_ReqWhisperChat);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += targetNick.ToString() + ",";
						parameters += chat.ToString() + ",";
						parameters += chatType.ToString() + ",";
						NotifyCallFromStub((RmiID)3013, RmiName_ReqWhisperChat, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3013;
						beforeSummary.rmiName = RmiName_ReqWhisperChat;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// targetNick, chat and chatType map onto TargetNick, Chat and chatType by
					// position.
					bool implemented = ReqWhisperChat(remote, rmiContext, targetNick, chat, chatType);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_ReqWhisperChat);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3013;
						afterSummary.rmiName = RmiName_ReqWhisperChat;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3014 is the widest call: two strings for the sender and target nicknames, chat
				// text, then three integers for both ranks and the chat type.
				case (RmiID)3014:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string nickName;
					Marshaler.Read(message, out nickName);
					string targetNick;
					Marshaler.Read(message, out targetNick);
					string chat;
					Marshaler.Read(message, out chat);
					int rank;
					Marshaler.Read(message, out rank);
					int targetRank;
					Marshaler.Read(message, out targetRank);
					int chatType;
					Marshaler.Read(message, out chatType);
					// Post-check is tagged with the AckWhisperChat name.
					core.PostCheckReadMessage(message, RmiName_AckWhisperChat);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						// Six fields give six commas, for example "A,B,hi,1,2,0,".
						parameters += nickName.ToString() + ",";
						parameters += targetNick.ToString() + ",";
						parameters += chat.ToString() + ",";
						parameters += rank.ToString() + ",";
						parameters += targetRank.ToString() + ",";
						parameters += chatType.ToString() + ",";
						NotifyCallFromStub((RmiID)3014, RmiName_AckWhisperChat, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3014;
						beforeSummary.rmiName = RmiName_AckWhisperChat;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// rank comes before targetRank both on the wire and in the delegate signature.
					// Reordering either side without the other would silently swap the two ranks.
					bool implemented = AckWhisperChat(remote, rmiContext, nickName, targetNick, chat, rank, targetRank, chatType);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_AckWhisperChat);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3014;
						afterSummary.rmiName = RmiName_AckWhisperChat;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// 3015 carries a single chat string.
				case (RmiID)3015:
				{
					RmiContext rmiContext = new RmiContext();
					rmiContext.sentFrom = pa.RemoteHostID;
					rmiContext.relayed = pa.IsRelayed;
					rmiContext.hostTag = hostTag;
					rmiContext.encryptMode = pa.EncryptMode;
					rmiContext.compressMode = pa.CompressMode;
					string chat;
					Marshaler.Read(message, out chat);
					core.PostCheckReadMessage(message, RmiName_AckGmChat);
					if (enableNotifyCallFromStub)
					{
						string parameters = string.Empty;
						parameters += chat.ToString() + ",";
						NotifyCallFromStub((RmiID)3015, RmiName_AckGmChat, parameters);
					}

					if (enableStubProfiling)
					{
						BeforeRmiSummary beforeSummary = new BeforeRmiSummary();
						beforeSummary.rmiID = (RmiID)3015;
						beforeSummary.rmiName = RmiName_AckGmChat;
						beforeSummary.hostID = remote;
						beforeSummary.hostTag = hostTag;
						BeforeRmiInvocation(beforeSummary);
					}

					long startTime = PreciseCurrentTime.GetTimeMs();
					// The handler receives only the sender, the context and the chat text.
					bool implemented = AckGmChat(remote, rmiContext, chat);
					if (!implemented)
					{
						core.ShowNotImplementedRmiWarning(RmiName_AckGmChat);
					}

					if (enableStubProfiling)
					{
						AfterRmiSummary afterSummary = new AfterRmiSummary();
						afterSummary.rmiID = (RmiID)3015;
						afterSummary.rmiName = RmiName_AckGmChat;
						afterSummary.hostID = remote;
						afterSummary.hostTag = hostTag;
						afterSummary.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
						AfterRmiInvocation(afterSummary);
					}

					break;
				}
				// Any ID outside 3001 to 3015 rewinds past the ID just read and reports the
				// message as not handled by this stub.
				default:
					message.ReadOffset = savedReadOffset;
					return false;
			}

			// Reached only after a matched case has run its handler, whether the handler returned
			// true or false.
			return true;
		}

		/// <summary>
		/// Each delegate takes the sender HostID and the RmiContext first, then the unmarshaled
		/// arguments in the order the case reads them. The parameter names differ in spelling from
		/// the case locals, but only position matters.
		/// </summary>
		public delegate bool ReqLoginDelegate(HostID remote, RmiContext rmiContext, string UserSeq, string NickName, string guildname, int rank);
		public delegate bool AckLoginDelegate(HostID remote, RmiContext rmiContext, int result, int EnterChannel, string comment);
		public delegate bool ReqChatDelegate(HostID remote, RmiContext rmiContext, string chat, int rank, int chatType);
		public delegate bool AckChatDelegate(HostID remote, RmiContext rmiContext, string name, string chat, int rank, int chatType);
		public delegate bool ReqChannelMoveDelegate(HostID remote, RmiContext rmiContext, int nChannel);
		public delegate bool AckChannelMoveDelegate(HostID remote, RmiContext rmiContext, int Result, int nNowChannel);
		public delegate bool ReqGuildChatDelegate(HostID remote, RmiContext rmiContext, string chat, int chatType);
		public delegate bool AckGuildChatDelegate(HostID remote, RmiContext rmiContext, string NickName, string Chat, int rank, int chatType);
		public delegate bool ReqMegaPhoneDelegate(HostID remote, RmiContext rmiContext, string Chat, int chatType);
		public delegate bool AckMegaPhoneDelegate(HostID remote, RmiContext rmiContext, string NickName, string Chat, int rank, int chatType);
		public delegate bool ReqSystemNotifyDelegate(HostID remote, RmiContext rmiContext, string UserSeq, string NickName, string ItemResID, int EventLoc);
		public delegate bool AckSystemNotifyDelegate(HostID remote, RmiContext rmiContext, string UserSeq, string NickName, string ItemResID, int EventLoc);
		public delegate bool ReqWhisperChatDelegate(HostID remote, RmiContext rmiContext, string TargetNick, string Chat, int chatType);
		/// <summary>
		/// Eight parameters: sender, context, then the six 3014 fields in read order.
		/// </summary>
		public delegate bool AckWhisperChatDelegate(HostID remote, RmiContext rmiContext, string NickName, string TargetNick, string Chat, int rank, int Targetrank, int chatType);
		public delegate bool AckGmChatDelegate(HostID remote, RmiContext rmiContext, string Chat);

		/// <summary>
		/// Reports the RMI IDs this stub handles by returning Common.RmiIDList. That list and the
		/// case labels in ProcessReceivedMessage should be kept in step whenever a call is added or
		/// removed.
		/// </summary>
		public override RmiID[] GetRmiIDList
		{
			get
			{
				return Common.RmiIDList;
			}
		}
	}
}
