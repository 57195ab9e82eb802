/*
 * One row in a friend invite list. Awake caches the widgets, and SetData reads the invitable
 * friend at the given index and shows the name and photo URL. The invite button later acts on that
 * same index.
 */
using UnityEngine;

public class UIInviteFriendInfo : MonoBehaviour {
	int index;

	UIDownloadTexture Profile_Photo;
	UILabel LbName;
	UILabel LbButtonText;
	UIButton InviteButton;

	FriendMng_InviteUI InviteUI;
	
	void Awake()
	{
		Profile_Photo = transform.FindChild("SP_FriendPhoto").GetComponent<UIDownloadTexture>();
		LbName = transform.FindChild("LBFriendName").GetComponent<UILabel>();
		InviteButton = transform.FindChild("BT_InviteFriend").GetComponent<UIButton>();
		LbButtonText = InviteButton.transform.FindChild("Label").GetComponent<UILabel>();
	}

	public void InitUI(FriendMng_InviteUI InInviteUI)
	{
		InviteUI = InInviteUI;
	}
	
	public void SetData(int InIndex)
	{
		index = InIndex;

		FBFriend friend = Singleton<FacebookHandler>.instance.FBInvitableFriends[index];

		Profile_Photo.enabled = true;
		LbName.text = friend.nickname;
		// The texture is cleared first so that a reused row does not keep the previous friend's
		// photo.
		Profile_Photo.mainTexture = null;
		Profile_Photo.url = friend.profileImageUrl;
	}
		
	public void OnClickInviteFriend()
	{
		// At 30 or more invites, a message box is shown and no invite is sent.
		if (Singleton<AccountInfo>.instance.Account.InviteFriendCount >= 30)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("KakaoInviteOverCount"));
		}
		else
		{
			Singleton<FacebookHandler>.instance.CallFriendMessage(index);
		}
	}
}
