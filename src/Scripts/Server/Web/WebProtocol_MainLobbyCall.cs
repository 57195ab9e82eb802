/*
 * Sends packet type 114 and, on a successful ack, records message_new_value and
 * updated_megaphone_count. A nonzero megaphone count is written into the account's gBuffArray
 * entry 3, and a confirmation popup is shown before Succeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_MainLobbyCall : WebProtocol {
	public int MsgNewValue = 0;
	/// <summary>
	/// Read-only view of the last acked megaphone count. Reset does not clear it, so it keeps its
	/// value until the next successful ack.
	/// </summary>
	public int VIPMegaphoneCount { get { return updateMegaphoneCount; }}
	private int updateMegaphoneCount = 0;
	
    protected override void Reset()
    {
        base.Reset();
        MsgNewValue = 0;
    }
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
		if (base.Request(InOnSucceed, InOnFailed) == true)
        {
			List<Parameter> ListParams = new List<Parameter>();
			
			ListParams.Add(new Parameter("packet_type", "114"));			
			
			StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckMainLobbyCall)));

			return true;
		}
		
		return false;
	}
	
	private void AckMainLobbyCall(bool bError, string result)
    {
		Ack(bError, result);

        if (ErrorCode != 0)
        {
            return;
        }

		MsgNewValue = JsonData_Ack["message_new_value"].AsInt;
		updateMegaphoneCount = JsonData_Ack["updated_megaphone_count"].AsInt;

		// Zero means no update: the buff entry is left alone and no popup appears.
		if(updateMegaphoneCount != 0)
		{
			Singleton<AccountInfo>.instance.gBuffArray[3].count = updateMegaphoneCount;
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoticeVIPMegaPhone"), null, null);
		}
		
		Succeed(result);
	}
}
