/*
 * After a purchase, sends packet 164 and copies the returned gem count, VIP points and VIP level
 * to the account. The new level is looked up with GetVIPExp, and when a row exists its caps for
 * hero and item inventory, battle counts and relic tickets are applied; with no row the caps stay
 * as they were.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_BillingResult : WebProtocol
{
	public WebProtocol_BillingResult() : base()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) return false;

		List<Parameter> paramList = new List<Parameter> ();
		paramList.Add( new Parameter( "packet_type", "164" ) ); // BYC_BUY_RESULT

		StartCoroutine( httpPost( paramList, AckBillingResult ) );

		return true;
	}

    void AckBillingResult( bool bError, string result )
	{
		Ack( bError, result );
		if( ErrorCode != ERROR_OK )
		{
			Succeed( result );
			return;
		}

		Singleton< AccountInfo >.instance.Account.Gem = JsonData_Ack["crystal"].Value;
        Singleton<AccountInfo>.instance.Account.VIPExp = JsonData_Ack["vip_point"].AsInt;
        Singleton<AccountInfo>.instance.Account.VIPLevel = JsonData_Ack["vip_level"].AsInt;

        ResVipExp vipExp = ResouceManager.instance.GetVIPExp(Singleton<AccountInfo>.instance.Account.VIPLevel);
        if (vipExp != null)
        {
	        Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount = vipExp.heroInvenMax;
	        Singleton<AccountInfo>.instance.Account.MaxItemInvenCount = vipExp.itemInvenMax;
        
	        // The table's arenaMax feeds HeroBattleMax, and champsMax feeds ArenaMax.
	        Singleton<AccountInfo>.instance.Account.HeroBattleMax = vipExp.arenaMax;
	        Singleton<AccountInfo>.instance.Account.ArenaMax = vipExp.champsMax;
        
	        Singleton< AccountInfo >.instance.Account.Relic_TicketMax = vipExp.relicMax;
		}

		Succeed( result );
	}
}
