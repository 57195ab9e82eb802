/*
 * Displays one friend, mentee or applicant row. It fills the row from FriendInfo or MenteeInfo and
 * forwards the row's button clicks to confirmation popups and web protocol requests. InitUI must
 * run first: it fixes the list type and parent object, and every later method branches on that
 * type. The server acknowledgement handlers either hide the row or report back to ParentUI through
 * SendMessage, passing this row's GameObject. All label text is built in the shared StringBuilder,
 * which is emptied before and after each use.
 */
using UnityEngine;
using System;
using System.Text;

public class UIFriendInfo : MonoBehaviour
{
	/// <summary>
	/// Selects which child widgets InitUI looks up, and which branch each click handler takes.
	/// </summary>
	public enum UIType
	{
		None = 0,
		Game = 1,
		Kakao = 2,
		WaitList = 3,
		RecomendList = 4,
		FriendRecomend = 5,
		MenteeList = 6,
		ApplicantList = 7,
	}

	private UIFriendInfo.UIType uiType;
	private FriendInfo fInfo;
	private MenteeInfo menteeInfo;
	/// <summary>
	/// A single builder reused by every text-building method; each method resets Length to 0 so
	/// text from one label never leaks into another.
	/// </summary>
	private StringBuilder sb = new StringBuilder();
	private UISprite SpHeroIcon;
	private UILabel LbName;
	private UILabel LbTimer;
	private UIButton BtHeartSend;
	private UILabel LbHeartSend;
	private UIButton BtFriendBattle;
	private UILabel LbFriendBattle;
	private UISprite SpRankGrade;
	private GameObject BtRemoveFriend;
	private UIButton BtSendHeartChkBox;
	private GameObject ParentUI;
	/// <summary>
	/// Local offset applied to the Buttons group for non-Game friends, which also hide the delete
	/// button.
	/// </summary>
	private Vector3 vKakaoPos = new Vector3(63f, 0f, 0f);
	private Transform Buttons;
	private bool bInit;

	/// <summary>
	/// The bInit guard makes repeat calls do nothing, so the type and parent from the first call
	/// stay in effect. The name and hero icon children are looked up unconditionally. SpRankGrade
	/// and LbTimer are optional, and later code null-checks them. Only Game and Kakao rows get the
	/// Buttons group, the delete button and the check box; a MenteeList row gets only BT_SendHeart,
	/// if that child exists.
	/// </summary>
	public void InitUI(UIFriendInfo.UIType type = UIFriendInfo.UIType.None, GameObject InParentUI = null)
	{
		if (this.bInit)
		{
			return;
		}
		this.uiType = type;
		this.ParentUI = InParentUI;
		this.SpHeroIcon = base.transform.FindChild("SP_SharedHero").GetComponent<UISprite>();
		this.LbName = base.transform.FindChild("LBFriendName").GetComponent<UILabel>();
		Transform transform = base.transform.FindChild("SpRankGrade");
		if (transform != null)
		{
			this.SpRankGrade = transform.GetComponent<UISprite>();
		}
		Transform transform2 = base.transform.FindChild("LBFriendTimer");
		if (transform2 != null)
		{
			this.LbTimer = transform2.GetComponent<UILabel>();
		}
		if (this.uiType == UIFriendInfo.UIType.Game || this.uiType == UIFriendInfo.UIType.Kakao)
		{
			this.Buttons = base.transform.FindChild("Buttons");
			this.BtHeartSend = this.Buttons.FindChild("BT_GiveFriendHeart").GetComponent<UIButton>();
			this.LbHeartSend = this.Buttons.FindChild("LbGiveFriendHeart").GetComponent<UILabel>();
			this.BtFriendBattle = this.Buttons.FindChild("BT_FriendBattle").GetComponent<UIButton>();
			this.LbFriendBattle = this.Buttons.FindChild("BT_FriendBattle/LbFriendBattle").GetComponent<UILabel>();
			this.BtRemoveFriend = base.transform.FindChild("BT_DeleteFriend").gameObject;
			this.BtSendHeartChkBox = base.transform.FindChild("BT_SendHeartChkBox").GetComponent<UIButton>();
		}
		else if (this.uiType == UIFriendInfo.UIType.MenteeList)
		{
			Transform transform3 = base.transform.FindChild("BT_SendHeart");
			if (transform3 != null)
			{
				this.BtHeartSend = transform3.GetComponent<UIButton>();
			}
		}
		this.bInit = true;
	}

