/*
 * Sends the player's nickname with packet type 130 and calls the success callback after the base
 * Ack runs, whatever the resulting ErrorCode is.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class WebProtocol_HeroBattleGetPoint : WebProtocol {
    protected override void Reset() {
        base.Reset();
    }

    // Request EndBattle
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null) {
        if(!base.Request(InOnSucceed, InOnFailed))
            return false;

        // 패킷 보낼 값을 리스트에 더한다.
        List<Parameter> send_data_list = new List<Parameter>();

        send_data_list.Add(new Parameter("nickname", Singleton<AccountInfo>.instance.Account.NickName));
        
        send_data_list.Add(new Parameter("packet_type", "130"));

        // Http Post
        StartCoroutine(httpPost(send_data_list, this.Ack_GuildOut));

        return true;
    }

    /// <summary>
    /// The callback relies on the base Ack and reads no fields from the response.
    /// </summary>
    void Ack_GuildOut(bool bError, string result) {
        base.Ack(bError, result);

        // Both branches end in Succeed, so the result of the ErrorCode check makes no difference.
        if(ErrorCode != 0) {
            Succeed(result);
            return;
        }

        Succeed(result);
    }
}
