/*
 * Builds the hero collection screen: six area sections in a scrolling table, each holding one item
 * per creature whose grade matches that section. Awake creates the sections and items from the
 * creature resource dictionary, and Start lays out the tables before marking the UI ready. Each
 * later activation recounts collected heroes, scrolls back to the top and selects the first hero
 * of the first section, whose details appear in the HeroBookWindow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeroBookUI : MainUIParent 
{
	/// <summary>
	/// Pairs a section object with its inner "HerosTable", where that section's hero items are
	/// placed.
	/// </summary>
	private struct SHeroSet
	{
		public GameObject	go;
		public UITable		HeroSetTable;
		
		public SHeroSet(GameObject InGo)
		{
			go					= InGo;
			HeroSetTable		= go.transform.FindChild("HerosTable").GetComponent<UITable>();
		}
	}	
	
	private bool								bInitUI			= false;
	private UIScrollView						PnHeroBookList	= null;
	private UITable								HeroBookTable	= null;
	private List<SHeroSet>						HeroSetList		= new List<SHeroSet>();
	private List<HeroBookItem>					bookItems		= new List<HeroBookItem>();
	private UILabel								LbGetHeroCount	= null;
	
	private	ResCreature							SelectUnitRes	= null;
	private	HeroBookWindow						bWindow			= null;
	private	GameObject							SpMaster		= null;
	/// <summary>
	/// Reused for every formatted string; its Length is set to 0 after each use.
	/// </summary>
	private	System.Text.StringBuilder			sb				= new System.Text.StringBuilder();

	void Awake()
	{
		PnHeroBookList	= transform.FindChild("Anchor_Center/PN_HeroBookList").GetComponent<UIScrollView>();
		HeroBookTable	= PnHeroBookList.transform.FindChild("HeroBookTable").GetComponent<UITable>();
		LbGetHeroCount	= transform.FindChild("Anchor_Center/LB_GetHeroCount").GetComponent<UILabel>();
		bWindow			= transform.FindChild("Anchor_Center/HeroBookWindow").GetComponent<HeroBookWindow>();
		SpMaster		= bWindow.transform.FindChild("Panel/Panel_Center/SP_MasterMark").gameObject;
		
		// The sections must exist before the items, because each item is placed by indexing
		// HeroSetList.
		InitHeroBookList();
		InitHeroBookChildUnit();
	}

	// Use this for initialization
	void Start () 
	{
		// The inner section tables are repositioned before the outer table.
		for( int i = 0; i < HeroSetList.Count; i++ )
		{
			HeroSetList[i].HeroSetTable.Reposition();
		}
		
		HeroBookTable.Reposition();
		
		UpdateHeroBookItem();
		
		PnHeroBookList.ResetPosition();
		
		OnClick_HeroItem(HeroSetList[0].HeroSetTable.transform.GetChild(0).gameObject);
		
		bInitUI = true;
	}

	void OnEnable()
	{
		if( bInitUI == false )
			return;
		
		UpdateHeroBookItem();
		
		PnHeroBookList.ResetPosition();
		
		OnClick_HeroItem(HeroSetList[0].HeroSetTable.transform.GetChild(0).gameObject);
	}
	
	public override void OnCloseUI()
	{
		gameObject.SetActive(false);
	}
	
	void InitHeroBookList()
	{
		// Six sections, each titled from localization key HeroBookArea01 to HeroBookArea06, using
		// two digits of i + 1.
		for( int i = 0 ; i < 6 ; ++i )
		{													   
			GameObject newMap = Instantiate(Resources.Load("Prefabs/UI/HeroBookMapSet"),
												Vector3.zero, 
												Quaternion.identity) as GameObject;	
			Transform myTr			= newMap.transform;
			myTr.parent				= HeroBookTable.transform;
			myTr.localPosition		= Vector3.zero;
			myTr.localRotation		= Quaternion.identity;
			myTr.localScale			= Vector3.one;			
			
			sb.AppendFormat("HeroBookArea{0:D2}", ( i + 1 ));
			UILabel LbMapName		= myTr.FindChild("LB_MapName").GetComponent<UILabel>();
			LbMapName.text			= Localization.Get(sb.ToString());
			sb.Length				= 0;
			
			SHeroSet HeroSet		= new SHeroSet(newMap);
			HeroSetList.Add(HeroSet);
		}
	}
	
	/// <summary>
	/// Refreshes every item and counts those whose UpdateInfo returns true, then shows that count
	/// and the total through the localized "HeroBookCount" format.
	/// </summary>
	void UpdateHeroBookItem()
	{
		int UsedCnt = 0;
		for( int i = 0; i < bookItems.Count; i++ )
		{
			bool IsUsed	= bookItems[i].UpdateInfo();
			if( IsUsed )
				UsedCnt ++;
		}
		
		sb.AppendFormat(Localization.Get("HeroBookCount"), UsedCnt, bookItems.Count);
		LbGetHeroCount.text = sb.ToString();
		sb.Length = 0;
	}
	
	void InitHeroBookChildUnit()
	 {
		Dictionary<int, ResCreature> ResCreatureDic = ResouceManager.instance.GetCreatureDic();
		
		foreach(KeyValuePair<int, ResCreature> Inres in ResCreatureDic)
		{
			// Skips creatures with Area 0 or below, Grade below 1, or a CharType that is neither 0
			// nor Chinacharacter.
			if( Inres.Value.Area <= 0 || Inres.Value.Grade < 1 || 
				( (int)Inres.Value.CharType != 0 && Inres.Value.CharType != ResCreature.eCharacterType.Chinacharacter) )
				continue;

			GameObject newHeroItem		= Instantiate(Resources.Load("Prefabs/UI/HeroBookItem"),
														Vector3.zero, 
														Quaternion.identity) as GameObject;
			Transform myTr				= newHeroItem.transform;
			// Grade N goes into section N - 1, so grade 1 fills the first section.
			myTr.parent					= HeroSetList[Inres.Value.Grade-1].HeroSetTable.transform;
			myTr.localPosition			= Vector3.zero;
			myTr.localRotation			= Quaternion.identity;
			myTr.localScale				= Vector3.one;
			
			HeroBookItem Item			= newHeroItem.GetComponent<HeroBookItem>();
			Item.Init(gameObject);
			Item.SetData(Inres.Value, 30);			
			Item.UpdateInfo();
			bookItems.Add(Item);	
		}
	}
	
	/// <summary>
	/// Shows the clicked item's creature and level in the detail window and turns the master mark
	/// on only for mastered items. A null object or a null ResUnit leaves the window unchanged.
	/// </summary>
	public void OnClick_HeroItem(GameObject Clicked)
	{
		if( Clicked == null ) 
			return;
		
		HeroBookItem item	= Clicked.GetComponent<HeroBookItem>();
		SelectUnitRes		= item.ResUnit;
		if(SelectUnitRes == null) 
			return;
		
		bWindow.SetUnitResInfo(SelectUnitRes, item.Level);
		
		if( item.bMaster )
			SpMaster.SetActive(true);
		else
			SpMaster.SetActive(false);
	}
}
