/*
 * Enters the infinite tower with packet type 79 and builds a map from tower floor to the user seqs
 * shown on that floor. The overridden Ack turns code 1118 into KeyFailed, which Completed reports
 * as a message box. On success, AckInfiniteTowerEnter stores the account's current floor. It then
 * merges the kakao_stage, friend_stage and guild_stage lists into fInfos, in that order. Reset
 * clears fInfos for reuse.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Webprotocol_InfiniteTowerStart : WebProtocol
{
	private Webprotocol_InfiniteTowerStart.FailedReason Reason;
	
	/// <summary>
	/// Keys are zero-based floors (the server stage minus 1), and each value lists user seqs in the
	/// order they were added.
	/// </summary>
	public Dictionary<int, List<string>> fInfos = new Dictionary<int, List<string>>();
	
	/// <summary>
	/// A delay of 0 makes the waiting indicator show at once for this request.
	/// </summary>
	public Webprotocol_InfiniteTowerStart()
	{
		// 비통신 인디케이터 기본딜레이 타임 정하기.
		
		fWaitingIndicatorDelayTime = 0.0f;		// 무조건 표시.
	}
	
	protected override void Reset()
	{
		base.Reset();
		
		// Clearing here keeps floors from an earlier entry out of the new map.
		fInfos.Clear();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		
		switch (Reason)
		{
		case Webprotocol_InfiniteTowerStart.FailedReason.KeyFailed:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorKeyFailed"), null);
			break;
		}
	}

	// 순차적으로 진행 (android error)
	protected override int Ack(bool bError, string result)
	{
		// 통신에러
		if (bError) {
			ErrorCode = ErrorCode_CannotConnect;


			Failed(result);
			return ErrorCode_CannotConnect;
		}			
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		switch (ErrorCode)
		{
		case 0:
			Reason = Webprotocol_InfiniteTowerStart.FailedReason.None;
			break;
			
			// 입장시 조건 NOT ENOUGH
		case 1118:
			Reason = Webprotocol_InfiniteTowerStart.FailedReason.KeyFailed;
			break;
			
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		if( ErrorCode != 0 )
			ErrorCode = ErrorCode_HandledException;
			
		return ErrorCode;
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null  )
	{
		if( !base.Request( InOnSucceed, InOnFailed  ) ) 
			return false;
		
		List<Parameter> parameters = new List<Parameter>();
		
		parameters.Add(new Parameter("packet_type", "79"));
		
		StartCoroutine(httpPost(parameters, new OnResultDelegate(AckInfiniteTowerEnter)));
		
		return true;
	}
	
	private void AckInfiniteTowerEnter(bool bError, string result)
	{
		Ack(bError, result);
		
		// Any non-zero code skips building fInfos but still calls Succeed with the raw reply.
		if( ErrorCode != 0 ) 
		{
			Succeed(result);
			return; 
		}
		
		Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor = JsonData_Ack["user_stage"].AsInt;
		
		JSONNode structKakaoInfo = JsonData_Ack["kakao_stage"];
		// The kakao list is added without a duplicate check; for example, stage 5 goes under key
		// 4.
		for (int i = 0; i < structKakaoInfo.Count; ++i)
		{
			JSONNode subKakanInfo = structKakaoInfo[i];
			
			int floor = subKakanInfo["infinite_tower_stage"].AsInt - 1;
			string userSeq = subKakanInfo["user_seq"].Value;
			if (fInfos.ContainsKey(floor))
			{
				fInfos[floor].Add(userSeq);
			}
			else
			{
				fInfos.Add(floor, new List<string>());
				fInfos[floor].Add(userSeq);
			}
		}

		JSONNode structFriendInfo = JsonData_Ack["friend_stage"];
		for (int i = 0; i < structFriendInfo.Count; ++i)
		{
			JSONNode subFriendInfo = structFriendInfo[i];
			
			int floor = subFriendInfo["infinite_tower_stage"].AsInt - 1;
			string userSeq = subFriendInfo["user_seq"].Value;
			
			// A friend seq already on that floor, such as one from the kakao list, is not added
			// twice.
			if (fInfos.ContainsKey(floor))
			{
				bool isSame = false;
				for (int j = 0; j < fInfos[floor].Count; ++j)
				{
					if (fInfos[floor][j] == userSeq)
					{
						isSame = true;
						break;
					}
				}
				
				if (isSame == false)
				{
					fInfos[floor].Add(userSeq);
				}
			}
			else
			{
				fInfos.Add(floor, new List<string>());
				fInfos[floor].Add(userSeq);
			}
		}

		JSONNode structGuildInfo = JsonData_Ack["guild_stage"];
		for (int i = 0; i < structGuildInfo.Count; ++i)
		{
			JSONNode subGuildInfo = structGuildInfo[i];

			// The player's own entry in the guild list is skipped, so the map holds only other
			// users.
			if( Singleton<AccountInfo>.instance.Account.UID == subGuildInfo["user_seq"].Value )
				continue;
			
			int floor = subGuildInfo["infinite_tower_stage"].AsInt - 1;
			string userSeq = subGuildInfo["user_seq"].Value;
			
			// Guild seqs are de-duplicated per floor against everything added so far.
			if (fInfos.ContainsKey(floor))
			{
				bool isSame = false;
				for (int j = 0; j < fInfos[floor].Count; ++j)
				{
					if (fInfos[floor][j] == userSeq)
					{
						isSame = true;
						break;
					}
				}
				
				if (isSame == false)
				{
					fInfos[floor].Add(userSeq);
				}
			}
			else
			{
				fInfos.Add(floor, new List<string>());
				fInfos[floor].Add(userSeq);
			}
		}
		
		Succeed(result);
	}
	
	private enum FailedReason
	{
		None = 0,
		
		KeyFailed,
	}
};
