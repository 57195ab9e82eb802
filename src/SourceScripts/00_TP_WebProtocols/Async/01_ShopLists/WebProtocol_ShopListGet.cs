/*
 * Refreshes shop product data from the server and records whether any package is still buyable.
 * Request posts packet type 78, and the reply arrives later in Ack_GetShopList. That handler
 * writes price, currency and sale state into the shared ResShop entries and upserts free-item
 * cooldowns into AccountInfo. It also stores the two lottery gauges and sets IsAckShopInfo before
 * calling Succeed.
 */
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ShopListGet : WebProtocol
{
	/// <summary>
	/// True once any Package product in the reply has issell_package above 0. For example, with two
	/// packages flagged 0 and 1 it ends true. Only Reset clears it.
	/// </summary>
	public bool bHasPackage = false;

	public int LotteryHeroGuage = 0;
	public int LotteryItemGuage = 0;

	public bool IsAckShopInfo = false;
	
	public
	WebProtocol_ShopListGet()
	{
		
	}
	
	/// <summary>
	/// Marks every ResShop as not for sale. A product the reply omits therefore stays unsold after
	/// a refresh that follows a Reset.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();

		LotteryHeroGuage = 0;
		LotteryItemGuage = 0;

		IsAckShopInfo = false;
		bHasPackage = false;

		// 판매 상태 초기화
		foreach ( KeyValuePair<int, ResShop> val in ResouceManager.instance.GetResShopDic() )
			val.Value.bIsSell = false;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	
	/// <summary>
	/// Returns false without posting when the base refuses. Otherwise it returns true at once,
	/// before the reply has been handled.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		// Post
		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();
		parameters.Add(new WebProtocol.Parameter("packet_type", "78"));
		StartCoroutine(httpPost(parameters, Ack_GetShopList));
		
		return true;
	}

	void Ack_GetShopList(bool bError, string result)
	{
		base.Ack(bError, result);
		
		// On a nonzero ErrorCode no shop data is touched and Succeed is not called.
		if (ErrorCode != 0)
		{
			return;
		}

		JSONNode ProductList = JsonData_Ack["product_list"];
		for ( int i = 0; i < ProductList.Count; ++i )
		{
			var Shop = ProductList[i];
			var Res = ResouceManager.instance.GetResShop(Shop["product_index"].AsInt);
			// Products the resource table does not know are skipped.
			if ( Res == null )
				continue;

			Res.CashType = (ResShop.ECashType)Shop["consume_type"].AsInt;
			Res.Price = Shop["price"].AsFloat;
			Res.DiscountPrice = Shop["discount_price"].AsFloat;
			Res.ItemIndex = Shop["item_index"].AsInt;
			Res.bCanBuy = Shop["issell_package"].AsInt > 0;
			Res.AddCrystal = Shop["add_crystal"].AsInt;

			// 판매 상태
			if (Res.BuyType == ResShop.EBuyType.AutoStart && int.Parse(Singleton<AccountInfo>.instance.Account.Level) < Utility.Game.AutoRestartLevel)
				Res.bIsSell = false;
			else
				Res.bIsSell = true;

			// 패키지는 하나만 구입 가능
			if (Res.BuyType == ResShop.EBuyType.Package)
			{
				// A package that is not buyable leaves the flag unchanged, so one buyable package
				// is enough.
				if (Res.bCanBuy)
					bHasPackage = true;
			}
			
		}

		JSONNode FreeShopList = JsonData_Ack["free_shop_cooltime"];
		for ( int i = 0; i < FreeShopList.Count; ++i )
		{
			var ItemData = FreeShopList[i];
			int ItemID = ItemData["item_index"].AsInt;
			// Upsert: listed items get the new cooldown string, and items absent from the reply
			// keep their old entry.
			if(Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey(ItemID) == false)
			{
				Singleton<AccountInfo>.instance.FreeShopCool.Add(ItemID, ItemData["cooltime"].Value);
			}
			else
			{
				Singleton<AccountInfo>.instance.FreeShopCool[ItemID] = ItemData["cooltime"].Value;
			}
		}
		
		LotteryHeroGuage = JsonData_Ack["lottery_reward_hero"].AsInt;
		LotteryItemGuage = JsonData_Ack["lottery_reward_item"].AsInt;

		IsAckShopInfo = true;
		Succeed(result);
	}
}
