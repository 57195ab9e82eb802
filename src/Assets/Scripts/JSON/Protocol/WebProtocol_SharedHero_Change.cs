/*
 * Sets which hero is shared by posting the hero id, set through heroUID, with a HERO_CHANGE_SHARE
 * packet. On a zero error code, Ack_Req copies share_hero_seq from the reply into the account's
 * SharedHeroUID and calls Succeed. On any other code it returns without calling Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_SharedHero_Change : WebProtocol
{
    string HeroUID;
    public WebProtocol_SharedHero_Change()
    {

    }
    public string heroUID { set { HeroUID = value; } }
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
            return false;

        List<Parameter> parameterList = new List<Parameter>();
        parameterList.Add(new Parameter("hero_seq", HeroUID));
        parameterList.Add(new Parameter("packet_type", ((int)eWeb_PACKET.HERO_CHANGE_SHARE).ToString()));

        StartCoroutine(httpPost(parameterList, Ack_Req));
        return true;
    }

    void Ack_Req(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
        {
            return;
        }
        // Takes the id from the server's reply rather than from HeroUID, so the account holds the
        // value the server accepted.
        Singleton<AccountInfo>.instance.Account.SharedHeroUID = JsonData_Ack["share_hero_seq"].Value;
        Succeed(result);
    }
}
