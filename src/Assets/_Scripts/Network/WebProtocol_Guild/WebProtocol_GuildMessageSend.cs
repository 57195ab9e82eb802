/*
 * Posts a guild chat message. On a zero error code the account's gold is replaced with the value
 * in the reply before Succeed runs; on any other code it returns without Succeed. Callers set
 * Message before Request.
 */
using System.Collections.Generic;


public class WebProtocol_GuildMessageSend : WebProtocol
{		public string			Message;
	
	
		public WebProtocol_GuildMessageSend() : base() {}
			
		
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
				if (base.Request(InOnSucceed, InOnFailed) == false)
						return false;
				
				List<Parameter> kParameters = new List<Parameter>();
				kParameters.Add(new Parameter("packet_type", "105"));
				kParameters.Add(new Parameter("message", Message));
				
				StartCoroutine(httpPost( kParameters, AckSendMessage));
				return true; 
		}
		
		private void AckSendMessage(bool bError, string result)
		{
			Ack(bError, result);
			if (ErrorCode != 0) {
				return;
			}

			AccountInfo.instance.Account.Gold = JsonData_Ack["gold"].Value;

			Succeed(result);
			
		}

}
