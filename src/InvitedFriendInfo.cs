using UnityEngine;

// 초대한 친구 한 명 (Account.DidInviteFriends)
public class InvitedFriendInfo
{
	public string	UserID			= string.Empty;
	public string	InvitedTime		= string.Empty;
}
