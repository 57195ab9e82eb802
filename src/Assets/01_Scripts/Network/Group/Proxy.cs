/*
 * Serializes outgoing login, chat, channel-move, notify and whisper calls into Nettention.Proud
 * messages and hands them to the inherited RmiSend for delivery. Every send method follows one
 * path: it creates a Message, copies the packet mode reported by core, writes the call's RmiID,
 * marshals the arguments in a fixed order, then sends to one or more host IDs with the call's name
 * string and RmiID. Each call comes in two overloads. One takes a single HostID and wraps it in a
 * one-element array; the other takes a caller-supplied array. Both overloads perform the same
 * writes, so they produce the same payload. GetRmiIDList hands the base proxy the ID list kept in
 * Common, which also supplies every RmiID used here.
 */
namespace mivovex
{
	internal class Proxy : Nettention.Proud.RmiProxy
	{
		/// <summary>
		/// RmiSend receives each of these name strings alongside the numeric RmiID. Only the RmiID
		/// is written into the message body by the methods below, so the name is not part of the
		/// payload.
		/// </summary>
		private const string RmiName_ReqLogin = "ReqLogin";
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
		/// Sends a login request to one host. After the RmiID, the layout is UserSeq, NickName and
		/// guildname as strings, then rank as an int. Fields are recovered by position. Reordering,
		/// adding or removing a Write here without changing the reading side shifts every following
		/// field. The bool returned is whatever RmiSend reports.
		/// </summary>
		public bool ReqLogin(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string UserSeq, string NickName, string guildname, int rank)
		{
			// A fresh Message is built per call, so no buffer is shared between sends or between
			// the two overloads.
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			// The packet mode is set before any Write, so every value written below goes into a
			// message already in the mode core reports.
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			// The RmiID goes first because the receiver needs it before it can know which argument
			// list follows.
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqLogin;
			__msg.Write(__rmiID);
			// Strings and ints are appended in declaration order. For a call with rank 3, the int
			// 3 lands after the three strings, never between them.
			Nettention.Proud.Marshaler.Write(__msg, UserSeq);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, guildname);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			// RmiSend takes an array of recipients, so the single remote is wrapped in a
			// one-element array. For remote X, this is equivalent to calling the array overload
			// with new[] { X }.
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			// The RmiID passed here must be the same one written at the head of the message. A
			// mismatch would label the send as one call while the body decodes as another.
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_ReqLogin, Common.RmiID_ReqLogin);
		}
		/// <summary>
		/// Multicast form of the login request. It writes the same bytes as the single-host
		/// overload and passes remotes to RmiSend as given, so the array's contents at call time
		/// decide the recipients.
		/// </summary>
		public bool ReqLogin(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string UserSeq, string NickName, string guildname, int rank)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqLogin;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, UserSeq);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, guildname);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_ReqLogin, Common.RmiID_ReqLogin);
		}
		/// <summary>
		/// Login reply: result and EnterChannel as ints, then comment as a string. Unlike ReqLogin,
		/// the integers come before the string, so a reader cannot reuse ReqLogin's field order.
		/// </summary>
		public bool AckLogin(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int result, int EnterChannel, string comment)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckLogin;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, result);
			Nettention.Proud.Marshaler.Write(__msg, EnterChannel);
			Nettention.Proud.Marshaler.Write(__msg, comment);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_AckLogin, Common.RmiID_AckLogin);
		}
		/// <summary>
		/// Array overload of AckLogin. It has the identical three-field payload and sends once to
		/// every HostID in remotes.
		/// </summary>
		public bool AckLogin(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int result, int EnterChannel, string comment)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckLogin;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, result);
			Nettention.Proud.Marshaler.Write(__msg, EnterChannel);
			Nettention.Proud.Marshaler.Write(__msg, comment);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_AckLogin, Common.RmiID_AckLogin);
		}
		/// <summary>
		/// Channel chat request: the chat text, then rank and chatType as ints. No sender name is
		/// written. AckChat below puts a name string in front of these same three values.
		/// </summary>
		public bool ReqChat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string chat, int rank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_ReqChat, Common.RmiID_ReqChat);
		}
		/// <summary>
		/// Array overload of ReqChat with the same chat, rank, chatType layout, handed to RmiSend
		/// with remotes unchanged.
		/// </summary>
		public bool ReqChat(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string chat, int rank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_ReqChat, Common.RmiID_ReqChat);
		}
		/// <summary>
		/// Chat delivery: name, chat, rank, chatType. The last three keep ReqChat's order, so the
		/// layouts differ only by the leading name string.
		/// </summary>
		public bool AckChat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string name, string chat, int rank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, name);
			Nettention.Proud.Marshaler.Write(__msg, chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_AckChat, Common.RmiID_AckChat);
		}
		/// <summary>
		/// Array overload of AckChat. One message build serves every host in remotes, which fits
		/// sending a single chat line to many recipients.
		/// </summary>
		public bool AckChat(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string name, string chat, int rank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, name);
			Nettention.Proud.Marshaler.Write(__msg, chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_AckChat, Common.RmiID_AckChat);
		}
		/// <summary>
		/// Channel change request. The payload is the RmiID followed by nChannel as a single int.
		/// </summary>
		public bool ReqChannelMove(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int nChannel)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqChannelMove;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, nChannel);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_ReqChannelMove, Common.RmiID_ReqChannelMove);
		}
		/// <summary>
		/// Array overload of ReqChannelMove, carrying the same single int.
		/// </summary>
		public bool ReqChannelMove(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int nChannel)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqChannelMove;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, nChannel);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_ReqChannelMove, Common.RmiID_ReqChannelMove);
		}
		/// <summary>
		/// Reply to a channel move: Result, then nNowChannel, both ints. Swapping the two Writes
		/// would still compile and marshal without error, so only the reading side would see the
		/// values exchanged.
		/// </summary>
		public bool AckChannelMove(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int Result, int nNowChannel)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckChannelMove;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, Result);
			Nettention.Proud.Marshaler.Write(__msg, nNowChannel);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_AckChannelMove, Common.RmiID_AckChannelMove);
		}
		/// <summary>
		/// Array overload of AckChannelMove, with Result before nNowChannel as in the single-host
		/// form.
		/// </summary>
		public bool AckChannelMove(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int Result, int nNowChannel)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckChannelMove;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, Result);
			Nettention.Proud.Marshaler.Write(__msg, nNowChannel);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_AckChannelMove, Common.RmiID_AckChannelMove);
		}
		/// <summary>
		/// Guild chat request: chat, then chatType. Unlike ReqChat, there is no rank int. Both
		/// layouts begin with a string, but they are not interchangeable.
		/// </summary>
		public bool ReqGuildChat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string chat, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqGuildChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, chat);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_ReqGuildChat, Common.RmiID_ReqGuildChat);
		}
		/// <summary>
		/// Array overload of ReqGuildChat with the same two-field payload.
		/// </summary>
		public bool ReqGuildChat(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string chat, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqGuildChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, chat);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_ReqGuildChat, Common.RmiID_ReqGuildChat);
		}
		/// <summary>
		/// Guild chat delivery: NickName, Chat, rank, chatType. It has the same shape as AckChat
		/// and AckMegaPhone, so the RmiID written first is the only thing telling a receiver which
		/// of the three it holds.
		/// </summary>
		public bool AckGuildChat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string NickName, string Chat, int rank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckGuildChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_AckGuildChat, Common.RmiID_AckGuildChat);
		}
		/// <summary>
		/// Array overload of AckGuildChat, sending one four-field message to every host in remotes.
		/// </summary>
		public bool AckGuildChat(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string NickName, string Chat, int rank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckGuildChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_AckGuildChat, Common.RmiID_AckGuildChat);
		}
		/// <summary>
		/// Megaphone request: Chat, then chatType. This is the same string-then-int shape as
		/// ReqGuildChat, distinguished on the wire only by its RmiID.
		/// </summary>
		public bool ReqMegaPhone(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string Chat, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqMegaPhone;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_ReqMegaPhone, Common.RmiID_ReqMegaPhone);
		}
		/// <summary>
		/// Array overload of ReqMegaPhone with the identical two-field payload.
		/// </summary>
		public bool ReqMegaPhone(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string Chat, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqMegaPhone;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_ReqMegaPhone, Common.RmiID_ReqMegaPhone);
		}
		/// <summary>
		/// Megaphone delivery: NickName, Chat, rank, chatType, in the same order as AckGuildChat
		/// but under RmiID_AckMegaPhone.
		/// </summary>
		public bool AckMegaPhone(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string NickName, string Chat, int rank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckMegaPhone;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_AckMegaPhone, Common.RmiID_AckMegaPhone);
		}
		/// <summary>
		/// Array overload of AckMegaPhone. A single RmiSend covers all hosts in remotes.
		/// </summary>
		public bool AckMegaPhone(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string NickName, string Chat, int rank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckMegaPhone;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_AckMegaPhone, Common.RmiID_AckMegaPhone);
		}
		/// <summary>
		/// System notify request: UserSeq, NickName and ItemResID as strings, then EventLoc as an
		/// int. ItemResID is marshaled as a string, so a caller holding a numeric ID must convert
		/// it before calling.
		/// </summary>
		public bool ReqSystemNotify(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string UserSeq, string NickName, string ItemResID, int EventLoc)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqSystemNotify;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, UserSeq);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, ItemResID);
			Nettention.Proud.Marshaler.Write(__msg, EventLoc);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_ReqSystemNotify, Common.RmiID_ReqSystemNotify);
		}
		/// <summary>
		/// Array overload of ReqSystemNotify with the same four fields in the same order.
		/// </summary>
		public bool ReqSystemNotify(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string UserSeq, string NickName, string ItemResID, int EventLoc)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqSystemNotify;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, UserSeq);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, ItemResID);
			Nettention.Proud.Marshaler.Write(__msg, EventLoc);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_ReqSystemNotify, Common.RmiID_ReqSystemNotify);
		}
		/// <summary>
		/// Carries the same four fields, in the same order, as ReqSystemNotify. Only the RmiID and
		/// name constant differ, and editing one method's Writes leaves the other's layout
		/// unchanged.
		/// </summary>
		public bool AckSystemNotify(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string UserSeq, string NickName, string ItemResID, int EventLoc)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckSystemNotify;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, UserSeq);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, ItemResID);
			Nettention.Proud.Marshaler.Write(__msg, EventLoc);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_AckSystemNotify, Common.RmiID_AckSystemNotify);
		}
		/// <summary>
		/// Array overload of AckSystemNotify, passing remotes straight to RmiSend.
		/// </summary>
		public bool AckSystemNotify(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string UserSeq, string NickName, string ItemResID, int EventLoc)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckSystemNotify;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, UserSeq);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, ItemResID);
			Nettention.Proud.Marshaler.Write(__msg, EventLoc);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_AckSystemNotify, Common.RmiID_AckSystemNotify);
		}
		/// <summary>
		/// Whisper request: TargetNick first, then Chat, then chatType. The target comes before the
		/// text, unlike ReqChat, where the text is the first field.
		/// </summary>
		public bool ReqWhisperChat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string TargetNick, string Chat, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqWhisperChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, TargetNick);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_ReqWhisperChat, Common.RmiID_ReqWhisperChat);
		}
		/// <summary>
		/// Array overload of ReqWhisperChat with the same three-field layout.
		/// </summary>
		public bool ReqWhisperChat(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string TargetNick, string Chat, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_ReqWhisperChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, TargetNick);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_ReqWhisperChat, Common.RmiID_ReqWhisperChat);
		}
		/// <summary>
		/// Whisper delivery, the longest payload here: three strings (NickName, TargetNick, Chat)
		/// followed by three ints (rank, Targetrank, chatType). rank and Targetrank are both ints,
		/// so swapping their Writes would not fail anywhere; the receiver would simply read each
		/// side's rank as the other's.
		/// </summary>
		public bool AckWhisperChat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string NickName, string TargetNick, string Chat, int rank, int Targetrank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckWhisperChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, TargetNick);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, Targetrank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_AckWhisperChat, Common.RmiID_AckWhisperChat);
		}
		/// <summary>
		/// Array overload of AckWhisperChat, writing the same six fields before a single send to
		/// all of remotes.
		/// </summary>
		public bool AckWhisperChat(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string NickName, string TargetNick, string Chat, int rank, int Targetrank, int chatType)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckWhisperChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, NickName);
			Nettention.Proud.Marshaler.Write(__msg, TargetNick);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.Marshaler.Write(__msg, rank);
			Nettention.Proud.Marshaler.Write(__msg, Targetrank);
			Nettention.Proud.Marshaler.Write(__msg, chatType);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_AckWhisperChat, Common.RmiID_AckWhisperChat);
		}
		/// <summary>
		/// Sends a single Chat string under RmiID_AckGmChat. This class has no matching request
		/// method, and the payload holds no name, rank or type.
		/// </summary>
		public bool AckGmChat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string Chat)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckGmChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			Nettention.Proud.HostID[] remoteHostIDs=new Nettention.Proud.HostID[1];
			remoteHostIDs[0] = remote;
			return this.RmiSend(remoteHostIDs, rmiContext, __msg, RmiName_AckGmChat, Common.RmiID_AckGmChat);
		}
		/// <summary>
		/// Array overload of AckGmChat, carrying only the Chat string.
		/// </summary>
		public bool AckGmChat(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string Chat)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = Common.RmiID_AckGmChat;
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, Chat);
			return this.RmiSend(remotes, rmiContext, __msg, RmiName_AckGmChat, Common.RmiID_AckGmChat);
		}
		/// <summary>
		/// Supplies the base proxy with Common.RmiIDList. The IDs listed and every RmiID written by
		/// the methods above come from the same Common class, so adding a call means updating
		/// Common as well as adding its overloads here.
		/// </summary>
		public override Nettention.Proud.RmiID[] GetRmiIDList()
		{
			return Common.RmiIDList;
		}
	}
}
