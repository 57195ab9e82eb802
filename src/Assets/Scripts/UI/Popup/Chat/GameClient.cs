using UnityEngine;
using Nettention.Proud;

/// <summary>
/// 채팅 서버(ProudNet) 클라이언트.
/// 로비에서 m_userseq 가 정해지면 ServerIP 의 채팅 서버에 붙어 로그인(ReqLogin)하고, 채팅/길드/귓속말/메가폰/시스템 알림과
/// 채널 이동을 mivovex.Proxy 로 보낸다. 받은 것은 mivovex.Stub 의 핸들러가 채팅 화면(Ack...Delegate)에 넘긴다.
/// Update 에서 FrameMove 를 돌리므로 핸들러는 게임 스레드에서 불린다. 끊기면(Disconnect 포함) 다시 붙어 새 정보로 로그인한다.
/// </summary>
public class GameClient : Singleton<GameClient>
{
	// 채팅 서버 주소 "host:port". 버전 파일(VersionChecker)이 알려 주고, 서버 목록(WebProtocol_ExistID)에 있으면 그것으로 바뀐다.
	public static string ServerIP = string.Empty;

	// 채팅 언어 옵션(UIChatOption). 언어 i 의 채팅은 LangOptionFlag 에 langFlags[i] 가 켜져 있을 때 보인다.
	public static int[] langFlags = { 1 << 0 };
	public static int LangOptionFlag = ~0;

	// 이 빌드의 채팅 언어 (UIChatOption 의 Language00). 보내는 채팅의 chatType 이 된다.
	const int ChatLanguage = 0;

	// 접속에 실패하거나 끊긴 뒤 다시 붙기까지 기다리는 시간(초).
	const float ReconnectDelay = 5.0f;

	// 로그인에 쓰는 내 정보. m_userseq 는 로비(MainLobbyController)가 정하고, 나머지는 로그인할 때 계정에서 읽는다(LoadAccount).
	public string m_userseq = string.Empty;
	public string m_nickName = string.Empty;
	public string m_guildName = string.Empty;
	public int m_rank = 0;

	// 로그인 후 들어가 있는 채널. 로그인 전이나 끊긴 뒤에는 0.
	public int NowEnterChannel = 0;

	// 받은 것을 넘길 채팅 화면의 함수들 (PopupUI_Chat 의 같은 이름 함수, ConnectChatUI 가 잇는다).
	public delegate void ChatDelegate(string userName, int Grade, string text, int chatType);
	public delegate void SystemNotifyDelegate(string UserName, string UserUID, int EventLoc, string ItemResID);
	public delegate void ChannelMoveDelegate(int result, int EnterChannel);
	public delegate void NotifyDelegate(string notify);
	public delegate void WhisperDelegate(string SenderNick, int SenderGrade, string TargetNick, int TargetGrade, string Chat, int chatType);

	public ChatDelegate AckChatDelegate;
	public ChatDelegate AckGuildChatDelegate;
	public ChatDelegate AckMegaPhoneDelegate;
	public SystemNotifyDelegate AckSystemNotifyMessageDelegate;
	public ChannelMoveDelegate AckChannelMoveDelegate;
	public NotifyDelegate AckGMNotifyDelegate;
	public WhisperDelegate AckWhisperChat;

	private NetClient m_NetClient = new NetClient();
	private mivovex.Proxy m_Proxy = new mivovex.Proxy();
	private mivovex.Stub m_Stub = new mivovex.Stub();

	private bool m_bConnecting = false;
	private float m_fNextConnectTime = 0.0f;

	// 받은 것을 채팅 화면에 넘긴다. 화면은 넘길 때 찾는다 (레벨이 바뀌면 새로 만들어진다).
	void ConnectChatUI()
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
	void LoadAccount()
	{
		AccountInfo info = Singleton<AccountInfo>.instance;
		m_nickName = info.Account.NickName;
		m_guildName = info.Account.HasGuild() ? info.Guild.Name : string.Empty;
		m_rank = (int)info.Account.ArenaRankGrade;
	}

