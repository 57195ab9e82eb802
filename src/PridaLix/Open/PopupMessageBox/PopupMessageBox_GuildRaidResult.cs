/*
 * Result popup for a guild raid that reads its values from the TowerDefenceEnd protocol object,
 * which must already hold the server's reply when OpenMessageBox is called. The crystal amount is
 * shown as it is. A positive amount selects the boss-killed message, while zero or less selects
 * the other message.
 */
using UnityEngine;
//-------------------------------------------------------------------------------
public class PopupMessageBox_GuildRaidResult : Singleton_PrefabUI<PopupMessageBox_GuildRaidResult>
{
	#region ____________ MB Event ____________
	public override void Init()
	{
	}
	public void OpenMessageBox(ResultDelegate result = null)	
	{	
		base.OpenWindow( result);
		
		WebProtocol_TowerDefenceEnd req = (WebProtocol_TowerDefenceEnd)Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_TowerDefenceEnd) );
		if(req != null)
		{
			transform.FindChild("Anchor_Center/ResultGet/GetETC/LbAmount").GetComponent<UILabel>().text = req.BossGiftCrystal.ToString();
			if(req.BossGiftCrystal > 0)
			{
				transform.FindChild("Anchor_Center/ResultGet/LB_GetMessage").GetComponent<UILabel>().text =Localization.Get("GuildRaidMsgBossKill");
			}
			else
			{
				transform.FindChild("Anchor_Center/ResultGet/LB_GetMessage").GetComponent<UILabel>().text =Localization.Get("GuildRaidMsgBossDied");
			}
		}
	}
	public void OnClose()
	{
		CloseWindow(true);
	}
	#endregion
}