	public string GetNickName()
	{
		return this.fInfo.NickName;
	}

	/// <summary>
	/// Sets the timer, icon and name, then positions the buttons according to the friend's type.
	/// </summary>
	public void SetData(FriendInfo InInfo)
	{
		this.fInfo = InInfo;
		this.SetLastLoginNRecvTime(this.fInfo.LastLoginTime, this.fInfo.LastHeartToSendTime);
		this.SetHeroFace(this.fInfo.HeroResIdx);
		if (this.fInfo.Type == FriendInfo.FriendType.Game)
		{
			if (this.Buttons != null)
			{
				this.Buttons.transform.localPosition = Vector3.zero;
			}
			if (this.BtRemoveFriend != null && !this.BtRemoveFriend.activeSelf)
			{
				this.BtRemoveFriend.SetActive(true);
			}
			this.sb.Length = 0;
			this.sb.AppendFormat(Localization.Get("FriendDisplay"), this.fInfo.Level, this.fInfo.NickName);
			this.LbName.text = this.sb.ToString();
			this.sb.Length = 0;
		}
		else
		{
			if (this.Buttons != null)
			{
				this.Buttons.transform.localPosition = this.vKakaoPos;
			}
			if (this.BtRemoveFriend != null && this.BtRemoveFriend.activeSelf)
			{
				this.BtRemoveFriend.SetActive(false);
			}
			this.sb.Length = 0;
			// For non-Game friends, the Facebook friend name (when one is available) is put in
			// front of the usual text, as "name - " followed by the FriendDisplay text.
			if (FacebookHandler.IsUsable)
			{
				string facebookFriendName = FacebookHandler.instance.GetFacebookFriendName(this.fInfo.TypeUserID);
				if (!string.IsNullOrEmpty(facebookFriendName))
				{
					this.sb.Append(facebookFriendName);
					this.sb.Append(" - ");
				}
			}
			this.sb.AppendFormat(Localization.Get("FriendDisplay"), this.fInfo.Level, this.fInfo.NickName);
			this.LbName.text = this.sb.ToString();
			this.sb.Length = 0;
		}
		if (this.SpRankGrade != null)
		{
			// Example: an ArenaRank of 3 formats as "Icon_03_class"; D2 pads the number to two
			// digits.
			this.SpRankGrade.spriteName = string.Format("Icon_{0:D2}_class", this.fInfo.ArenaRank);
		}
	}

	public void SetData(MenteeInfo InInfo)
	{
		this.menteeInfo = InInfo;
		// Passes null for the heart time, so a mentee row shows only the last-login part.
		this.SetLastLoginNRecvTime(this.menteeInfo.LastLoginTime, null);
		if (this.Buttons != null)
		{
			this.Buttons.transform.localPosition = Vector3.zero;
		}
		if (this.BtRemoveFriend != null && !this.BtRemoveFriend.activeSelf)
		{
			this.BtRemoveFriend.SetActive(true);
		}
		this.SetHeroFace(this.menteeInfo.HeroResIdx);
		this.SetUserInfo(this.menteeInfo.Level, this.menteeInfo.NickName);
	}

