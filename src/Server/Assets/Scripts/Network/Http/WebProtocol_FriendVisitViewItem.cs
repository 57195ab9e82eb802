/*
 * Loads the equipped items of one hero owned by a friend, with packet type 92. heroInfo and
 * friendSeq must be set before Request. The reply fills that hero's equipped item seqs and skill
 * index in place, and builds itemDic from item_info, choosing each item's equip slot from its
 * resource item type. Reset clears itemDic and Reason between uses, and Completed shows a message
 * when Ack marked code 880.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendVisitViewItem : WebProtocol
{
	public enum FailedReason
	{
		None = 0,
		HaveNotHeroInfo,
		Error,
	}
	
	private FailedReason Reason;
	private string FriendSeq;
	private HeroInfo hInfo;

	/// <summary>
	/// Keyed by item_seq and filled by the ack handler.
	/// </summary>
	public Dictionary<string, EquipmentInfo> itemDic = new Dictionary<string, EquipmentInfo>();

	public WebProtocol_FriendVisitViewItem() {}

	public string friendSeq
	{
		set { FriendSeq = value; }
	}
	
	public HeroInfo heroInfo
	{
		get { return hInfo; }
		set	{ hInfo = value; }
	}
	
	protected override void Reset()
	{
		base.Reset();
		
		itemDic.Clear();

		Reason = FailedReason.None;
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		
		switch (Reason)
		{
		case FailedReason.HaveNotHeroInfo:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("ErrorFriendHeroView")));
			break;
		}
	}
	
	/// <summary>
	/// Code 880 sets HaveNotHeroInfo and becomes ErrorCode_HandledException. Any other nonzero code
	/// sets Reason to Error and is passed to Failed unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if ( bError )
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
		case 0:
			break;
		case 880:
			Reason = FailedReason.HaveNotHeroInfo;
			break;
		default:
			Reason = FailedReason.Error;
			break;
		}
		
		if (Reason == FailedReason.Error)
		{
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		return ErrorCode;
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		
		List<Parameter> postData = new List<Parameter>();
		postData.Add( new Parameter("friend_seq", FriendSeq) );
		postData.Add( new Parameter("hero_seq", hInfo.UID) );
		postData.Add( new Parameter("packet_type", "92") );

		StartCoroutine( httpPost(postData, new OnResultDelegate(AckHeroItemInfo)) );
		
		return true;
	}
	
	private void AckHeroItemInfo(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != 0)
		{
			// A nonzero code ends here through Succeed without reading any data.
			Succeed(result);
			return;
		}
		
		// 아이템 장착 정보
		SimpleJSON.JSONNode obj = JsonData_Ack["hero_info"];
		if (obj.Count > 0)
		{
			SimpleJSON.JSONNode _item = obj[0];
			// Writes into the HeroInfo given through heroInfo, so the caller's object receives the
			// equipped seqs.
			hInfo.WeaponID = _item["weapon_seq"].Value;
			hInfo.ArmorID = _item["armor_seq"].Value;
			hInfo.AccessoryID = _item["accessory_seq"].Value;
			hInfo.TreeSkillIndex = _item["skill_index"].AsFloat;
		}
		
		// 아이템 정보
		obj = JsonData_Ack["item_info"];
		for (int i=0; i<obj.Count; ++i)
		{
			SimpleJSON.JSONNode _item = obj[i];
			EquipmentInfo tmpInfo = new EquipmentInfo();
			tmpInfo.UID = _item["item_seq"].Value;
			// int.Parse and float.Parse throw FormatException on text that is not a number, unlike
			// the AsInt and AsFloat readers used elsewhere.
			tmpInfo.ResID = int.Parse(_item["item_index"].Value);
			tmpInfo.Grade = float.Parse(_item["grade"].Value);
			tmpInfo.Enchant = float.Parse(_item["enchant"].Value);
			tmpInfo.Enchant_Point = float.Parse(_item["enchant_point"].Value);
			
			ItemRes res = ResouceManager.instance.GetResItem(tmpInfo.ResID);
			// Items of any other type leave EquipSlot unset.
			switch (res.ItemType)
			{
			case ItemRes.EItemType.Weapon:
				// EquipSlot holds the enum's integer value as text.
				tmpInfo.EquipSlot = ((int)EquipmentInfo.EEquipSlot.Weapon).ToString();
				break;
			case ItemRes.EItemType.Armor:
				tmpInfo.EquipSlot = ((int)EquipmentInfo.EEquipSlot.Armor).ToString();
				break;
			case ItemRes.EItemType.Acces:
				tmpInfo.EquipSlot = ((int)EquipmentInfo.EEquipSlot.Acces).ToString();
				break;
			}
			
			tmpInfo.Stat1_Type = _item["stat1_type"].Value;
            tmpInfo.Stat1_Value = float.Parse(_item["stat1_value"].Value);
			tmpInfo.Stat2_Type = _item["stat2_type"].Value;
			tmpInfo.Stat2_Value = float.Parse(_item["stat2_value"].Value);
			
			// Dictionary.Add throws if the reply repeats an item_seq.
			itemDic.Add(tmpInfo.UID, tmpInfo);
		}
		
		Succeed(result);
	}
}
