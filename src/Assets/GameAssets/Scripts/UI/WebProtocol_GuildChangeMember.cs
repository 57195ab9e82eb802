/*
 * Sends a request about one chosen guild member, passed as "select_user_seq". When the server
 * answers that the target is not a guild member, it drops that id from the local guild list. Ack
 * records a FailedReason next to ErrorCode. Completed runs the base completion and then reads that
 * reason to clean up userList and show a message.
 */
using UnityEngine;
using System.Collections.Generic;
// 길드원을 맘대로 교체한다~
public class WebProtocol_GuildChangeMember : WebProtocol
{
    /// <summary>
    /// Carries the outcome of Ack over to Completed.
    /// </summary>
    private enum FailedReason
    {
        None,
        HaveNotMemeber,//UMR11 : 길드원 아님
    }
    /// <summary>
    /// Set only by Ack, on ERROR_OK or code 1051; the connection-error path and unlisted codes
    /// leave the previous value in place.
    /// </summary>
    FailedReason		Reason = FailedReason.None;
    string TargetUserUID;
    public string targetUserUID
    {
        get { return TargetUserUID; }
        set { TargetUserUID = value; }
    }

    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
        switch (ErrorCode)
        {
            case ERROR_OK:
                Reason = FailedReason.None;
                break;
            case 1051:   //UMR11:	길드원 아님
                Reason = FailedReason.HaveNotMemeber;
                break;
            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

        if (ErrorCode != ERROR_OK)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        switch (Reason)
        {
            case FailedReason.None:
                break;
            case FailedReason.HaveNotMemeber:
                {
                    // Checking the key first means a target already missing from userList just
                    // gets the popup.
                    if (Singleton<AccountInfo>.instance.Guild.userList.ContainsKey(TargetUserUID))
                        Singleton<AccountInfo>.instance.Guild.userList.Remove(TargetUserUID);
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotGuildMember"));
                }
                break;
            default:
                break;
        }
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (base.Request(InOnSucceed, InOnFailed) == false)
            return false;

        List<WebProtocol.Parameter>	Param = new List<WebProtocol.Parameter>();
        Param.Add(new WebProtocol.Parameter("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
        Param.Add(new WebProtocol.Parameter("select_user_seq", TargetUserUID));
        Param.Add(new WebProtocol.Parameter("packet_type", "32"));
        StartCoroutine(httpPost(Param, Ack_ChangeMember));

        return true;
    }

    void Ack_ChangeMember(bool bError, string result)
    {
        // Succeed runs after Ack for every outcome; the userList cleanup is driven by Reason in
        // Completed.
        Ack(bError, result);
        Succeed(result);
    }

}
