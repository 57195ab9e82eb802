/*
 * Draws one shop box that can slide open to show a base offer, an optional extra offer and a
 * free-open cooldown, and buys them through the server. The shops array holds the base product at
 * 0, its linked product at 1 and the free-time product at 2, and ShopSelectIndex picks which one a
 * click buys. Init must run first to cache widgets, then SetShopItemInfo fills the array and both
 * faces. A buy click checks currency and inventory room, asks for confirmation and sends
 * WebProtocol_ShopBuy. AckBuy can then record the free-open time and start the UpdateFreeCool
 * countdown, while ClosedSlide and OpenShopItem animate the panel between its two positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopItemPlus : MonoBehaviour
{
	/// <summary>
	/// True while a buy request is in flight. OnClickBuy ignores clicks until AckBuy clears it.
	/// </summary>
	bool bGetData = false;
	/// <summary>
	/// True when the free product can be claimed. OnClickBuyBase then buys shops[2] instead of
	/// shops[0].
	/// </summary>
	bool bFreeState = false;
	int ShopSelectIndex = 0;
	ShopUI shopUI;
	UILabel LbCost;
	UILabel LbEventText;
	UILabel LbDiscountCost;
	UISprite SpCostIcon;
	UILabel ShopItemDesc;
	UILabel ShopItemName;
	UISprite ShopItemIcon;
	GameObject FreeOpen;
	UILabel LbFreeOpenTime;
	GameObject SpSale;

	UILabel S_LbFreeOpenTime;
	GameObject S_FreeOpen;
	GameObject S_BaseProduct;
	GameObject S_ExProduct;
	UILabel BaseCost;
	UILabel BaseDiscountCost;

	ResShop[] shops = new ResShop[3];

	/// <summary>
	/// True when the panel rests closed. UpdateFreeCool picks which face's countdown label to write
	/// from this flag.
	/// </summary>
	bool bClosed = false;
	/// <summary>
	/// True while a slide coroutine runs. It blocks a second slide from starting.
	/// </summary>
	bool bSlideAnim = false;
	/// <summary>
	/// The clipped panel moved by the slide coroutines. Its clip y is kept at minus its local y, so
	/// the visible window stays put while the content moves.
	/// </summary>
	UIPanel MoveParent;
	public void Init(ShopUI InShopUI)
	{
		shopUI = InShopUI;

		ShopItemName = transform.FindChild("LB_ShopItemName").GetComponent<UILabel>();
		MoveParent = transform.FindChild("Parent").GetComponent<UIPanel>();

		Transform ClosedBox = MoveParent.transform.FindChild("ClosedBox");
		LbCost = ClosedBox.FindChild("Cost/LB_Cost").GetComponent<UILabel>();
		LbDiscountCost = ClosedBox.FindChild("Cost/LB_DiscountCost").GetComponent<UILabel>();
		SpCostIcon = ClosedBox.FindChild("Cost/SP_CostIcon").GetComponent<UISprite>();
		ShopItemDesc = ClosedBox.FindChild("LB_ShopItemDesc").GetComponent<UILabel>();
		ShopItemIcon = ClosedBox.FindChild("SP_ShopItemIcon").GetComponent<UISprite>();
		SpSale = ClosedBox.FindChild("SpSale").gameObject;
		LbEventText = SpSale.transform.FindChild("Label").GetComponent<UILabel>();
		FreeOpen = ClosedBox.FindChild("FreeOpenInfo").gameObject;
		LbFreeOpenTime = FreeOpen.transform.FindChild("LbFreeOpenTime").GetComponent<UILabel>();

		S_BaseProduct = MoveParent.transform.FindChild("OpenBox/BaseShop").gameObject;
		S_FreeOpen = S_BaseProduct.transform.FindChild("FreeOpen").gameObject;
		S_LbFreeOpenTime = S_FreeOpen.transform.FindChild("LbFreeOpenTime").GetComponent<UILabel>();

		S_ExProduct = MoveParent.transform.FindChild("OpenBox/ExShop").gameObject;
		ShopSelectIndex = 0;
	}
	public void SetShopItemInfo(ResShop ResBase)
	{
		// Each new item starts closed, not sliding and not free, until SetSecondsPage decides the
		// free state.
		bFreeState = false;
		bSlideAnim = false;
		bClosed = true;

		shops[0] = ResBase;
		// shops[1] can be null. SetSecondsPage checks for it before showing the extra offer.
		ResShop LinkResShop = ResouceManager.instance.GetResShop(ResBase.LinkedIndex);
		shops[1] = LinkResShop;

		ShopItemName.text = ResBase.Name;
		ShopItemIcon.spriteName = ResBase.IconName;
		ShopItemDesc.text = ResBase.ItemDesc;

		// A non-empty ShopEventType shows the sale badge with that text as its label.
		if (!string.IsNullOrEmpty(ResBase.ShopEventType))
		{
			SpSale.SetActive(true);
			LbEventText.text = ResBase.ShopEventType;
		}
		else
		{
			SpSale.SetActive(false);
		}

		switch (ResBase.CashType)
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
		//seconds
		SetSecondsPage();
	}

	/// <summary>
	/// Fills the open face. BaseCost and BaseDiscountCost are first looked up here, not in Init,
	/// and ChangeFreeState writes to them, so they must exist before ChangeFreeState runs.
	/// </summary>
	void SetSecondsPage()
	{
		BaseCost = S_BaseProduct.transform.FindChild("Cost/LB_Cost").GetComponent<UILabel>();
		BaseDiscountCost = S_BaseProduct.transform.FindChild("Cost/LB_DiscountCost").GetComponent<UILabel>();
		UISprite S_SpCostIcon = S_BaseProduct.transform.FindChild("Cost/SP_CostIcon").GetComponent<UISprite>();

		switch (shops[0].CashType)
		{
			case ResShop.ECashType.Cash:
			S_SpCostIcon.spriteName = "CashIcon";
				break;
			case ResShop.ECashType.Jewel:
			S_SpCostIcon.spriteName = "MenuJewel";
				break;
			case ResShop.ECashType.Gold:
			S_SpCostIcon.spriteName = "MenuGold";
				break;
			case ResShop.ECashType.Heart:
			S_SpCostIcon.spriteName = "MenuHeart";
				break;
		}
		UILabel S_Btn = S_BaseProduct.transform.FindChild("BtOpen/Label").GetComponent<UILabel>();
		string Key = string.Empty;
		// The button key depends on BuyType. The count in the label is the item's Amount, or 1
		// when the item record is missing.
		if (shops[0].BuyType == ResShop.EBuyType.Hero)
			Key = "InviteHeroCount";
		else
			Key = "OpenItemCount";
		ItemRes Item = ResouceManager.instance.GetResItem(shops[0].ItemIndex);
		int iCount = 1;
		if(Item != null)
		{
			iCount = Item.Amount;
		}
		S_Btn.text = string.Format(Localization.Get(Key), iCount);

		FreeOpen.SetActive(false);
		S_FreeOpen.SetActive(false);

		// The free product's Price is its cooldown in minutes. With no stored open time the claim
		// is ready at once. Opened 100 minutes ago with Price 240, it stays locked while
		// UpdateFreeCool counts down the last 140 minutes. If the stored text fails to parse,
		// neither branch runs.
		ResShop res2 = ResouceManager.instance.GetResShop(shops[0].FreeTimeIndex);
		shops[2] = res2;
		if (res2 != null)
		{
			System.DateTime LastOpenTime = System.DateTime.MinValue;
			if (Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey(res2.Index))
			{
				if (System.DateTime.TryParse(Singleton<AccountInfo>.instance.FreeShopCool[res2.Index], out LastOpenTime))
				{
					if (Singleton<AccountInfo>.instance.serverTime.Subtract(LastOpenTime).TotalMinutes > res2.Price)
					{
						ChangeFreeState(true);
					}
					else
					{
						ChangeFreeState(false);
						StartCoroutine(UpdateFreeCool(LastOpenTime, res2.Price));
					}
				}
			}
			else
			{
				ChangeFreeState(true);
			}
		}
		else
		{
			// With no free product the priced state is shown, and passing false keeps both
			// countdown boxes hidden.
			ChangeFreeState(false, false);
		}

		// The extra offer is shown only when the linked record exists and bIsSell is set.
		if (shops[1] != null && shops[1].bIsSell)
		{
			if(!S_ExProduct.gameObject.activeSelf)
				S_ExProduct.gameObject.SetActive(true);
			UILabel S_Ex_LbCost = S_ExProduct.transform.FindChild("Cost/LB_Cost").GetComponent<UILabel>();
			UILabel S_Ex_LbDiscountCost = S_ExProduct.transform.FindChild("Cost/LB_DiscountCost").GetComponent<UILabel>();
			S_Ex_LbCost.text = string.Format("{0:N0}", shops[1].Price);
			// The discount label appears only when DiscountPrice differs from Price.
			if (shops[1].Price == shops[1].DiscountPrice)
			{
				S_Ex_LbDiscountCost.gameObject.SetActive(false);
			}
			else
			{
				S_Ex_LbDiscountCost.gameObject.SetActive(true);
				S_Ex_LbDiscountCost.text = string.Format("{0:N0}", shops[1].DiscountPrice);
			}

			UISprite S_Ex_LbCostIcon = S_ExProduct.transform.FindChild("Cost/SP_CostIcon").GetComponent<UISprite>();
			switch (shops[1].CashType)
			{
				case ResShop.ECashType.Cash:
					S_Ex_LbCostIcon.spriteName = "CashIcon";
					break;
				case ResShop.ECashType.Jewel:
					S_Ex_LbCostIcon.spriteName = "MenuJewel";
					break;
				case ResShop.ECashType.Gold:
					S_Ex_LbCostIcon.spriteName = "MenuGold";
					break;
				case ResShop.ECashType.Heart:
					S_Ex_LbCostIcon.spriteName = "MenuHeart";
					break;
			}
			UILabel S_Ex_Btn = S_ExProduct.transform.FindChild("BtOpen/Label").GetComponent<UILabel>();
			if (shops[1].BuyType == ResShop.EBuyType.Hero)
				Key = "InviteHeroCount";
			else
				Key = "OpenItemCount";
			ItemRes Item2 = ResouceManager.instance.GetResItem(shops[1].ItemIndex);
			iCount = 1;
			if (Item2 != null)
			{
				iCount = Item2.Amount;
			}
			S_Ex_Btn.text = string.Format(Localization.Get(Key),iCount);
		}
		else
		{
			S_ExProduct.gameObject.SetActive(false);
		}
	}
	void ErrorLowJewel(bool bResult)
	{
		// A yes answer to the low-jewel popup opens the recharge shop.
		if (bResult)
		{
			Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(true);
		}
	}
	void ErrorLowGold(bool bResult)
	{
		// A yes answer to the low-gold popup switches the shop UI to tab 1.
		if (bResult)
		{
			shopUI.tabs.ForceClickTab(1);
		}
	}

	public void OnClickBuyBase()
	{
		// While the free state holds, the base button claims the free product at index 2.
		// Otherwise it buys the base product.
		if (bFreeState)
		{
			ShopSelectIndex = 2;
		}
		else
		{
			ShopSelectIndex = 0;
		}
		OnClickBuy();
	}
	public void OnClickBuySeconds()
	{
		ShopSelectIndex = 1;
		OnClickBuy();
	}
	void OnClickBuy()
	{
		if (UIButton.DisableAll)
			return;

		ResShop SelectedShopItemPlus = shops[ShopSelectIndex];
		// A missing record or a pending request ignores the click.
		if (SelectedShopItemPlus == null || bGetData)
			return;

		// Free claims skip the balance check. Balances are strings parsed with int.Parse and
		// compared with DiscountPrice. Jewel and Gold shortfalls offer a way to get more, while
		// Heart only informs.
		if (ShopSelectIndex != 2)
		{
			switch (SelectedShopItemPlus.CashType)
			{
				case ResShop.ECashType.Jewel:
					if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < SelectedShopItemPlus.DiscountPrice)
					{
						Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ErrorLowJewel"),
							new ResultDelegate(ErrorLowJewel), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
						return;
					}
					break;
				case ResShop.ECashType.Heart:
					if (int.Parse(Singleton<AccountInfo>.instance.Account.Heart) < SelectedShopItemPlus.DiscountPrice)
					{
						Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowHeart"),
							null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
						return;
					}
					break;
				case ResShop.ECashType.Gold:
					if (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) < SelectedShopItemPlus.DiscountPrice)
					{
						Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ErrorLowGold"),
							new ResultDelegate(ErrorLowGold), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
						return;
					}
					break;
			}
		}

		// A Hero buy is refused when current heroes plus the item's Amount exceed
		// MaxHeroInvenCount, for example 48 + 5 > 50. An Item buy counts only unequipped equipment
		// (isEquip not 1) against MaxItemInvenCount.
		switch (SelectedShopItemPlus.BuyType)
		{
			case ResShop.EBuyType.Hero:
				if (Singleton<AccountInfo>.instance.heroes.Count + ResouceManager.instance.GetResItem(SelectedShopItemPlus.ItemIndex).Amount > Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHeroFull"),
						null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
					return;
				}
				break;
			case ResShop.EBuyType.Item:
				int ItemCount = 0;
				foreach (KeyValuePair<string, EquipmentInfo> item in Singleton<AccountInfo>.instance.equipments)
				{
					if (item.Value.isEquip == 1)
						continue;
					ItemCount++;
				}
				if (ItemCount + ResouceManager.instance.GetResItem(SelectedShopItemPlus.ItemIndex).Amount > Singleton<AccountInfo>.instance.Account.MaxItemInvenCount)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorItemFull"),
						null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
					return;
				}
				break;
		}

		if (PopupUI_Tutorial.IsTutorial())
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();

		Singleton_PrefabUI<PopupMessageBox_WithImage>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("BuyItemDesc"), SelectedShopItemPlus.Name),
			SelectedShopItemPlus.IconName, Localization.Get("BuyItemTitle"),
			OnConfirmBuyItem, "sound_Ui_lobby_shop_buy");
	}

	void OnConfirmBuyItem(bool bResult)
	{
		if (bResult)
		{
			// ShopSelectIndex still holds the value set by the click that opened this popup.
			ResShop Buy = shops[ShopSelectIndex];
			Singleton<AdFrescaHandler>.instance.SendSoftItemPurchased(Buy.Index.ToString(), Buy.Name, Buy.DiscountPrice, Buy.CashType.ToString());

			WebProtocol_ShopBuy GetBuy = (WebProtocol_ShopBuy)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopBuy));
			if (GetBuy != null)
			{
				// bGetData is set before the request is sent. Success and error both call AckBuy,
				// which clears it.
				bGetData = true;
				GetBuy.ChangeName = 0;
				GetBuy.ShopIndex = Buy.Index;

				GetBuy.Request(AckBuy, AckBuy);
			}
		}
	}
	void AckBuy(int iErrorCode)
	{
		// Runs on every reply, whether it succeeded or failed.
		Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.MinValue;
		bGetData = false;
		// Only a successful free claim stores server time as the free product's open time, in the
		// format SetSecondsPage parses. When the check below passes, it locks the free state and
		// starts the countdown.
		if (ShopSelectIndex == 2 && iErrorCode == 0)
		{
			if (bFreeState)
			{
				bFreeState = false;
				if (!Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey(shops[2].Index))
				{
					Singleton<AccountInfo>.instance.FreeShopCool.Add(shops[2].Index, Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss"));
				}
				else
				{
					Singleton<AccountInfo>.instance.FreeShopCool[shops[2].Index] = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
				}

				System.DateTime LastOpenTime = System.DateTime.MinValue;
				if (System.DateTime.TryParse(Singleton<AccountInfo>.instance.FreeShopCool[shops[2].Index], out LastOpenTime))
				{
					if (LastOpenTime.Subtract(Singleton<AccountInfo>.instance.serverTime).TotalMinutes <= shops[2].Price)
					{
						ChangeFreeState(false);
						StartCoroutine(UpdateFreeCool(LastOpenTime, shops[2].Price));
					}
				}
			}
		}
	}

	/// <summary>
	/// Switches both faces between free and priced display. Countdown boxes show only when not free
	/// and bShowFreeTime is true. The priced display reads shops[0].
	/// </summary>
	void ChangeFreeState(bool Active, bool bShowFreeTime = true)
	{
		bFreeState = Active;
		FreeOpen.SetActive(!Active && bShowFreeTime);
		S_FreeOpen.SetActive(!Active && bShowFreeTime);
		if (bFreeState)
		{
			LbCost.text = Localization.Get("FreeText");
			LbDiscountCost.gameObject.SetActive(false);
			BaseCost.text = Localization.Get("FreeText");
			BaseDiscountCost.gameObject.SetActive(false);
		}
		else
		{
			LbCost.text = string.Format("{0:N0}", shops[0].Price);
			if (shops[0].Price == shops[0].DiscountPrice)
			{
				LbDiscountCost.gameObject.SetActive(false);
			}
			else
			{
				LbDiscountCost.gameObject.SetActive(true);
				LbDiscountCost.text = string.Format("{0:N0}", shops[0].DiscountPrice);
			}

			BaseCost.text = string.Format("{0:N0}", shops[0].Price);
			if (shops[0].Price == shops[0].DiscountPrice)
			{
				BaseDiscountCost.gameObject.SetActive(false);
			}
			else
			{
				BaseDiscountCost.gameObject.SetActive(true);
				BaseDiscountCost.text = string.Format("{0:N0}", shops[0].DiscountPrice);
			}
		}
	}
	/// <summary>
	/// Counts down to LastOpenTime plus MaxCool minutes, refreshing every 0.3 s. At zero or below
	/// it turns on the free state and ends. Hours include whole days, so 1 day 2 h 5 min 9 s shows
	/// as 26:05:09.
	/// </summary>
	IEnumerator UpdateFreeCool(System.DateTime LastOpenTime, float MaxCool)
	{
		LastOpenTime = LastOpenTime.AddMinutes(MaxCool);
		var FreeRemainTime = System.TimeSpan.Zero;
		while (true)
		{
			FreeRemainTime = LastOpenTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
			if (FreeRemainTime <= System.TimeSpan.Zero)
			{
				ChangeFreeState(true);
				yield break;
			}
			// Only the countdown label on the face that bClosed marks as visible is updated.
			if (bClosed)
			{
				LbFreeOpenTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", FreeRemainTime.Hours + (FreeRemainTime.Days * 24), FreeRemainTime.Minutes, FreeRemainTime.Seconds);
			}
			else
			{
				S_LbFreeOpenTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", FreeRemainTime.Hours + (FreeRemainTime.Days * 24), FreeRemainTime.Minutes, FreeRemainTime.Seconds);
			}
			yield return new WaitForSeconds(0.3f);
		}
	}

	public void ClosedSlide()
	{
		if (bSlideAnim || bClosed)
			return;

		bSlideAnim = true;
		bClosed = true;
		StartCoroutine(AnimateUpdateDownSlide());
	}
	public void OpenShopItem()
	{
		if (bSlideAnim || !bClosed)
			return;

		if (PopupUI_Tutorial.IsTutorial())
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();

		bSlideAnim = true;
		bClosed = false;
		StartCoroutine(AnimateUpdateUpSlide());
	}

	/// <summary>
	/// The step doubles from 0.01 while it is below 165. From y 0 the moves are 0.02, 0.04 and so
	/// on up to 163.84, a total of 327.66 after 14 steps. The next move of 327.68 passes 330 and is
	/// clamped, so the slide takes about 15 waits of 0.03 s.
	/// </summary>
	IEnumerator AnimateUpdateUpSlide()
	{
		float fDelta = 0.01f;
		Vector3 vDefaultPos = MoveParent.cachedTransform.localPosition;
		Vector4 vClip = MoveParent.clipRange;

		while (true)
		{
			if (fDelta < 165)
				fDelta += fDelta;
			vDefaultPos.y += fDelta;
			// The open position is y 330 with clip y -330. Only this end clears bSlideAnim and
			// advances the tutorial.
			if (vDefaultPos.y >= 330)
			{
				vDefaultPos.y = 330;
				vClip.y = -330;
				MoveParent.clipRange = vClip;
				MoveParent.cachedTransform.localPosition = vDefaultPos;
				bSlideAnim = false;
				if (PopupUI_Tutorial.IsTutorial())
					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
				yield break;
			}
			// Offsetting the clip opposite to the move keeps the clip window fixed on screen.
			vClip.y = -1 * vDefaultPos.y;
			MoveParent.clipRange = vClip;
			MoveParent.cachedTransform.localPosition = vDefaultPos;
			yield return new WaitForSeconds(0.03f);
		}
	}
	/// <summary>
	/// The mirror of the upward slide: it starts from a step of -0.01 and ends clamped at y 0 with
	/// clip y 0.
	/// </summary>
	IEnumerator AnimateUpdateDownSlide()
	{
		float fDelta = -0.01f;
		Vector3 vDefaultPos = MoveParent.cachedTransform.localPosition;
		Vector4 vClip = MoveParent.clipRange;
		while (true)
		{
			if (fDelta > -165)
				fDelta += fDelta;
			vDefaultPos.y += fDelta;

			if (vDefaultPos.y <= 0)
			{
				vDefaultPos.y = 0;
				vClip.y = 0;
				MoveParent.clipRange = vClip;
				MoveParent.cachedTransform.localPosition = vDefaultPos;
				bSlideAnim = false;
				yield break;
			}
			vClip.y = -1 * vDefaultPos.y;
			MoveParent.clipRange = vClip;
			MoveParent.cachedTransform.localPosition = vDefaultPos;
			yield return new WaitForSeconds(0.03f);
		}
	}
	void OnDisable()
	{
		// Clears the three records and snaps the panel back to the closed position. The state
		// flags are reset by SetShopItemInfo, not here.
		for (int i = 0; i < shops.Length; ++i)
			shops[i] = null;
		MoveParent.cachedTransform.localPosition = Vector3.zero;
		Vector4 vClip = MoveParent.clipRange;
		vClip.y = 0;
		MoveParent.clipRange = vClip;
	}

	public void OnCloseSlide()
	{
		ClosedSlide();
	}
}
