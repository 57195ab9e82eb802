using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_AddBlockUser : WebProtocol {
	public enum EBlockTime {
		Days = 1,
		Weeks,
		Infinite,
	}

	//=========================================================================
	public bool bResetLevel = false;	// 스테이지 초기화 유무
	string BlockTime;

	//=========================================================================
	public WebProtocol_AddBlockUser () 
	{
	}

	public EBlockTime blockTime 
	{
		set 
		{
			BlockTime = ((int)value).ToString();
		}
	}

	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null) {
		if (base.Request (InOnSucceed, InOnFailed) == false) {
			return false;
		}

		List<WebProtocol.Parameter> jsonDataList = new List<WebProtocol.Parameter> ();

		jsonDataList.Add (new WebProtocol.Parameter ("flag", BlockTime));

		jsonDataList.Add (new WebProtocol.Parameter ("packet_type", "101"));

		StartCoroutine (httpPost (jsonDataList, AckAddBlock));

		return true;

	}

	void AckAddBlock (bool bError, string result) 
	{
		Ack (bError, result);
		
		if (ErrorCode != 0) return;

		EncryptedPlayerPrefs.SetString ("HTime", "0");
		EncryptedPlayerPrefs.SetString ("SHCount", "0");
		if(bResetLevel)
			Application.LoadLevel(0);

		Succeed (result);
	}
}
