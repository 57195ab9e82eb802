/*
 * Loads the account's global buffs with packet type 75 into AccountInfo.gBuffArray by slot. It
 * then reports three buff cooldown states as custom parameters 5 to 7 on AdFrescaHandler, and
 * refreshes the current event buff from server time.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_GlobalBuffGet: WebProtocol
{
	public WebProtocol_GlobalBuffGet()
	{
		;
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
		postData.Add( new Parameter("packet_type", "75") );
		
		StartCoroutine( httpPost(postData, new OnResultDelegate(AckGlobalBuffList)) );

		return true;
	}
	
	private void AckGlobalBuffList(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != 0)
		{
			// On any error the buffs are left as they were and Succeed is not called.
			return;
		}
		
		// 버프 목록
		SimpleJSON.JSONNode obj = JsonData_Ack["load_userbuff"];
		for (int i = 0; i < obj.Count; ++i)
		{
			SimpleJSON.JSONNode _friend = obj[i];
	
			int iSlot = _friend["slot"].AsInt;
			// Slots past the array are skipped. With a length of 3, slot 3 is ignored.
			if (Singleton<AccountInfo>.instance.gBuffArray.Length > iSlot)
			{
				Singleton<AccountInfo>.instance.gBuffArray[iSlot].BuffIndex = _friend["buff_index"].Value;
				Singleton<AccountInfo>.instance.gBuffArray[iSlot].consumeType = _friend["consumetype"].AsInt;
				Singleton<AccountInfo>.instance.gBuffArray[iSlot].count = _friend["count"].AsInt;
				Singleton<AccountInfo>.instance.gBuffArray[iSlot].expire = _friend["expire"].Value;
				Singleton<AccountInfo>.instance.gBuffArray[iSlot].slot = iSlot;
			}
		}
		
		// Each parameter is 1 when CheckGlobalBuffCool returns true for that slot, and 0
		// otherwise. They are set after the array is filled, so the checks see the new data.
		Singleton<AdFrescaHandler>.instance.SetCustomParameter(5, (Singleton<AccountInfo>.instance.CheckGlobalBuffCool((short)GBuffInfo.slotNum.Exp)?1 : 0));
		Singleton<AdFrescaHandler>.instance.SetCustomParameter(6, (Singleton<AccountInfo>.instance.CheckGlobalBuffCool((short)GBuffInfo.slotNum.Gold)?1 : 0));
		Singleton<AdFrescaHandler>.instance.SetCustomParameter(7, (Singleton<AccountInfo>.instance.CheckGlobalBuffCool((short)GBuffInfo.slotNum.SummonHero)?1 : 0));
		
		// 이벤트 버프
		Singleton<AccountInfo>.instance.eventBuff = ResouceManager.instance.GetCurrentEventData(Singleton<AccountInfo>.instance.serverTime);

		Succeed(result);
	}
}
