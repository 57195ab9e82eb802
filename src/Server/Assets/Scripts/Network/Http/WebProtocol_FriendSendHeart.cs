/*
 * Sends hearts to friends or to a mentee over HTTP with packet type 62. Callers fill the UID list
 * through AddData and then call Request. A mentee is posted alone. Other friend types are posted
 * in blocks of up to 30 by RecursiveRequest, and each block's reply starts the next one through
 * the shared iStart and iEnd. After each successful reply, the sent friends' local last-heart time
 * is set to server time and completed quests are queued, and the quest popup opens once no block
 * remains. Ack maps two server codes to FailedReason, and Completed acts on that reason and then
 * clears both lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendSendHeart : WebProtocol
{
	/// <summary>
	/// Set by Ack from server codes 1080 and 1146, and read by Completed to choose the local
	/// cleanup and message.
	/// </summary>
	public enum FailedReason
	{
		None = 0,
		HaveNotFriend,			// 친구 목록에 존재하지 않는다.
		NoSendSomeFriends,		// 몇몇 친구에게 하트를 보낼 수 없다(하트 보내기 쿨타임.. )
	}
	public enum ReqFriendType
	{
		Game = 0,
		KakaoOrBand,
		Guild,
		Mentee,
	}
	
	/// <summary>
	/// Overwritten by every AddData call, so a whole request goes out under the type of the last
	/// entry added.
	/// </summary>
	public ReqFriendType ReqFriType;
	public FailedReason Reason;
	private List<string> FriendUIDList = new List<string>();
	/// <summary>
	/// Filled only for KakaoOrBand friends. Its ids are posted only when its count equals
	/// FriendUIDList's, so the two lists pair up by index.
	/// </summary>
	private List<string> TypeUserIDList = new List<string>();

	/// <summary>
	/// Together with iEnd, marks the half-open range [iStart, iEnd) of FriendUIDList in the block
	/// now in flight. The ack handler and Completed read this range.
	/// </summary>
	private int iStart;
	private int iEnd;
	private const int RequestBlockSize = 30;
	
	public WebProtocol_FriendSendHeart()		{	;	}
	
	protected override void Reset()
	{
		base.Reset();
	}
	
	public void AddData(FriendInfo InInfo)
	{
		FriendUIDList.Add(InInfo.UID);
		// The cast assumes FriendInfo.Type uses the same numbering as ReqFriendType.
		ReqFriType = (ReqFriendType)InInfo.Type;
		if (ReqFriType == ReqFriendType.KakaoOrBand)
		{
			TypeUserIDList.Add(InInfo.TypeUserID);
		}
	}

	public void AddData(MenteeInfo InInfo)
	{
		FriendUIDList.Add(InInfo.UID);
		ReqFriType = ReqFriendType.Mentee;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		// 하트 보내기
		if (ReqFriType == ReqFriendType.Mentee)
		{
			List<Parameter> postData = new List<Parameter>();
			// Only the first UID is posted on the mentee path.
			postData.Add( new Parameter("friend_seq", FriendUIDList[0]) );
			postData.Add( new Parameter("packet_type", "62") );
			postData.Add( new Parameter("friend_type", ((int)ReqFriType).ToString()) );

			StartCoroutine( httpPost(postData, new OnResultDelegate(AckSendHeartFriend)) );
		}
		else
		{
			// Both are zeroed because RecursiveRequest copies iEnd into iStart first, so the first
			// block starts at index 0.
			iStart = iEnd = 0;
			// Returns false without posting when no UID was added.
			return RecursiveRequest();
		}

		return true;
	}
	
	private bool RecursiveRequest()
	{
		// Moves to the next block: the previous end becomes the new start.
		iStart = iEnd;

		if (iStart >= FriendUIDList.Count)
		{
			// No entries are left, and callers read false as the end of the chain.
			return false;
		}
		else
		{
			// Caps the block at RequestBlockSize. With 65 UIDs the blocks are [0,30), [30,60) and
			// [60,65).
			iEnd = Mathf.Min(FriendUIDList.Count, iStart + RequestBlockSize);
			List<Parameter> postData = new List<Parameter>();
			postData.Add( new Parameter("packet_type", "62") );
			postData.Add( new Parameter("friend_type", ((int)ReqFriType).ToString()) );
			
			int i = 0;
			
			for(int j=iStart; j<iEnd; ++j)
			{
				Utility.Game.stringBuilder.Length = 0;
				// Keys are numbered from 1 within each block, so friend_seq1 always holds
				// FriendUIDList[iStart].
				Utility.Game.stringBuilder.AppendFormat("friend_seq{0}", ++i);
				
				postData.Add(new Parameter(Utility.Game.stringBuilder.ToString(), FriendUIDList[j]));
			}
			
			// The counts match only when every added entry was a KakaoOrBand friend, since no
			// other AddData path fills TypeUserIDList.
			if (TypeUserIDList.Count == FriendUIDList.Count)
			{
				i = 0;
				
				for(int j = iStart; j < iEnd; ++j)
				{
					Utility.Game.stringBuilder.Length = 0;
					Utility.Game.stringBuilder.AppendFormat("friend_auth_seq{0}", ++i);
					
					postData.Add(new Parameter(Utility.Game.stringBuilder.ToString(), TypeUserIDList[j]));
				}
			}
			
			// Leaves the shared builder empty for its next user.
			Utility.Game.stringBuilder.Length = 0;
			StartCoroutine( httpPost(postData, new OnResultDelegate(AckSendHeartFriends)) );
		}
		
		return true;
	}

	/// <summary>
	/// Handles one block's reply. On a nonzero ErrorCode it ends through Succeed without posting
	/// more blocks. Otherwise it stamps the block, queues quest results and posts the next block,
	/// and it opens the popup and calls Succeed only when no block remains.
	/// </summary>
	private void AckSendHeartFriends(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		// 마지막 친구 하트 시간 갱신
		UpdateFriendsLastHeartTime(iStart, iEnd);

		// 퀘스트 완료 메세지박스
		SimpleJSON.JSONNode obj = JsonData_Ack["user_quest"];
		// Quests from every block build up in the popup, which opens once after the last block.
		for (int i = 0; i < obj.Count; ++i)
		{
			SimpleJSON.JSONNode _quest = obj[i];
			PopupMessageBox_QuestComplete.QuestInfo newquestinfo = new PopupMessageBox_QuestComplete.QuestInfo { QuestIdx = _quest["quest_index"].AsInt, Qualification = _quest["qualification"].AsInt };
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(newquestinfo);
		}
		
		if (!RecursiveRequest())
		{
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
			
			Succeed(result);
		}
	}
	
	/// <summary>
	/// Handles the single mentee reply, which covers only index 0.
	/// </summary>
	private void AckSendHeartFriend(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		// 마지막 친구 하트 시간 갱신
		UpdateFriendsLastHeartTime(0, 1);
		
		// 퀘스트 완료 메세지박스
		SimpleJSON.JSONNode obj = JsonData_Ack["user_quest"];
		for (int i = 0; i < obj.Count; ++i)
		{
			SimpleJSON.JSONNode _quest = obj[i];
			PopupMessageBox_QuestComplete.QuestInfo newquestinfo = new PopupMessageBox_QuestComplete.QuestInfo { QuestIdx = _quest["quest_index"].AsInt, Qualification = _quest["qualification"].AsInt };
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(newquestinfo);
		}
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
		
		Succeed(result);
	}
	
	/// <summary>
	/// A transport error gives ErrorCode_CannotConnect. A code of 0 clears Reason. Codes 1080 and
	/// 1146 set Reason and become ErrorCode_HandledException. Any other code goes to Failed
	/// unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if ( bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 1080:
			Reason = FailedReason.HaveNotFriend;
			break;
		case 1146:
			Reason = FailedReason.NoSendSomeFriends;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		// The rewrite keeps callers' ErrorCode != 0 checks stopping normal processing, while
		// Reason carries the detail.
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;
	}
	
	protected override void Completed(bool bError, string result)
	{
		switch (Reason)
		{
		case FailedReason.HaveNotFriend:
			if (ReqFriType == ReqFriendType.Mentee)
			{
				// For a mentee, the sent UID itself is dropped from the local friends.
				Singleton<AccountInfo>.instance.RemoveFriend(FriendUIDList[0]);
			}
			else
			{
				SimpleJSON.JSONNode fail_list = JsonData_Ack["fail_list"];
				for (int i = 0; i < fail_list.Count; ++i)
				{
					SimpleJSON.JSONNode _friend = fail_list[i];
					Singleton<AccountInfo>.instance.RemoveFriend((string)_friend["user_seq"]);
				}
			}
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendCall"));
			break;
		case FailedReason.NoSendSomeFriends:
			if (ReqFriType == ReqFriendType.Mentee)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorSendHeart"));
			}
			else
			{
				SimpleJSON.JSONNode fail_list = JsonData_Ack["fail_list"];
				for (int i = 0; i < fail_list.Count; ++i)
				{
					SimpleJSON.JSONNode _friend = fail_list[i];
					// A failed friend is searched for only inside the current block. Each match is
					// removed and iEnd shrinks, so the stamping below skips it.
					for (int j = iStart; j < iEnd; ++j)
					{
						if (string.Compare(FriendUIDList[j], (string)_friend["user_seq"]) == 0)
						{
							FriendUIDList.RemoveAt(j);
							iEnd--;
							break;
						}
					}
				}
				UpdateFriendsLastHeartTime(iStart, iEnd);

				// The plural message is shown when more than one friend failed.
				if (fail_list.Count > 1)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FriendsErrorSendHeart"));
				}
				else
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorSendHeart"));
				}
			}
			break;
		}

		base.Completed(bError, result);
		// Both lists are cleared on each completion, so the next request starts from fresh AddData
		// calls.
		FriendUIDList.Clear();
		TypeUserIDList.Clear();
	}
	
	/// <summary>
	/// Writes the server time as yyyy-MM-dd HH:mm:ss to the local record of each UID in [InStart,
	/// InEnd). UIDs with no local record are skipped.
	/// </summary>
	private void UpdateFriendsLastHeartTime(int InStart, int InEnd)
	{
		// 마지막 친구 하트 시간 갱신
		if (ReqFriType == ReqFriendType.Mentee)
		{
			MenteeInfo finfo = null;
			for (int j = InStart; j < InEnd; ++j)
			{
				finfo = Singleton<AccountInfo>.instance.FindMentee(MenteeInfo.MenteeType.Mentee, FriendUIDList[j]);
				if (finfo != null)
				{
					finfo.LastHeartGiveTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
				}
			}
		}
		else
		{
			FriendInfo finfo = null;
			for (int j = InStart; j < InEnd; ++j)
			{
				finfo = Singleton<AccountInfo>.instance.FindFriend(FriendUIDList[j]);
				if (finfo != null)
				{
					finfo.LastHeartGiveTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
				}
			}
		}
	}
}
