/*
 * Shows a promotion popup for one shop entry and drives its purchase. MessageBox turns the
 * promotion's item id into a shop index and loads that ResShop into the shared shop field. It then
 * fills in the name, icon, description, list price, promotional price and currency icon.
 * OnClick_Confirm branches on that same entry. Name changes go through an input box and
 * OnConfirmChangeName. Game-currency entries go straight to a WebProtocol_ShopBuy request answered
 * by AckBuy. Cash entries pass through RequestCash, the billing check and RequestPurchase to the
 * store, ending in CallbackSuccessShop. Every confirm path reads shop, so MessageBox must have
 * loaded one first.
 */
using UnityEngine;
using AdFresca;

public class PopupMessageBox_PromotionShop : Singleton_PrefabUI<PopupMessageBox_PromotionShop>
{
    UISprite SpCostIcon = null;
    UISprite SpIcon = null;
    UILabel LbName = null;
    UILabel Label_Title = null;
    UILabel Desc = null;
    UILabel LbCost = null;
    UILabel LbDiscount = null;
    /// <summary>
    /// Set by each MessageBox call that gets past id parsing, possibly to null, and read by every
    /// handler below.
    /// </summary>
    ResShop shop = null;
	
	public override void Init ()
	{
		Label_Title = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();

		Transform trParent = transform.FindChild("Anchor_Center/Panel/Foreground");
		
		Desc = trParent.FindChild("LB_ShopItemDesc").GetComponent<UILabel>();
		LbName = trParent.FindChild("LB_ShopItemName").GetComponent<UILabel>();
		SpIcon = trParent.FindChild("SP_ShopItemIcon").GetComponent<UISprite>();
		Transform trBuy = trParent.FindChild("BT_Buy");
		SpCostIcon = trBuy.FindChild("SP_CostIcon").GetComponent<UISprite>();
		LbCost = trBuy.FindChild("LB_Cost").GetComponent<UILabel>();
		LbDiscount = trBuy.FindChild("LB_DiscountCost").GetComponent<UILabel>();

		// The popup starts hidden until OpenWindow is called from MessageBox.
		gameObject.SetActive(false);
		
	}

	public override void PressBackKey()
	{
		OnClick_Cancel();
	}

	//HardCoding?? IAP-list
	int GetHardItemIndex(string itemID)
	{
		// Maps a store product id to its shop index by comparing the whole string: crystal ids
		// give 1501 to 1506, package ids 1601 to 1605, and the bonus pack 1412. Any other id
		// yields 0.
		if(string.Compare("com.jaldavex.eternalhero.crystal01",itemID) == 0)
			return 1501;
		else if(string.Compare("com.jaldavex.eternalhero.crystal02",itemID) == 0)
			return 1502;
		else if(string.Compare("com.jaldavex.eternalhero.crystal03",itemID) == 0)
			return 1503;
		else if(string.Compare("com.jaldavex.eternalhero.crystal04",itemID) == 0)
			return 1504;
		else if(string.Compare("com.jaldavex.eternalhero.crystal05",itemID) == 0)
			return 1505;
		else if(string.Compare("com.jaldavex.eternalhero.crystal06",itemID) == 0)
			return 1506;

		else if(string.Compare("com.jaldavex.eternalhero.package_01",itemID) == 0)
			return 1601;
		else if(string.Compare("com.jaldavex.eternalhero.package_02",itemID) == 0)
			return 1602;
		else if(string.Compare("com.jaldavex.eternalhero.package_03",itemID) == 0)
			return 1603;
		else if(string.Compare("com.jaldavex.eternalhero.package_04",itemID) == 0)
			return 1604;
		else if(string.Compare("com.jaldavex.eternalhero.package_05",itemID) == 0)
			return 1605;
		else if(string.Compare("com.jaldavex.eternalhero.gembonuspack",itemID) == 0)
			return 1412;
		return 0;
	}
	
