/*
 * Drives two hero screens and the stickers on their list items. HeroCombineManager_Tut runs a
 * scripted combine tutorial. It shows one built-in list hero, calls PopupUI_Tutorial2.ProcessStep
 * at each user step, and answers the combine confirmation with a tutorial-update request followed
 * by a choice popup. HeroEnchantManager filters and sorts the account's heroes into a list. It
 * previews the enchant gauge for the chosen material, checks cost and limits, plays a
 * shrink-and-move effect, then sends WebProtocol_HeroEnchant and animates the result.
 * HeroEnchantStickerPool holds pre-made "new" and "transcend" sticker objects that the enchant
 * list hides on the selected item and restores on the others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Tutorial combine panel. Every handler advances PopupUI_Tutorial2, and the confirmation sends
/// WebProtocol_TutorialUpdate; on close, control passes to the HeroCombineManager component on the
/// same object.
/// </summary>
public class HeroCombineManager_Tut : MainUIParent
{
	/// <summary>
	/// TargetHero is read from HeroWindow when the panel opens; ConsumeHero is the material picked
	/// in the list. Both are passed to the confirm box.
	/// </summary>
	private HeroInfo TargetHero;
	private HeroInfo ConsumeHero;
	
	public void OpenUI()
	{
		Transform tr = transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_Combine");
		
		// Init must run before the retargeting loops below, so that the list item it creates is
		// found by GetComponentsInChildren<HeroItem>.
		Init();

		TargetHero = Singleton_PrefabUI<HeroWindow>.instance.HeroInfo;
		
		GameObject Goj = tr.FindChild("Combine/Panel/CombineHero").gameObject;
		if(Goj != null)
		{
			Goj.GetComponent<FormationButton>().SetHeroInfo(TargetHero);	
		}
			

		// Passing null clears the material slot and skips the tutorial step inside
		// SetConsumeHeroInfo, so opening the panel advances the tutorial only once, at the end.
		SetConsumeHeroInfo(null);
		
		// Routes every button message and hero item click in the panel to this component, so that
		// OnClick_Combine and OnClick_HeroItem receive them.
		UIButtonMessage[] bts = base.gameObject.GetComponentsInChildren<UIButtonMessage>();
		for( int iLoop = 0; iLoop < bts.Length; iLoop++)
		{
			bts[iLoop].target = this.gameObject;
		}
		
		HeroItem[] Items = base.gameObject.GetComponentsInChildren<HeroItem>();
		for( int iLoop = 0; iLoop < Items.Length; iLoop++)
		{
			Items[iLoop].target = this.gameObject;
		}
		
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}
	
	// 작성 이유:
	// List 크기를 Demension 맞게 네트워크 상에
	// Refresh 될 때마다 초기화해 줘야 된다.		
	private void Init()
	{
		UITable HeroTable = transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable").GetComponent<UITable>();
		
		if(HeroTable.transform.childCount > 0)
		{
			// Always destroys child 0 and stops at iLoop 1, so childCount - 1 children are removed
			// and one remains; with 3 children, iLoop takes 2 and 1, and 2 are destroyed.
			// DestroyImmediate makes each removal take effect at once.
			for(int iLoop = HeroTable.transform.childCount - 1; iLoop > 0; iLoop--)
			{
				Transform Child = HeroTable.transform.GetChild(0);
				
				DestroyImmediate(Child.gameObject);
			}
		}
		else
		{
			// HeroItem Instance and 초기화
			// 추가할 List는 Resource 폴더에 들어가 있는 Prefab 을 이용하여 추가 한다.
			GameObject Go = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
			
			Go.transform.parent = HeroTable.transform;
			
			// Setting parent keeps the world position, so the local transform is reset afterwards;
			// the new item starts unselected.
			Go.transform.localPosition = Vector3.zero;
			Go.transform.localRotation = Quaternion.identity;
			Go.transform.localScale = Vector3.one;
			
			Go.SendMessage("SelectItem", false);
		}
		
		// The list hero takes its ResID and Grade from this resource entry; its UID, level and
		// enchant are fixed values.
		ResCreature Res = ResouceManager.instance.GetRes(11104);
		
		// 자기 자신
		HeroInfo hInfo = new HeroInfo();
		hInfo.UID 	   = "11111";
		hInfo.ResID    = Res.Index;
		hInfo.Level    = 30;
		hInfo.Enchant  = 5;
		hInfo.Grade  = Res.Grade;
		

		// Get List Object and Set Hero Info
		HeroTable.transform.GetChild(0).SendMessage("SetHeroInfo", hInfo);
		HeroTable.GetComponent<UITable>().repositionNow = true;
	}
	
	/// <summary>
	/// Advances the tutorial, re-enables HeroCombineManager, hides the panel, then removes this
	/// component so the next open uses the other manager.
	/// </summary>
	public override void OnCloseUI ()
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		HeroCombineManager heroComM = gameObject.GetComponent<HeroCombineManager>(); 
		heroComM.enabled = true;
		gameObject.SetActive(false);
		this.enabled = false;
		Destroy(this);
	}
	
	
	/// <summary>
	/// No other items are deselected, because Init leaves a single item in the list.
	/// </summary>
	public void OnClick_HeroItem(GameObject Clicked)
	{
		if(Clicked == null)
			return;
		
		// 선택된 Hero List Item UI 처리
		Clicked.SendMessage("SelectItem", true);
		
		SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());
	}
	
	/// <summary>
	/// Only a real selection advances the tutorial; the null call made by OpenUI does not.
	/// </summary>
	public void SetConsumeHeroInfo(HeroInfo hInfo)
	{
		// 1. Hero Info
		if(hInfo != null)
		{
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		}

		GameObject materialHero = transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_Combine/Combine/Panel/CombineMaterial").gameObject; 
		ConsumeHero = hInfo;
		if(materialHero != null)
		{
			materialHero.GetComponent<FormationButton>().SetHeroInfo(hInfo);
		}

	}
	
	/// <summary>
	/// The two-element array puts the target first and the material second; the confirm box shows
	/// both, and its result goes to Clicked_MessageBox_RequestCombine.
	/// </summary>
	public void OnClick_Combine()
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

		HeroInfo[] heroList = new HeroInfo[2];
		heroList[0] = TargetHero;
		heroList[1] = ConsumeHero;
		
		{
			Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, 
				Localization.Get("NotifyReallyCombineHero"), new ResultDelegate(Clicked_MessageBox_RequestCombine), heroList, true, false, 
				Localization.Get("UITopInfoHeroCombine"),Localization.Get("CombineConfirm"),null, TextAlignment.Center, 7017,
				"Sound_Ui_lobby_button_click","Sound_Ui_lobby_hero_evolution");
		}
	}
	
	/// <summary>
	/// Nothing happens on cancel. On accept, the same AckCombine handles both the success and the
	/// failure callback, and tells them apart by error code.
	/// </summary>
	private void Clicked_MessageBox_RequestCombine(bool bResult)
	{
		if(bResult)
		{
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
			
			WebProtocol_TutorialUpdate protocol = 
				Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate)) as WebProtocol_TutorialUpdate;
			protocol.Request(AckCombine, AckCombine);
		}
	}
	
	/// <summary>
	/// Any nonzero code reloads scene 0 instead of continuing the tutorial.
	/// </summary>
	private void AckCombine(int iErrorCode)
	{
		// 네트워크 처리 이상 바로 게임 씬 로딩
		if(iErrorCode != 0)
		{
			Application.LoadLevel(0);
			return;
		}

		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		
		#region 용사만 나오게로 변경
		//**서버로 부터 조합된 영웅 UID를 받아오려면 카드 1장을 대기상태로 두고 GetRewardUID[0]을 사용 한다.**
		WebProtocol_TutorialUpdate protocol = 
			Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate)) as WebProtocol_TutorialUpdate;
		
		// The first choice is the account hero whose UID the tutorial request returned. The second
		// is a fixed local hero that copies the first one's grade.
		HeroInfo[] hInfos = new HeroInfo[2];
		hInfos[0] = Singleton<AccountInfo>.instance.GetHero(protocol.GetRewardUID[0]);
		
		hInfos[1] = new HeroInfo();
		hInfos[1].UID = "3333";
		hInfos[1].Level    = 1;
		hInfos[1].Enchant  = 0;
		hInfos[1].Grade  = hInfos[0].Grade;
		hInfos[1].ResID    = 12303;			// 돌격사냥개
		// Empties the protocol's reward UID list once its first entry has been read.
		protocol.GetRewardUID.Clear();
		Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.MessageBox(hInfos, new ResultDelegate(CallbackSelectHero));
		#endregion
	}
	/// <summary>
	/// bResult is ignored; any answer advances the tutorial and returns to the lobby.
	/// </summary>
	void CallbackSelectHero(bool bResult)
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		AckSelectHero(0);
	}
	
	void AckSelectHero(int iErrorCode)
	{
		// Sends ReturnLobby to the scene object named MainLobbyController.
		GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
	}
}




#region Hero Enchant
#region HeroItemStickerPool
/// <summary>
/// Keeps five spare copies of each sticker type under the enchant list panel. Push hides the pool
/// copies that match a selected item's sticker; Pop moves one matching copy back onto an unselected
/// item and starts its tween.
/// </summary>
internal class HeroEnchantStickerPool
{
	/// <summary>
	/// Keys 0 to 4 are pool slots, each holding one instantiated sticker.
	/// </summary>
	private Dictionary<int, GameObject> dicStickerNew = new Dictionary<int, GameObject>();
	private Dictionary<int, GameObject> dicStickerTrans = new Dictionary<int, GameObject>();
	
	public void Init(GameObject prarent)
	{
		// If the panel path is missing, both pools stay empty and Push/Pop loop over nothing.
		Transform trPanel = prarent.transform.FindChild("Anchor_Center/Panel_EnchantMgrUI/Panel_HeroList/Panel_HeroTable");
		if (trPanel == null)
			return;
		
		{
			GameObject prefab = Resources.Load("Prefabs/UI/StickerHero_New") as GameObject;
			for (int i = 0; i < 5; i++)
			{
				GameObject go = GameObject.Instantiate(prefab) as GameObject;
				go.transform.parent = trPanel;
				// Parked far outside the view until Pop moves it.
				go.transform.localPosition = new Vector3(999999, 999999, 0);
				go.transform.localScale = Vector3.one;
				dicStickerNew.Add(i, go);
			}
		}
		
		{
			GameObject prefab = Resources.Load("Prefabs/UI/StickerHero_Transcend") as GameObject;
			for (int i = 0; i < 5; i++)
			{
				GameObject go = GameObject.Instantiate(prefab) as GameObject;
				go.transform.parent = trPanel;
				go.transform.localPosition = new Vector3(999999, 999999, 0);
				go.transform.localScale = Vector3.one;
				dicStickerTrans.Add(i, go);
			}
		}
	}
	
	/// <summary>
	/// isMat is not read. Work happens only when the item's sticker child is active.
	/// </summary>
	public void Push(GameObject goj, bool isMat)
	{
		GameObject go = null;
		UITexture ut = null;
		
		// new
		go = goj.transform.GetChild(0).FindChild("SpNewSticker").gameObject;
		ut = go.GetComponent<UITexture>();
		if (go.activeSelf == true)
		{
			foreach (GameObject goSpr in dicStickerNew.Values)
			{
				UITexture utPre = goSpr.GetComponent<UITexture>();
				// A pool copy matches when it uses the same texture and sits under a panel whose
				// name matches the item's panel.
				if (ut.mainTexture.name == utPre.mainTexture.name
				    && UIPanel.Find(ut.transform).name == UIPanel.Find(goj.transform).name)
				{
					Transform tr = goSpr.transform;
					goSpr.transform.parent = go.transform;
					goSpr.transform.localPosition = new Vector3(9999999, 9999999, 0);
					goSpr.transform.localRotation = Quaternion.identity;
					goSpr.transform.localScale = Vector3.one;
					// tr is the same transform as goSpr, so the copy ends up as a sibling of the
					// item's sticker. It keeps the far-off world position it got while parented
					// under the sticker.
					tr.parent = go.transform.parent;
				}
			}
		}
		
		// evol
		go = goj.transform.GetChild(0).FindChild("TranscendSticker").gameObject;
		ut = go.GetComponent<UITexture>();
		if (go.activeSelf == true)
		{
			foreach (GameObject goSpr in dicStickerTrans.Values)
			{
				UITexture utPre = goSpr.GetComponent<UITexture>();
				if (ut.mainTexture.name == utPre.mainTexture.name
				    && UIPanel.Find(ut.transform).name == UIPanel.Find(goj.transform).name)
				{
					Transform tr = goSpr.transform;
					goSpr.transform.parent = go.transform;
					goSpr.transform.localPosition = new Vector3(999999,999999,999999);
					goSpr.transform.localRotation = Quaternion.identity;
					goSpr.transform.localScale = Vector3.one;
					// Transcend copies are also deactivated; Pop reactivates them.
					goSpr.SetActive(false);
					tr.parent = go.transform.parent;
				}
			}
		}
	}
	
	/// <summary>
	/// Acts only when the item's sticker object has a child, and uses that first child's name to
	/// pick the pool copy.
	/// </summary>
	public void Pop(GameObject goj)
	{
		GameObject go = null;
		UITexture ut = null;
		
		// new
		go = goj.transform.GetChild(0).FindChild("SpNewSticker").gameObject;
		ut = go.gameObject.GetComponent<UITexture>();
		if(go.transform.childCount > 0) 
		{
			Transform tr = go.transform.GetChild(0);
			foreach(GameObject goSpr in dicStickerNew.Values)
			{
				// Each pool copy visited before the match gets a depth one above the item's
				// widget, so a restored copy draws over the item.
				int index = (int)go.transform.parent.GetComponent<UIWidget>().depth + 1;
				goSpr.GetComponent<UITexture>().depth = index;
				UITexture utPre = goSpr.GetComponent<UITexture>();
				if (ut.mainTexture.name == utPre.mainTexture.name
				    && tr.transform.name == goSpr.transform.name
				    && UIPanel.Find(ut.transform).name == UIPanel.Find(goj.transform).name)
				{
					goSpr.transform.parent = go.transform.parent;
					goSpr.transform.localRotation = Quaternion.identity;
					goSpr.transform.localScale = Vector3.one;
					goSpr.transform.localPosition = go.transform.localPosition;
					// The copy is placed at the sticker's local position and its TweenPosition is
					// enabled. The break restores at most one copy per sticker type.
					goSpr.GetComponent<TweenPosition>().enabled = true;
					break;
				}
			}
		}
		
		
		// evol
		go = goj.transform.GetChild(0).FindChild("TranscendSticker").gameObject;
		ut = go.gameObject.GetComponent<UITexture>();
		if(go.transform.childCount > 0) 
		{
			Transform tr = go.transform.GetChild(0);
			foreach(GameObject goSpr in dicStickerTrans.Values)
			{
				int index = (int)go.transform.parent.GetComponent<UIWidget>().depth + 1;
				goSpr.GetComponent<UITexture>().depth = index;
				UITexture utPre = goSpr.GetComponent<UITexture>();
				if (ut.mainTexture.name == utPre.mainTexture.name 
				    && tr.transform.name == goSpr.transform.name
				    && UIPanel.Find(ut.transform).name == UIPanel.Find(goj.transform).name)
				{
					goSpr.transform.parent = go.transform.parent;
					goSpr.transform.localRotation = Quaternion.identity;
					goSpr.transform.localScale = Vector3.one;
					goSpr.transform.localPosition = go.transform.localPosition;
					goSpr.GetComponent<TweenPosition>().enabled = true;
					goSpr.SetActive(true);
					break;
				}
			}
		}
	}
}
#endregion

#region HeroEnchantManager
/// <summary>
/// Enchant screen. Selecting a material previews the gauge, OnClick_Enchant validates and confirms,
/// and the confirmation runs EffectEnchant, then EffectResult (request), then WaitGuageRaise
/// (result) and Init.
/// </summary>
public class HeroEnchantManager	: MainUIParent
{
	/// <summary>
	/// Enchant level shown on the target button. SetTargetHeroInfo resets it, and GuageMaxUpdate
	/// raises it while the gauge animates.
	/// </summary>
	private int	OldTargetEnchant;
	/// <summary>
	/// Gauge scores before and after the chosen material is consumed; 10000 equals one full enchant
	/// level.
	/// </summary>
	private int OldEnchantRate;
	private int NewEnchantRate;
	/// <summary>
	/// Set by RequestHeroEnchant to block clicks while the effect and request run; Init clears it.
	/// </summary>
	private bool bIsEffecting;
	/// <summary>
	/// OnEnable checks this so Init never runs before Start has looked up the UI references.
	/// </summary>
	private bool bIsStarted;
	
	private GameObject HeroList_Root;
	private GameObject Enchant_Root;
	private UITable   HeroTable;
	private FormationButton TargetButton;
	private GameObject  ConsumeButton;
	private HeroInfo   TargetHero;
	private HeroInfo   ConsumeHero;
	private UILabel    Label_Gold;
	private UILabel   LB_DiscountCost;
	private UILabel    Label_EnchantPoint;
	private UILabel    Label_EnchantRate;
	private Transform  EffParent;
	/// <summary>
	/// The effect travels from the material slot to the target slot; both positions are captured in
	/// Start.
	/// </summary>
	private Vector3    vEffFromPos;
	private Vector3    vEffToPos;
	/// <summary>
	/// Mirrors HeroTable's children in order. SortHeroes fills it by index, so it must be rebuilt
	/// by Reset first.
	/// </summary>
	private List<GameObject> ListHeroes = new List<GameObject>();
	private GameObject MatHeroInfo;
	
	private UIStickerManager StickerMng;
	private UISliderFilled EnchantGuage;
	/// <summary>
	/// Shared by every label update; each use ends with Length = 0 so text does not carry over.
	/// </summary>
	private StringBuilder sb = new StringBuilder();
	private HeroEnchantStickerPool StickerPool = new HeroEnchantStickerPool();
	
	void Start()
	{
		StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();
		StickerPool.Init(gameObject);
		
		HeroList_Root = gameObject.transform.FindChild("Anchor_Center/Panel_EnchantMgrUI/Panel_HeroList").gameObject;
		Enchant_Root = gameObject.transform.FindChild("Anchor_Center/Panel_EnchantMgrUI/Panel_Enchant").gameObject;
		
		HeroTable = HeroList_Root.transform.FindChild("Panel_HeroTable/HeroTable").GetComponent<UITable>();
		
		EffParent = Enchant_Root.transform.FindChild("Enchant/Panel");
		TargetButton = EffParent.transform.FindChild("EnchantHero").GetComponent<FormationButton>();
		vEffToPos = TargetButton.transform.localPosition;
		ConsumeButton = EffParent.transform.FindChild("EnchantMaterial").gameObject;
		vEffFromPos = ConsumeButton.transform.localPosition;
		MatHeroInfo = ConsumeButton.transform.FindChild("HeroInfo").gameObject;
		
		Label_Gold = Enchant_Root.transform.FindChild("Button_Enchant/Label_Gold").GetComponent<UILabel>();
		Label_EnchantPoint = Enchant_Root.transform.FindChild("Enchant_Desc/Label_EnchantPoint").GetComponent<UILabel>();
		Label_EnchantRate = Enchant_Root.transform.FindChild("Enchant_Desc/Label_EnchantRate").GetComponent<UILabel>();
		LB_DiscountCost = Enchant_Root.transform.FindChild("LB_DiscountCost").GetComponent<UILabel>();
		EnchantGuage = Enchant_Root.transform.FindChild("FilledGuage").GetComponent<UISliderFilled>();
		
		bIsStarted = true;
	}
	
	/// <summary>
	/// Unity calls OnEnable before Start on the first activation, so Init runs only on later
	/// re-enables. TargetHero must already be set through SetTargetHeroInfo by then.
	/// </summary>
	void OnEnable()
	{
		if(bIsStarted)
			Init();
	}
	
	public override void OnCloseUI()
	{
		StickerMng.ClearTranscendList();
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Moves a list item's sticker children under the sticker manager and hides them, so the
	/// DestroyImmediate that follows in Reset does not destroy them.
	/// </summary>
	void ReleaseSticker(Transform tr)
	{
		Transform getTrans;
		// sticker new
		getTrans = tr.FindChild("SpNewSticker");
		if(getTrans != null)
		{
			getTrans.gameObject.SetActive(false);
			getTrans.transform.parent = StickerMng.transform;
		}
		
		getTrans = tr.FindChild("TranscendSticker");
		if(getTrans != null)
		{
			getTrans.gameObject.SetActive(false);
			getTrans.transform.parent = StickerMng.transform;
		}
	}
	
	/// <summary>
	/// This is the single filter used by both Reset (to count rows) and SortHeroes (to fill them),
	/// which keeps the row count and the hero count equal.
	/// </summary>
	private bool IsCanConsume(HeroInfo hInfo)
	{
		if((hInfo == null)
		   || (TargetHero == null))
			return false;
		
		// 나는 나를 흡수할 수 없다.
		if(hInfo.UID == TargetHero.UID) 
			return false;
		
		// 협력자는 흡수될 수 없다.
		if(Singleton<AccountInfo>.instance.Account.SharedHeroUID == hInfo.UID)
			return false;

		// 진화된 영웅은 흡수될 수 없다.
		if(hInfo.Transcend >= 2) 
		{
			return false; 
		}
		
		// 3차 진화된 영웅은 6성 흡수 제물만 가능하다.
		if(TargetHero.Transcend >= 2 && hInfo.Grade < 6 )
		{
			return false;
		}
		
		// 덱에 장착되어 있는 영웅은 Enchant의 흡수로 사용될 수 없다.
		if(Singleton<AccountInfo>.instance.IsExistHeroInDeck(hInfo.UID) >= 0)
			return false;
		
		return true;
	}
	
	private void Reset()
	{
		// HeroTable에 추가할 UI (HeroItem) Refesh
		int iCount = 0;
		List<HeroInfo> lstHeroInfo = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
		for(int i = 0; i < lstHeroInfo.Count; i++)
		{
			if(IsCanConsume(lstHeroInfo[i]))
			{
				iCount++;
			}
		}
		lstHeroInfo.Clear();


		// Grows or shrinks the table to exactly iCount rows, removing from the end. For example,
		// with 12 rows and 9 consumable heroes, the last 3 are released and destroyed.
		if(HeroTable.transform.childCount != iCount)
		{
			if(HeroTable.transform.childCount > iCount)
			{
				// DestroyImmediate lowers childCount at once; with a deferred Destroy the count
				// would not change and this loop would not end.
				while(HeroTable.transform.childCount != iCount)
				{
					Transform trChild = HeroTable.transform.GetChild(HeroTable.transform.childCount - 1);
					ReleaseSticker(trChild);
					DestroyImmediate(trChild.gameObject);
				}
			}
			else 
			{
				while(HeroTable.transform.childCount != iCount)
				{
					// HeroItem Instance and 초기화
					// 추가할 List UI는 Resource 폴더에 들어가 있는 Prefab 을 이용하여 추가 한다.
					GameObject Go = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
					// Appends the current row count to the clone's name, e.g. the fourth row gets
					// suffix 3.
					Go.name += HeroTable.transform.childCount.ToString();
					
					Go.transform.parent = HeroTable.transform;
					
					Go.transform.localPosition = Vector3.zero;
					Go.transform.localRotation = Quaternion.identity;
					Go.transform.localScale = Vector3.one;
					
					Go.SendMessage("SelectItem", false);
				}
			}	
		}
		
		HeroTable.repositionNow = true;
		
		// Each row starts deselected, and Pop restores its stickers from the pool.
		ListHeroes.Clear();
		for(int i = 0; i < HeroTable.transform.childCount; i++)
		{
			ListHeroes.Add(HeroTable.transform.GetChild(i).gameObject);
			ListHeroes[ListHeroes.Count - 1].SendMessage("SelectItem", false);
			StickerPool.Pop(ListHeroes[ListHeroes.Count-1]);
		}

	}

	/// <summary>
	/// Sort order: heroes that are not IsOnlyEnchant come first, then higher Grade, higher
	/// Transcend, higher Level and higher Enchant. Remaining ties are ordered by hero name. Equal
	/// UIDs compare as 0.
	/// </summary>
	private int HeroSortDelegate( HeroInfo h1, HeroInfo h2)
	{
		if(h1.UID == h2.UID)
			return 0;
		
		if(!h1.IsOnlyEnchant && h2.IsOnlyEnchant)
			return -1;
		
		if(h1.IsOnlyEnchant && !h2.IsOnlyEnchant)
			return 1;
		
		// 2. Grade 
		if( h1.Grade > h2.Grade)
			return -1;
		else if( h1.Grade < h2.Grade)
			return 1;
		
		// Transcend
		if( h1.Transcend > h2.Transcend)
			return -1;
		else if( h1.Transcend < h2.Transcend)
			return 1;

		// 3. Level
		if( h1.Level > h2.Level)
			return -1;
		else if( h1.Level < h2.Level)
			return 1;
		
		// 4. Enchants
		if( h1.Enchant > h2.Enchant)
			return -1;
		else if( h1.Enchant < h2.Enchant)
			return 1;
		
		// 5. Name
		ResCreature R1 =  ResouceManager.instance.GetRes(h1.ResID);
		ResCreature R2 =  ResouceManager.instance.GetRes(h2.ResID);
		// Names are looked up per transcend stage and compared with the culture-sensitive
		// string.Compare, in ascending order.
		return string.Compare(R1.GetHeroName(h1.Transcend), R2.GetHeroName(h2.Transcend));
	}
	
	void SortHeroes()
	{
		// Transcend marks are cleared first, because rows may now show different heroes.
		StickerMng.ClearTranscendList();
		
		List<HeroInfo> lstHeroInfo = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
		for(int i = 0; i < lstHeroInfo.Count;)
		{
			if(!IsCanConsume(lstHeroInfo[i]))
			{
				lstHeroInfo.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
		
		lstHeroInfo.Sort(this.HeroSortDelegate);
		
		for(int i = 0; i < lstHeroInfo.Count; i++)
		{
			// Row i receives the i-th sorted hero. This relies on Reset having made ListHeroes the
			// same length as the filtered list.
			HeroItem hi = ListHeroes[i].GetComponent<HeroItem>();
			hi.SetHeroInfo(lstHeroInfo[i]);

			//trnascend
			if(lstHeroInfo[i].Transcend >= 1)
			{
				// Only heroes with Transcend 1 or more get a transcend mark on their row.
				StickerMng.SetTranscend(ListHeroes[i].transform, Vector3.zero, (int)lstHeroInfo[i].Transcend);
			}
			

		}
		
		lstHeroInfo.Clear();
	}

	/// <summary>
	/// Rebuilds the list, re-targets the UI and redraws cost, points and gauge for TargetHero. It
	/// runs on enable and after each successful enchant.
	/// </summary>
	private void Init()
	{

		Reset();
		
		SortHeroes();
		
		HeroTable.repositionNow = true;

		// 버튼 이벤트
		UIButtonMessage[] bts = base.gameObject.GetComponentsInChildren<UIButtonMessage>();
		for( int iLoop = 0; iLoop < bts.Length; iLoop++)
		{
			bts[iLoop].target = this.gameObject;
		}
		// 버튼 이벤트
		HeroItem[] Items = base.gameObject.GetComponentsInChildren<HeroItem>();
		for( int iLoop = 0; iLoop < Items.Length; iLoop++)
		{
			Items[iLoop].target = this.gameObject;
		}
		
		SetTargetHeroInfo(TargetHero);
		SetConsumeHeroInfo(null);		
		
		bIsEffecting = false;
		
		// Gold
		if(TargetHero.Enchant >= 8)
		{
			Label_Gold.text = string.Empty;
		}
		else
		{
			int price = 0;
			
			if(TargetHero.Transcend >= 2)
			{
				// At Transcend 2 or higher, the price lookup passes 7 in place of the hero's
				// grade.
				price = ResouceManager.instance.GetHeroEnchantPrice(7, (int)TargetHero.Enchant);
			}
			else
			{
				price = ResouceManager.instance.GetHeroEnchantPrice((int)TargetHero.Grade, (int)TargetHero.Enchant);
			}
			
			sb.AppendFormat("{0:N0}", price);
			Label_Gold.text = sb.ToString();
			sb.Length=0;

			//강화비용 할인상품 확인
			LB_DiscountCost.gameObject.SetActive(false);
			if(Singleton<AccountInfo>.instance.CheckUseEventBuff())
			{
				ResGlobalBuff resGlobalBuff = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
				if(resGlobalBuff != null)
				{
					if(resGlobalBuff.BuffType == ResGlobalBuff.EBuffType.HeroEnchantSale
				    || resGlobalBuff.BuffType == ResGlobalBuff.EBuffType.Heroitem_EnchantSale)
					{
						LB_DiscountCost.gameObject.SetActive(true);
						// Value1 is a percentage and the discount is rounded up: price 1000 with
						// Value1 15 gives CeilToInt(150) = 150, so the label shows 850.
						price = price-Mathf.CeilToInt(price*resGlobalBuff.Value1*0.01f);
						sb.AppendFormat("{0:N0}",price);
						LB_DiscountCost.text = sb.ToString();
						sb.Length=0;
					}
				}
			}


		}
		
		// Enchant
		sb.AppendFormat("+{0:F1}", TargetHero.EnchantPoint / 100f);
		// EnchantPoint is stored in hundredths: 250 is shown as "+2.5". The gauge is then drawn
		// statically at the current score.
		Label_EnchantPoint.text = sb.ToString();
		sb.Length = 0;
		
		// EnchantGUage
		EnchantGuage.SetValue(10000, TargetHero.EnchantScore, TargetHero.EnchantScore, 0, null);
	}
	
	/// <summary>
	/// Result popup callback; only advances the tutorial.
	/// </summary>
	private void MessageBoxCallBack_EnchantSuccess(bool bResult)
	{
		if(PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
	}
	
	/// <summary>
	/// A nonzero code reloads scene 0. Otherwise the result popup opens with zeros for the old and
	/// new enchant values.
	/// </summary>
	private void NetworkCallback_UpdateTutorialStep(int iErrorCode)
	{
		// 네트워크 처리 이상 바로 게임 씬 로딩
		if(iErrorCode != 0)
		{
			Application.LoadLevel(0);
			return ;
		}
		
		// 성공!
		WebProtocol_HeroEnchant protocol = (WebProtocol_HeroEnchant)Singleton<WebClientController>.
						instance.GetProtocol(typeof(WebProtocol_HeroEnchant));
		// 튜토리얼용 강화튜토리얼창 출력.
		Singleton_PrefabUI<PopupMessageBox_HeroEnchant>.instance.OpenWindow(TargetHero, protocol.IsSuccess, 0,0,0,MessageBoxCallBack_EnchantSuccess);
		
		// 다음 스탭 진행
		if(PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
	}
	
	/// <summary>
	/// If no request is returned, the callback is invoked directly with 0, so the tutorial still
	/// proceeds.
	/// </summary>
	private void RequestTutorialStep()
	{
		// 튜토리얼 스탭 진행
		if(Singleton<WebClientController>.instance.RequestProtocol(
			typeof(WebProtocol_TutorialUpdate), 
			NetworkCallback_UpdateTutorialStep,
			NetworkCallback_UpdateTutorialStep) == null)
		{
			NetworkCallback_UpdateTutorialStep(0);
		}
	}
	
	/// <summary>
	/// Both the success and failure callbacks land here; WaitGuageRaise branches on the code.
	/// </summary>
	private void Ack_RequestHeroEnchant(int iErrorCode)
	{
		StartCoroutine(WaitGuageRaise(iErrorCode));
	}
	
	private IEnumerator WaitGuageRaise(int iErrorCode)
	{
		// Copied before the wait, because GuageMaxUpdate can raise OldTargetEnchant during the
		// animation. The popup receives the value from before the enchant.
		int OldEnchant = OldTargetEnchant;
		if(iErrorCode == 0)
		{
			// Resets the button from the predicted level set in SetConsumeHeroInfo back to the
			// starting level, then lets the gauge animation count it up.
			TargetButton.SetEnchantValue(OldTargetEnchant);
			EnchantGuage.StartAnimGuage();
			yield return new WaitForSeconds(1f);
		
			// During the enchant tutorial step, the tutorial request replaces the normal sound and
			// result popup.
			if(PopupUI_Tutorial.IsTutorial()
			   && (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.HeroEnchant))
			{
				// 튜토리얼 스탭 진행
				RequestTutorialStep();
			}
			else
			{
				WebProtocol_HeroEnchant protocol = (WebProtocol_HeroEnchant)Singleton<WebClientController>.
					instance.GetProtocol(typeof(WebProtocol_HeroEnchant));
				
				if(protocol != null)
				{
					// Sound
					if(protocol.IsSuccess)
					{
						Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
					}
					else
					{
						Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantfail");
					}
					
					Singleton_PrefabUI<PopupMessageBox_HeroEnchant>.instance.OpenWindow(TargetHero, protocol.IsSuccess, OldEnchant, OldEnchantRate, NewEnchantRate
						,null);
				}
			}
			// Result
			Init();

		}
		// 사운드 처리 과정에 StartCoroutine 을 이용했으므로 미리 초기화 진행
		MatHeroInfo.transform.localScale = Vector3.one;
		// This runs on both success and failure, so the material slot recovers from the shrink in
		// EffectEnchant even when the request fails.
		MatHeroInfo.transform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Shrinks and spins the material over 0.5 seconds in 0.03-second steps, then starts the move
	/// effect. EffectResult runs when that effect calls back.
	/// </summary>
	private IEnumerator EffectEnchant()
	{
		float AnimRotateValue = 2;

		float ScaleTime = 0.5f;
		Vector3 ScaleFrom = new Vector3(1f, 1f, 1f);
		Vector3 ScaleTo = Vector3.zero;

		float StartTime = Time.time;
		while(true)
		{
			// Elapsed time drives the scale: at mt 0.25 the lerp factor is 0.5, giving half size.
			float mt = Time.time - StartTime;
			
			if(mt > ScaleTime)
			{
				// Snaps to zero in case the last step stopped short.
				MatHeroInfo.transform.localScale = ScaleTo;

				// Slot Effect
				Singleton<UIEffectManager>.instance.PlayMoveCallBack(7014, EffParent, vEffFromPos, vEffToPos, 0.07f, 2f,EffectResult);
				
				// Sound
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchant");
				break;
			}

			// Each step turns the material by 0.2 around the panel's forward axis.
			MatHeroInfo.transform.RotateAround(this.transform.forward, AnimRotateValue * 0.1f);
			MatHeroInfo.transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, (mt / ScaleTime));

			yield return new WaitForSeconds(0.03f);
		}
	}
	
	
	/// <summary>
	/// A false result sends nothing, and bIsEffecting stays set.
	/// </summary>
	private void EffectResult(bool bResult)
	{
		if( !bResult ) return;
		
		WebProtocol_HeroEnchant protocol = (WebProtocol_HeroEnchant)Singleton<WebClientController>.
			instance.GetProtocol(typeof(WebProtocol_HeroEnchant));
		protocol.heroUID = TargetHero.UID;
		protocol.materialUID = ConsumeHero.UID;
		
		// The same handler receives both success and failure.
		protocol.Request(Ack_RequestHeroEnchant, Ack_RequestHeroEnchant);
	}

	private void RequestHeroEnchant(int iErrorCode)
	{
		// Disables all buttons and marks the effect as busy before the coroutine starts.
		UIButton.DisableAll = true;
		bIsEffecting = true;
		StartCoroutine(EffectEnchant());
	}
	
	private void Clicked_MessageBox(bool bResult)
	{
		if( bResult )
		{
			RequestHeroEnchant(0);
		}
		else
		{
			// Do Nothing!
		}
	}
	
	/// <summary>
	/// Checks run in this order: busy, no material, max enchant, gold, equipped material. Only when
	/// all pass is the confirmation shown.
	/// </summary>
	public void OnClick_Enchant()
	{
		if(bIsEffecting) return;
		
		if(ConsumeHero == null )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
				Localization.Get("NoSelectedMaterial"),null,null,null, null, TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return;
		}
		else
		{
			// The enchant cap depends on transcend stage: Transcend 2 or higher stops at 5,
			// Transcend 1 at 8, and others at 5.
			bool bMaxEnchant = false;
			
			if(TargetHero.Transcend >= 2)
			{
				if(TargetHero.Enchant >= 5)
					bMaxEnchant = true;
			}
			else if(TargetHero.Transcend >= 1)
			{
				if(TargetHero.Enchant >= 8)
					bMaxEnchant = true;
			}
			else if(TargetHero.Enchant >= 5)
			{
				bMaxEnchant = true;
			}
			
			if(bMaxEnchant)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
					Localization.Get("NotifyCantEnchantMaxLevel"),null,null,null,null, TextAlignment.Center,
					"Sound_Ui_lobby_button_click");
				return;
			}

			// The price and discount must match the rule in Init, so the gold check uses the same
			// figure the label shows.
			int price = 0;
			
			if(TargetHero.Transcend >= 2)
			{
				price = ResouceManager.instance.GetHeroEnchantPrice(7, (int)TargetHero.Enchant);
			}
			else
			{
				price = ResouceManager.instance.GetHeroEnchantPrice((int)TargetHero.Grade, (int)TargetHero.Enchant);
			}
			//강화비용 할인상품 확인
			if(Singleton<AccountInfo>.instance.CheckUseEventBuff())
			{
				ResGlobalBuff resGlobalBuff = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
				if(resGlobalBuff != null)
				{
					if(resGlobalBuff.BuffType == ResGlobalBuff.EBuffType.HeroEnchantSale
				    || resGlobalBuff.BuffType == ResGlobalBuff.EBuffType.Heroitem_EnchantSale)
					{
						price = price-Mathf.CeilToInt(price*resGlobalBuff.Value1*0.01f);
					}
				}
			}
			
			// Check Gold!       
			int gold = int.Parse(Singleton<AccountInfo>.instance.Account.Gold);
			
			// Gold is stored as a string and parsed with int.Parse; the enchant is allowed when
			// gold equals the price exactly.
			if((gold - price) < 0)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
					Localization.Get("NotEnoughGold"),null,null,null, null,TextAlignment.Center ,
					"Sound_Ui_lobby_button_click");
				return;
			}
			
			// A material holding any weapon, armor or accessory is refused.
			if(!string.IsNullOrEmpty(ConsumeHero.WeaponID) ||
				!string.IsNullOrEmpty(ConsumeHero.ArmorID) ||
				!string.IsNullOrEmpty(ConsumeHero.AccessoryID) )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
					Localization.Get("DestroyTargetHaveItem"),null,null,null, null,TextAlignment.Center ,
					"Sound_Ui_lobby_button_click");
				return;
			}
			
			// The localized text takes the price as placeholder {0}.
			sb.AppendFormat(Localization.Get("NotifyEnchantHero"), price);
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
				sb.ToString(), new ResultDelegate(Clicked_MessageBox),null,
				Localization.Get("EnchantConfirm"),null,TextAlignment.Left ,
				"Sound_Ui_lobby_button_click");
			sb.Length = 0;
		}

		// Reached only after the confirmation has been shown, because every other path returns
		// earlier.
		if(PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
	}
	

	
	/// <summary>
	/// Highlights the clicked row and hides its pool stickers; every other row is deselected and
	/// has its stickers restored.
	/// </summary>
	public void OnClick_HeroItem(GameObject Clicked)
	{
		if(Clicked == null)
			return;
		
		if(bIsEffecting) return;

		for(int i = 0; i < ListHeroes.Count; i++)
		{
			if(ListHeroes[i] == Clicked)
			{
				// 선택된 Hero List Item UI 처리
				ListHeroes[i].SendMessage("SelectItem", true);
				
				StickerPool.Push(ListHeroes[i], true);
			}
			else
			{
				ListHeroes[i].SendMessage("SelectItem", false);
				
				StickerPool.Pop(ListHeroes[i]);
			}
		}
		
		SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());
	

		if(PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
	}
	
	/// <summary>
	/// Passed to the gauge in SetConsumeHeroInfo; each call raises the button's shown enchant by
	/// one.
	/// </summary>
	private void GuageMaxUpdate()
	{
		OldTargetEnchant++;
		TargetButton.SetEnchantValue(OldTargetEnchant);
	}
	
	/// <summary>
	/// Also resets OldTargetEnchant, which the gauge and WaitGuageRaise build on.
	/// </summary>
	public void SetTargetHeroInfo(HeroInfo hInfo)
	{
		TargetHero = hInfo;
		OldTargetEnchant = (int)hInfo.Enchant;
		if(TargetButton != null)
		{
			TargetButton.SetHeroInfo(hInfo);
		}
	}
	
	
	/// <summary>
	/// Previews the enchant: the gauge goes from the current score to the predicted one, and the
	/// target button shows the predicted level.
	/// </summary>
	public void SetConsumeHeroInfo(HeroInfo hInfo)
	{
		// 1. Hero Info
		ConsumeHero = hInfo;
		if(ConsumeButton != null)
		{
			ConsumeButton.GetComponent<FormationButton>().SetHeroInfo(hInfo);
		}
		
		
		int enchantpoint = 0;
		if(ConsumeHero != null)
		{
			// Result Retrieve

			// Item 일 경우 올바른 부분에 Item Type 을 설정하지 않기에 예외 처리가 필요.
			int itemType = 0;
			int result = 0;
			// Type may fail to parse, for example for items; itemType then stays 0.
			if(int.TryParse(ConsumeHero.Type, out result))
			{
				itemType = result;
			}
			
			enchantpoint = ResouceManager.instance.GetEnchantRate((int)TargetHero.Grade, (int)ConsumeHero.Grade, itemType);
			
			OldEnchantRate = TargetHero.EnchantScore;
			// With a score of 7000, 2500 gained and EnchantPoint 1000, the new score is 10500.
			NewEnchantRate = OldEnchantRate + enchantpoint + (int)TargetHero.EnchantPoint;
			
			// Every full 10000 is one level: from level 3 with 10500, the prediction is 4.
			int LastEnchantCount =  OldTargetEnchant + (NewEnchantRate / 10000);
			int DBMaxEnchatn = Utility.Game.GetHeroMaxEnchant((int)TargetHero.Transcend);
			// Caps at the max for the transcend stage. If the max is 4 in that example, the score
			// becomes (4 - 3) * 10000 = 10000.
			if( LastEnchantCount >= DBMaxEnchatn )
			{
				LastEnchantCount = DBMaxEnchatn;
				NewEnchantRate = (LastEnchantCount - OldTargetEnchant) * 10000;
			}
			
			EnchantGuage.SetValue(10000, OldEnchantRate, NewEnchantRate, 0.5f, GuageMaxUpdate);
			// Enchat In Button UI
			TargetButton.SetEnchantValue(LastEnchantCount);
		}
			
		// The displayed rate is the gain in hundredths plus RebirthCount counted up to 5, capped
		// at 100. A gain of 2500 with 7 rebirths gives 25 + 5 = 30.
		float enchantPointUpRate = enchantpoint / 100f;
		if(TargetHero.RebirthCount >= 5)
		{
			enchantPointUpRate += 5;
		}
		else
		{
			enchantPointUpRate += TargetHero.RebirthCount;
		}
		if(enchantPointUpRate > 100)
		{
			enchantPointUpRate = 100;
		}
		sb.Append(enchantPointUpRate.ToString());
		Label_EnchantRate.text = sb.ToString();
		
		sb.Length = 0;
	}
}
#endregion
#endregion-------------------------------------
