/*
 * Runs a popup with two panels: a list of recharge items and a page-by-page view of VIP level
 * rewards. Init caches the NGUI widgets by child path and hides the popup. OpenWindowVIPInfo shows
 * the VIP panel, fills the header with SetMyVIPLevel, then draws one page with SetVIPInfoPage and
 * Reset_VIPInfoList. The paging buttons wrap around between 1 and the max level. Every method that
 * uses Utility.Game.stringBuilder first resets its Length to 0, because the builder is shared.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopupUI_Recharge : Singleton_PrefabUI<PopupUI_Recharge>
{
	private enum EPageView
	{
		EPV_Recharge = 0x1,
		EPV_VIP = 0x2
	}

	/// <summary>
	/// Records which panel the toggle button treats as current. OnClick_VIPInfo flips it, and
	/// OpenWindowVIPInfo sets it to the VIP view.
	/// </summary>
	private PopupUI_Recharge.EPageView CurrentPageView;

	private UIScrollView PnVIPDrag;

	private UIScrollView PnRecharge;

	private GameObject PnVipInfo;

	private UITable rechargeTable;

	private UILabel LbVipInfoText;

	private UILabel LBVIPLevel;

	private UILabel LBVIPLevelComment1;

	private UILabel LBVIPLevelComment2;

	private UILabel LBVIPLevelComment3;

	private UILabel LBVIPRewardView;

	private UISlider PgVIPValue;

	private UISprite SpVIPValue;

	private UILabel LbVIPGauage;

	private UILabel LBNextLevel;

	private UILabel LBPreLevel;

	private UILabel LBChangePage;

	/// <summary>
	/// The VIP level whose rewards are shown. SetMyVIPLevel, Reset_VIPInfoList and the paging
	/// handlers keep it at 1 or more.
	/// </summary>
	private int CurretVIPInfoPageLevel;

	private int myVIPLevel;

	private int iMinVIPLevel;

	/// <summary>
	/// Stays 0 until SetMyVIPLevel reads it, so SetVIPInfoPage returns without changes for any
	/// level until then.
	/// </summary>
	private int iMaxVIPLevel;

	/// <summary>
	/// Resolves widgets by hierarchy path. FindChild returns null for a renamed child, and the
	/// chained GetComponent or gameObject call then throws.
	/// </summary>
	public override void Init()
	{
		base.Init();
		this.PnVipInfo = base.transform.FindChild("ShopAnchor_Center/Parent/PN_VIPInfo").gameObject;
		this.PnRecharge = base.transform.FindChild("ShopAnchor_Center/Parent/PN_Recharge").GetComponent<UIScrollView>();
		this.PnVIPDrag = this.PnVipInfo.transform.FindChild("PN_VIPInfoDrag").GetComponent<UIScrollView>();
		this.rechargeTable = this.PnRecharge.transform.FindChild("RechargeTable").GetComponent<UITable>();
		this.LbVipInfoText = this.PnVIPDrag.transform.FindChild("LbVipText").GetComponent<UILabel>();
		this.LBVIPRewardView = this.PnVipInfo.transform.FindChild("SP_VIPLevelInfoTitle/LB_VIPRewardView").GetComponent<UILabel>();
		this.LBNextLevel = this.PnVipInfo.transform.FindChild("Button_NextLevel/label").GetComponent<UILabel>();
		this.LBPreLevel = this.PnVipInfo.transform.FindChild("Button_PreLevel/label").GetComponent<UILabel>();
		Transform transform = base.transform.FindChild("ShopAnchor_Center/Parent/PN_BaseBG");
		this.LBVIPLevel = transform.FindChild("PG_StatusValue/LB_VIPLevel").GetComponent<UILabel>();
		this.LBVIPLevelComment1 = transform.FindChild("SP_Jewel/LB_Comment1").GetComponent<UILabel>();
		this.LBVIPLevelComment2 = transform.FindChild("SP_Jewel/LB_Comment2").GetComponent<UILabel>();
		this.LBVIPLevelComment3 = transform.FindChild("SP_Jewel/LB_Comment3").GetComponent<UILabel>();
		this.PgVIPValue = transform.FindChild("PG_StatusValue").GetComponent<UISlider>();
		this.LbVIPGauage = this.PgVIPValue.transform.FindChild("LB_GauageValue").GetComponent<UILabel>();
		this.SpVIPValue = this.PgVIPValue.transform.FindChild("Foreground").GetComponent<UISprite>();
		this.LBChangePage = transform.transform.FindChild("Button_RechargeInfo/Label").GetComponent<UILabel>();
		this.CurrentPageView = PopupUI_Recharge.EPageView.EPV_Recharge;
		this.iMinVIPLevel = 0;
		this.iMaxVIPLevel = 0;
		this.CurretVIPInfoPageLevel = 1;
		// The popup stays hidden until an Open method shows it through OpenWindow.
		base.gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		this.OnClick_Close();
	}

	/// <summary>
	/// Fills the header from account data and sets the starting page: your own level, or 1 when
	/// your level is 0 or below.
	/// </summary>
	public void SetMyVIPLevel()
	{
		this.myVIPLevel = Singleton<AccountInfo>.instance.Account.VIPLevel;
		this.iMaxVIPLevel = ResouceManager.instance.GetVIPMaxLevel();
		if (this.myVIPLevel <= 0)
		{
			this.CurretVIPInfoPageLevel = 1;
		}
		else
		{
			this.CurretVIPInfoPageLevel = this.myVIPLevel;
		}
		this.LBVIPLevel.text = this.myVIPLevel.ToString();
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat("{0}/{1}", this.myVIPLevel.ToString(), this.iMaxVIPLevel.ToString());
		// The float casts are required, because integer division would give 0 for every level
		// below the max. For example, level 3 of max 10 gives a slider value of 0.3 and the label
		// "3/10".
		this.PgVIPValue.value = (float)this.myVIPLevel / (float)this.iMaxVIPLevel;
		this.LbVIPGauage.text = Utility.Game.stringBuilder.ToString();
		this.LbVIPGauage.gameObject.SetActive(true);
		Utility.Game.stringBuilder.Length = 0;
		// Below the max, this shows the experience still needed: the next level's vipExpMax minus
		// the account's VIPExp. If level 4 needs 500 and the account has 320, the text shows 180.
		// At the max level the three lines are blanked.
		if (this.myVIPLevel < this.iMaxVIPLevel)
		{
			ResVipExp vIPExp = ResouceManager.instance.GetVIPExp(this.myVIPLevel + 1);
			int num = vIPExp.vipExpMax - Singleton<AccountInfo>.instance.Account.VIPExp;
			this.LBVIPLevelComment1.text = string.Format(Localization.Get("VIPComment1"), num.ToString());
			this.LBVIPLevelComment2.text = string.Format(Localization.Get("VIPLevel"), this.myVIPLevel + 1);
			this.LBVIPLevelComment3.text = string.Format(Localization.Get("VIPComment2"), new object[0]);
		}
		else
		{
			this.LBVIPLevelComment1.text = string.Empty;
			this.LBVIPLevelComment2.text = string.Empty;
			this.LBVIPLevelComment3.text = string.Empty;
		}
	}

	/// <summary>
	/// Sets the page title and the labels on the previous and next buttons, matching the
	/// wrap-around in OnClick_PreLevel and OnClick_NextLevel. Levels outside 1..max return without
	/// changes. With max 10, page 1 shows 10 and 2, page 10 shows 9 and 1, and page 5 shows 4 and
	/// 6.
	/// </summary>
	public void SetVIPInfoPage(int iVIPLevel)
	{
		if (iVIPLevel > this.iMaxVIPLevel || iVIPLevel < 1)
		{
			return;
		}
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat("VIP {0} {1}", iVIPLevel.ToString(), Localization.Get("InfoView"));
		this.LBVIPRewardView.text = Utility.Game.stringBuilder.ToString();
		int num;
		int num2;
		if (iVIPLevel <= 1)
		{
			num = Mathf.Max(1, this.iMaxVIPLevel);
			num2 = Mathf.Min(this.iMaxVIPLevel, iVIPLevel + 1);
		}
		else if (iVIPLevel == this.iMaxVIPLevel)
		{
			num = Mathf.Max(0, iVIPLevel - 1);
			num2 = Mathf.Min(this.iMaxVIPLevel, 1);
		}
		else
		{
			num = Mathf.Max(0, iVIPLevel - 1);
			num2 = Mathf.Min(this.iMaxVIPLevel, iVIPLevel + 1);
		}
		this.LBPreLevel.text = string.Format(Localization.Get("VIPLevel"), num);
		this.LBNextLevel.text = string.Format(Localization.Get("VIPLevel"), num2);
	}

	/// <summary>
	/// SetMyVIPLevel must run first, because it sets iMaxVIPLevel and the starting page that the
	/// two calls after it use.
	/// </summary>
	public void OpenWindowVIPInfo()
	{
		base.OpenWindow(null);
		if (this.PnRecharge.gameObject.activeSelf)
		{
			this.PnRecharge.gameObject.SetActive(false);
		}
		if (!this.PnVipInfo.activeSelf)
		{
			this.PnVipInfo.SetActive(true);
		}
		this.CurrentPageView = PopupUI_Recharge.EPageView.EPV_VIP;
		this.SetMyVIPLevel();
		this.SetVIPInfoPage(this.CurretVIPInfoPageLevel);
		this.Reset_VIPInfoList(this.CurretVIPInfoPageLevel);
		this.LBChangePage.text = Localization.Get("RechargeShop");
	}

	/// <summary>
	/// Ignores bOpenFromShop. It only shows a confirm message box with a localized text and does
	/// not show the recharge panel.
	/// </summary>
	public void OpenShop(bool bOpenFromShop = false)
	{
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoFunctionInCurVersion"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}

	/// <summary>
	/// On error code 0, this opens the window and fills the recharge list. Any other code does
	/// nothing.
	/// </summary>
	private void AckShopList(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			base.OpenWindow(null);
			this.Callback_IxriniaShopList(true);
		}
	}

	/// <summary>
	/// Relabels the toggle button to point at the VIP view, then rebuilds the recharge rows.
	/// </summary>
	private void Callback_IxriniaShopList(bool bResult)
	{
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat("{0} {1}", Localization.Get("VIP "), Localization.Get("InfoView"));
		this.LBChangePage.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		this.Reset_RechargeItem();
	}

	/// <summary>
	/// Keeps the entries that are on sale, can be bought, have category 5 and cash type Cash, in
	/// the dictionary's enumeration order.
	/// </summary>
	private void Reset_RechargeItem()
	{
		List<ResShop> list = new List<ResShop>();
		foreach (KeyValuePair<int, ResShop> current in ResouceManager.instance.GetResShopDic())
		{
			if (current.Value.bIsSell && current.Value.bCanBuy)
			{
				bool flag = current.Value.Category == 5;
				if (current.Value.CashType == ResShop.ECashType.Cash && flag)
				{
					list.Add(current.Value);
				}
			}
		}
		// Grows the row pool to match the item count, but never shrinks it. With 4 rows and 6
		// items, two rows are created, with suffixes 4 and 5.
		int count = list.Count;
		if (this.rechargeTable.transform.childCount < count)
		{
			while (this.rechargeTable.transform.childCount < count)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/ShopItemRecharge"), Vector3.zero, Quaternion.identity) as GameObject;
				// The suffix is the child count before reparenting, so each new row gets a
				// distinct name.
				gameObject.name += this.rechargeTable.transform.childCount.ToString();
				gameObject.transform.parent = this.rechargeTable.transform;
				// The local transform is reset after parenting so that the table lays out each row
				// from its own origin.
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localRotation = Quaternion.identity;
				gameObject.transform.localScale = Vector3.one;
				gameObject.GetComponent<ShopItemRecharge>().Init();
			}
		}
		// The first list.Count rows are filled and shown. Any rows left over from a longer list
		// are deactivated.
		for (int i = 0; i < this.rechargeTable.transform.childCount; i++)
		{
			ShopItemRecharge component = this.rechargeTable.transform.GetChild(i).gameObject.GetComponent<ShopItemRecharge>();
			if (list.Count > i)
			{
				component.gameObject.SetActive(true);
				component.SetShopItemInfo(list[i]);
			}
			else
			{
				component.gameObject.SetActive(false);
			}
		}
		// The table is repositioned after the scroll reset, and the drag amount is then set to
		// zero to snap the view to its start.
		this.PnRecharge.ResetPosition();
		this.rechargeTable.Reposition();
		this.PnRecharge.DisableSpring();
		this.PnRecharge.SetDragAmount(0f, 0f, false);
	}

	/// <summary>
	/// Treats a level below 1 as 1 and stores it as the current page. It then joins the non-empty
	/// reward strings, each followed by a newline.
	/// </summary>
	private void Reset_VIPInfoList(int iVIPLevel)
	{
		if (iVIPLevel <= 0)
		{
			this.CurretVIPInfoPageLevel = 1;
		}
		else
		{
			this.CurretVIPInfoPageLevel = iVIPLevel;
		}
		Utility.Game.stringBuilder.Length = 0;
		List<string> vIPReward = ResouceManager.instance.GetVIPReward(this.CurretVIPInfoPageLevel);
		for (int i = 0; i < vIPReward.Count; i++)
		{
			if (!string.IsNullOrEmpty(vIPReward[i]))
			{
				Utility.Game.stringBuilder.AppendFormat("{0}\n", vIPReward[i]);
			}
		}
		this.LbVipInfoText.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		// Refreshes the collider so that the drag area matches the new text size.
		NGUITools.UpdateWidgetCollider(this.LbVipInfoText.gameObject);
		this.PnVIPDrag.ResetPosition();
		this.PnVIPDrag.DisableSpring();
		this.PnVIPDrag.SetDragAmount(0f, 0f, false);
	}

	public void OnClick_Close()
	{
		base.CloseWindow(true);
	}

	/// <summary>
	/// Flips the view flag, then opens the panel that matches the new value.
	/// </summary>
	public void OnClick_VIPInfo()
	{
		switch (this.CurrentPageView)
		{
		case PopupUI_Recharge.EPageView.EPV_Recharge:
			this.CurrentPageView = PopupUI_Recharge.EPageView.EPV_VIP;
			break;
		case PopupUI_Recharge.EPageView.EPV_VIP:
			this.CurrentPageView = PopupUI_Recharge.EPageView.EPV_Recharge;
			break;
		}
		if (this.CurrentPageView == PopupUI_Recharge.EPageView.EPV_Recharge)
		{
			WebProtocol_ShopListGet webProtocol_ShopListGet = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet));
			this.OpenShop(webProtocol_ShopListGet.IsAckShopInfo);
		}
		else
		{
			this.OpenWindowVIPInfo();
		}
	}

	/// <summary>
	/// Same as AckShopList but without calling OpenWindow, for use while the window is already
	/// open.
	/// </summary>
	public void AckShopListOnVIPClick(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			this.Callback_IxriniaShopList(true);
		}
	}

	/// <summary>
	/// Wraps from page 1 to the max level. Otherwise it steps down by one, then redraws the labels
	/// and rewards.
	/// </summary>
	public void OnClick_PreLevel()
	{
		if (this.CurretVIPInfoPageLevel > 1)
		{
			this.CurretVIPInfoPageLevel--;
		}
		else
		{
			this.CurretVIPInfoPageLevel = this.iMaxVIPLevel;
		}
		this.SetVIPInfoPage(this.CurretVIPInfoPageLevel);
		this.Reset_VIPInfoList(this.CurretVIPInfoPageLevel);
	}

	/// <summary>
	/// Wraps from the max level to page 1. Otherwise it steps up by one.
	/// </summary>
	public void OnClick_NextLevel()
	{
		if (this.CurretVIPInfoPageLevel >= this.iMaxVIPLevel)
		{
			this.CurretVIPInfoPageLevel = 1;
		}
		else
		{
			this.CurretVIPInfoPageLevel++;
		}
		this.SetVIPInfoPage(this.CurretVIPInfoPageLevel);
		this.Reset_VIPInfoList(this.CurretVIPInfoPageLevel);
	}
}
