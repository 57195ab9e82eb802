/*
 * Fetches a friend's hero inventory with packet type 91 and hands it to the friend hero view
 * popup. Each inven_info entry becomes a HeroInfo that is added to the popup, and the popup is
 * then opened with the friend's seq.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendVisitInventory : WebProtocol
{
	private string FriendSeq;
	
	public WebProtocol_FriendVisitInventory() {;}
	
	public string friendSeq
	{
		set { FriendSeq = value; }
	}
	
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
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return  false;
		}
		
		List<Parameter> postData = new List<Parameter>();
		postData.Add( new Parameter("friend_seq", FriendSeq) );
		postData.Add( new Parameter("packet_type", "91") );
		
		StartCoroutine( httpPost(postData, new OnResultDelegate(AckVisitHeroInfo)) );
		
		return true;
	}
	
	private void AckVisitHeroInfo(bool bError, string result)
	{
		Ack(bError, result);

		// On any error the popup is neither filled nor opened, and Succeed is not called.
		if (ErrorCode != 0)
		{
			return;
		}
		
		SimpleJSON.JSONNode obj = JsonData_Ack["inven_info"];
		for (int i = 0; i < obj.Count; ++i)
		{
			SimpleJSON.JSONNode _hero = obj[i];
			HeroInfo tmpInfo = new HeroInfo();
			tmpInfo.UID = _hero["hero_seq"].Value;
			tmpInfo.ResID = _hero["hero_index"].AsInt;
            tmpInfo.Type = _hero["type"].Value;
			tmpInfo.Level = _hero["level"].AsFloat;
			tmpInfo.Grade = _hero["grade"].AsFloat;
			tmpInfo.Enchant = _hero["enchant"].AsFloat;
			tmpInfo.Transcend= _hero["transcend"].AsFloat;
			// Equipment ids and make time are not read from this reply and are set empty.
			tmpInfo.WeaponID = string.Empty;
			tmpInfo.ArmorID = string.Empty;
			tmpInfo.AccessoryID = string.Empty;
			tmpInfo.MakeTime = string.Empty;

			Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.AddHeroInfo(tmpInfo);
		}
		
		// Opened only after every hero has been added.
		Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.OpenWindow(FriendSeq);
		Succeed(result);
	}
}
