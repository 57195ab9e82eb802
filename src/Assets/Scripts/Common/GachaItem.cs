/*
 * Shows a gacha shop entry whose linked free-use entry can make a purchase free, with a countdown
 * until that free use comes back. Confirming a buy sends a shop-buy request, using the free
 * entry's index instead of the normal one while the account can still use it. A successful free
 * buy stamps the server time into the account's FreeShopCool map under shop.FreeTimeIndex.
 * UpdateCost then reads that stamp back to choose between the free label, the base price, or the
 * countdown. The countdown is the UpdateFreeCool coroutine, which runs until the cooldown ends.
 */
using UnityEngine;
using System;
using System.Collections;

public class GachaItem : ShopItem
{
	/// <summary>
	/// Holds the countdown title object; LbFreeOpenTime is its child label. The pair is shown only
	/// while UpdateFreeCool runs.
	/// </summary>
	GameObject	GmFreeOptime;
	UILabel		LbFreeOpenTime;

	/// <summary>
	/// Moment the free use comes back: the stored stamp plus the free entry's Price in minutes.
	/// </summary>
	DateTime	LastOpenTime;

	public override void Init()
	{
		base.Init();

		// Expects a child named LB_FreeOpenTimeTitle with an LB_FreeOpenTime child; the lookups
		// fail if either is missing.
		GmFreeOptime = transform.FindChild("LB_FreeOpenTimeTitle").gameObject;
		LbFreeOpenTime = GmFreeOptime.transform.FindChild("LB_FreeOpenTime").GetComponent< UILabel >();

		GmFreeOptime.SetActive( false );
	}

	protected override void OnConfirmBuyItem( bool bResult )
	{
		if( true == bResult )
		{	
			// Item purchase
			Singleton<AdFrescaHandler>.instance.SendSoftItemPurchased(shop.Index.ToString(), shop.Name, shop.DiscountPrice, shop.CashType.ToString());

			// The protocol instance comes from the controller, so its fields are set again before
			// every request.
			WebProtocol_ShopBuy protocol	= Singleton< WebClientController >.instance.GetProtocol( typeof( WebProtocol_ShopBuy ) ) as WebProtocol_ShopBuy;
			
			if( null != protocol )
			{
				bGetData = true;
				
				protocol.ChangeName	= 0;		// 이름 변경 0 유무

				//무료서비스가 상점아이디랑 같고 무료서비스 체크
				ResShop resShop = ResouceManager.instance.GetResShop( shop.FreeTimeIndex );

				// The free entry is sent only if it resolves and is usable right now; otherwise
				// the normal entry is bought.
				if( resShop != null && Singleton<AccountInfo>.instance.CheckCanUseFreeShop( resShop ) )
				{
					protocol.ShopIndex	= resShop.Index;
				}
				else
				{
					protocol.ShopIndex  = shop.Index;
				}		
				
				// AckBuy handles both callbacks and receives the error code.
				protocol.Request( AckBuy, AckBuy );
			}
		}
	}

	protected override void AckBuy( int iErrorCode )
	{
		// Resetting RefreshMessageTime to MinValue makes it read as the oldest possible time.
		Singleton< AccountInfo >.instance.RefreshMessageTime = DateTime.MinValue;
		
		bGetData = false;
		
		if( iErrorCode == 0 )
		{
			//무료서비스
			ResShop resShop = ResouceManager.instance.GetResShop( shop.FreeTimeIndex );

			// The same usability check as the request decides whether this buy counts as the free
			// use.
			if( resShop != null && Singleton<AccountInfo>.instance.CheckCanUseFreeShop( resShop ) )
			{
				if( !Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey( shop.FreeTimeIndex ) )
				{
					// The stamp is stored as text and later parsed back by DateTime.TryParse in
					// UpdateCost.
					Singleton<AccountInfo>.instance.FreeShopCool.Add( shop.FreeTimeIndex, Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss") );
				}
				else
				{
					Singleton<AccountInfo>.instance.FreeShopCool[ shop.FreeTimeIndex ] = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
				}

				// Refreshes at once so the label switches from free to the countdown.
				UpdateCost();
			}
			else
			{
				// Treasurer Opened
				Singleton<AdFrescaHandler>.instance.SendSoftItemPurchased(shop.Index.ToString(), shop.Name, shop.DiscountPrice, shop.CashType.ToString());
			}
		}
	}

	protected override void UpdateCost()
	{
		// Stops by name because the coroutine was started by name; this keeps two countdowns from
		// writing the same labels.
		StopCoroutine("UpdateFreeCool");

		if( GmFreeOptime.activeSelf == true )
		{
			GmFreeOptime.SetActive( false );
		}

		ResShop resShop = ResouceManager.instance.GetResShop( shop.FreeTimeIndex );

		if( resShop != null )
		{
			if( Singleton<AccountInfo>.instance.CheckCanUseFreeShop( resShop ) )
			{
				LbCost.text = Localization.Get( "FreeText" );
				LbDiscountCost.cachedGameObject.SetActive( false );
				GmFreeOptime.SetActive( false );
			}
			else
			{
				LastOpenTime = DateTime.MinValue;

				if( Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey( shop.FreeTimeIndex ) )
				{
					if( DateTime.TryParse( Singleton<AccountInfo>.instance.FreeShopCool[ shop.FreeTimeIndex ], out LastOpenTime ) )
					{
						// For example, a stamp of 10:00 and Price 240 give 14:00 as the time the
						// free use returns.
						LastOpenTime = LastOpenTime.AddMinutes( resShop.Price );

						base.UpdateCost();
						// base.UpdateCost shows the paid price, and the countdown then replaces it
						// with the free label once time runs out.
						StartCoroutine("UpdateFreeCool");
					}
				}
				else
				{
					// With no stamp recorded, the paid price is shown and no countdown starts.
					base.UpdateCost();
				}
			}
		}
		else
		{
			base.UpdateCost();
		}
	}

	IEnumerator UpdateFreeCool()
	{
		TimeSpan FreeRemainTime	= TimeSpan.Zero;

		GmFreeOptime.SetActive( true );

		while( true )
		{
			FreeRemainTime = LastOpenTime.Subtract( Singleton< AccountInfo >.instance.serverTime );

			// Zero or negative remaining time ends the loop and switches the label to free.
			if( FreeRemainTime <= TimeSpan.Zero )
			{
				LbCost.text = Localization.Get( "FreeText" );
				LbDiscountCost.cachedGameObject.SetActive( false );

				GmFreeOptime.SetActive( false );
				yield break;
			}

			Utility.Game.stringBuilder.Length = 0;
			// Days are folded into hours, so 1 day 2 h 5 m 9 s shows as 26:05:09.
			Utility.Game.stringBuilder.AppendFormat( "{0:D2}:{1:D2}:{2:D2}"
				, FreeRemainTime.Hours + (FreeRemainTime.Days * 24)
				, FreeRemainTime.Minutes
				, FreeRemainTime.Seconds
				);

			LbFreeOpenTime.text = Utility.Game.stringBuilder.ToString();

			// The builder is shared, so it is cleared on both sides of this use.
			Utility.Game.stringBuilder.Length = 0;

			// The label is refreshed every 0.3 seconds against the account's server time.
			yield return  new WaitForSeconds( 0.3f );
		}
	}
}
