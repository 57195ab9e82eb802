/*
 * Fetches a friend's profile and party for a visit with packet type 90. friendSeq must be set and
 * hInfos allocated before Request. The reply fills fVisitInfo, FriendEXP and the guild fields from
 * the first friend_info entry, and places each party hero into hInfos at its own slot index.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendVisit : WebProtocol
{
	public string FriendGuildUID;
	public string FriendGuildName;
	public string FriendGuildMark;
	public float FriendEXP;
	private string FriendSeq;
	public FriendInfo fVisitInfo;
	/// <summary>
	/// Sized by the caller. Reset nulls each slot but keeps the array.
	/// </summary>
	public HeroInfo[] hInfos;
	
	public WebProtocol_FriendVisit() {;}
	
	public string friendSeq
	{
		set { FriendSeq = value; }
	}
	
	protected override void Reset()
	{
		base.Reset();
		for( int i=0; i<hInfos.Length; ++i)
		{
			hInfos[i] = null;
		}
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return  false;
		}
		
		List<Parameter> postData = new List<Parameter>();
		postData.Add( new Parameter("friend_seq", FriendSeq) );
		postData.Add( new Parameter("packet_type", "90") );
		
		StartCoroutine( httpPost(postData, new OnResultDelegate(AckVisitFriendGetInfo)) );
		
		return true;
	}
	
	private void AckVisitFriendGetInfo(bool bError, string result)
	{
		Ack(bError, result);
		
		// On any error the handler returns without calling Succeed.
		if (ErrorCode != 0)
		{
			return;
		}
		
		// 유저 기본 정보
		SimpleJSON.JSONNode obj = JsonData_Ack["friend_info"];
		if (obj.Count > 0)
		{
			SimpleJSON.JSONNode _user = obj[0];
			
			// An existing fVisitInfo is reused and overwritten field by field.
			if (fVisitInfo == null)	fVisitInfo = new FriendInfo();
			fVisitInfo.UID = _user["user_seq"].Value;
			fVisitInfo.NickName = _user["nickname"].Value;
			fVisitInfo.Level = _user["level"].AsInt;
			fVisitInfo.HeroResIdx = _user["hero_index"].AsInt;
			fVisitInfo.ArenaRank = (byte)_user["champions_grade"].AsInt;
			FriendEXP = _user["exp"].AsFloat;
			
			FriendGuildUID = _user["uid"].Value;
			FriendGuildName = _user["guildname"].Value;
			FriendGuildMark = _user["guildmark"].Value;
		}
		
		// 친구 정보
		obj = JsonData_Ack["party_info"];
		for (int i=0; i<obj.Count; ++i)
		{
			// Reading stops after as many entries as hInfos has slots, and heroes whose slot lies
			// past the array are skipped. For example, with 3 slots a hero at slot 4 is ignored.
			if (hInfos.Length <= i)
				break;
			
			SimpleJSON.JSONNode _hero = obj[i];
			
			int slot = _hero["slot"].AsInt;
			if (hInfos.Length <= slot)
				continue;
			
			HeroInfo tmpInfo = new HeroInfo();
			tmpInfo.UID = _hero["hero_seq"].Value;
			tmpInfo.ResID = _hero["hero_index"].AsInt;
			tmpInfo.Level = _hero["level"].AsFloat;
			tmpInfo.Grade = _hero["grade"].AsFloat;
			tmpInfo.Enchant = _hero["enchant"].AsFloat;
			tmpInfo.Transcend= _hero["transcend"].AsFloat;
			
			hInfos[slot] = tmpInfo;
		}

		Succeed(result);
	}
}