	public void MessageBox( Purchase purchase, ResultDelegate result = null )
	{
        int shopIndex = 0;

        // Store-backed promotions carry a product id and go through the table above. Every other
        // type must carry the shop index as decimal text, so "2001" gives 2001. An id that does
        // not parse leaves the popup closed.
        if (purchase.PurchaseType == Purchase.Type.ACTUAL_ITEM)
            shopIndex = GetHardItemIndex(purchase.ItemId);
        else if (!int.TryParse(purchase.ItemId, out shopIndex))
            return;

		// An id that matched nothing in the table arrives here as 0. When no shop resource is
		// found, the popup stays closed.
		shop = ResouceManager.instance.GetResShop(shopIndex);
		if(shop == null)
			return;

		OpenWindow(result);
        LbName.text = shop.Name;
        SpIcon.spriteName = shop.IconName;
        Desc.text = shop.ItemDesc;

        // needCash holds the list price. cash starts equal to it and is replaced by the
        // promotional price below, so a promotion with neither discount type shows no discount
        // line.
        float needCash = shop.Price;
        float cash = needCash;
        
        // The shared builder is cleared before and after use because other code writes into the
        // same instance. The format adds group separators and at most two decimals: 1234.5 shows
        // as 1,234.5 and 1000 as 1,000.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.Append(Localization.Get("CashUnit"));
        Utility.Game.stringBuilder.AppendFormat("{0:#,##0.##}", needCash);
        LbCost.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        if (purchase.PromotionDiscountType == Purchase.DiscountType.DISCOUNTED_TYPE_PRICE)
        {
            // Fixed-price promotion: the promotion's own price replaces the list price.
            cash = (float)purchase.Price;
        }
        else if (purchase.PromotionDiscountType == Purchase.DiscountType.DISCOUNT_TYPE_RATE)
        {
            // Rate promotion: the list price times (1 - rate), rounded to a whole number, so 1000
            // at rate 0.25 becomes 750.
            cash = Mathf.RoundToInt((float)(needCash * (1 - purchase.PromotionDiscountRate)));
        }

        // Equal prices hide the discounted label. Only a changed price shows it next to the list
        // price.
        if (shop.Price == cash)
        {
            LbDiscount.gameObject.SetActive(false);
        }
        else
        {
            LbDiscount.gameObject.SetActive(true);
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append(Localization.Get("CashUnit"));
            Utility.Game.stringBuilder.AppendFormat("{0:#,##0.##}", cash);
            LbDiscount.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
        
        // The cost icon follows the currency. A type outside these four leaves the previous sprite
        // name in place.
        switch(shop.CashType)
        {
        case ResShop.ECashType.Cash:SpCostIcon.spriteName = "CashIcon";break;
        case ResShop.ECashType.Jewel:SpCostIcon.spriteName = "MenuJewel";break;
        case ResShop.ECashType.Gold:SpCostIcon.spriteName = "MenuGold";break;
        case ResShop.ECashType.Heart:SpCostIcon.spriteName = "MenuHeart";break;
        }

	}

	public void OnClick_Confirm()
	{
		// Name changes open an input box and finish in OnConfirmChangeName. Every other buy type
		// pays either in game currency or through the store.
		switch(shop.BuyType)
		{
		case ResShop.EBuyType.Nickname:
			Singleton_PrefabUI<PopupUI_InputBox>.instance.OpenWindow(OnConfirmChangeName,8,PopupUI_InputBox.EInputType.NickName,Localization.Get("NicknameChange"));
			break;
		case ResShop.EBuyType.Guildname:
			Singleton_PrefabUI<PopupUI_InputBox>.instance.OpenWindow(OnConfirmChangeName,8,PopupUI_InputBox.EInputType.GuildName,Localization.Get("GuildnameChange"));
			break;
		default:
			if(shop.CashType != ResShop.ECashType.Cash)
			{
				// Game-currency purchase: reports the event to AdFrescaHandler, then asks the
				// server to buy this shop index with ChangeName 0. AckBuy handles both the success
				// and the failure callback.
				Singleton<AdFrescaHandler>.instance.SendSoftItemPurchased(shop.Index.ToString(), shop.Name, (int)shop.DiscountPrice ,shop.CashType.ToString());
				WebProtocol_ShopBuy buy = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopBuy)) as WebProtocol_ShopBuy;
				if (buy != null)
				{
					buy.ChangeName = 0;
					buy.ShopIndex = shop.Index;
					buy.Request(AckBuy, AckBuy);
					Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.MinValue;
				}
			}
			else
			{
				// Cash entries go through the billing check in RequestCash.
				RequestCash();
			}
			break;
		}
	}
	
	void OnConfirmChangeName(bool bResult)
	{
		if(bResult)
		{
			WebProtocol_ShopBuy buy = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopBuy)) as WebProtocol_ShopBuy;
			if (buy != null)
			{
				// ChangeName 2 is used for the guild entry and 1 for the nickname entry. StrName
				// carries the text typed into the input box. A cancelled input sends nothing.
				if(shop.BuyType == ResShop.EBuyType.Guildname)
					buy.ChangeName = 2;
				else
					buy.ChangeName = 1;
				buy.StrName = Singleton_PrefabUI<PopupUI_InputBox>.instance.InputString;
				buy.ShopIndex = shop.Index;
				buy.Request(AckBuy, AckBuy);
			}
		}
	}
	
	/// <summary>
	/// Bound to both success and failure of the buy request and never reads iErrorCode, so it sends
	/// the same purchase event and closes with confirm on either outcome.
	/// </summary>
	void AckBuy(int iErrorCode)
	{
		Singleton<AdFrescaHandler>.instance.SendSoftItemPurchased(shop.Index.ToString(), shop.Name, (int)shop.DiscountPrice ,shop.CashType.ToString());
		Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.MinValue;
		CloseWindow(true);
	}
	
	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}

	void RequestCash()
	{
		// Packages go to the billing check whatever their currency. Other entries go only when
		// priced in Cash and backed by an item resource; otherwise nothing happens.
		if(shop.BuyType == ResShop.EBuyType.Package)
		{
			Singleton<FacebookHandler>.instance.CheckBillingState(RequestPurchase);
		}
		else
		{
			if(shop.CashType == ResShop.ECashType.Cash)
			{
				ItemRes res = ResouceManager.instance.GetResItem(shop.ItemIndex);
				if(res == null)
					return;
				
				Singleton<FacebookHandler>.instance.CheckBillingState(RequestPurchase);

			}
		}
	}

	void RequestPurchase(int iErrorCode)
	{
		// An error code of 0 from the billing check means billing is usable. Any other value shows
		// an error box instead.
		if(iErrorCode == 0)
		{
			string strPayItem = string.Empty;
			// The pay item is the item resource's ItemID, or the shop index when the entry has no
			// item resource.
			ItemRes res = ResouceManager.instance.GetResItem(shop.ItemIndex);
			if(res != null)
				strPayItem = res.ItemID.ToString();
			else
				strPayItem = shop.Index.ToString();
			
			string strPayload = string.Empty;
			Utility.Game.EPurcahseType type = Utility.Game.EPurcahseType.Normal;
			
			switch(shop.BuyType)
			{
			case ResShop.EBuyType.Package:
				type = Utility.Game.EPurcahseType.Package;
				break;
			case ResShop.EBuyType.MonthlyCard:
				type = Utility.Game.EPurcahseType.Monthly;
				break;
			}
			
			//strML/Items ID/ProductID/PurchaseTime
			string ProductID = Utility.Game.GetPurchaseID(shop.Index,shop.BuyType);
			
			// The payload joins account id, pay item, product id and server time with dots, in the
			// order noted above. The time is formatted as yyyy-MM-dd HH:mm:ss.
			strPayload = AccountInfo.UniqueIdentifier + "." + strPayItem + "." + ProductID + "." + Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
			
			Singleton<InAppBillingHandler_IAB>.instance.RequestPurchase(ProductID, strPayItem.ToString(), strPayload, type, string.Empty, CallbackSuccessShop);
		}
		else
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,Localization.Get("CantUseBillingServer"));
		}
	}
	
	void CallbackSuccessShop(bool bResult)
	{
		if (bResult)
		{
			// After a successful purchase of an entry with a first-buy link, this entry stops
			// selling and the linked entry is put on sale and made buyable. The account is also
			// flagged as having made its first recharge. The window closes with confirm whatever
			// the result.
			if(shop.FirstBuyLink > 0)
			{
				shop.bIsSell = false;
				ResShop firstBuyShop = ResouceManager.instance.GetResShop(shop.FirstBuyLink);
				firstBuyShop.bIsSell = true;
				firstBuyShop.bCanBuy = true;
				Singleton<AccountInfo>.instance.Account.bFristRecharge = true;
			}
		}
		CloseWindow(true);
	}
}
