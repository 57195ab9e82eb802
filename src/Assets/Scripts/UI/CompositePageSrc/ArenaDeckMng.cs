/*
 * Lists the account's heroes, leaving out enchant-only ones, as buttons in a table. Members of
 * party 4 come first, and each of them gets a sticker. InitUI must run before anything else; after
 * that, each OnEnable rebuilds the list through SortHeroes. Clicking a button stores the hero in
 * SelectedHeroInfo and opens a popup. The popup's buttons either hand that hero to the parent UI
 * through SendMessage, or send a party-leave request whose reply makes the parent refresh its deck
 * and this list re-sort.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ArenaDeckMng : MainUIParent
{
	/// <summary>
	/// Set by InitUI; until then OnEnable does nothing, because the looked-up children are still
	/// null.
	/// </summary>
	private bool					bInitUI;
	private GameObject				ParentUI;
	private UILabel					Label_HeroCount;
	private UITable					HeroTable;
	
	/// <summary>
	/// Hero whose popup is open; the popup button callbacks read it, and OnCloseUI clears it.
	/// </summary>
	public HeroInfo					SelectedHeroInfo;
	private HeroItemStickerPool		StickerPool		= new HeroItemStickerPool();
	
	public ArenaDeckMng() { }
	
	/// <summary>
	/// Finds the table and count label by child path, so a changed prefab layout fails here with a
	/// null reference.
	/// </summary>
	public void InitUI(GameObject InParent)
	{
		ParentUI		= InParent;
		HeroTable		= transform.FindChild("Panel_HeroTable/HeroTable").GetComponent<UITable>();
		Label_HeroCount = transform.FindChild("Label_HeroCount").GetComponent<UILabel>();
		StickerPool.Init(gameObject);
		bInitUI = true;
	}
	
	void OnEnable()
	{
		if (!bInitUI)
			return;
		Init();
	}

	public override void OnCloseUI()
	{
		SelectedHeroInfo = null;
	
		if (gameObject.activeSelf)gameObject.SetActive(false);
	}

	private void Init()
	{
		SortHeroes();
		
		// Points every hero button under this object at it as target, including buttons Reset has
		// just created.
		HeroItem[] heroItems = gameObject.GetComponentsInChildren<HeroItem>();
		for (int i=0; i<heroItems.Length; ++i)
			heroItems[i].target = gameObject;
	}
	
	/// <summary>
	/// Makes the table hold exactly Count buttons, removing from the end or adding HeroItemButton
	/// prefabs; for example, 7 children with Count 5 destroys the last two.
	/// </summary>
	private void Reset(int Count)
	{
		if (HeroTable.transform.childCount != Count)
		{
			if (HeroTable.transform.childCount > Count)
			{
				while (HeroTable.transform.childCount != Count)
					DestroyImmediate(HeroTable.transform.GetChild(HeroTable.transform.childCount-1).gameObject);
			}
			else
			{
				while (HeroTable.transform.childCount != Count)
				{
					GameObject child = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
					child.transform.parent			= HeroTable.transform;
					child.transform.localPosition	= Vector3.zero;
					child.transform.localRotation	= Quaternion.identity;
					child.transform.localScale		= Vector3.one;
					
					child.SendMessage("SelectItem", false);
				}
			}
		}
	}
	
	/// <summary>
	/// Skipped while inactive, since OnEnable calls it again. Otherwise it filters, sorts, resizes
	/// the table, then fills the buttons in sorted order.
	/// </summary>
	public void SortHeroes()
	{		
		if (!gameObject.activeSelf)
			return;
		
		List<HeroInfo> heroes = new List<HeroInfo>();
		
		foreach(KeyValuePair<string, HeroInfo> rItem in Singleton<AccountInfo>.instance.heroes) 
		{
			if (rItem.Value.IsOnlyEnchant == false)
				heroes.Add(rItem.Value);
		}
		heroes.Sort(HeroSortDelegate);

		Reset(heroes.Count);

		for (int i = 0; i<HeroTable.transform.childCount; ++i)
		{
			HeroItem item = HeroTable.transform.GetChild(i).gameObject.GetComponent<HeroItem>();
			item.SetHeroInfo(heroes[i]);
			
			// A negative result means the hero is not in party 4; members get a sticker with value
			// 2, and others lose any sticker they had.
			int nIndex = Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, heroes[i].UID);
			if (nIndex < 0)
			{
				StickerPool.Pop(item.gameObject);
			}
			else
			{
				StickerPool.Push(item.gameObject, (byte)2, false);
			}
		}
		
		HeroTable.repositionNow = true;
		// Shows owned heroes over capacity, for example 12/50.
		Label_HeroCount.text = string.Format("{0}/{1}", heroes.Count, (int)Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount);
		heroes.Clear();		
	}
	
	/// <summary>
	/// Party-4 members come first, ordered by deck index; for example, indices 0 and 2 give -1. If
	/// neither hero is a member, or both share an index, the order is grade, transcend, level, then
	/// enchant, highest first, and finally name ascending.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1 , HeroInfo h2)
	{
		if (h1.UID == h2.UID)
			return 0;

		int i1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, h1.UID);
		int i2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, h2.UID);
		if (i1 >= 0 || i2 >= 0)
		{
			if (i2 < 0)
				return -1;
			if (i1 < 0)
				return 1;
			if (i1 > i2)
				return 1;
			if (i1 < i2)
				return -1;
		}
			
		if(h1.Grade > h2.Grade)
			return -1;
		if(h1.Grade < h2.Grade)
			return 1;
		
		if(h1.Transcend > h2.Transcend)
			return -1;
		if(h1.Transcend < h2.Transcend)
			return 1;

		if(h1.Level > h2.Level)
			return -1;
		if(h1.Level < h2.Level)
			return 1;		
		
		if(h1.Enchant > h2.Enchant)
			return -1;
		if(h1.Enchant < h2.Enchant)
			return 1;
		
		ResCreature hero01 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature hero02 = ResouceManager.instance.GetRes(h2.ResID);
		return string.Compare(hero01.GetHeroName(h1.Transcend) ,hero02.GetHeroName(h2.Transcend));
	}
	
	public void OnClick_HeroItem(GameObject Clicked)
	{
		if (Clicked == null)
			return;
		
		HeroItem item = Clicked.GetComponent<HeroItem>();
		SelectedHeroInfo = item.GetHeroInfo();
		if (SelectedHeroInfo == null)
			return;
		
		ParentUI.SendMessage("DeActiveArrow");
		OpenHeroWindow(SelectedHeroInfo);
	}
	
	/// <summary>
	/// Deck members get both join and leave buttons; other heroes get only join.
	/// </summary>
	public void OpenHeroWindow(HeroInfo hInfo)
	{
		SelectedHeroInfo = hInfo;
		
		Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.OpenWindow(hInfo, null);
		if (-1 < Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, hInfo.UID) )
		{
			Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton01(Localization.Get("PartyJoin"), HeroWindowPartyJoin);
			Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton02(Localization.Get("PartyLeft"), HeroWindowPartyJoinLeft);
		}
		else
		{
			Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton01(Localization.Get("PartyJoin"), HeroWindowPartyJoin);
		}
	}
	
	private void HeroWindowClose( bool bResult )
	{
		SelectedHeroInfo = null;
	}
	
	/// <summary>
	/// Passes the selected hero to the parent UI, which then shows its arrow; no server call is
	/// made here.
	/// </summary>
	private void HeroWindowPartyJoin(bool bResult)
	{
		ParentUI.SendMessage("SetSelectHeroInfo", SelectedHeroInfo);
		ParentUI.SendMessage("ActiveArrow");
	}
	
	/// <summary>
	/// Asks the server to remove the selected hero from party 4; the same handler runs on success
	/// and on failure.
	/// </summary>
	private void HeroWindowPartyJoinLeft(bool bResult)
	{
		WebProtocol_PartyLeft 		protocol = (WebProtocol_PartyLeft)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyLeft));
		if( protocol )
		{
			protocol.heroUID 	= SelectedHeroInfo.UID;
			protocol.partyIndex	= 4;
			protocol.Request(Ack_UpdateParty, Ack_UpdateParty);
		} 
	}
	
	/// <summary>
	/// Runs whatever the error code is, so the parent deck and this list's stickers are refreshed
	/// either way.
	/// </summary>
	private void Ack_UpdateParty(int iErrorCode)
	{
		ParentUI.SendMessage("UpdatePartyDeck");
		SortHeroes();
	}

	public void	OnClickClose()
	{
		ParentUI.SendMessage("OnClickHeroView");
	}
}