	protected override void Awake()
	{
		if (Singleton<GameClient>.s_Instance == null)
		{
			Singleton<GameClient>.s_Instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else if (Singleton<GameClient>.s_Instance != this)
		{
			Destroy(this);
		}

		m_NetClient.JoinServerCompleteHandler = OnJoinServerComplete;
		m_NetClient.LeaveServerHandler = OnLeaveServer;
		m_NetClient.AttachProxy(m_Proxy);
		m_NetClient.AttachStub(m_Stub);

		m_Stub.AckLogin = OnAckLogin;
		m_Stub.AckChat = OnAckChat;
		m_Stub.AckChannelMove = OnAckChannelMove;
		m_Stub.AckGuildChat = OnAckGuildChat;
		m_Stub.AckMegaPhone = OnAckMegaPhone;
		m_Stub.AckSystemNotify = OnAckSystemNotify;
		m_Stub.AckWhisperChat = OnAckWhisperChat;
		m_Stub.AckGmChat = OnAckGmChat;

		ConnectChatUI();
	}

	void Update()
	{
		m_NetClient.FrameMove();

		if (!m_bConnecting && !m_NetClient.HasServerConnection() && Time.time >= m_fNextConnectTime)
			Connect();
	}

	void OnDestroy()
	{
		m_NetClient.Disconnect();
	}

	void Connect()
	{
		if (string.IsNullOrEmpty(m_userseq) || string.IsNullOrEmpty(ServerIP))
			return;

		m_fNextConnectTime = Time.time + ReconnectDelay;

		int colon = ServerIP.LastIndexOf(':');
		int port;
		if (colon <= 0 || !int.TryParse(ServerIP.Substring(colon + 1), out port))
		{
			Debug.LogError("GameClient: chat server address has no port: " + ServerIP);
			return;
		}

		m_bConnecting = m_NetClient.Connect(ServerIP.Substring(0, colon), port);
	}

	public bool IsConnect()
	{
		return m_NetClient.HasServerConnection();
	}

	// 접속을 끊는다. 다음 Update 에서 다시 붙어 지금 정보(바뀐 닉네임, 길드 이름)로 로그인한다.
	public void Disconnect()
	{
		m_NetClient.Disconnect();
		m_bConnecting = false;
		NowEnterChannel = 0;
		m_fNextConnectTime = Time.time;
	}

	void OnJoinServerComplete(ErrorInfo info)
	{
		m_bConnecting = false;
		if (info.errorType != ErrorType.Ok)
		{
			Debug.LogWarning("GameClient: chat server " + ServerIP + " not reached: " + info);
			return;
		}

		LoadAccount();
		m_Proxy.ReqLogin(HostID.HostID_Server, RmiContext.ReliableSend, m_userseq, m_nickName, m_guildName, m_rank);
	}

	void OnLeaveServer(ErrorInfo info)
	{
		NowEnterChannel = 0;
		m_fNextConnectTime = Time.time + ReconnectDelay;
	}

	#region SEND

	public void SendChat(string text)
	{
		if (IsConnect())
			m_Proxy.ReqChat(HostID.HostID_Server, RmiContext.ReliableSend, text, m_rank, ChatLanguage);
	}

	public void SendGuildChat(string text)
	{
		if (IsConnect())
			m_Proxy.ReqGuildChat(HostID.HostID_Server, RmiContext.ReliableSend, text, ChatLanguage);
	}

	public void SendWhisperChat(string TargetNick, string Chat)
	{
		if (IsConnect())
			m_Proxy.ReqWhisperChat(HostID.HostID_Server, RmiContext.ReliableSend, TargetNick, Chat, ChatLanguage);
	}

	public void SendMegaPhone(string text)
	{
		if (IsConnect())
			m_Proxy.ReqMegaPhone(HostID.HostID_Server, RmiContext.ReliableSend, text, ChatLanguage);
	}

	public void SendSystemNotify(string UserSeq, string NickName, string ItemResID, int EventLoc)
	{
		if (IsConnect())
			m_Proxy.ReqSystemNotify(HostID.HostID_Server, RmiContext.ReliableSend, UserSeq, NickName, ItemResID, EventLoc);
	}

	public void SendChannelMove(int Channel)
	{
		if (IsConnect())
			m_Proxy.ReqChannelMove(HostID.HostID_Server, RmiContext.ReliableSend, Channel);
	}

	#endregion

	#region RECEIVE

	bool OnAckLogin(HostID remote, RmiContext rmiContext, int result, int EnterChannel, string comment)
	{
		if (result != 0)
		{
			// 로그인 거절: 끊고 잠시 뒤 다시 시도.
			Debug.LogWarning("GameClient: chat login refused (" + result + ") " + comment);
			m_NetClient.Disconnect();
			NowEnterChannel = 0;
			m_fNextConnectTime = Time.time + ReconnectDelay;
			return true;
		}

		NowEnterChannel = EnterChannel;
		if (AckChannelMoveDelegate != null)
			AckChannelMoveDelegate(result, EnterChannel);
		return true;
	}

	bool OnAckChannelMove(HostID remote, RmiContext rmiContext, int Result, int nNowChannel)
	{
		if (Result == 0)
			NowEnterChannel = nNowChannel;
		if (AckChannelMoveDelegate != null)
			AckChannelMoveDelegate(Result, nNowChannel);
		return true;
	}

	bool OnAckChat(HostID remote, RmiContext rmiContext, string name, string chat, int rank, int chatType)
	{
		if (AckChatDelegate != null)
			AckChatDelegate(name, rank, chat, chatType);
		return true;
	}

	bool OnAckGuildChat(HostID remote, RmiContext rmiContext, string NickName, string Chat, int rank, int chatType)
	{
		if (AckGuildChatDelegate != null)
			AckGuildChatDelegate(NickName, rank, Chat, chatType);
		return true;
	}

	bool OnAckMegaPhone(HostID remote, RmiContext rmiContext, string NickName, string Chat, int rank, int chatType)
	{
		if (AckMegaPhoneDelegate != null)
			AckMegaPhoneDelegate(NickName, rank, Chat, chatType);
		return true;
	}

	bool OnAckSystemNotify(HostID remote, RmiContext rmiContext, string UserSeq, string NickName, string ItemResID, int EventLoc)
	{
		if (AckSystemNotifyMessageDelegate != null)
			AckSystemNotifyMessageDelegate(NickName, UserSeq, EventLoc, ItemResID);
		return true;
	}

	// NickName 이 비어 있으면 TargetNick 이 접속해 있지 않아 전하지 못한 귓속말.
	bool OnAckWhisperChat(HostID remote, RmiContext rmiContext, string NickName, string TargetNick, string Chat, int rank, int Targetrank, int chatType)
	{
		if (AckWhisperChat != null)
			AckWhisperChat(NickName, rank, TargetNick, Targetrank, Chat, chatType);
		return true;
	}

	bool OnAckGmChat(HostID remote, RmiContext rmiContext, string Chat)
	{
		if (AckGMNotifyDelegate != null)
			AckGMNotifyDelegate(Chat);
		return true;
	}

	#endregion
}
