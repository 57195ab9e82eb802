/// <summary>
/// GameClient 가 채팅 화면(PopupUI_Chat)과 계정(AccountInfo)에 닿는 곳.
/// </summary>
public partial class GameClient
{
	// 받은 것을 채팅 화면에 넘긴다. 화면은 넘길 때 찾는다 (레벨이 바뀌면 새로 만들어진다).
	partial void ConnectChatUI()
	{
		AckChatDelegate = (userName, Grade, text, chatType) => Singleton_PrefabUI<PopupUI_Chat>.instance.AckChatDelegate(userName, Grade, text, chatType);
		AckGuildChatDelegate = (userName, Grade, text, chatType) => Singleton_PrefabUI<PopupUI_Chat>.instance.AckGuildChatDelegate(userName, Grade, text, chatType);
		AckMegaPhoneDelegate = (userName, Grade, text, chatType) => Singleton_PrefabUI<PopupUI_Chat>.instance.AckMegaPhoneDelegate(userName, Grade, text, chatType);
		AckSystemNotifyMessageDelegate = (UserName, UserUID, EventLoc, ItemResID) => Singleton_PrefabUI<PopupUI_Chat>.instance.AckSystemNotifyMessageDelegate(UserName, UserUID, EventLoc, ItemResID);
		AckChannelMoveDelegate = (result, EnterChannel) => Singleton_PrefabUI<PopupUI_Chat>.instance.AckChannelMoveDelegate(result, EnterChannel);
		AckGMNotifyDelegate = (notify) => Singleton_PrefabUI<PopupUI_Chat>.instance.AckGMNotifyDelegate(notify);
		AckWhisperChat = (SenderNick, SenderGrade, TargetNick, TargetGrade, Chat, chatType) => Singleton_PrefabUI<PopupUI_Chat>.instance.AckWhisperChat(SenderNick, SenderGrade, TargetNick, TargetGrade, Chat, chatType);
	}

	// 로그인에 쓸 내 정보: 닉네임, 길드 이름(없으면 빈 문자열), 아레나 등급.
	partial void LoadAccount()
	{
		AccountInfo info = Singleton<AccountInfo>.instance;
		m_nickName = info.Account.NickName;
		m_guildName = info.Account.HasGuild() ? info.Guild.Name : string.Empty;
		m_rank = (int)info.Account.ArenaRankGrade;
	}
}
