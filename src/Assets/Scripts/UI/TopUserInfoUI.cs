/*
 * Shows the player's gem, gold, key and heart counts in the lobby's top bar and sends its buttons
 * to the shop or the recharge popup. Awake caches the lobby controller, the shop panel and the
 * labels. Start and OnEnable start a coroutine that rereads the account data from AccountInfo
 * every 0.2 seconds. The key timer reads MAX once keys reach their cap.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class TopUserInfoUI : MonoBehaviour
{
	public bool bMainLobbyTop = false;
	
	UILabel Label_KeyCount;
	UILabel Label_KeyChargeTime;
	UILabel Label_Gold;
	UILabel Label_Gem;

	GameObject Heart;
	UILabel Label_HeartCount;
	StringBuilder stringBuilder = new StringBuilder();

	bool bIsStarted = false;

	ShopUI shop;
	MainLobbyController MainCtrl;
	
	/// <summary>
	/// Finds the lobby controller, the shop under the UI camera and every label by its path in the
	/// hierarchy. GameObject.Find returns null when the name is absent, so the GetComponent call
	/// after it would then throw.
	/// </summary>
	void Awake()
	{
		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
		Transform Tr_UICam = GameObject.Find("UICamera").transform;
		shop = Tr_UICam.FindChild("ShopUI").GetComponent<ShopUI>();

		Label_KeyCount		= transform.FindChild("Bt_Key/Label_Count").GetComponent<UILabel>();
		Label_KeyChargeTime	= transform.FindChild("Bt_Key/Label_Time").GetComponent<UILabel>();
		Label_Gold			= transform.FindChild("Bt_Gold/Label_Count").GetComponent<UILabel>();
		Label_Gem			= transform.FindChild("Bt_Gem/Label_Count").GetComponent<UILabel>();

		Heart = transform.FindChild("Bt_Heart").gameObject;
		Label_HeartCount = Heart.transform.FindChild("Label_Count").GetComponent<UILabel>();
	}

	// Use this for initialization
	void Start ()
	{
		bIsStarted = true;
		StartTick();
	}

	/// <summary>
	/// The tick runs only when the web client reports itself usable. Otherwise the labels keep the
	/// text the prefab gave them.
	/// </summary>
	void StartTick()
	{
		if ( Singleton<WebClientController>.instance.IsUsable )
		{
			StartCoroutine(Tick());
		}
	}

	IEnumerator Tick()
	{
		while(true)
		{
			UpdateData();

			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Unity stops a behaviour's coroutines when its GameObject is deactivated, so the tick is
	/// started again here. bIsStarted skips the first enable, which comes before Start, so the tick
	/// is not started twice.
	/// </summary>
	void OnEnable()
	{
		if ( bIsStarted == true )
		{
			StartTick();
		}
	}
	
	void UpdateData()
	{
		Label_Gem.text			= Utility.Game.GetNumberDisplayFormat( Singleton<AccountInfo>.instance.Account.Gem );
		Label_Gold.text			= Utility.Game.GetNumberDisplayFormat( Singleton<AccountInfo>.instance.Account.Gold );

		stringBuilder.Length = 0;
		stringBuilder.AppendFormat("{0}/{1}", Singleton<AccountInfo>.instance.Account.Key, Singleton<AccountInfo>.instance.Account.Key_Max);
		Label_KeyCount.text	= stringBuilder.ToString();

		int iRemainedTime = Mathf.FloorToInt(Singleton<AccountInfo>.instance.Account.Key_PassedTimeAfterUpdated);
		// Key and Key_Max are strings parsed as integers on every tick. Once the count reaches the
		// cap, the timer shows MAX instead of a countdown.
		if (int.Parse(Singleton<AccountInfo>.instance.Account.Key) >= int.Parse(Singleton<AccountInfo>.instance.Account.Key_Max))
		{
			Label_KeyChargeTime.text = "MAX";
		}
		else
		{
			Label_KeyChargeTime.text = Utility.Game.GetRemainedTimeFormat(iRemainedTime, 300);
		}

		// A hidden heart button leaves its label unchanged.
		if ( Heart.activeSelf )
		{
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("{0}/{1}", Singleton<AccountInfo>.instance.Account.Heart, Singleton<AccountInfo>.instance.Account.Heart_Max);
			Label_HeartCount.text = stringBuilder.ToString();
		}
	}

	public void OnClickShop_Key()
	{
		// Returns when the top of the screen stack is already the shop. Otherwise it preselects
		// tab 0 before the lobby controller opens the shop. The gold button uses tab 1.
		if( ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop )
			return;
	
		shop.SetInitTabNum( 0, 0.0f );
		MainCtrl.OnClickShopUI();
	}

	public void OnClickShop_Jewel()
	{
		Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop( false );
	}

	public void OnClickShop_Gold()
	{
		if( ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop )
			return;

		shop.SetInitTabNum( 1, 0.0f );
		MainCtrl.OnClickShopUI();
	}
}
