/*
 * Runs a chat popup. Game-client callbacks deliver normal, guild, megaphone, whisper, system,
 * channel and GM messages. Most of them pass checks against the option panel's flags and the
 * language flags, then are added to ChatList and recorded in a static history of at most 30
 * entries. Switching between normal and whisper mode clears ChatList and rebuilds it from that
 * history, leaving out normal chat in whisper mode. Init must run first, because it finds every
 * child widget the other methods use. Channel changes use a numeric touch keyboard that Update
 * polls each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Utility;

public class PopupUI_Chat : Singleton_PrefabUI<PopupUI_Chat>
{
	UIInput testInput;
	GameObject TestButton;

	UIChatOption OptionUI;

	MainLobbyController MainCtrl;

	FriendVisitUI VisitUI;

	string VisitGuildSeq;

	GuildInfo gInfo;

	// 채팅 저장 구조
	public static List<SSavedChat> SavedChats = new List<SSavedChat>();

	/// <summary>
	/// Drops the oldest entry once 30 are stored, so the history never grows past 30. For example,
	/// with 30 entries, adding a 31st removes index 0 first and the count stays 30. The list is
	/// static, so it outlives this instance and is cleared only by Init on level 0.
	/// </summary>
	public void SavedChat( SSavedChat chat )
	{
		if( SavedChats.Count > 29 )
			SavedChats.RemoveAt(0);

		SavedChats.Add( chat );
	}

	public void Dummy()
	{
	}

	public override void Init()
	{
		// nmsg stays true unless this is the lobby level and no level is loading. Only in that
		// case are LbTopInfoTitle, VisitUI and MainCtrl looked up; in other scenes they stay null.
		bool nmsg = true;
		if ( Application.loadedLevel == (int)PACKAGE.Lobby )
		{
			if( !Application.isLoadingLevel )
			{
				nmsg = false;
				GameObject goUICam = GameObject.Find("UICamera");
				if( goUICam != null )
				{
					Transform TO = goUICam.transform.FindChild("TopUserInfoUI");
					this.LbTopInfoTitle = TO.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle").GetComponent<UILabel>();
					this.VisitUI = goUICam.transform.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();
				}

				MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
			}
		}

		ChatPanel = transform.FindChild("ChatPanel");

		LbChannelButton = ChatPanel.FindChild("BT_MoveChannel/Label").GetComponent<UILabel>();
		LbNormalButton = ChatPanel.FindChild("Input_Normal/Label").GetComponent<UILabel>();

		NormalInput = ChatPanel.FindChild("NormalInput").gameObject;

		NormalInputBox = NormalInput.transform.FindChild("Input").GetComponent<UIInput>();
		NormalInputBox.label.text = Localization.Get("UIInputBox");

		WhisperInput = ChatPanel.FindChild("WhisperInput").gameObject;
		WhisperInputBox = WhisperInput.transform.FindChild("Input").GetComponent<UIInput>();

		WhisperInputBox.label.text = Localization.Get("UIInputBox");

		// Whisper
		WhisperInputNickBox = WhisperInput.transform.FindChild("NickInput").GetComponent<UIInput>();

		if (string.IsNullOrEmpty(WhisperNick))
			WhisperInputNickBox.defaultText = Localization.Get("UIInputNickBox");
		else
			WhisperInputNickBox.defaultText = WhisperNick;

		PnChatBody = ChatPanel.transform.FindChild("ChatBodyPanel").GetComponent<UIPanel>();

		ChatList = PnChatBody.transform.FindChild("DragObj/ChatList").GetComponent<UITextListChat>();
		ChatList.InitChatList(nmsg);
		// Text_Builder is shared, and every use empties it afterwards so the next AppendFormat
		// starts blank.
		Text_Builder.Length = 0;

		OptionUI = transform.FindChild("PnChatOption").GetComponent<UIChatOption>();
		OptionUI.InitUI();
		OptionUI.OnCloseOption();

		// The popup starts hidden; OpenWindow shows it.
		this.gameObject.SetActive(false);

		TestButton = ChatPanel.FindChild("TestButton").gameObject;
		testInput = ChatPanel.FindChild("TestChannelInput").GetComponent<UIInput>();
		testInput.gameObject.SetActive(false);
		TestButton.SetActive(false);

		GuildInput = ChatPanel.FindChild("Input_Guild").GetComponent<UIInput>();

		// Forcing whisper mode here means the ChangeChatType call below flips to normal mode and
		// replays the whole history. On level 0 the history is cleared instead and the mode stays
		// whisper.
		bChatType = false;

		if( Application.loadedLevel != 0 )
		{
			ChangeChatType();
		}
		else
		{
			SavedChats.Clear();
		}
	}

	/// <summary>
	/// 백키 처리.
	/// </summary>
	public override void PressBackKey ()
	{
		// The back key closes the option panel first if it is open; only a second press closes the
		// chat popup.
		if( OptionUI.gameObject.activeSelf )
		{
			OptionUI.OnCloseOption();
			return;
		}

		this.OnClick_Close();
	}

	/// <summary>
	/// Replays the static history into ChatList in stored order, skipping entries whose type is in
	/// ExceptTypes. It passes true as the last argument where live callbacks pass false. Every
	/// entry built in this class gets a non-None type, so passing only None replays everything.
	/// </summary>
	void MakeSavedChat( bool bClear = true, params SSavedChat.EChatType[] ExceptTypes )
	{
		for (int i=0; i<SavedChats.Count; ++i)
		{
			bool bExcept = false;
			for (int j=0; j<ExceptTypes.Length; ++j)
			{
				if (SavedChats[i].type == ExceptTypes[j])
				{
					bExcept = true;
					break;
				}
			}

			if (bExcept) continue;

			switch (SavedChats[i].type)
			{
			case PopupUI_Chat.SSavedChat.EChatType.MyChat:				ChatList.AddMyChat(SavedChats[i].Text, true);	break;
			case PopupUI_Chat.SSavedChat.EChatType.UserChat:			ChatList.AddOtherUser(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);	break;
			case PopupUI_Chat.SSavedChat.EChatType.MyGuildChat:			ChatList.AddMyGuildChat(SavedChats[i].Text, true);	break;
			case PopupUI_Chat.SSavedChat.EChatType.UserGuildChat:		ChatList.AddOtherGuildUser(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);	break;
			case PopupUI_Chat.SSavedChat.EChatType.Megaphone:			ChatList.AddMegaphoneChat(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);	break;
			case PopupUI_Chat.SSavedChat.EChatType.System:				ChatList.AddSystem(SavedChats[i].UserName, SavedChats[i].UserUID, SavedChats[i].EventLoc, SavedChats[i].ItemResID, true);	break;
			case PopupUI_Chat.SSavedChat.EChatType.GuildTower:			ChatList.AddGuildRaidBossKill(SavedChats[i].UserName, SavedChats[i].UserUID, SavedChats[i].ItemResID, true);	break;
			// Channel and master notices call the list's setters directly, so replaying them
			// restores the channel and master text as well as adding lines.
			case PopupUI_Chat.SSavedChat.EChatType.NoticeChannel:		ChatList.SetChannel(SavedChats[i].EventLoc);	break;
			case PopupUI_Chat.SSavedChat.EChatType.NoticeMaster:		ChatList.SetMasterMessage(SavedChats[i].Text);	break;
			case PopupUI_Chat.SSavedChat.EChatType.WhisperSender:		ChatList.AddSendWhisperChat(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);	break;
			case PopupUI_Chat.SSavedChat.EChatType.WhisperReceive:		ChatList.AddReceiveWhisperChat(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);	break;
			}
		}
	}

	public void OpenWindow( ResultDelegate resultDele = null, UISprite ToggleIcon = null)
	{
		base.OpenWindow(resultDele);

		// The toggle icon is kept so OnClick_Close can switch it back to "Chat_Off".
		SpToggle = ToggleIcon;

		if (SpToggle != null)
			SpToggle.spriteName = "Chat_On";

		RefreshChatServerState();
	}

	public void RefreshChatServerState()
	{
		// While disconnected, the channel button shows a waiting text instead of a channel number.
		if( Singleton<GameClient>.instance.IsConnect() == false )
		{
			LbChannelButton.text = Localization.Get("ChatWaitConnect");
		}
		else
		{
			// The localized format string receives the current channel number from GameClient.
			Text_Builder.AppendFormat(Localization.Get("UIChatMoveChannel"), Singleton<GameClient>.instance.NowEnterChannel);
			LbChannelButton.text = Text_Builder.ToString();
			Text_Builder.Length = 0;
		}
	}

	private void FocusedCurrentInputBox()
	{
		// In normal mode the normal box gets focus. In whisper mode the nickname box gets focus
		// until a whisper partner is remembered in WhisperNick, and after that the message box
		// does.
		if (bChatType)
			NormalInputBox.isSelected = true;
		else
		{
			if (string.IsNullOrEmpty(WhisperNick))
				WhisperInputNickBox.isSelected = true;
			else
				WhisperInputBox.isSelected = true;
		}
	}
		
	public void OnClick_Close()
	{
		if (SpToggle != null)
			SpToggle.spriteName = "Chat_Off";

		this.CloseWindow(true);
	}


	/// <summary>
	/// Toggles in both directions, while OnClickChangeChatButton below only switches from whisper
	/// mode to normal mode.
	/// </summary>
	public void OnClickToggleChatButton()
	{
		ChangeChatType();
	}

	public void OnClickChangeChatButton()
	{
		if (bChatType == true)
			return;

		ChangeChatType();
	}

	private void ChangeChatType()
	{
		// bChatType true means normal mode (NormalInput shown) and false means whisper mode
		// (WhisperInput shown). Each switch rebuilds the visible list from history.
		bChatType = !bChatType;
		if (bChatType)
		{
			ChatList.ClearChat();
			MakeSavedChat(false, SSavedChat.EChatType.None);

			LbNormalButton.text = Localization.Get("UIChatWhisperInput");
						
			NormalInput.SetActive(true);
			WhisperInput.SetActive(false);
		}
		else
		{
			ChatList.ClearChat();
			// Whisper mode hides the two normal-chat types but keeps guild, megaphone, system,
			// notice and whisper entries.
			MakeSavedChat(false, SSavedChat.EChatType.MyChat, SSavedChat.EChatType.UserChat);

			LbNormalButton.text = Localization.Get("UIChatInput");

			NormalInput.SetActive(false);
			WhisperInput.SetActive(true);
		}
	}

	public void AckChatDelegate( string userName, int Grade, string text , int chatType)
	{
		// Both the Normal option bit and the language bit for chatType must be set. chatType is
		// used as an index into GameClient.langFlags.
		if ((this.OptionUI.optionFlag & UIChatOption.EChatOption.Normal) == 0 ||
			(GameClient.LangOptionFlag & GameClient.langFlags[chatType]) == 0 )
			return;

		SSavedChat chat = new SSavedChat();

		// The sender is matched against the local nickname. In whisper mode the message is not
		// displayed, but it is still saved, so switching to normal mode later shows it.
		if( string.Compare(userName, Singleton<AccountInfo>.instance.Account.NickName) == 0 ) {
			if( bChatType ) ChatList.AddMyChat( text, false);

			chat.type = SSavedChat.EChatType.MyChat;
		} else {
			if( bChatType ) ChatList.AddOtherUser(userName, Grade, text, false);

			chat.Grade = Grade;
			chat.type = SSavedChat.EChatType.UserChat;
		}

		chat.UserName = userName;
		chat.Text = text;
		SavedChat(chat);
	}

	// 길드 채팅 ACK
	public void AckGuildChatDelegate(string userName, int Grade, string text, int chatType)
	{
		if( (this.OptionUI.optionFlag & UIChatOption.EChatOption.Guild) == 0 ||
			(GameClient.LangOptionFlag & GameClient.langFlags[chatType]) == 0 )
			return;

		SSavedChat chat = new SSavedChat();

		if( string.Compare(userName, Singleton<AccountInfo>.instance.Account.NickName) == 0 ) {
			// Guild chat is displayed in either mode, which matches both ChangeChatType replays
			// keeping guild entries.
			ChatList.AddMyGuildChat( text, false);
			chat.type = SSavedChat.EChatType.MyGuildChat;
		} else {
			ChatList.AddOtherGuildUser(userName, Grade, text, false);
			chat.Grade = Grade;
			chat.type = SSavedChat.EChatType.UserGuildChat;
		}

		chat.UserName = userName;
		chat.Text = text;
		SavedChat(chat);
	}

	//메가폰 ACK
	public void AckMegaPhoneDelegate( string userName, int Grade, string text, int chatType)
	{
		// The local player's own megaphone skips the option and language checks, so it is always
		// shown.
		if( string.Equals(userName, Singleton<AccountInfo>.instance.Account.NickName) == false)
		{
			if ( (this.OptionUI.optionFlag & UIChatOption.EChatOption.Megaphone) == 0 ||
				(GameClient.LangOptionFlag & GameClient.langFlags[chatType]) == 0 ) { return; }
		}

		ChatList.AddMegaphoneChat( userName, Grade, text, false);

		SSavedChat chat = new SSavedChat();

		chat.UserName = userName;
		chat.Text = text;
		chat.Grade = Grade;
		chat.type = SSavedChat.EChatType.Megaphone;

		SavedChat(chat);
	}

	//시스템 알림 메세지
	public void AckSystemNotifyMessageDelegate(string UserName, string UserUID, int EventLoc, string ItemResID)
	{
		// Only the Store, PlusItem and Infinite events can be turned off by option flags; any
		// other event type is always shown.
		switch ((UITextListChat.EMsgSystem)EventLoc) {
		case UITextListChat.EMsgSystem.Store:	if ((this.OptionUI.optionFlag & UIChatOption.EChatOption.Shop) == 0) { return; }	break;
		case UITextListChat.EMsgSystem.PlusItem:	if ((this.OptionUI.optionFlag & UIChatOption.EChatOption.Combine) == 0) { return; }	break;
		case UITextListChat.EMsgSystem.Infinite:	if ((this.OptionUI.optionFlag & UIChatOption.EChatOption.Infinite) == 0) { return; }	break;
		}
		
		SSavedChat chat = new SSavedChat();

		// A guild tower boss kill reuses the same fields but goes to a separate list method and
		// history type.
		if (EventLoc == (int)UITextListChat.EMsgSystem.GuildTowerBossKill)
		{
			ChatList.AddGuildRaidBossKill(UserName, UserUID, ItemResID, false);
			chat.type = SSavedChat.EChatType.GuildTower;
		}
		else
		{
			ChatList.AddSystem(UserName, UserUID, EventLoc, ItemResID, false);
			chat.type = SSavedChat.EChatType.System;
		}

		chat.UserName = UserName;
		chat.UserUID = UserUID;
		chat.EventLoc = EventLoc;
		chat.ItemResID = ItemResID;
		SavedChat(chat);
	}

	//채널 이동 결과
	public void AckChannelMoveDelegate( int result, int EnterChannel)
	{
		// A result of 0 means the move succeeded. Any other value goes to
		// ChatList.FailedMoveChannel and is not saved.
		if( result == 0 )
		{
			Text_Builder.AppendFormat(Localization.Get("UIChatMoveChannel"), EnterChannel);
			LbChannelButton.text = Text_Builder.ToString();
			Text_Builder.Length = 0;

			ChatList.SetChannel(EnterChannel);

			SSavedChat chat = new SSavedChat();
			chat.EventLoc = EnterChannel;
			chat.type = SSavedChat.EChatType.NoticeChannel;
			SavedChat(chat);
		}
		else
		{
			ChatList.FailedMoveChannel(result);
		}
	}

	public void AckGMNotifyDelegate( string notify)
	{
		// GM notices pass no option check and appear both in the master-message popup and in the
		// chat list.
		PopupUI_MasterMsg.instance.InMessage(notify);

		ChatList.SetMasterMessage(notify);

		SSavedChat chat = new SSavedChat();
		chat.Text = notify;
		chat.type = SSavedChat.EChatType.NoticeMaster;
		SavedChat(chat);
	}

	public void AckWhisperChat (string SenderNick, int SenderGrade, string TargetNick, int TargetGrade, string Chat, int chatType)
	{
		if ( (this.OptionUI.optionFlag & UIChatOption.EChatOption.Whisper) == 0 ||
			(GameClient.LangOptionFlag & GameClient.langFlags[chatType]) == 0 ) { return; }

		//대상유저 없음
		if (string.IsNullOrEmpty(SenderNick)) {
			ChatList.AddNoTargetWhisper(TargetNick);
		} else {
			SSavedChat chat = new SSavedChat();

			//보낸 대상이 나 자신
			if( string.Compare(SenderNick, Singleton<AccountInfo>.instance.Account.NickName) == 0 ) {
				ChatList.AddSendWhisperChat(TargetNick, TargetGrade, Chat, false);

				chat.UserName = TargetNick;
				chat.Grade = TargetGrade;
				chat.type = SSavedChat.EChatType.WhisperSender;
			} else {
				// Receiving a whisper makes the sender the remembered partner, so focus and later
				// whispers default to replying to them.
				WhisperNick = SenderNick;
				ChatList.AddReceiveWhisperChat(SenderNick, SenderGrade, Chat, false);

				chat.UserName = SenderNick;
				chat.Grade = SenderGrade;
				chat.type = SSavedChat.EChatType.WhisperReceive;
			}

			chat.Text = Chat;
			SavedChat(chat);
		}
	}

	public void OnMoveChannel()
	{
		if (Singleton<GameClient>.instance.IsConnect() == false)
			return;

		// The keyboard is not read here; Update polls it every frame until it reports done.
		keyboard = TouchScreenKeyboard.Open(inputText, TouchScreenKeyboardType.NumberPad);
	}

	void OnConfirmChangeChannel(bool bResult)
	{
		if (bResult)
		{
			int iChannel = 0;
			string inputString = Singleton_PrefabUI<PopupUI_InputBox>.instance.InputString;
			// Non-numeric input and channel numbers of 0 or below are ignored.
			if (!int.TryParse(inputString, out iChannel))
			{
				return;
			}

			if (iChannel > 0)
			{
				ChangeChannel(iChannel);
			}
		}
	}


	//채널 이동
	void ChangeChannel(int Channel)
	{
		// A move to the channel already joined is not sent.
		if( Channel == Singleton<GameClient>.instance.NowEnterChannel )
			return;

		Singleton<GameClient>.instance.SendChannelMove(Channel);
	}

	#region TOUCH

	TouchScreenKeyboard keyboard = null;
	string InputChannelNum;

	void Update()
	{
		if (keyboard == null)
		{
			return;
		}

		// The text is copied every frame, but it is only acted on once the keyboard reports done.
		InputChannelNum = keyboard.text;
		if (keyboard.done)
		{
			if (!string.IsNullOrEmpty(this.InputChannelNum))
			{
				int Channel = 1;
				// If parsing fails, no move is sent. Either way the keyboard reference is cleared
				// below, which stops the polling.
				if (int.TryParse(this.InputChannelNum, out Channel))
				{
					ChangeChannel(Channel);
				}
			}

			keyboard = null;
			InputChannelNum = string.Empty;
		}
	}
	#endregion

	//대화 박스에 입력후 엔터했을때.
	public void OnInputGuild()
	{
		// Without a guild, the typed text is thrown away and a message box is shown instead of
		// sending.
		if (Singleton<AccountInfo>.instance.Account.HasGuild() == false)
		{
			GuildInput.value = string.Empty;
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				Localization.Get("Guild_MyGuildNone"));
			return;
		}

		Singleton<GameClient>.instance.SendGuildChat(GuildInput.value);
		GuildInput.value = string.Empty;
	}

	//대화 박스에 입력후 엔터했을때.
	public void OnInputWhisperNickName()
	{

	}

	//대화 박스에 입력후 엔터했을때.
	public void OnInputWhisperChat()
	{
		// The nickname is read from the label text. An empty name or the player's own name stops
		// the send, and the typed text stays in the boxes.
		if (string.IsNullOrEmpty(WhisperInputNickBox.label.text))
			return;

		if (string.Compare(WhisperInputNickBox.label.text, Singleton<AccountInfo>.instance.Account.NickName) == 0)
			return;

		// The target becomes the remembered partner and the box's default text, so the nickname
		// stays visible after the boxes are cleared.
		WhisperNick = WhisperInputNickBox.label.text;
		WhisperInputNickBox.defaultText = WhisperNick;
		Singleton<GameClient>.instance.SendWhisperChat(WhisperInputNickBox.label.text, WhisperInputBox.value);
		WhisperInputNickBox.value = string.Empty;
		WhisperInputBox.value = string.Empty;
	}


	public void OnClickTest()
	{
	}

	public void OnClickCollider()
	{
		// Chat links only work in the lobby, and not while the top screen state is the smelting or
		// summon page.
		if (Application.loadedLevel != (int)PACKAGE.Lobby)
			return;

		ScreenChanger.ECurrentUIState nowState = ScreenChanger.StackFunc.Peek().state;
		if (nowState == ScreenChanger.ECurrentUIState.ItemSmeltMng || nowState == ScreenChanger.ECurrentUIState.SummonPage)
			return;

		// The clicked button's ChatColliderID carries the link type as an int, matched against
		// ChatCollidType values, plus an ID and a user name.
		ChatColliderID colID = UIButton.current.GetComponent<ChatColliderID>();
		switch(colID.type)
		{
		case (int)ChatCollidType.VisitUser:
			if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.FriendVisit)
			{
				return;
			}
			OpenVisitUser(colID.ID, colID.UserName);
			break;
		case (int)ChatCollidType.ItemInfo:
			OpenItemInfo(colID.ID);
			break;
		case (int)ChatCollidType.VisitGuild:
			{
				// The guild ID is stored because the confirmation answer arrives later in
				// CallbackVisitGuild.
				this.VisitGuildSeq = colID.ID;
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("VisitGuildMessage"), colID.UserName), CallbackVisitGuild);
				break;
			}
		}
	}

	void OpenItemInfo(string strResID)
	{
		// The ID must parse as an int. It is looked up first as a creature resource and only then
		// as an item resource. If neither exists, nothing opens.
		int iResID = 0;
		if( !int.TryParse(strResID, out iResID) )
			return;

		ResCreature res = ResouceManager.instance.GetRes(iResID);
		if (res != null)
		{
			Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(res, 1);	
		}
		else
		{
			ItemRes itemRes = ResouceManager.instance.GetResItem(iResID);
			if( itemRes != null ) {
				PopupMessageBox_TakeItem.instance.items.Add(itemRes);
				PopupMessageBox_TakeItem.instance.OpenMessageBox(null,  UITextListChat.EMsgSystem.None, false, true);
			}
		}
	}

	void OpenVisitUser(string UID, string userName)
	{
		// Clicking your own name does nothing. VisitUI is set only when Init ran in a loaded
		// lobby.
		if( string.Compare(userName, Singleton<AccountInfo>.instance.Account.NickName) == 0 )
			return;
		
		if( VisitUI != null )
		{
			VisitUI.ActiveFriendVisitUI(UID, userName);
		}
	}

	void CallbackVisitGuild(bool bResult)
	{
		if (bResult)
		{
			// The chat closes first, and the guild request then reuses gInfo, or creates it once,
			// with the stored guild ID as its UID.
			OnClick_Close();
			WebProtocol_GuildGetInfo proto = (WebProtocol_GuildGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGetInfo));
			if( proto != null ) {
				if (gInfo == null) gInfo = new GuildInfo();
				gInfo.UID = VisitGuildSeq;
				proto.gInfo = gInfo;
				proto.Request(AckGuildGetInfo,AckGuildGetUserInfo);
			}
		}
	}

	void AckGuildGetInfo(int iErrorCode)
	{
	}

	void AckGuildGetUserInfo(int iErrorCode)
	{
		if( iErrorCode == 0 ) {
			// Only the user-info callback moves the screen, pushing a guild-visit state whose
			// activate callback is SetActiveGuildVisit.
			MainCtrl.screenChanger.PushUItack(SetActiveGuildVisit, ScreenChanger.ECurrentUIState.FriendVisitGuild);
		}
	}

	void SetActiveGuildVisit(bool b)
	{
		// true opens the guild info window for gInfo and retitles the top bar; false drops gInfo
		// and closes that window.
		if( b ) {
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow(gInfo);
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();
			LbTopInfoTitle.text = Localization.Get("UIFriendVisitGuild");
		} else {
			gInfo = null;
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow(true);
		}
	}

	public void SendChatMsg(string text)
	{
		Singleton<GameClient>.instance.SendChat(text);
	}
	//메가폰 보내기
	public void SendMegaPhone(string text)
	{
		// The text is passed through the word filter before it is sent.
		text = Game.ReplaceFilterWord(text);
		Singleton<GameClient>.instance.SendMegaPhone(text);
	}

	//시스템 메세지
	public void SendSystemMsg(UITextListChat.EMsgSystem EventLoc, string ItemResID)
	{
		Singleton<GameClient>.instance.SendSystemNotify(Singleton<AccountInfo>.instance.Account.UID, Singleton<AccountInfo>.instance.Account.NickName, ItemResID, (int)EventLoc);
	}

	public void SendGuildRaidBossKill(int Count)
	{
		if (Singleton<AccountInfo>.instance.Account.HasGuild())
		{
			// The system-notify fields are reused: the guild ID goes in the UID slot, the guild
			// name in the nickname slot, and the kill count as a string in the item-resource slot.
			// AckSystemNotifyMessageDelegate sends these on to AddGuildRaidBossKill. Nothing is
			// sent without a guild.
			Singleton<GameClient>.instance.SendSystemNotify(Singleton<AccountInfo>.instance.Account.Guild_ID, Singleton<AccountInfo>.instance.Guild.Name, Count.ToString(), (int)UITextListChat.EMsgSystem.GuildTowerBossKill);
		}
		
	}

	public void SendWhisperChat (string TargetNick, string Chat)
	{
		Singleton<GameClient>.instance.SendWhisperChat(TargetNick, Chat);
	}

	public void OnClickNoticeCancel()
	{
	}

	public void PopupChatMessage(string msg)
	{
		PopupUI_ChatTop.instance.InMessage(msg);
	}

	public void OnClickOption()
	{
		OptionUI.OpenUI(true);
	}

	public void OnClickLangOption()
	{
		OptionUI.OpenUI(false);
	}

	/// <summary>
	/// OnClickCollider compares these against ChatColliderID.type as ints (0, 1, 2), so their order
	/// must match the values stored on the link colliders.
	/// </summary>
	public enum ChatCollidType
	{
		VisitUser,
		ItemInfo,
		VisitGuild,
	}

	/// <summary>
	/// One history entry. Which fields are filled depends on type: chat entries use UserName, Text
	/// and Grade (own messages leave Grade unset), system entries use UserName, UserUID, EventLoc
	/// and ItemResID, and NoticeChannel uses only EventLoc.
	/// </summary>
	public struct SSavedChat
	{
		public enum EChatType
		{
			None = 0,
			MyChat,
			UserChat,
			MyGuildChat,
			UserGuildChat,
			Megaphone,
			System,
			GuildTower,
			NoticeChannel,
			NoticeMaster,
			WhisperSender,
			WhisperReceive,
		};

		public EChatType type;
		public string Text;

		public string UserName;
		public string UserUID;
		public int EventLoc;
		public string ItemResID;
		public int Grade;
	}

	/// <summary>
	/// Static, so the remembered whisper partner survives re-creation of the popup. Init uses it as
	/// the nickname box's default text.
	/// </summary>
	static string WhisperNick = string.Empty;

	private UIInput NormalInputBox;
	private UIInput WhisperInputNickBox;
	private UIInput WhisperInputBox;

	private UILabel LbChannelButton;
	private UILabel LbNormalButton;

	public UITextListChat ChatList;

	private StringBuilder	Text_Builder = new StringBuilder();

	public UIPanel			PnChatBody;
	
	private Transform		PnNotice;
	private UILabel			LbNoticeBody;

	private UILabel			LbTopInfoTitle;

	public Transform		ChatPanel;

	private UISprite		SpToggle;

	/// <summary>
	/// true selects normal-chat mode and false selects whisper mode. Live normal chat is only
	/// displayed while this is true.
	/// </summary>
	private bool			bChatType = false;

	private string inputText;

	UIInput GuildInput;

	private GameObject NormalInput;
	private GameObject WhisperInput;
}
