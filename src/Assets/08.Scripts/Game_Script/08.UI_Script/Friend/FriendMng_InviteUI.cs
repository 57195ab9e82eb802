/*
 * Shows the friend-invite screen: the invite count, the reward rows for reaching invite counts,
 * and a list of Facebook friends who can be invited. The screen also offers a Facebook login link.
 * The first OpenUI finds the child widgets and fills the reward rows once. Every OpenUI resizes
 * the list from FacebookHandler's invitable friends and shows the login button only while Facebook
 * is logged out. After login, the game friend list is loaded, and the same button sync and list
 * rebuild run again.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendMng_InviteUI : MonoBehaviour {
	private class SInviteFriendInfo
	{
		public KakaoFriends.Friend		fInfo;
		public bool						bCanInvite;
	}

	bool									bInitUI = false;

	UIGrid									GridInviteFriend;
	UIDraggablePanelEx						DraggablePanel;

	UILabel									LbInviteCount;

	GameObject								FBLoginButton;

	void InitUI()
	{
		GridInviteFriend = transform.FindChild("PN_InviteFriendList/InviteFriendListGrid").GetComponent<UIGrid>();
		DraggablePanel = transform.FindChild("PN_InviteFriendList").GetComponent<UIDraggablePanelEx>();
		LbInviteCount = transform.FindChild("LbInviteCount").GetComponent<UILabel>();

		// Filled once here and updated again by OnCompleteInviteFriend.
		LbInviteCount.text = Singleton<AccountInfo>.instance.Account.InviteFriendStackCount.ToString();

		FBLoginButton = transform.FindChild("PN_InviteFriendListBG/FBLoginButton").gameObject;

		InitRewardInfo();

		bInitUI = true;
	}

	void InitRewardInfo()
	{
		List<ResFriendReward> reward_list = ResouceManager.instance.GetFriendReward(0);

		string format = Localization.Get("FriendInviteCount");

		Transform quest_set = transform.FindChild("PresentSet");
		for (int i = 0; i < reward_list.Count; i++)
		{
			// Reward i fills the child named Present(i+2), so the first reward goes to Present02.
			// The loop stops at the first missing child. Rewards with no message or item entry are
			// skipped and leave their row unchanged.
			Transform tr = quest_set.FindChild(string.Format("Present{0:D2}", i + 2));
			if (tr == null)
			{
				return;
			}

			ResMessage sResMessage = ResouceManager.instance.GetResMessage(8, reward_list[i].MsgType);
			if (sResMessage == null)
			{
				continue;
			}

			ItemRes sRes = ResouceManager.instance.GetResItem(sResMessage.ItemIndex);
			if (sRes == null)
			{
				continue;
			}

			UILabel LbPresent = tr.FindChild("LB_Present").GetComponent<UILabel>();

			UILabel LbTitle = tr.FindChild("LB_Title").GetComponent<UILabel>();
			LbTitle.text = string.Format(format, reward_list[i].Count);

			UISprite Sp_Present = tr.FindChild("SP_Present").GetComponent<UISprite>();
			Sp_Present.spriteName = sRes.ItemIconName;

			// Gold, crystal and key rewards show their amount, such as "+100"; any other item
			// shows its name instead.
			switch (sRes.ItemType)
			{
			case ItemRes.EItemType.Gold:
				LbPresent.text = string.Format("+{0}", sRes.Amount);
				break;

			case ItemRes.EItemType.Crystal:
				LbPresent.text = string.Format("+{0}", sRes.Amount);
				break;

			case ItemRes.EItemType.Key:
				LbPresent.text =  string.Format("+{0}", sRes.Amount);
				break;
				
			default:
				LbPresent.text = sRes.ItemName;
				break;
			}
		}
	}

	public void OpenUI()
	{
		if (!bInitUI)
		{
			InitUI();
		}

		MakeInviteList();

		// The button is changed only when it does not match the login state, so it ends up visible
		// exactly when the player is logged out.
		if (FBLoginButton.activeSelf == FB.IsLoggedIn)
		{
			FBLoginButton.SetActive(!FB.IsLoggedIn);
		}
	}

	void OnDisable()
	{
	}

	public void OnCompleteInviteFriend(string userid)
	{
		LbInviteCount.text = Singleton<AccountInfo>.instance.Account.InviteFriendStackCount.ToString();
	}

	int InviteSortDelegate(SInviteFriendInfo f1, SInviteFriendInfo f2)
	{
		if (!f1.bCanInvite && f2.bCanInvite)
		{
			return 1;
		}
		else if (f1.bCanInvite && !f2.bCanInvite)
		{
			return -1;
		}

		return string.Compare(f1.fInfo.nickname, f2.fInfo.nickname);
	}

	void MakeInviteList()
	{
		// Only the count is passed; each row is then filled by NotifyUpdateInviteFriend with its
		// index.
		DraggablePanel.Init(Singleton<FacebookHandler>.instance.FBInvitableFriends.Count, NotifyUpdateInviteFriend, NotifyCreateInviteFriend);
	}

	void NotifyUpdateInviteFriend(UIListItem item, int index)
	{
		UIInviteFriendInfo	ctlr = item.Target.GetComponent<UIInviteFriendInfo>();
		ctlr.SetData(index);
	}

	void NotifyCreateInviteFriend(UIListItem item)
	{
		UIInviteFriendInfo	ctlr = item.Target.GetComponent<UIInviteFriendInfo>();
		if (ctlr != null)
		{
			ctlr.InitUI(this);
		}
	}

    public void OnClick_FacebookLink()
    {
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AccountLinkPopup"), Callback_FacebookLink, null);
    }

	void Callback_FacebookLink(bool bResult)
	{
		if (bResult)
		{
			if (FB.IsInitialized)
			{
				// FacebookHandler is pointed at this object before starting the login.
				Singleton<FacebookHandler>.instance.Target = gameObject;
				Singleton<FacebookHandler>.instance.CallFBLogin(true);
			}
			else
			{
				// If Facebook is not initialized, scene 0 is loaded in place of a login.
				Application.LoadLevel(0);
			}
		}
	}

	void LoginCallback(bool bResult)
	{
		if (bResult)
		{
			if (FacebookHandler.IsUsable)
			{
				if (FB.IsLoggedIn)
				{
					Singleton<FacebookHandler>.instance.GetAppFriendList();
				}
			}
		}
	}

	void SuccessLoadFacebookFriend()
	{
		// The server request is made only when at least one app friend was loaded. Otherwise
		// RequestGameFriend is called directly with OK.
		if (FacebookHandler.IsUsable && Singleton<FacebookHandler>.instance.FBAppFriends.Count > 0)
		{
			Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_LoadFacebookFriends), RequestGameFriend, RequestGameFriend);
		}
		else
		{
			RequestGameFriend(ERROR_CODE.OK);
		}
	}

	void RequestGameFriend(int iErrorCode)
	{
		// The error code is not checked; the screen is refreshed whenever Facebook is usable and
		// logged in. The protocol's userIds are cleared first.
		if (FacebookHandler.IsUsable && FB.IsLoggedIn)
		{
			WebProtocol_LoadFacebookFriends request = (WebProtocol_LoadFacebookFriends)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadFacebookFriends));
			request.userIds.Clear();

			if (FBLoginButton.activeSelf == FB.IsLoggedIn)
			{
				FBLoginButton.SetActive(!FB.IsLoggedIn);
			}

			MakeInviteList();
		}
	}
}
