/*
 * Shows one real-money recharge product in a shop list and drives its purchase. Init caches the
 * child widgets and must run before SetShopItemInfo, which stores the ResShop and fills the icon,
 * description, name, bonus badge and price. A buy click opens a confirmation popup. On confirm,
 * OnConfirmBuyItem asks for the billing state and RequestPurchase builds a payload and starts the
 * in-app purchase. CallbackSuccessShop then updates the shared ResShop records, and it can swap
 * this row to a follow-up product through FirstBuyLink.
 */
using UnityEngine;

public class ShopItemRecharge : MonoBehaviour
{
	string ProductID;
	UILabel LbCost;
	UILabel LbEventText;
	UILabel LbDiscountCost;
	UILabel ShopItemDesc;
	UILabel ShopItemName;
	UISprite ShopItemIcon;
	GameObject SpSale;

	/// <summary>
	/// The product last passed to SetShopItemInfo. Every click and callback reads it, so it must be
	/// set before OnClickBuy runs, and a first-buy swap in CallbackSuccessShop replaces it.
	/// </summary>
	ResShop shop;

	public void Init()
	{
		// Paths are relative to this object. A missing child makes FindChild return null, and the
		// GetComponent call then throws.
		LbCost = transform.FindChild("BT_Buy/LB_Cost").GetComponent<UILabel>();
		ShopItemDesc = transform.FindChild("LB_ShopItemDesc").GetComponent<UILabel>();
		ShopItemName = transform.FindChild("LB_ShopItemName").GetComponent<UILabel>();
		ShopItemIcon = transform.FindChild("SP_ShopItemIcon").GetComponent<UISprite>();
		SpSale = transform.FindChild("SpSale").gameObject;
		// The event label sits under the sale badge, so SpSale has to be found first.
		LbEventText = SpSale.transform.FindChild("Label").GetComponent<UILabel>();
	}

	public void SetShopItemInfo(ResShop res)
	{
		shop = res;

		ShopItemIcon.spriteName = res.IconName;
		ShopItemDesc.text = res.ItemDesc;
		// A positive AddCrystal appends a bonus-amount suffix to the name and shows the sale
		// badge. Zero or less shows the plain name and hides the badge.
		if (res.AddCrystal > 0)
		{
			// The shared builder is emptied before use and again after ToString, so no leftover
			// text leaks into this label or into the next user.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.Append(res.Name);
			// [FFFFFF] is an NGUI colour tag, so the bonus text after it renders white.
			Utility.Game.stringBuilder.Append("  [FFFFFF]");
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("ChargeAddAmount"), res.AddCrystal);
			ShopItemName.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			SpSale.SetActive(true);
		}
		else
		{
			ShopItemName.text = res.Name;
			SpSale.SetActive(false);
		}

