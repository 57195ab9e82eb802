/*
 * Five reward slots show the newbie reward list and let the player claim the next entry. While
 * NewbieRewardIndex is below 5, the slots show list entries 0–4 as timed rewards. After that, they
 * show a window of five level rewards, starting at entry 5 and moving forward by five for each
 * level tier reached. Init caches the slot widgets, hides the popup and may ask the server to
 * start the timer. OpenPopup and the refresh paths call InitData, which sets bCanTake and
 * CurrentRewardInfo. OnClickTakeReward and AckReward read those two fields to send the claim and
 * redraw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupUI_TimeLevelReward : Singleton_PrefabUI<PopupUI_TimeLevelReward> 
{
	/// <summary>
	/// Sets the slot count, and also the first list index for level rewards, because entries 0–4
	/// are the timed rewards.
	/// </summary>
	const int TimeRewardCount = 5;
	/// <summary>
	/// Holds the widgets of one slot. SetRewardData shows exactly one of HeroInfo, ItemInfo or
	/// EtcInfo, and Complete marks an entry already claimed.
	/// </summary>
	class SRewardInfo
	{
		public GameObject Parent;
		public GameObject HeroInfo;
		public GameObject ItemInfo;
		public GameObject EtcInfo;
		public UILabel LbItemName;
		public UISprite SpGrade;
		public UILabel LbTitle;
		public GameObject Complete;
	}
	
	SRewardInfo[] RewardInfos;
	/// <summary>
	/// Holds the first takeable slot found by the Init*RewardInfos methods. OnClickTakeReward reads
	/// it for its inventory checks, and OnClickClose clears it.
	/// </summary>
	SRewardInfo CurrentRewardInfo;
	UILabel LbCurrentLevel;

	/// <summary>
	/// Gates both the take button and OnClickTakeReward. It is reset on every InitData and cleared
	/// while a claim request is in flight.
	/// </summary>
	bool bCanTake = false;
	UIButton BtTake;
	Transform SpRewardTarget;

	public override void Init()
	{
		// The anchors are collected first so that each one can be pointed at the UI camera after
		// reparenting.
		UIAnchor[] Anchors = base.gameObject.GetComponentsInChildren<UIAnchor>();
		GameObject UICam = GameObject.FindGameObjectWithTag("UICamera");
		if( UICam != null )
		{
			// Moving the popup under the UI camera with a reset transform and the camera's layer
			// lets that camera render it.
			base.gameObject.transform.parent = UICam.transform;
			NGUITools.SetLayer( base.gameObject, UICam.layer );
			base.gameObject.transform.localPosition = Vector3.zero;
			base.gameObject.transform.localRotation = Quaternion.identity;
			base.gameObject.transform.localScale = Vector3.one;
			
			for (int i = 0; i < Anchors.Length; ++i)
				Anchors[i].uiCamera = UICam.GetComponent<Camera>();
			
		}

		Transform Parent = transform.FindChild( "Anchor_Center/PnCenter" );
		Transform Root = Parent.FindChild( "MainBody/Grid" );
		SpRewardTarget = Parent.transform.FindChild( "MainBody/SpRewardTarget" );
		RewardInfos = new SRewardInfo[TimeRewardCount];
		for( int cnt = 0; cnt < RewardInfos.Length; ++cnt )
		{
            // Each slot is looked up by name, TimeRewardItem0 to TimeRewardItem4, under the grid.
            Transform chd_root = Root.FindChild("TimeRewardItem" + cnt);
            SRewardInfo tmp = new SRewardInfo();
			tmp.Parent = chd_root.gameObject;
			tmp.HeroInfo = chd_root.FindChild("HeroBoxInfo").gameObject;
            tmp.ItemInfo = chd_root.FindChild("ItemBoxInfo").gameObject;
            tmp.EtcInfo = chd_root.FindChild("EtcBoxInfo").gameObject;
            tmp.SpGrade = chd_root.FindChild("SpStar").GetComponent<UISprite>();
            tmp.LbItemName = chd_root.FindChild("LbBoxName").GetComponent<UILabel>();
            tmp.LbTitle = chd_root.FindChild("LbTitle").GetComponent<UILabel>();
            tmp.Complete = chd_root.FindChild("SpComplete").gameObject;
			RewardInfos[cnt] = tmp;
		}
		
		BtTake = Parent.FindChild("BT_Confirm").GetComponent<UIButton>();
		
		LbCurrentLevel = Parent.FindChild( "MainBody/LbCurLevel" ).GetComponent<UILabel>();
		
		// Asks the server to start the reward timer (StartTimeCount = 1) for an account under the
		// start level that has timed rewards left and no next time set yet. RequestState then
		// stores the next claim time.
		if(int.Parse(Singleton<AccountInfo>.instance.Account.Level) < ResouceManager.instance.NewbieStartLevel &&
		   Singleton<AccountInfo>.instance.Account.NewbieRewardIndex < 5 && Singleton<AccountInfo>.instance.NewbieRewardNextTime <= DateTime.MinValue ) 
		{
			WebProtocol_NewbieRewardTake protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_NewbieRewardTake)) as WebProtocol_NewbieRewardTake;
			protocol.StartTimeCount = 1;
			protocol.Request( RequestState, RequestState );
		}

        // The popup stays hidden until OpenPopup shows it.
        base.gameObject.SetActive(false);
    }
	
	public override void PressBackKey()
	{
		OnClickClose();
	}

    /// <summary>
    /// On success, the next claim time is server time plus the current reward's Value in minutes,
    /// plus 2 seconds. For example, Value 10 gives server time + 10 min 2 s.
    /// </summary>
    void RequestState(int iErrorCode )
	{
		if( iErrorCode == 0 )
		{
			// NewbieRewardIndex points at the next unclaimed entry, because entries below it are
			// drawn as complete.
			ResNewbieReward rewardObj = ResouceManager.instance.ListNewbieReward[Singleton<AccountInfo>.instance.Account.NewbieRewardIndex];
			DateTime time = Singleton<AccountInfo>.instance.serverTime.AddMinutes((double)rewardObj.Value).AddSeconds(2.0);
			Singleton<AccountInfo>.instance.NewbieRewardNextTime = time;
		}
	}



	public void OpenPopup( ResultDelegate InResultDelegate = null )
	{
		// Calling this while the popup is already shown returns at once, so the delegate and data
		// are not set again.
		if(gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}
		else
		{
			return;
		}

		UIButton.DisableAll = false;

		um = InResultDelegate;
		InitData();
	}

	void InitData()
	{
		// Starts each redraw as not takeable; only the slot-filling method chosen below can set
		// this to true.
		bCanTake = false;

		// Once five rewards are claimed, the popup switches from timed rewards to level rewards.
		if (Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 5)
		{
			transform.FindChild( "Anchor_Center/PnCenter/LB_Title" ).GetComponent<UILabel>().text = Localization.Get ("LevelRewardTitle");
			InitLevelRewardInfos (int.Parse(Singleton<AccountInfo>.instance.Account.Level));
		}
		else
		{
			transform.FindChild( "Anchor_Center/PnCenter/LB_Title" ).GetComponent<UILabel>().text = Localization.Get ("TimeRewardTitle");
			InitTimeRewardInfos ();
		}
		
		// The button and the target marker follow bCanTake, so the marker is hidden when nothing
		// can be taken.
		BtTake.isEnabled = bCanTake;
		
		if( SpRewardTarget.gameObject.activeSelf != bCanTake )
		{
			SpRewardTarget.gameObject.SetActive( bCanTake );
		}
		
		LbCurrentLevel.text = string.Format( Localization.Get ("CurrentLevelDesc"),Singleton<AccountInfo>.instance.Account.Level );
	}

	public void OnClickClose()
	{
        CurrentRewardInfo = null;

		base.CloseWindow();
	}

	void InitLevelRewardInfos( int Level )
	{
		// Picks the five-entry window. Example: Level 45, NewbieRewardIndex 12, list count 20
		// passes only the first tier (+5), giving offset 10, so the slots show entries 10–14.
		int iOffsetIndex = TimeRewardCount;
		
		if (Level > 30 && Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 10
		    && ResouceManager.instance.ListNewbieReward.Count > 10)
		{
			iOffsetIndex += 5;
		}
		
		if (Level > 60 && Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 15
		    && ResouceManager.instance.ListNewbieReward.Count > 15)
		{
			iOffsetIndex += 5;
		}
		
		if (Level > 90 && Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 20
		    && ResouceManager.instance.ListNewbieReward.Count > 20)
		{
			iOffsetIndex += 5;
		}
		
		if (Level > 120 && Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 25
		    && ResouceManager.instance.ListNewbieReward.Count > 25)
		{
			iOffsetIndex += 5;
		}
		
		bool bComplete = false;

        // Slot i shows list entry offset + i.
        for (int index = iOffsetIndex; index < iOffsetIndex + 5; ++index)
		{
            int arrayindex = index - iOffsetIndex;
            SRewardInfo info = RewardInfos[arrayindex];
            // Entries past the list's end, and null entries, hide their slot.
            if (ResouceManager.instance.ListNewbieReward.Count > index)
            {
                ResNewbieReward rewardObj = ResouceManager.instance.ListNewbieReward[index];
                if (rewardObj != null)
                {
                    if (info.Parent.activeSelf == false)
                    {
                        info.Parent.SetActive(true);
                    }

                    // The title is the localized level label followed by the required level in
                    // Value.
                    info.LbTitle.text = string.Format(Localization.Get("LevelText") + " " + rewardObj.Value);

                    // Entry index counts as claimed once NewbieRewardIndex reaches index + 1.
                    if (Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= index + 1)
                    {
                        info.Complete.SetActive(true);
                    }
                    else
                    {
                        if (info.Complete.activeSelf)
                        {
                            info.Complete.SetActive(false);
                        }
                    }

                    // A slot is takeable when the player's level meets Value and it is not
                    // claimed. Only the first such slot gets the marker and becomes
                    // CurrentRewardInfo.
                    if (rewardObj.Value <= Level && info.Complete.activeSelf == false)
                    {
                        bCanTake = true;

                        if (!bComplete)
                        {
                            SpRewardTarget.gameObject.SetActive(true);
                            // Moves the marker under the slot's own parent and places it 5 units
                            // below that parent's origin.
                            SpRewardTarget.transform.parent = info.Complete.transform.parent;
                            SpRewardTarget.transform.localScale = Vector3.one;
                            SpRewardTarget.transform.localPosition = new Vector3(0.0f, -5f, 0.0f);
                            CurrentRewardInfo = info;
                            bComplete = true;
                        }
                    }

                    SetRewardData(info, rewardObj.ItemIndex);
                }
                else
                {
                    if (info.Parent.activeSelf)
                    {
                        info.Parent.SetActive(false);
                    }
                }
            }
            else
            {
                if (info.Parent.activeSelf)
                {
                    info.Parent.SetActive(false);
                }
            }
        }
	}

	void InitTimeRewardInfos()
	{
		// Timed rewards are takeable when the level is at or above the start level, or when
		// CheckNewbieRewardCool returns false.
		if (int.Parse (Singleton<AccountInfo>.instance.Account.Level) >= ResouceManager.instance.NewbieStartLevel ||
		    Singleton<AccountInfo>.instance.CheckNewbieRewardCool() == false)
		{
			bCanTake = true;
		}
		
		bool bComplete = false;
		
		// Reads ListNewbieReward[0] to [4] directly, so the list must hold at least five entries.
		for (int index = 0; index < RewardInfos.Length; ++index)
		{
			ResNewbieReward rewardObj = ResouceManager.instance.ListNewbieReward[index];
			if (rewardObj != null)
			{
				RewardInfos[index].LbTitle.text = string.Format (Localization.Get("TimeRewardDesc"), rewardObj.Value);
				
				if (Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= index + 1) {
					RewardInfos[index].Complete.SetActive (true);
				} else {
					
					if( RewardInfos[index].Complete.activeSelf )
						RewardInfos[index].Complete.SetActive( false );
					
					// Only the first unclaimed slot gets the marker, and only while bCanTake is
					// true.
					if( bComplete == false && bCanTake == true )
					{
						SpRewardTarget.gameObject.SetActive(true);
						SpRewardTarget.transform.parent = RewardInfos[index].Complete.transform.parent;
						SpRewardTarget.transform.localScale = Vector3.one;
						SpRewardTarget.transform.localPosition = new Vector3(0.0f, -5f, 0.0f);
						CurrentRewardInfo = RewardInfos[index];
						bComplete = true;
					}
				}
				SetRewardData (RewardInfos [index], rewardObj.ItemIndex);
			}
		}
	}

	void SetRewardData( SRewardInfo info, int ItemIndex )
	{
		// All three info panels are hidden first, so exactly one is shown below.
		info.HeroInfo.SetActive (false);
		info.ItemInfo.SetActive (false);
		info.EtcInfo.SetActive (false);
		
		ItemRes item = ResouceManager.instance.GetResItem( ItemIndex );
		if( item != null )
		{
			info.LbItemName.text = item.ItemName;

			ItemRes Output = null;
			// A lottery box whose contents differ in type is shown as the box itself; otherwise it
			// is shown as its first contained item.
			if( item.ItemType == ItemRes.EItemType.Lottery )
			{
				if(IsMutipleLotteyBox(item))
				{
					Output = item;
				}
				else
				{
					Output = GetLotteryFirstItem (item);
				}					
			}
			else
			{
				Output = item;
			}				
			
			if( Output.ItemType == ItemRes.EItemType.Hero )
			{
				info.HeroInfo.SetActive(true);
				
                info.SpGrade.gameObject.SetActive(true);
				info.SpGrade.spriteName = Utility.Game.GetSpNameByGradeInBattle( (int)Output.ItemGrade, false );
			}
			else if( Output.ItemType == ItemRes.EItemType.Acces || Output.ItemType == ItemRes.EItemType.Armor || Output.ItemType == ItemRes.EItemType.Weapon )
			{
				info.ItemInfo.SetActive(true);				
				info.SpGrade.gameObject.SetActive(true);
						
				UISprite type = info.ItemInfo.transform.FindChild("SP_ItemType").GetComponent<UISprite>();
				switch( Output.ItemType )
				{
				case ItemRes.EItemType.Weapon:		type.spriteName = "Icon_Item_Weapon";	break;
				case ItemRes.EItemType.Armor:		type.spriteName = "Icon_Item_Armor";	break;
				case ItemRes.EItemType.Acces:		type.spriteName = "Icon_Item_Access";	break;
				}

				info.SpGrade.spriteName = Utility.Game.GetSpNameByGradeInBattle( (int)Output.ItemGrade, false );
            }
            else if (Output.ItemType == ItemRes.EItemType.Lottery)
            {
                info.ItemInfo.SetActive(true);
                info.SpGrade.gameObject.SetActive(true);

                UISprite type = info.ItemInfo.transform.FindChild("SP_ItemType").GetComponent<UISprite>();
                // A mixed lottery box has no type icon.
                type.spriteName = string.Empty;
                info.SpGrade.spriteName = Utility.Game.GetSpNameByGradeInBattle((int)Output.ItemGrade, false);
            }
            else
            {
                // Other item types show "+Amount" (Amount 100 gives "+100") and their own icon,
                // with the grade star hidden.
                info.EtcInfo.SetActive(true);

                info.SpGrade.gameObject.SetActive(false);
                info.EtcInfo.transform.FindChild("LbGrade").GetComponent<UILabel>().text = string.Format("+{0}", Output.Amount);
                info.EtcInfo.transform.FindChild("SpIcon").GetComponent<UISprite>().spriteName = Output.ItemIconName;
            }
		}
		
	}

	/// <summary>
	/// Returns the item for the first entry in the box's list. A non-lottery item, or a box with an
	/// empty list, returns the item itself.
	/// </summary>
	ItemRes GetLotteryFirstItem( ItemRes item )
	{				
		if( item.ItemType == ItemRes.EItemType.Lottery )
		{
			List<int> list = ResouceManager.instance.GetLotteryListOfBox(item.RefID);
			if( list.Count > 0 )	
			{
				ItemRes res = ResouceManager.instance.GetResItem( list[0] );
				return res;
			}
		}
		return item;
	}

	/// <summary>
	/// Returns true only when the box lists more than one entry and two resolved entries differ in
	/// type. Unresolved entries are skipped, and a first entry that cannot be resolved compares as
	/// Weapon. Example: [Weapon, Weapon, Armor] returns true at Armor.
	/// </summary>
	bool IsMutipleLotteyBox( ItemRes item )
	{
		if( item.ItemType == ItemRes.EItemType.Lottery )
		{
			List<int> list = ResouceManager.instance.GetLotteryListOfBox(item.RefID);
			if( list.Count > 1 )	
			{
				ItemRes res = ResouceManager.instance.GetResItem( list[0] );
				
				ItemRes.EItemType firstItemType = ItemRes.EItemType.Weapon;
				if( res != null )								
					firstItemType = res.ItemType;
									
				for( int i=1; i<list.Count; ++i )
				{
					res = ResouceManager.instance.GetResItem( list[i] );
					if( res != null )
					{
						if( res.ItemType != firstItemType )
							return true;
						else
							firstItemType = res.ItemType;
					}
				}
			}
		}
		return false;
	}

	public void OnClickTakeReward()
	{
		if( !bCanTake  ) return;		

		// Nothing is claimed once NewbieRewardIndex reaches the list's length.
		if( ResouceManager.instance.ListNewbieReward.Count <= Singleton<AccountInfo>.instance.Account.NewbieRewardIndex )	return;

		if (CurrentRewardInfo != null)
		{
			// When a hero reward meets a full hero inventory, a two-button box is shown and the
			// claim stops. FullHero handles the answer.
			if (CurrentRewardInfo.HeroInfo.activeSelf &&
                Singleton<AccountInfo>.instance.HeroCount >= Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount )
			{
                string strWarning = Localization.Get("WarningTitle");	//! 경고
                string strHeroMgmt = Localization.Get("UITopInfoDeckTitle");
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("FullHeroInventory"), FullHero, strWarning, strHeroMgmt);
				return;
			}

            // Equipment rewards are blocked in the same way when the equipment inventory is at its
            // limit.
            int item = Singleton<AccountInfo>.instance.EquipmentCount_InInventory;
            if (CurrentRewardInfo.ItemInfo.activeSelf &&
               item >= Singleton<AccountInfo>.instance.Account.MaxItemInvenCount)
            {
                string strWarning = Localization.Get("WarningTitle");	//! 경고
                string strHeroMgmt = Localization.Get("UITopInfoItemTitle");
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("FullEquipmentInventory"), FullEquipments, strWarning, strHeroMgmt);
				return;
			}
		}

		// Cleared before the request so a second click cannot send another claim before AckReward
		// runs.
		bCanTake = false;
		WebProtocol_NewbieRewardTake protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_NewbieRewardTake)) as WebProtocol_NewbieRewardTake;
		protocol.StartTimeCount = 0;
		// Claims the entry after the last completed one.
		protocol.iCompleteIndex = Singleton<AccountInfo>.instance.Account.NewbieRewardIndex+1;
		protocol.Request( AckReward, AckReward );

	}

    /// <summary>
    /// On confirm, closes the popup and sends ButtonClick_Hero to the object named
    /// MainLobbyController.
    /// </summary>
    void FullHero(bool bResult)
    {
        if( bResult == true )
        {
            OnClickClose();
            GameObject.Find("MainLobbyController").SendMessage("ButtonClick_Hero");               
        }
    }

    void FullEquipments(bool bResult)
    {
        if( bResult == true )
        {
            OnClickClose();
            GameObject.Find("MainLobbyController").SendMessage("OnClickItemMng");            
        }
    }

	/// <summary>
	/// On success, this sets the next timed-reward time while still in the timed phase, restarts
	/// the global buff on UIStickerManager and redraws. On failure, it leaves the button disabled.
	/// </summary>
	void AckReward( int iErrorCode )
	{
		if( iErrorCode == 0 )
		{			
			if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) < ResouceManager.instance.NewbieStartLevel &&
			    Singleton<AccountInfo>.instance.Account.NewbieRewardIndex < 5)
			{
				// Uses the reward at NewbieRewardIndex as it stands when the response arrives.
				ResNewbieReward rewardObj = ResouceManager.instance.ListNewbieReward[Singleton<AccountInfo>.instance.Account.NewbieRewardIndex];			
				DateTime time = Singleton<AccountInfo>.instance.serverTime.AddMinutes((double)rewardObj.Value).AddSeconds(2.0);
				Singleton<AccountInfo>.instance.NewbieRewardNextTime = time;
			}
            GameObject obj = GameObject.Find("UIStickerManager");
            if (obj != null)
            {
                GlobalBuffController buffscript = obj.GetComponent<GlobalBuffController>();
                buffscript.StopGlobalBuff();
                buffscript.UpdateGlobalBuff();
            }

			InitData();
		}
		else
		{
			bCanTake = false;
			BtTake.isEnabled = bCanTake;
		}
	}

	/// <summary>
	/// Redraws only while the popup is visible.
	/// </summary>
	public void UpdatePopupData()
	{
		if( gameObject.activeSelf==false )return;

		InitData();
	}

}
