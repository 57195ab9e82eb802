/*
 * Displays one row of a guild list. Init caches the row's child widgets. SetData fills in the rank
 * number, name, icon, score and member count, using the shared Utility.Game builder, which it
 * clears between fields. Clicking Visit requests the guild's info and opens the guild info popup
 * with the result.
 */
using UnityEngine;

public class UIGuildInfoItem : MonoBehaviour
{
	private string GuildUID;
	private UILabel LbNumber;
	private UILabel LbGuildName;
	private UISprite SpGuildIcon;
	private UILabel LbGuildCount;
	private UILabel LbTowerScore;
	private GuildInfo gInfo;
	private GameObject GmAutoJoinDisplay;
	private GameObject VisitButton;

	public void Init()
	{
		this.LbNumber = base.transform.FindChild("LB_Number").GetComponent<UILabel>();
		this.LbGuildName = base.transform.FindChild("LB_GuildName").GetComponent<UILabel>();
		this.SpGuildIcon = base.transform.FindChild("SP_GuildIcon").GetComponent<UISprite>();
		this.LbGuildCount = base.transform.FindChild("LB_GuildUserCount").GetComponent<UILabel>();
		this.LbTowerScore = base.transform.FindChild("LB_TowerPoint").GetComponent<UILabel>();
		this.VisitButton = base.transform.FindChild("BT_VisitGuild").gameObject;
		this.GmAutoJoinDisplay = base.transform.FindChild("Label").gameObject;
		this.GuildUID = string.Empty;
	}

	public void SetData(GameObject InParentUI, string UID, string GuildName, string IconName, long GtdPoint, int Count, int MaxCount, bool bIsAutoJoinFlag, int Number)
	{
		Utility.Game.stringBuilder.Length = 0;
		// Example: a Number of 3 is shown as "3.".
		Utility.Game.stringBuilder.AppendFormat("{0}.", Number);
		this.LbNumber.text = Utility.Game.stringBuilder.ToString();
		this.GuildUID = UID;
		this.LbGuildName.text = GuildName;
		this.SpGuildIcon.spriteName = IconName;
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Score"), GtdPoint);
		this.LbTowerScore.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildInfoCount"), Count, MaxCount);
		this.LbGuildCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		// The Visit button is hidden for the player's own guild, judged by comparing Guild_ID with
		// the row's UID.
		if (AccountInfo.instance.Account.Guild_ID == this.GuildUID)
		{
			this.VisitButton.SetActive(false);
		}
		else
		{
			this.VisitButton.SetActive(true);
		}
		this.GmAutoJoinDisplay.SetActive(bIsAutoJoinFlag);
	}

	public void OnClickVisitButton()
	{
		// A row with an empty UID or a UID of "0" ignores the click.
		if (string.IsNullOrEmpty(this.GuildUID) || this.GuildUID == "0")
		{
			return;
		}
		WebProtocol_GuildGetInfo webProtocol_GuildGetInfo = (WebProtocol_GuildGetInfo)WebClientController.instance.GetProtocol(typeof(WebProtocol_GuildGetInfo));
		if (webProtocol_GuildGetInfo != null)
		{
			// One GuildInfo instance is reused for every visit; the request fills it and the popup
			// shows it.
			if (this.gInfo == null)
			{
				this.gInfo = new GuildInfo();
			}
			this.gInfo.UID = this.GuildUID;
			webProtocol_GuildGetInfo.gInfo = this.gInfo;
			// The request is given two different callbacks. Both open the popup when the error
			// code is 0; the second also loads member data and closes the lobby's guild tabs.
			webProtocol_GuildGetInfo.Request(new OnAckDelegate(this.AckGuildGetInfo), new OnAckDelegate(this.AckGuildGetUserInfo));
		}
	}

	private void AckGuildGetInfo(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			PopupUI_GuildInfo.instance.OpenWindow(this.gInfo, null, null);
		}
	}

	private void AckGuildGetUserInfo(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			// The popup is opened only if it is not already showing, so a popup the other callback
			// opened is not opened again before member data is applied.
			if (!PopupUI_GuildInfo.instance.gameObject.activeSelf)
			{
				PopupUI_GuildInfo.instance.OpenWindow(this.gInfo, null, null);
			}
			PopupUI_GuildInfo.instance.SetGuildUserData();
			// Finds the lobby controller by object name and closes all of its guild tabs.
			MainLobbyController component = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
			if (component != null)
			{
				component.guild.OnCloseAllTab();
			}
		}
	}
}
