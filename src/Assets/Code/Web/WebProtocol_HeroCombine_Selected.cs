/*
 * Requests packet type 46 with a chosen hero resource index. On success it builds a new HeroInfo
 * from the reply, adds it to the account's heroes and hero book, and records its UID for
 * gainedHeroUID. It then may open the quest popup, a PopupMessageBox_FBRequest window, or a system
 * chat message, depending on the new hero's grade.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[PosLogProtocol]
public class WebProtocol_HeroCombine_Selected : WebProtocol
{
	private string HeroResID;
	public string heroResID
	{
		get {return HeroResID;}		
		set {HeroResID = value;}
	}

	private string GainedHeroUID;
	public string gainedHeroUID
	{
		get {return GainedHeroUID;}
	}

	public WebProtocol_HeroCombine_Selected()
	{
	}

	protected override void Reset()
	{
		base.Reset ();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed (bError, result);
	}

	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( false == base.Request( InOnSucceed, InOnFailed ) )
			return false;

		List<WebProtocol.Parameter> Params = new List<WebProtocol.Parameter>();
		Params.Add(new WebProtocol.Parameter("hero_index", HeroResID));
		Params.Add(new WebProtocol.Parameter("packet_type", "46"));
		StartCoroutine( httpPost(Params,Ack_ReqHeroCombine_Selected) );
		
		return true;
	}

	void Ack_ReqHeroCombine_Selected(bool bError, string result)
	{
		// A non-OK code returns before any hero is created and without calling Succeed.
		base.Ack(bError, result);

		if(ErrorCode != ERROR_OK)
		{
			return;
		}
		
		HeroInfo NewHero = new HeroInfo();
		NewHero.UID				= JsonData_Ack["reward_hero_seq"].Value;
		// These fields use int.Parse and float.Parse on the raw strings, so a missing or
		// non-numeric value throws instead of becoming zero the way AsInt and AsFloat do
		// elsewhere.
		NewHero.ResID			= int.Parse( JsonData_Ack["reward_hero_index"].Value );
		NewHero.Type			= JsonData_Ack["reward_hero_type"].Value;
		// A type string of exactly "2" gives Transcend 1; any other type gives 0.
		if(string.Compare (NewHero.Type, "2") == 0 )
		{
			NewHero.Transcend	= 1.0f;
		}
		else
		{
			NewHero.Transcend	= 0.0f;
		}
		NewHero.Level			= float.Parse( JsonData_Ack["reward_hero_level"].Value );
		NewHero.Grade			= float.Parse( JsonData_Ack["reward_hero_grade"].Value );
		NewHero.Enchant			= float.Parse( JsonData_Ack["reward_hero_enchant"].Value );
		NewHero.MakeTime		= JsonData_Ack["reward_hero_make_time"].Value;
		NewHero.bIsNew			= true;
		
		Singleton<AccountInfo>.instance.AddHero(NewHero);

		Singleton<AccountInfo>.instance.AddHeroBookItem( NewHero.ResID, false);
		
		GainedHeroUID = NewHero.UID;
		
		// The quest popup opens only if quests are already queued; this handler queues none
		// itself.
		if(Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.GetQeustListNum() > 0)
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);

		// The grade thresholds are strict. Grade 5 opens only the request window, grade 6 also
		// sends the system chat message, and grade 4 does neither.
		if(NewHero.Grade > 4.0f)
		{
			Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow( PopupMessageBox_FBRequest.EFBRequestType.HeroEvolve, new int[]{ NewHero.ResID } );

			//에픽,전설등급 성공시 시스템채팅 출력
			if(NewHero.Grade > 5.0f)
			{
				Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg( UITextListChat.EMsgSystem.PlusItem, NewHero.ResID.ToString() );
			}
		}

		Succeed( result );
	}
}
