/*
 * Drives a guild popup with two modes: creating a guild, and managing an existing one. Init binds
 * child widgets by path, builds the mark picker and a pool of applicant rows, and parks the popup,
 * hidden, under a UI camera. OpenWindow picks the mode and shows the matching panels; in manage
 * mode it also loads applicants through a web request whose reply fills the pooled rows. The
 * create, save and guild-message actions check local limits first and then send a web protocol
 * request, and each reply handler acts only when its error code is 0. Saving compares the current
 * values against a snapshot taken on open and refreshed after a successful save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class PopupUI_MakeGuild : Singleton_PrefabUI<PopupUI_MakeGuild>
{
	/// <summary>
	/// Selects which panels OpenWindow shows: MakeGuild is the creation form and GuildManage is the
	/// management view.
	/// </summary>
	public enum EUIType
	{
		MakeGuild,
		GuildManage
	}

	private FriendVisitUI VisitUI;

	private UIInput Input_GuildNotice;

	private GameObject InputGuildName;

	private UIInput IpGuildName;

	private UILabel LbInputGuildName;

	private UILabel LbInputGuildNotice;

	private UILabel LbInputSendMessage;

	private UIInput IpNoticeIMessage;

	private GameObject GuildApplyMng;

	private UIGrid GuildWaitGrid;

	/// <summary>
	/// Number of pooled rows in WaitList now in use. Rows below this index are shown and filled;
	/// the rest are hidden spares.
	/// </summary>
	private int ActiveWaitItemCount;

	private GameObject GuildMarkList;

	private UITable GuildMarkTable;

	private UISprite SelectedGuildMark;

	/// <summary>
	/// Mark sprite name at the last baseline, which is set when manage mode opens with guild data
	/// or after a successful save. OnClickSaveGuildInfo compares against it to detect a change.
	/// </summary>
	private string strOldGuildMark;

	private string strOldGuildDesc;

	private GameObject GuildSendMsg;

	private UIButton BtGuildSendMsg;

	private UIButton BT_MakeGuild;

	private PopupUI_MakeGuild.EUIType GuildUIType;

	private UISliderOption SoAutoJoinFlag;

	private UIButton BtGuildAutoJoin;

	private UIButton BtGuildMarkFind;

	private WebProtocol_GuildCreate createProtocol;

	/// <summary>
	/// Pool of applicant rows parented under GuildWaitGrid. It only grows, and rows are hidden
	/// rather than destroyed.
	/// </summary>
	private List<GuildApplyWaitItem> WaitList = new List<GuildApplyWaitItem>();

	/// <summary>
	/// Bound by method name in Init. OpenWindow attaches it to the make button in creation mode.
	/// </summary>
	private EventDelegate MakeEvent = new EventDelegate();

	private EventDelegate SaveEvent = new EventDelegate();

	private WebProtocol_GuildWaitApplys waitListProtocol;

	public override void OnEnable()
	{
	}

	public override void OnDisable()
	{
	}

	public override void Init()
	{
		// Widgets are looked up by hierarchy path, so every path here must match the prefab's
		// child layout.
		Transform transform = base.transform.FindChild("Anchor_Center/PN_MakeGuild/GuildMngBaseLeft");
		this.Input_GuildNotice = transform.FindChild("Input_GuildNotice").GetComponent<UIInput>();
		this.InputGuildName = transform.FindChild("Input_GuildName").gameObject;
		this.IpGuildName = this.InputGuildName.GetComponent<UIInput>();
		this.LbInputGuildName = this.InputGuildName.transform.FindChild("LB_InputGuildName").GetComponent<UILabel>();
		this.LbInputGuildNotice = transform.FindChild("Input_GuildDesc/LB_InputGuildDesc").GetComponent<UILabel>();
		this.IpNoticeIMessage = transform.FindChild("Input_GuildDesc").GetComponent<UIInput>();
		this.GuildApplyMng = base.transform.FindChild("Anchor_Center/PN_MakeGuild/GuildApplyMng").gameObject;
		this.GuildWaitGrid = this.GuildApplyMng.transform.FindChild("PN_GuildWait/GuildWaitGrid").GetComponent<UIGrid>();
		this.BtGuildAutoJoin = this.GuildApplyMng.transform.FindChild("BT_AutoJoin").GetComponent<UIButton>();
		// The applicant, mark and message panels start hidden, and OpenWindow decides which of
		// them to show.
		this.GuildApplyMng.SetActive(false);
		this.GuildMarkList = base.transform.FindChild("Anchor_Center/PN_MakeGuild/GuildMarkList").gameObject;
		this.GuildMarkTable = this.GuildMarkList.transform.FindChild("PN_RightSide/MarkTable").GetComponent<UITable>();
		this.GuildMarkList.SetActive(false);
		this.GuildSendMsg = base.transform.FindChild("Anchor_Center/PN_MakeGuild/GuildSendMsg").gameObject;
		this.LbInputSendMessage = this.GuildSendMsg.transform.FindChild("Input_GuildSend/LB_InputGuildSend").GetComponent<UILabel>();
		this.BtGuildSendMsg = this.GuildSendMsg.transform.FindChild("BT_SendGuild").GetComponent<UIButton>();
		this.GuildSendMsg.SetActive(false);
		this.SelectedGuildMark = transform.FindChild("SP_GuildMark").GetComponent<UISprite>();
		this.SoAutoJoinFlag = this.GuildApplyMng.transform.FindChild("SO_AutoJoinFlag").GetComponent<UISliderOption>();
		this.BtGuildAutoJoin = this.GuildApplyMng.transform.FindChild("BT_AutoJoin").GetComponent<UIButton>();
		this.BT_MakeGuild = transform.FindChild("BT_MakeGuild").GetComponent<UIButton>();
		this.BtGuildMarkFind = transform.FindChild("BT_FindMark").GetComponent<UIButton>();
		this.InitGuildMark();
		// Seven rows are created up front. SetAllyWaitItemInfo adds more in batches of five when
		// the pool runs out.
		this.PrecacheAllyWaitList(7);
		this.MakeEvent.Set(this, "OnClickGuildCreate");
		this.SaveEvent.Set(this, "OnClickSaveGuildInfo");
		UIAnchor componentInChildren = base.gameObject.GetComponentInChildren<UIAnchor>();
		GameObject gameObject = null;
		// Prefers the camera tagged UIMsgCamera and falls back to the one tagged UICamera.
		gameObject = GameObject.FindGameObjectWithTag("UIMsgCamera");
		if (gameObject == null)
		{
			gameObject = GameObject.FindGameObjectWithTag("UICamera");
		}
		if (gameObject != null)
		{
			// Reparenting and then resetting the local transform places the popup at the camera's
			// origin with unit scale. SetLayer moves every child onto the camera's layer so that
			// camera draws it, and the anchor is pointed at the same camera.
			base.gameObject.transform.parent = gameObject.transform;
			NGUITools.SetLayer(base.gameObject, gameObject.layer);
			base.gameObject.transform.localPosition = Vector3.zero;
			base.gameObject.transform.localRotation = Quaternion.identity;
			base.gameObject.transform.localScale = Vector3.one;
			componentInChildren.uiCamera = gameObject.GetComponent<Camera>();
		}
		// The visit panel is looked up as a child of that same camera. If it is absent, VisitUI
		// stays null and OpenVisitUser does nothing.
		Transform transform2 = gameObject.transform.FindChild("FriendVisitUI");
		if (transform2 != null)
		{
			this.VisitUI = transform2.GetComponent<FriendVisitUI>();
		}
		// Stays hidden until OpenWindow is called.
		base.gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
	}

	private void InitGuildMark()
	{
		// Creates 50 mark items. Because of the two-digit format on i + 1, the sprite names run
		// from Icon_guildmark_01 (i = 0) to Icon_guildmark_50 (i = 49).
		for (int i = 0; i < 50; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/GuildMarkItem"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform transform = gameObject.transform;
			transform.parent = this.GuildMarkTable.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			GuildMarkItem component = gameObject.GetComponent<GuildMarkItem>();
			component.SetData(base.gameObject, string.Format("Icon_guildmark_{0:D2}", i + 1));
		}
	}

	private void InitApplyWaitList()
	{
		// The same handler is passed for both callbacks, so the handler tests the error code
		// itself.
		this.waitListProtocol = (WebProtocol_GuildWaitApplys)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildWaitApplys));
		if (this.waitListProtocol != null)
		{
			this.waitListProtocol.Request(new OnAckDelegate(this.AckSuccessWaitApplyList), new OnAckDelegate(this.AckSuccessWaitApplyList));
		}
	}

	private void AckSuccessWaitApplyList(int iErrorCode)
	{
		// On a nonzero code, the rows on screen are left as they were.
		if (iErrorCode != 0)
		{
			return;
		}
		if (this.waitListProtocol != null)
		{
			// Hides every row and resets the counter before refilling, so a shorter list leaves no
			// old rows visible.
			this.ClearAllyWaitInfo();
			for (int i = 0; i < this.waitListProtocol.waitUsers.Count; i++)
			{
				this.SetAllyWaitItemInfo(this.waitListProtocol.waitUsers[i].UserUID, this.waitListProtocol.waitUsers[i].UserName, this.waitListProtocol.waitUsers[i].UserLevel);
			}
			// Asks the NGUI grid to lay out the active rows again on its next update.
			this.GuildWaitGrid.repositionNow = true;
			// The protocol's list is emptied once its entries are copied into rows.
			this.waitListProtocol.waitUsers.Clear();
		}
	}

	private void PrecacheAllyWaitList(int Count)
	{
		for (int i = 0; i < Count; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/GuildApplyWaitItem"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform transform = gameObject.transform;
			transform.parent = this.GuildWaitGrid.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			GuildApplyWaitItem component = gameObject.GetComponent<GuildApplyWaitItem>();
			// Each row receives this popup's GameObject and starts hidden.
			component.InitUI(base.gameObject);
			this.WaitList.Add(component);
			gameObject.SetActive(false);
		}
	}

	private void SetAllyWaitItemInfo(string InUserUID, string InUserName, int InUserLevel)
	{
		// Grows the pool when the next index would fall past the end. For example, with 7 rows,
		// filling the eighth applicant (counter 7 > 6) adds 5 rows for a total of 12, and then
		// uses index 7. Rows are filled one at a time, so one batch covers the next index.
		if (this.ActiveWaitItemCount > this.WaitList.Count - 1)
		{
			this.PrecacheAllyWaitList(5);
		}
		this.WaitList[this.ActiveWaitItemCount].gameObject.SetActive(true);
		this.WaitList[this.ActiveWaitItemCount].SetData(InUserUID, InUserName, InUserLevel);
		this.ActiveWaitItemCount++;
	}

	private void ClearAllyWaitInfo()
	{
		this.ActiveWaitItemCount = 0;
		for (int i = 0; i < this.WaitList.Count; i++)
		{
			this.WaitList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides a single row and re-lays the grid. ActiveWaitItemCount is not changed, so that slot is
	/// reused only after the next ClearAllyWaitInfo.
	/// </summary>
	public void RemoveWaitItem(GameObject go)
	{
		go.SetActive(false);
		this.GuildWaitGrid.repositionNow = true;
	}

	public void OpenWindow(PopupUI_MakeGuild.EUIType InGuildUIType, GuildInfo gInfo = null, ResultDelegate InResultDelegate = null)
	{
		// The base OpenWindow runs first with the result delegate. The mode is then stored for
		// SaveGuildInfo and OnSelectGuildMark to read.
		base.OpenWindow(InResultDelegate);
		this.GuildUIType = InGuildUIType;
		if (this.GuildUIType == PopupUI_MakeGuild.EUIType.MakeGuild)
		{
			this.GuildApplyMng.SetActive(false);
			this.GuildSendMsg.SetActive(false);
			this.GuildMarkList.SetActive(false);
			// Creation mode shows the name field and the mark picker, and clears both text inputs
			// and their labels.
			this.InputGuildName.SetActive(true);
			this.GuildMarkList.SetActive(true);
			this.IpNoticeIMessage.enabled = true;
			this.IpNoticeIMessage.value = string.Empty;
			this.IpGuildName.enabled = true;
			this.IpGuildName.value = string.Empty;
			this.LbInputGuildName.text = string.Empty;
			this.LbInputGuildNotice.text = string.Empty;
			this.Input_GuildNotice.gameObject.SetActive(false);
			this.BT_MakeGuild.gameObject.SetActive(true);
			this.BT_MakeGuild.GetComponentInChildren<UILabel>().text = Localization.Get("MakeButton");
			// Clearing before adding keeps repeated opens from stacking MakeEvent on the button.
			this.BT_MakeGuild.onClick.Clear();
			this.BT_MakeGuild.onClick.Add(this.MakeEvent);
			this.BtGuildMarkFind.isEnabled = true;
		}
		else
		{
			// Without guild data, the inputs, the mark and the baseline snapshot keep whatever
			// they held from an earlier open.
			if (gInfo != null)
			{
				this.Input_GuildNotice.gameObject.SetActive(true);
				this.SelectedGuildMark.spriteName = gInfo.MarkIcon;
				this.LbInputGuildNotice.text = gInfo.Notice;
				this.Input_GuildNotice.value = gInfo.BoardNotice;
				// Snapshot used for change detection in OnClickSaveGuildInfo.
				this.strOldGuildMark = this.SelectedGuildMark.spriteName;
				this.strOldGuildDesc = this.LbInputGuildNotice.text;
				this.SoAutoJoinFlag.CheckState = gInfo.AutoJoinFlag;
			}
			this.GuildApplyMng.SetActive(true);
			this.GuildSendMsg.SetActive(true);
			this.GuildMarkList.SetActive(false);
			this.InputGuildName.SetActive(false);
			this.BT_MakeGuild.gameObject.SetActive(false);
			// Only the guild master can edit the description, toggle auto-join, change the mark or
			// send guild messages; other grades see the same panels read-only.
			if (Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Master)
			{
				this.IpNoticeIMessage.enabled = true;
				this.SoAutoJoinFlag.enabled = true;
				this.BtGuildAutoJoin.isEnabled = true;
				this.BtGuildMarkFind.isEnabled = true;
				this.BtGuildSendMsg.isEnabled = true;
			}
			else
			{
				this.IpNoticeIMessage.enabled = false;
				this.SoAutoJoinFlag.enabled = false;
				this.BtGuildAutoJoin.isEnabled = false;
				this.BtGuildMarkFind.isEnabled = false;
				this.BtGuildSendMsg.isEnabled = false;
			}
			// Applicant rows are requested again on every manage-mode open.
			this.InitApplyWaitList();
		}
	}

	public void SaveGuildInfo()
	{
		// Entry point for saving. It does nothing outside manage mode or for grades other than
		// master.
		if (this.GuildUIType == PopupUI_MakeGuild.EUIType.GuildManage && Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Master)
		{
			this.OnClickSaveGuildInfo();
		}
	}

	public void OnOpenGuildMark()
	{
		// The mark list and the applicant panel are not shown together, so opening the list hides
		// the applicant panel.
		if (!this.GuildMarkList.activeSelf)
		{
			this.GuildMarkList.SetActive(true);
		}
		if (this.GuildApplyMng.activeSelf)
		{
			this.GuildApplyMng.SetActive(false);
		}
	}

	public void OnSelectGuildMark(GameObject Selected)
	{
		// Copies the clicked item's sprite name to the preview and closes the list. In manage
		// mode, it also restores the applicant panel that OnOpenGuildMark hid.
		this.SelectedGuildMark.spriteName = Selected.GetComponent<UISprite>().spriteName;
		this.GuildMarkList.SetActive(false);
		if (this.GuildUIType == PopupUI_MakeGuild.EUIType.GuildManage && !this.GuildApplyMng.activeSelf)
		{
			this.GuildApplyMng.SetActive(true);
		}
	}

	public void OnClickSaveGuildInfo()
	{
		// A request is sent only when something differs: the mark or description compared with the
		// snapshot, or the auto-join flag or board notice compared with the account's current
		// guild data.
		if (this.strOldGuildMark != this.SelectedGuildMark.spriteName || this.strOldGuildDesc != this.LbInputGuildNotice.text || Singleton<AccountInfo>.instance.Guild == null || this.SoAutoJoinFlag.CheckState != Singleton<AccountInfo>.instance.Guild.AutoJoinFlag || Singleton<AccountInfo>.instance.Guild.BoardNotice != this.Input_GuildNotice.value)
		{
			// The description limit is 75 characters. For example, a 76-character description
			// shows MessageLengOver formatted with 75 and sends nothing.
			if (this.LbInputGuildNotice.text.Length <= 75)
			{
				WebProtocol_GuildInfoModify webProtocol_GuildInfoModify = (WebProtocol_GuildInfoModify)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildInfoModify));
				if (webProtocol_GuildInfoModify != null)
				{
					// The name comes from the account's guild. Only the mark, description,
					// auto-join flag and board notice come from the form.
					webProtocol_GuildInfoModify.guildName = Singleton<AccountInfo>.instance.Guild.Name;
					webProtocol_GuildInfoModify.guildMark = this.SelectedGuildMark.spriteName;
					webProtocol_GuildInfoModify.guildNotice = this.LbInputGuildNotice.text;
					webProtocol_GuildInfoModify.GuildAutoJoinFlag = this.SoAutoJoinFlag.CheckState;
					webProtocol_GuildInfoModify.guildNoticeBoard = this.Input_GuildNotice.value;
					webProtocol_GuildInfoModify.Request(new OnAckDelegate(this.AckGuildInfoModify), new OnAckDelegate(this.AckGuildInfoModify));
				}
			}
			else
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("MessageLengOver"), 75), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			}
		}
	}

	private void AckGuildInfoModify(int iErrorCode)
	{
		// Only the mark and description baselines are refreshed here. Auto-join and the board
		// notice are compared against the account's guild data instead.
		if (iErrorCode == 0)
		{
			this.strOldGuildMark = this.SelectedGuildMark.spriteName;
			this.strOldGuildDesc = this.LbInputGuildNotice.text;
		}
	}

	public void OnClickGuildCreate()
	{
		// Checks run in order, and the first failure shows its message and stops. The order is: at
		// least 50000 gold, level 10 or more, a name of at least 4 characters, no current guild, a
		// description of at most 75 characters, then two name filters. Gold and level are stored
		// as strings and parsed here. An account that already has a guild gets no message and no
		// request.
		if (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) < 50000)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGold"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) < 10)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughLevel"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else if (this.LbInputGuildName.text.Length < 4)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else if (!Singleton<AccountInfo>.instance.Account.HasGuild())
		{
			if (this.LbInputGuildNotice.text.Length > 75)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageLengOverGuild"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			}
			else if (!Utility.Game.FilterCharacter_EnKrNumber(this.LbInputGuildName.text))
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("InvaildString"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			}
			else if (!Utility.Game.CheckFilterNickWord(this.LbInputGuildName.text))
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FilterString"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			}
			else
			{
				WebProtocol_GuildCreate webProtocol_GuildCreate = (WebProtocol_GuildCreate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildCreate));
				if (webProtocol_GuildCreate != null)
				{
					// The name is read from the input's label, not from IpGuildName.value.
					webProtocol_GuildCreate.guildName = this.LbInputGuildName.text;
					webProtocol_GuildCreate.guildMark = this.SelectedGuildMark.spriteName;
					webProtocol_GuildCreate.guildNotice = this.LbInputGuildNotice.text;
					webProtocol_GuildCreate.Request(new OnAckDelegate(this.AckSuccessGuildCreate), new OnAckDelegate(this.AckSuccessGuildCreate));
				}
			}
		}
	}

	private void AckSuccessGuildCreate(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			// On success, this popup closes and the guild info popup opens for the account's
			// guild.
			this.CloseWindow(true);
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow(Singleton<AccountInfo>.instance.Guild, null, null);
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();
		}
	}

	public void SendGuildMessage()
	{
		// Asks for confirmation first. The checks and the send happen in CallbackSendMessage.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("GuildSendMsgWarning"), new ResultDelegate(this.CallbackSendMessage), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}

	private void CallbackSendMessage(bool bResult)
	{
		if (bResult)
		{
			// After a confirm, the sender must be master, have at least 5000 gold and keep the
			// message to 30 characters. The first failed check shows its message.
			if (Singleton<AccountInfo>.instance.Account.Guild_MyGrade != GuildUserInfo.EGrade.Master)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildGrade"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			}
			else if (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) < 5000)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGold"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			}
			else if (this.LbInputSendMessage.text.Length > 30)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("MessageLengOver"), 30), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			}
			else
			{
				WebProtocol_GuildMessageSend webProtocol_GuildMessageSend = (WebProtocol_GuildMessageSend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildMessageSend));
				if (webProtocol_GuildMessageSend != null)
				{
					webProtocol_GuildMessageSend.Message = this.LbInputSendMessage.text;
					webProtocol_GuildMessageSend.Request(new OnAckDelegate(this.AckSendGuildMessage), new OnAckDelegate(this.AckSendGuildMessage));
				}
			}
		}
	}

	private void AckSendGuildMessage(int iErrorCode)
	{
		if (iErrorCode != 0)
		{
			return;
		}
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildSendMsgComplete"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}

	public void OpenVisitUser(string UID, string userName)
	{
		// Entries whose name equals the account's own nickname are ignored, so the player's own
		// entry opens no visit.
		if (string.Compare(userName, Singleton<AccountInfo>.instance.Account.NickName) == 0)
		{
			return;
		}
		if (this.VisitUI != null)
		{
			this.VisitUI.ActiveFriendVisitUI(UID, userName, null);
		}
	}

	public void OnClickAutoJoin()
	{
		// Only flips the local toggle. The new state reaches the server when the guild info is
		// saved.
		this.SoAutoJoinFlag.CheckState = !this.SoAutoJoinFlag.CheckState;
	}
}
