/*
 * Sells one hero by uid with packet type 17 and applies the reply to the account. On a zero
 * ErrorCode, Ack_Req replaces the gold value with the server's total. It then deletes the hero and
 * the weapon, armor and accessory seqs that the reply names as removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_HeroSell : WebProtocol
{
	private string HeroUID;

	public WebProtocol_HeroSell()
	{
	}

	public string heroUID
	{
		get
		{
			return HeroUID;
		}
		set
		{
			HeroUID = value;
		}
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null  )
	{
		if( !base.Request( InOnSucceed, InOnFailed  ) ) 
			return false;

		List< Parameter > parameters = new List< Parameter >();
		parameters.Add(new Parameter("hero_seq", HeroUID));
		parameters.Add(new Parameter("packet_type", "17"));

		StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_Req)));
		
		return true;
	}
	
	private void Ack_Req(bool bError, string result)
	{
		base.Ack(bError, result);
		
		if( ErrorCode != 0 ) 
			return;

		// Gold is overwritten with the server total rather than adjusted by a sale price.
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;

		Singleton<AccountInfo>.instance.DeleteHero (JsonData_Ack["remove_hero_seq"].Value);

		// The three equipment seqs come from the reply, so whatever the server reports as removed
		// along with the hero is dropped locally.
		Singleton<AccountInfo>.instance.DeleteEquipment (JsonData_Ack["remove_weapon_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment (JsonData_Ack["remove_armor_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment (JsonData_Ack["remove_accessory_seq"].Value);

		Succeed(result);
	}
}