	/// <summary>
	/// Builds a single label. For Game and Kakao rows that have a heart time, the heart part comes
	/// first, followed by ", ", then the last-login part. Both parts measure the time elapsed since
	/// AccountInfo's serverTime.
	/// </summary>
	private void SetLastLoginNRecvTime(string InLastLoginTime, string InLastHeartRecvTime = null)
	{
		this.sb.Length = 0;
		if (this.uiType == UIFriendInfo.UIType.Game || this.uiType == UIFriendInfo.UIType.Kakao)
		{
			if (InLastHeartRecvTime != null)
			{
				DateTime d;
				if (DateTime.TryParse(InLastHeartRecvTime, out d))
				{
					// A heart time equal to DEFAULT_DATE_TIME uses the separate
					// FriendHeartRecvTimerX text in place of an elapsed time.
					if (d == Utility.Game.DEFAULT_DATE_TIME)
					{
						this.sb.AppendFormat(Localization.Get("FriendHeartRecvTimerX"), new object[0]);
					}
					else
					{
						TimeSpan timeSpan = AccountInfo.instance.serverTime.Subtract(d);
						// Example: an elapsed time of 2 days 5 hours gives Timer1(2, 5); 150 days
						// is capped to Timer1(99, 0); 3 hours 20 minutes gives Timer2(3, 20).
						if (timeSpan.Days >= 1)
						{
							if (timeSpan.Days >= 99)
							{
								this.sb.AppendFormat(Localization.Get("FriendHeartRecvTimer1"), 99, 0);
							}
							else
							{
								this.sb.AppendFormat(Localization.Get("FriendHeartRecvTimer1"), timeSpan.Days, timeSpan.Hours);
							}
						}
						else
						{
							this.sb.AppendFormat(Localization.Get("FriendHeartRecvTimer2"), timeSpan.Hours, timeSpan.Minutes);
						}
					}
				}
				else
				{
					// A heart time that fails to parse shows as Timer2(0, 0).
					this.sb.AppendFormat(Localization.Get("FriendHeartRecvTimer2"), 0, 0);
				}
				this.sb.Append(", ");
			}
		}
		DateTime d2;
		if (DateTime.TryParse(InLastLoginTime, out d2))
		{
			TimeSpan timeSpan = AccountInfo.instance.serverTime.Subtract(d2);
			if (timeSpan.Days >= 1)
			{
				if (timeSpan.Days >= 99)
				{
					this.sb.AppendFormat(Localization.Get("FriendTimer1"), 99, 0);
				}
				else
				{
					this.sb.AppendFormat(Localization.Get("FriendTimer1"), timeSpan.Days, timeSpan.Hours);
				}
			}
			else
			{
				this.sb.AppendFormat(Localization.Get("FriendTimer2"), timeSpan.Hours, timeSpan.Minutes);
			}
		}
		else
		{
			// A login time that fails to parse shows as zero hours and zero minutes.
			this.sb.AppendFormat(Localization.Get("FriendTimer2"), 0, 0);
		}
		if (this.LbTimer != null)
		{
			this.LbTimer.text = this.sb.ToString();
		}
		this.sb.Length = 0;
	}

	private void SetHeroFace(int InHeroResIndex)
	{
		ResCreature res = ResouceManager.instance.GetRes(InHeroResIndex);
		if (res != null)
		{
			this.SpHeroIcon.spriteName = res.IconName;
		}
		else
		{
			// An unknown resource index blanks the sprite instead of leaving the previous row's
			// icon in place.
			this.SpHeroIcon.spriteName = string.Empty;
		}
	}

	private void SetUserInfo(int InLevel, string InNickName)
	{
		this.sb.Length = 0;
		this.sb.AppendFormat(Localization.Get("FriendDisplay"), InLevel, InNickName);
		this.LbName.text = this.sb.ToString();
		this.sb.Length = 0;
	}

	/// <summary>
	/// A MenteeList row only toggles its send button. Every other row also replaces the button
	/// captions with the cooldown text and disables battle and the check box. That path relies on
	/// fields that only the Game/Kakao branch of InitUI assigns.
	/// </summary>
	public void SetHeartCool(bool bExistCool, string CoolTime)
	{
		if (this.uiType == UIFriendInfo.UIType.MenteeList)
		{
			if (bExistCool)
			{
				this.BtHeartSend.isEnabled = false;
			}
			else
			{
				this.BtHeartSend.isEnabled = true;
			}
		}
		else if (bExistCool)
		{
			this.LbHeartSend.text = CoolTime;
			this.LbFriendBattle.text = CoolTime;
			this.sb.Length = 0;
			this.BtHeartSend.isEnabled = false;
			this.BtFriendBattle.isEnabled = false;
			if (this.BtSendHeartChkBox != null)
			{
				this.BtSendHeartChkBox.isEnabled = false;
			}
		}
		else
		{
			this.LbHeartSend.text = Localization.Get("FriendSend");
			this.LbFriendBattle.text = Localization.Get("FriendBattleTitle");
			this.BtHeartSend.isEnabled = true;
			this.BtFriendBattle.isEnabled = true;
			if (this.BtSendHeartChkBox != null)
			{
				this.BtSendHeartChkBox.isEnabled = true;
			}
		}
	}

