/*
 * Fetches the users waiting to join the current guild. Request posts the guild id.
 * Ack_WaitApplyUsers rebuilds waitUsers from the "guild_menu_manager" array, taking id, nickname
 * and level from each entry, and then calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_GuildWaitApplys : WebProtocol
{
	public struct SWaitApplyUser
	{
		public string UserUID;
		public string UserName;
		public int UserLevel;
	}

	List<SWaitApplyUser>		WaitUsers = new List<SWaitApplyUser>();
	public List<SWaitApplyUser> waitUsers { get { return WaitUsers; } }



	protected override void Reset()
	{
		base.Reset();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request(InOnSucceed, InOnFailed) == false)
			return false;

		List<WebProtocol.Parameter>	Param = new List<WebProtocol.Parameter>();

		Param.Add(new WebProtocol.Parameter("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
		Param.Add(new WebProtocol.Parameter("packet_type", "37"));

		StartCoroutine(httpPost(Param, Ack_WaitApplyUsers));
		
		return true;
	}

	void Ack_WaitApplyUsers(bool bError, string result)
	{
		Ack(bError, result);

		// A non-OK code returns without calling Succeed, and waitUsers keeps the last successful
		// list because it is cleared only after this check.
		if (ErrorCode != ERROR_OK)
			return;

		WaitUsers.Clear();

		JSONNode	waitUsers = JsonData_Ack["guild_menu_manager"];
		for (int i=0; i<waitUsers.Count; i++)
		{
			JSONNode user = waitUsers[i];
			SWaitApplyUser waitUser;

			waitUser = new SWaitApplyUser();
			waitUser.UserUID = user["user_seq"].Value;
			waitUser.UserLevel = user["level"].AsInt;
			waitUser.UserName = user["nickname"].Value;

			WaitUsers.Add(waitUser);
		}

		Succeed(result);
	}
}