		// The shown price is res.Price. It follows the CashUnit text in #,##0.## format, so 1000
		// shows as "1,000" and 1234.5 as "1,234.5" with comma grouping.
		float fCashFrice = 0;
		if (fCashFrice <= 0)
		{
			fCashFrice = res.Price;
		}

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append(Localization.Get("CashUnit"));
		Utility.Game.stringBuilder.AppendFormat("{0:#,##0.##}", fCashFrice);
		LbCost.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}
	void ErrorLowJewel(bool bResult)
	{
	}

	void ErrorLowGold(bool bResult)
	{
	}

	public void OnClickBuy()
	{
		if (UIButton.DisableAll)
			return;

		// bCanBuy is false, for example after CallbackSuccessShop buys a Package. In that case
		// only a notice is shown and the purchase flow stops.
		if (!shop.bCanBuy)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ShopNoticeOldBuy"),
				null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		string Message = string.Empty;
		if (shop.BuyType == ResShop.EBuyType.MonthlyCard)
		{
			WebProtocol_DailyCheck cProtocol = (WebProtocol_DailyCheck)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DailyCheck));
			// With no card, or a card whose expiry is not after server time, the new card runs 30
			// days from now, and the message shows that end month and day. Otherwise the message
			// shows the current expiry and that expiry plus 30 days: an expiry of 10 March shows
			// 10 March and 9 April.
			if (!cProtocol.bHasMonthlyCard || cProtocol.MonthlyCardDate <= Singleton<AccountInfo>.instance.serverTime)
			{
				System.DateTime dt = Singleton<AccountInfo>.instance.serverTime.AddDays(30);
				Message = string.Format(Localization.Get("MonthlyCardBuy"), dt.Month, dt.Day);
			}
			else
			{
				System.DateTime dt = cProtocol.MonthlyCardDate.AddDays(30);
				Message = string.Format(Localization.Get("MonthlyCardHasBuy"), cProtocol.MonthlyCardDate.Month, cProtocol.MonthlyCardDate.Day, dt.Month, dt.Day);
			}
		}
		else
		{
			Message = string.Format(Localization.Get("BuyItemDesc"), ShopItemName.text);
		}
		// Only a positive answer in this two-button popup continues into OnConfirmBuyItem.
		Singleton_PrefabUI<PopupMessageBox_WithImage>.instance.MessageBox(MessageBoxType.MBT_Both, Message,
			shop.IconName, Localization.Get("BuyItemTitle"),
			OnConfirmBuyItem, "sound_Ui_lobby_shop_buy");
	}

	/// <summary>
	/// Called back by the billing-state check. An error code of 0 starts the purchase, and any
	/// other code shows the billing-server error.
	/// </summary>
	void RequestPurchase(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			string PayLoadWidthPurchaseStatus = string.Empty;
			// The status field is the linked item's ItemID, or the shop Index when no item
			// resource exists.
			ItemRes item = ResouceManager.instance.GetResItem(shop.ItemIndex);
			if (item != null)
			{
				PayLoadWidthPurchaseStatus = item.ItemID.ToString();
			}
			else
			{
				PayLoadWidthPurchaseStatus = shop.Index.ToString();
			}
			string _payload = string.Empty;
			Utility.Game.EPurcahseType iType;
			switch (shop.BuyType)
			{
				case ResShop.EBuyType.Package:
					iType = Utility.Game.EPurcahseType.Package;
					break;
				case ResShop.EBuyType.MonthlyCard:
					iType = Utility.Game.EPurcahseType.Monthly;
					break;
				default:
					iType = Utility.Game.EPurcahseType.Normal;
					break;
			}
			string productCode = Utility.Game.GetPurchaseID(shop.Index, shop.BuyType);
			// The payload joins UniqueIdentifier, the status field, the product code and the
			// server time (yyyy-MM-dd HH:mm:ss) with dots.
			_payload = AccountInfo.UniqueIdentifier + "." + PayLoadWidthPurchaseStatus + "." + productCode + "." + Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
			Singleton<InAppBillingHandler_IAB>.instance.RequestPurchase(productCode, PayLoadWidthPurchaseStatus, _payload, iType, string.Empty, CallbackSuccessShop);
		}
		else
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CantUseBillingServer"),
				null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
	}

	void CallbackSuccessShop(bool bResult)
	{
		if (bResult)
		{
			// A positive FirstBuyLink marks this product unsold and the linked one sold and
			// buyable, then redraws the row with it. SetShopItemInfo reassigns shop, so the
			// Package check below reads the linked product.
			if (shop.FirstBuyLink > 0)
			{
				shop.bIsSell = false;
				ResShop res = ResouceManager.instance.GetResShop(shop.FirstBuyLink);
				if (res != null)
				{
					res.bIsSell = true;
					res.bCanBuy = true;
					SetShopItemInfo(res);
				}
				else
				{
					// With no linked record the recharge popup closes. If the top of the screen
					// stack is the Shop state, the lobby controller is also sent ReturnLobby.
					Singleton_PrefabUI<PopupUI_Recharge>.instance.OnClick_Close();
					if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop)
					{
						GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
					}
				}
				Singleton<AccountInfo>.instance.Account.bFristRecharge = true;
			}

			// A bought Package becomes unbuyable, which OnClickBuy then reports.
			if (shop.BuyType == ResShop.EBuyType.Package)
			{
				shop.bCanBuy = false;
			}
		}
	}

	void OnConfirmBuyItem(bool bResult)
	{
		if (bResult)
		{
			// Packages go straight to the billing check. Other products need CashType Cash and an
			// existing item resource, otherwise the confirm does nothing.
			if (shop.BuyType == ResShop.EBuyType.Package)
			{
				Singleton<FacebookHandler>.instance.CheckBillingState(RequestPurchase, false);
			}
			else if (shop.CashType == ResShop.ECashType.Cash)
			{
				ItemRes item = ResouceManager.instance.GetResItem(shop.ItemIndex);
				if (item == null)
				{
					return;
				}
				Singleton<FacebookHandler>.instance.CheckBillingState(RequestPurchase, false);
			}
		}
	}
}
