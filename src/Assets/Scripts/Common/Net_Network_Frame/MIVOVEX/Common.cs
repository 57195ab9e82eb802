/*
 * Defines the numbered remote-call message IDs that the stub and proxy share. There are fifteen
 * IDs, 3001 through 3015, mostly Req/Ack pairs for login, chat, channel move, guild chat,
 * megaphone, system notify and whisper, plus a lone AckGmChat. Each ID also has an RmiID_-prefixed
 * alias, and RmiIDList gathers all fifteen.
 */
using Nettention.Proud;

// This is auto-generated source code by IDLCompiler(1.7.7.0).
// Warning: Modifying this code can make unexpected bugs due to execution of IDLCompiler
// Don't modify this file manually!!

namespace mivovex
{

class Common
{
	//// The constants of RMI ID for stub and proxy. ////
	public const RmiID ReqLogin = (RmiID)3001;
	public const RmiID AckLogin = (RmiID)3002;
	public const RmiID ReqChat = (RmiID)3003;
	public const RmiID AckChat = (RmiID)3004;
	public const RmiID ReqChannelMove = (RmiID)3005;
	public const RmiID AckChannelMove = (RmiID)3006;
	public const RmiID ReqGuildChat = (RmiID)3007;
	public const RmiID AckGuildChat = (RmiID)3008;
	public const RmiID ReqMegaPhone = (RmiID)3009;
	public const RmiID AckMegaPhone = (RmiID)3010;
	public const RmiID ReqSystemNotify = (RmiID)3011;
	public const RmiID AckSystemNotify = (RmiID)3012;
	public const RmiID ReqWhisperChat = (RmiID)3013;
	public const RmiID AckWhisperChat = (RmiID)3014;
	public const RmiID AckGmChat = (RmiID)3015;
	/// <summary>
	/// The RmiID_ names are aliases holding the same values, so either spelling matches the same
	/// message.
	/// </summary>
	public const RmiID RmiID_ReqLogin = ReqLogin;
	public const RmiID RmiID_AckLogin = AckLogin;
	public const RmiID RmiID_ReqChat = ReqChat;
	public const RmiID RmiID_AckChat = AckChat;
	public const RmiID RmiID_ReqChannelMove = ReqChannelMove;
	public const RmiID RmiID_AckChannelMove = AckChannelMove;
	public const RmiID RmiID_ReqGuildChat = ReqGuildChat;
	public const RmiID RmiID_AckGuildChat = AckGuildChat;
	public const RmiID RmiID_ReqMegaPhone = ReqMegaPhone;
	public const RmiID RmiID_AckMegaPhone = AckMegaPhone;
	public const RmiID RmiID_ReqSystemNotify = ReqSystemNotify;
	public const RmiID RmiID_AckSystemNotify = AckSystemNotify;
	public const RmiID RmiID_ReqWhisperChat = ReqWhisperChat;
	public const RmiID RmiID_AckWhisperChat = AckWhisperChat;
	public const RmiID RmiID_AckGmChat = AckGmChat;
	/// <summary>
	/// Holds all fifteen IDs in ascending order, 3001 through 3015, including the unpaired
	/// AckGmChat.
	/// </summary>
	public static RmiID[] RmiIDList = 
	{
		ReqLogin,
		AckLogin,
		ReqChat,
		AckChat,
		ReqChannelMove,
		AckChannelMove,
		ReqGuildChat,
		AckGuildChat,
		ReqMegaPhone,
		AckMegaPhone,
		ReqSystemNotify,
		AckSystemNotify,
		ReqWhisperChat,
		AckWhisperChat,
		AckGmChat,
		};
}

}// namespace mivovex