	public void OnClickSendHeart()
	{
		// A friend record takes priority over a mentee record. If neither has been set, the text
		// stays empty and no popup opens.
		string text = string.Empty;
		if (this.fInfo != null)
		{
			text = string.Format(Localization.Get("DoSendHeart"), this.fInfo.NickName);
		}
		else if (this.menteeInfo != null)
		{
			text = string.Format(Localization.Get("DoSendHeart"), this.menteeInfo.NickName);
		}
		if (!string.IsNullOrEmpty(text))
		{
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, text, new ResultDelegate(this.MessageBoxCallback_SendHeart), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
	}

	private void MessageBoxCallback_SendHeart(bool bResult)
	{
		if (bResult)
		{
			// The same AckSendHeart handler is registered for both outcomes, so it decides from
			// the error code. MenteeList rows send the mentee record, and all other rows send the
			// friend record.
			WebProtocol_FriendSendHeart webProtocol_FriendSendHeart = (WebProtocol_FriendSendHeart)WebClientController.instance.GetProtocol(typeof(WebProtocol_FriendSendHeart));
			if (webProtocol_FriendSendHeart != null)
			{
				if (this.uiType == UIFriendInfo.UIType.MenteeList)
				{
					webProtocol_FriendSendHeart.AddData(this.menteeInfo);
				}
				else
				{
					webProtocol_FriendSendHeart.AddData(this.fInfo);
				}
				webProtocol_FriendSendHeart.Request(new OnAckDelegate(this.AckSendHeart), new OnAckDelegate(this.AckSendHeart));
			}
		}
	}

	private void AckSendHeart(int iErrorCode)
	{
		// Only a zero error code with a known parent triggers a cooldown refresh, and only for the
		// three list types that show a send-heart button.
		if (iErrorCode == 0 && this.ParentUI != null)
		{
			if (this.uiType == UIFriendInfo.UIType.Game || this.uiType == UIFriendInfo.UIType.Kakao || this.uiType == UIFriendInfo.UIType.MenteeList)
			{
				this.ParentUI.SendMessage("NotifyUpdateCoolTime", base.gameObject);
			}
		}
	}

	public void OnClickSendHeartOnOff()
	{
		if (this.uiType == UIFriendInfo.UIType.Game || this.uiType == UIFriendInfo.UIType.Kakao)
		{
			// The parent is asked to toggle the selection only when the friend currently allows
			// receiving a heart.
			if (this.fInfo.IsAllowSendHeart && this.ParentUI != null)
			{
				this.ParentUI.SendMessage("SendHeartOnOff", base.gameObject);
			}
		}
	}

	public void OnClickFriendBattleReady()
	{
		// At 50 keys or more, the user confirms through a BattleFriendKeyMax popup first. Below
		// that, the confirmation callback is invoked directly with true.
		if (AccountInfo.instance.Account.FriendBattleKey >= 50)
		{
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("BattleFriendKeyMax"), new ResultDelegate(this.MessageBoxCallback_FriendBattleReady), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else
		{
			this.MessageBoxCallback_FriendBattleReady(true);
		}
	}

	public void MessageBoxCallback_FriendBattleReady(bool bResult)
	{
		if (bResult)
		{
			PopupMessageBox_FriendBattle.instance.OpenMessageBox(this.fInfo, new ResultDelegate(this.PopupMessageBox_FriendBattleStart));
		}
	}

	private void PopupMessageBox_FriendBattleStart(bool bResult)
	{
		if (bResult && this.uiType == UIFriendInfo.UIType.Kakao)
		{
			// When a battle started from a Kakao row is confirmed, the static iTabFriend is set to
			// 2.
			FriendMngUI.iTabFriend = 2;
		}
	}

	public void OnClickVisitFriend()
	{
		if (this.ParentUI != null)
		{
			// Mentee and applicant rows pass the mentee record to the parent; all other rows pass
			// the friend record.
			if (this.uiType == UIFriendInfo.UIType.MenteeList || this.uiType == UIFriendInfo.UIType.ApplicantList)
			{
				this.ParentUI.SendMessage("OnClickVisitFriend", this.menteeInfo);
			}
			else
			{
				this.ParentUI.SendMessage("OnClickVisitFriend", this.fInfo);
			}
		}
	}

	public void OnClickFriendRec()
	{
		PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("FriendRecMessage"), this.fInfo.NickName), new ResultDelegate(this.CallbackReqFriend), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}

	private void CallbackReqFriend(bool bResult)
	{
		if (bResult)
		{
			WebProtocol_FriendRequest webProtocol_FriendRequest = (WebProtocol_FriendRequest)WebClientController.instance.GetProtocol(typeof(WebProtocol_FriendRequest));
			if (webProtocol_FriendRequest != null)
			{
				webProtocol_FriendRequest.FriendUID = this.fInfo.UID;
				// Sending a request, accepting and denying all finish in AckHideFriend, which
				// hides this row.
				webProtocol_FriendRequest.Request(new OnAckDelegate(this.AckHideFriend), new OnAckDelegate(this.AckHideFriend));
			}
		}
	}

	public void OnClickAcceptFriend()
	{
		if (this.uiType == UIFriendInfo.UIType.ApplicantList)
		{
			// Accepting an applicant is refused with a popup once the mentee list is at
			// MaxMenteeCount. The shared Utility.Game builder is cleared before and after it
			// formats that message.
			if (AccountInfo.instance.mentees.Count >= MenteeInfo.MaxMenteeCount)
			{
				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorMaxMenteeListAccept"), MenteeInfo.MaxMenteeCount);
				PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				Utility.Game.stringBuilder.Length = 0;
			}
			else
			{
				WebProtocol_MenteeAccept webProtocol_MenteeAccept = (WebProtocol_MenteeAccept)WebClientController.instance.GetProtocol(typeof(WebProtocol_MenteeAccept));
				if (webProtocol_MenteeAccept != null)
				{
					webProtocol_MenteeAccept.MenteeUID = this.menteeInfo.UID;
					webProtocol_MenteeAccept.Request(new OnAckDelegate(this.AckHideApplicant), new OnAckDelegate(this.AckHideApplicant));
				}
			}
		}
		else
		{
			WebProtocol_FriendAccept webProtocol_FriendAccept = (WebProtocol_FriendAccept)WebClientController.instance.GetProtocol(typeof(WebProtocol_FriendAccept));
			if (webProtocol_FriendAccept != null)
			{
				webProtocol_FriendAccept.FriendUID = this.fInfo.UID;
				webProtocol_FriendAccept.Request(new OnAckDelegate(this.AckHideFriend), new OnAckDelegate(this.AckHideFriend));
			}
		}
	}

	public void OnClickDenyFriend()
	{
		if (this.uiType == UIFriendInfo.UIType.ApplicantList)
		{
			WebProtocol_MenteeDeny webProtocol_MenteeDeny = (WebProtocol_MenteeDeny)WebClientController.instance.GetProtocol(typeof(WebProtocol_MenteeDeny));
			if (webProtocol_MenteeDeny != null)
			{
				webProtocol_MenteeDeny.MenteeUID = this.menteeInfo.UID;
				webProtocol_MenteeDeny.Request(new OnAckDelegate(this.AckHideApplicant), new OnAckDelegate(this.AckHideApplicant));
			}
		}
		else
		{
			WebProtocol_FriendDeny webProtocol_FriendDeny = (WebProtocol_FriendDeny)WebClientController.instance.GetProtocol(typeof(WebProtocol_FriendDeny));
			if (webProtocol_FriendDeny != null)
			{
				webProtocol_FriendDeny.FriendUID = this.fInfo.UID;
				webProtocol_FriendDeny.Request(new OnAckDelegate(this.AckHideFriend), new OnAckDelegate(this.AckHideFriend));
			}
		}
	}

	private void AckHideFriend(int iErrorCode)
	{
		// Error code -1003 is handled the same as success: the row is hidden. Recommendation rows
		// ask the parent to reposition its list, and other rows report that they were removed.
		if (iErrorCode == 0 || iErrorCode == -1003)
		{
			base.gameObject.SetActive(false);
			if (this.ParentUI != null)
			{
				if (this.uiType == UIFriendInfo.UIType.RecomendList)
				{
					this.ParentUI.SendMessage("RepositionRecList", base.gameObject);
				}
				else
				{
					this.ParentUI.SendMessage("RemovedFriend", base.gameObject);
				}
			}
		}
	}

	private void AckHideApplicant(int iErrorCode)
	{
		// Applicant rows always notify ParentUI here, without the null check the other handlers
		// use.
		if (iErrorCode == 0 || iErrorCode == -1003)
		{
			base.gameObject.SetActive(false);
			this.ParentUI.SendMessage("RemoveApplicant", base.gameObject);
		}
	}

	public void OnClickRemoveFriend()
	{
		if (this.uiType == UIFriendInfo.UIType.MenteeList)
		{
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("MenteeRemoveMsg"), this.menteeInfo.NickName), new ResultDelegate(this.CallbackRemoveMentee), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else if (AccountInfo.instance.Account.FriendDeleteCount > 14)
		{
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendDeleteCountMax"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else
		{
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("FriendRemoveMsg"), this.fInfo.NickName), new ResultDelegate(this.CallbackRemoveFriend), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
	}

	private void CallbackRemoveMentee(bool bResult)
	{
		if (bResult)
		{
			WebProtocol_MenteeRemove webProtocol_MenteeRemove = (WebProtocol_MenteeRemove)WebClientController.instance.GetProtocol(typeof(WebProtocol_MenteeRemove));
			if (webProtocol_MenteeRemove != null)
			{
				webProtocol_MenteeRemove.MenteeUID = this.menteeInfo.UID;
				webProtocol_MenteeRemove.Request(new OnAckDelegate(this.AckRemoveFriend), new OnAckDelegate(this.AckRemoveFriend));
			}
		}
	}

	private void CallbackRemoveFriend(bool bResult)
	{
		if (bResult)
		{
			WebProtocol_FriendRemove webProtocol_FriendRemove = (WebProtocol_FriendRemove)WebClientController.instance.GetProtocol(typeof(WebProtocol_FriendRemove));
			if (webProtocol_FriendRemove != null)
			{
				webProtocol_FriendRemove.FriendUID = this.fInfo.UID;
				webProtocol_FriendRemove.Request(new OnAckDelegate(this.AckRemoveFriend), new OnAckDelegate(this.AckRemoveFriend));
			}
		}
	}

	private void AckRemoveFriend(int iErrorCode)
	{
		// Unlike AckHideFriend, only error code 0 removes the row, and only when a parent is set.
		if (iErrorCode == 0 && this.ParentUI != null)
		{
			base.gameObject.SetActive(false);
			this.ParentUI.SendMessage("RemovedFriend", base.gameObject);
		}
	}

	/// <summary>
	/// The check state is kept only as the check box's sprite name, which IsChkSendHeart later
	/// reads back.
	/// </summary>
	public void SetSendHeartCheckBox(bool InChkState)
	{
		if (InChkState)
		{
			this.BtSendHeartChkBox.normalSprite = "check";
		}
		else
		{
			this.BtSendHeartChkBox.normalSprite = "checkpanel";
		}
	}

	public bool IsChkSendHeart()
	{
		// Returns true only when the friend allows receiving a heart and the check box currently
		// shows the "check" sprite.
		if (this.fInfo.IsAllowSendHeart)
		{
			if (this.BtSendHeartChkBox.normalSprite.CompareTo("check") == 0)
			{
				return true;
			}
			return false;
		}
		return false;
	}
}
