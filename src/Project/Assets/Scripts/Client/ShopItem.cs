/*
 * Displays one shop entry and runs its purchase. Init must run first to find the child widgets by
 * name, and SetShopItemInfo then fills them from a ResShop and keeps it for buying. OnClickBuy
 * checks balance, guild membership and inventory room, then opens a confirm box whose answer
 * reaches OnConfirmBuyItem. That method either asks for a new name or sends the buy request, and
 * replies come back to AckBuy. bGetData stays set while a plain buy request is pending, which
 * blocks further clicks.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour 
{
    /// <summary>
    /// Set while a purchase request is outstanding; AckBuy clears it.
    /// </summary>
    protected bool bGetData = false;
    protected ResShop shop;
    protected UILabel LbCost;
    protected UILabel LbEventText;
    protected UILabel LbDiscountCost;
    protected UISprite SpCostIcon;
    protected UILabel ShopItemDesc;
	protected UILabel ShopItemName;
	protected UISprite ShopItemIcon;
	protected GameObject SpSale;
    protected GameObject SpPresentBox;

	public virtual void Init ()
	{
        // These three widgets are searched for at any depth and may be missing. The widgets after
        // them must be direct children, or GetComponent is called on null.
        Transform target = Utility.Game.FindTransformRecursively(transform, "LB_Cost");
        if (target != null)
            LbCost = target.GetComponent<UILabel>();

        target = Utility.Game.FindTransformRecursively(transform, "LB_DiscountCost");
        if (target != null)
            LbDiscountCost = target.GetComponent<UILabel>();

        target = Utility.Game.FindTransformRecursively(transform, "SP_CostIcon");
        if (target != null)
            SpCostIcon = target.GetComponent<UISprite>();

		ShopItemDesc = transform.FindChild("LB_ShopItemDesc").GetComponent<UILabel>();
		ShopItemName = transform.FindChild("LB_ShopItemName").GetComponent<UILabel>();
		ShopItemIcon = transform.FindChild("SP_ShopItemIcon").GetComponent<UISprite>();
        SpSale = transform.FindChild("SpSale").gameObject;

        // The event text label sits under the sale badge.
        LbEventText = SpSale.transform.FindChild("Label").GetComponent<UILabel>();

        if (transform.FindChild("SpPresentBox") != null)
            SpPresentBox = transform.FindChild("SpPresentBox").gameObject;
        else
            SpPresentBox = null;
	}
    
    public void SetShopItemInfo(ResShop res)
    {
        shop = res;
        ShopItemName.text = res.Name;
		ShopItemIcon.spriteName = res.IconName;
		ShopItemDesc.text = res.ItemDesc;

        // Category 6 entries show the sale badge with a fixed localized tab text, plus the present
        // box. Otherwise, any event text shows the badge with that text.
        if (res.Category == 6)
        {
            if(SpPresentBox != null)
                SpPresentBox.SetActive(true);
            SpSale.SetActive(true);
            LbEventText.text = Localization.Get("ShopTab06");
        }
        else if (!string.IsNullOrEmpty(res.ShopEventType))
        {
            if(SpPresentBox != null)
                SpPresentBox.SetActive(false);
            SpSale.SetActive(true);
            LbEventText.text = res.ShopEventType;
        }
		else
		{
		    if(SpPresentBox != null)
                SpPresentBox.SetActive(false);
		    SpSale.SetActive(false);
		}

        // Cash types without a case keep whatever icon the widget already had.
        switch (res.CashType)
        {
            case ResShop.ECashType.Cash:
                SpCostIcon.spriteName = "CashIcon";
                break;
            case ResShop.ECashType.Jewel:
                SpCostIcon.spriteName = "MenuJewel";
                break;
            case ResShop.ECashType.Gold:
                SpCostIcon.spriteName = "MenuGold";
                break;
			case ResShop.ECashType.Heart:
				SpCostIcon.spriteName = "MenuHeart";
				break;
        }

        UpdateCost();

		// Hero and item bundles label their open button with the bundle size, falling back to 1
		// when the item resource is not found.
		if ( shop.BuyType == ResShop.EBuyType.Hero || shop.BuyType == ResShop.EBuyType.Item )
		{
			Transform labelTransform = transform.FindChild("BtOpen/Label");
			if ( labelTransform != null )
			{
				UILabel label = labelTransform.GetComponent<UILabel>();

				string open = string.Empty;
				if ( shop.BuyType == ResShop.EBuyType.Hero )
				{
					open = "InviteHeroCount";
				}
				else
				{	// item
					open = "OpenItemCount";
				}

				ItemRes item = ResouceManager.instance.GetResItem( shop.ItemIndex );

				int count = 1;
				if ( item != null )
					count = item.Amount;

				label.text = string.Format( Localization.Get( open ), count );
			}
		}
    }

    protected virtual void UpdateCost()
    {
        // The shared builder is emptied before and after use, so no text carries over between
        // callers.
        Utility.Game.stringBuilder.Length = 0;
        // N0 adds group separators and drops decimals; for example, 12500 becomes 12,500 under an
        // English culture.
        Utility.Game.stringBuilder.AppendFormat("{0:N0}", shop.Price);
        LbCost.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // The discount label is shown only when the two prices differ.
        if (shop.Price == shop.DiscountPrice)
        {
            LbDiscountCost.gameObject.SetActive(false);
        }
        else
        {
            LbDiscountCost.gameObject.SetActive(true);
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("{0:N0}", shop.DiscountPrice);
            LbDiscountCost.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
    }

    void ErrorLowJewel(bool bResult)
    {
        // Confirming the low-jewel box opens the recharge shop.
        if (bResult)
        {
            Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(true);
        }
    }

    void ErrorLowGold(bool bResult)
    {
        if(bResult)
        {
            // The top of the ScreenChanger stack decides the route: inside the shop, switch to tab
            // 1; elsewhere, open the shop from the lobby starting on tab 1.
            if(ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop)
            {
                Transform tr = GameObject.Find("UICamera").transform;
                ShopUI SUI = tr.transform.FindChild("ShopUI").GetComponent<ShopUI>();
                SUI.tabs.ForceClickTab(1);
            }
            else
            {
                MainLobbyController MLC = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
                if(MLC != null)
                {
                    MLC.shop.SetInitTabNum(1, 0.0f);
                    MLC.OnClickShopUI();
                }      
            }
            
        }
    }

    public void OnClickBuy()
    {
		if ( UIButton.DisableAll || shop == null || bGetData )
            return;

        // Free entries skip the balance check. Balances are stored as strings and parsed here, the
        // amount compared is DiscountPrice, and Cash has no check.
        if (!IsFreeShopItem())
        {
            switch (shop.CashType)
            {
                case ResShop.ECashType.Jewel:
                    if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < shop.DiscountPrice)
                    {
                        // Only low jewel and low gold offer a way to get more; low heart just
                        // informs the player.
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ErrorLowJewel"), ErrorLowJewel);
                        return;
                    }
                    break;
                case ResShop.ECashType.Heart:
                    if (int.Parse(Singleton<AccountInfo>.instance.Account.Heart) < shop.DiscountPrice)
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowHeart"));
                        return;
                    }
                    break;
                case ResShop.ECashType.Gold:
                    if (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) < shop.DiscountPrice)
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ErrorLowGold"), ErrorLowGold);
                        return;
                    }
                    break;
            }
        }        

        switch (shop.BuyType)
        {
            case ResShop.EBuyType.Guildname:
                if (!Singleton<AccountInfo>.instance.Account.HasGuild())
                {

                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("Guild_MyGuildNone"));
                    return;
                }
                break;
            case ResShop.EBuyType.Guildheart:
                if (!Singleton<AccountInfo>.instance.Account.HasGuild())
                {

                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("Guild_MyGuildNone"));
                    return;
                }
                break;
            case ResShop.EBuyType.Hero:

                // Held heroes plus the bundle amount may not exceed the account limit.
                if (Singleton<AccountInfo>.instance.heroes.Count + ResouceManager.instance.GetResItem(shop.ItemIndex).Amount > (int)Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount)
                {

                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHeroFull"));
                    return;
                }

                break;
            case ResShop.EBuyType.Item:
                // Only unequipped items count against inventory: 48 unequipped items plus a bundle
                // of 5 against a limit of 50 is refused.
                int count = 0;
                foreach (var item in Singleton<AccountInfo>.instance.equipments)
                {
                    if (item.Value.isEquip == 1)
                        continue;

                    ++count;
                }

                if (count + ResouceManager.instance.GetResItem(shop.ItemIndex).Amount > (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount)
                {

                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorItemFull"));
                    return;
                }
                break;
        }

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }

        // Category 6 gets no confirm box, so its click ends here.
        if (shop.Category != 6)
        {
            Singleton_PrefabUI<PopupMessageBox_WithImage>.instance.MessageBox(MessageBoxType.MBT_Both,
                                                                              string.Format(Localization.Get("BuyItemDesc"), shop.Name),
                                                                              shop.IconName,
                                                                              Localization.Get("BuyItemTitle"),
                                                                              OnConfirmBuyItem, "sound_Ui_lobby_shop_buy");
        }
    }

    protected virtual void OnConfirmBuyItem(bool bResult)
    {
        if (bResult)
        {
            switch (shop.BuyType)
            {
                // Name purchases do not buy yet. The input box's confirmation goes to
                // OnConfirmChangeName, which sends the request with the new name.
                case ResShop.EBuyType.Nickname:
                    
                    Singleton_PrefabUI<PopupUI_InputBox>.instance.OpenWindow(OnConfirmChangeName, 8, PopupUI_InputBox.EInputType.NickName, Localization.Get("NicknameChange"));
                    return;
                case ResShop.EBuyType.Guildname:
                    Singleton_PrefabUI<PopupUI_InputBox>.instance.OpenWindow(OnConfirmChangeName, 12, PopupUI_InputBox.EInputType.GuildName, Localization.Get("GuildnameChange"));
                    return;
            }

            // Cash purchases send no request from this method.
            if (shop.CashType != ResShop.ECashType.Cash)
            {
                WebProtocol_ShopBuy ShopBuy = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopBuy)) as WebProtocol_ShopBuy;
                if (ShopBuy != null)
                {
                    // ChangeName is 0 for a plain buy here, and 1 for a nickname or 2 for a guild
                    // name in OnConfirmChangeName.
                    bGetData = true;
                    ShopBuy.ChangeName = 0;
                    ShopBuy.ShopIndex = shop.Index;
                    // The same handler receives both success and failure.
                    ShopBuy.Request(AckBuy, AckBuy);
                }
            }
        }
    }

    void OnConfirmChangeName(bool bResult)
    {
        if (bResult)
        {
            WebProtocol_ShopBuy ShopBuy = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopBuy)) as WebProtocol_ShopBuy;
            if (ShopBuy != null)
            {
                if (shop.BuyType == ResShop.EBuyType.Guildname)
                {
                    ShopBuy.ChangeName = 2;
                }
                else
                    ShopBuy.ChangeName = 1;
                ShopBuy.StrName = Singleton_PrefabUI<PopupUI_InputBox>.instance.InputString;
                ShopBuy.ShopIndex = shop.Index;
                ShopBuy.Request(AckBuy, AckBuy);
            }
        }
    }

	protected virtual void AckBuy(int iErrorCode)
    {
		// Error code 0 means success, and only then is the purchase reported through the handler
		// singleton.
		if( iErrorCode == 0 )
		{
			Singleton<AdFrescaHandler>.instance.SendSoftItemPurchased(shop.Index.ToString(), shop.Name, shop.DiscountPrice, shop.CashType.ToString() );
		}
			
		// Reset on every reply, success or not, together with bGetData.
		Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.MinValue;
        bGetData = false;
    }

    private bool IsFreeShopItem()
    {
        // The entry links to another shop resource through FreeTimeIndex, and that resource's
        // Price is read as a cooldown in minutes.
        ResShop res = ResouceManager.instance.GetResShop(shop.FreeTimeIndex);
        if (res != null)
        {
            // With no recorded use, the free claim is available.
            if(!Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey(res.Index))
                return true;
            System.DateTime temptime = System.DateTime.MinValue;
            if (System.DateTime.TryParse(Singleton<AccountInfo>.instance.FreeShopCool[res.Index], out temptime))
            {
                // Example: last use at 10:00, server time 10:30 and Price 30 give 30 minutes, so
                // the item is free. An unparsable time counts as not free.
                if (Singleton<AccountInfo>.instance.serverTime.Subtract(temptime).TotalMinutes >= res.Price)
                    return true;
                return false;
            }
        }
        return false;
    }

    void OnDisable()
    {
        // Clearing shop makes OnClickBuy ignore clicks until new data is set.
        shop = null;
    }
}
