/*
 * Breaks down the equipment listed in ItemSeqList on the server with packet 139. On an OK reply it
 * stores the new hammer count on the account and records the gain in nAcquireCount. It then
 * deletes each listed item from the local inventory and queues any returned quest completions on
 * the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

// 아이템을 분해한다.
public class WebProtocol_BreakdownItem : WebProtocol
{
	public List<string> ItemSeqList = new List<string>();
	public int nAcquireCount = 0;
	
	public WebProtocol_BreakdownItem() : base()
	{
	}
	
	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) return false;

		List<Parameter> paramList = new List<Parameter> ();
		string itemSeqFieldName;
		for( int i = 0; i < ItemSeqList.Count; i++ )
		{
			// Field names are numbered from 1, so three items send item_seq1, item_seq2 and
			// item_seq3.
			itemSeqFieldName = string.Format( "item_seq{0}", i+1 );
			paramList.Add( new Parameter( itemSeqFieldName, ItemSeqList[i] ) );
		}
		paramList.Add( new Parameter( "packet_type", "139" ) );
		
		StartCoroutine( httpPost( paramList, AckBreakdown_Item ) );
		
		return true;
	}
	
	void AckBreakdown_Item( bool bError, string result )
	{
		Ack ( bError, result );
		// On a non-OK code nothing changes locally and Succeed is not called.
		if( ErrorCode != ERROR_OK )
			return;
		
		// Hammer is stored as a string, and the old value is parsed before the overwrite so the
		// gain can be computed: "40" before and "55" from the server gives nAcquireCount 15.
		int hammer = int.Parse( Singleton< AccountInfo >.instance.Account.Hammer );
		Singleton< AccountInfo >.instance.Account.Hammer = JsonData_Ack["hammer"].Value;
		nAcquireCount = int.Parse( Singleton< AccountInfo >.instance.Account.Hammer ) - hammer;
		
		// Local items are deleted only after the server has confirmed the breakdown.
		for( int i = 0 ; i < ItemSeqList.Count ; ++i )
		{
			Singleton< AccountInfo >.instance.DeleteEquipment( ItemSeqList[i] );
		}
		
		// Each returned quest completion is queued on the quest-complete popup.
		for( int questIndex = 0; questIndex < JsonData_Ack["user_quest"].Count; ++questIndex )
		{
			JSONNode questNode = JsonData_Ack["user_quest"][questIndex];
			
			PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			
			questInfo.QuestIdx = questNode["quest_index"].AsInt;
			questInfo.Qualification = questNode["qualification"].AsInt;
			
			Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.AddQuest( questInfo );
		}
		
		Succeed(result);
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
}
