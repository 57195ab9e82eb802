/*
 * Shows the normal-mode story map one chapter at a time, using two view panels that trade roles:
 * one sits on screen at x=0 and the other waits at x=800. Awake caches the child objects and the
 * chapter count. OpenUI then picks a start map (from a pending selection, a retry index or the
 * account's story progress), turns it into a chapter and calls InitPageInfo. OnClickRight and
 * OnClickLeft change CurrentChapter, update the arrow buttons and start a coroutine. The coroutine
 * slides the waiting panel in as the shown panel moves the same distance, then swaps their roles
 * through bNextViewFlag.
 */
using UnityEngine;
using System.Collections;

public class NormalModeUI : MainUIParent
{
	/// <summary>
	/// Map picked elsewhere before this screen opens. OpenUI uses it once and resets it to 0, so a
	/// nonzero value affects only the next opening.
	/// </summary>
	public static int		CurrentSelectedMap;
	/// <summary>
	/// Used by OpenUI as the cap ChapterCount * 7 * 3 on the map index; for example, 5 chapters
	/// allow at most map 105.
	/// </summary>
	const int				PAGE_MAP_NUM	= 7;
	int						ChapterCount;
	int						CurrentChapter;
	/// <summary>
	/// Chapter that holds the start map from OpenUI. The MyPos marker stays visible only while this
	/// chapter is shown.
	/// </summary>
	int						MyChapterIndex;
	
	bool					bInitUI;
	Transform				TrViewParent;
	/// <summary>
	/// The two views alternate. bNextViewFlag is the index of the one that will receive the next
	/// chapter.
	/// </summary>
	UIChapterInfo[]			View = new UIChapterInfo[2];
	UIPanel[]				PnView = new UIPanel[2];
	int						bNextViewFlag;
	
	/// <summary>
	/// True while a slide coroutine runs. Both click handlers return early until it ends, so
	/// CurrentChapter cannot move ahead of what is on screen.
	/// </summary>
	bool					bSlideAnim;
	
	UIPanel					PnTitle;
	UILabel					LbChapterTitle;
	UILabel					LbChapterDesc;
	GameObject				MyPos;
	
	GameObject				BtRight, BtLeft;
	
	void Awake()
	{
		TrViewParent = transform.FindChild("Anchor_Center/PnActList");
		
		MyPos = TrViewParent.FindChild("MyPos").gameObject;
		View[0] = TrViewParent.FindChild("UINormalMapInfo01").GetComponent<UIChapterInfo>();
		View[0].InitUI();
		View[1] = TrViewParent.FindChild("UINormalMapInfo02").GetComponent<UIChapterInfo>();
		View[1].InitUI();
		
		PnView[0] = View[0].GetComponent<UIPanel>();
		PnView[1] = View[1].GetComponent<UIPanel>();
		
		BtRight = transform.FindChild("Anchor_Right/Panel/BtRight").gameObject;
		BtLeft = transform.FindChild("Anchor_Left/Panel/BtLeft").gameObject;
		
		PnTitle = transform.FindChild("Anchor_Top/Panel").GetComponent<UIPanel>();
		LbChapterTitle = PnTitle.transform.FindChild("ModeTitle/LbChapterName").GetComponent<UILabel>();
		LbChapterDesc = PnTitle.transform.FindChild("ModeTitle/LbChapterDesc").GetComponent<UILabel>();
		
		ChapterCount = ResouceManager.instance.GetChapterCount();
		
		// Caps the chapter count at 5 when the launch content version is 1.2999 or lower.
		if(ChapterCount > 5 && 
			Launch.LaunchConfig.ContentVersion <= 1.2999f)
		{
			ChapterCount = 5;
		}
		
		// OpenUI does nothing until Awake has set this.
		bInitUI	= true;
	}
	
	void OnEnable()
	{
	}
	
	public void OpenUI()
	{
		if(bInitUI == false)
			return;
		
		Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();
		
		// Auto Open
		if(Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.bAutoOpen)
			Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.OpenPopupWindow(-1, null);
		
		bool	bFocusMessageMove = false;
		// Map 1 is the fallback when the web client is not usable.
		int		iCurrentMap = 1;
		
		// Web방식
		if(Singleton<WebClientController>.instance.IsUsable)
		{
			int iStoryMode = Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap;
			// A nonzero retry index takes priority over both the pending selection and story
			// progress.
			if(MainLobbyController.iRetryMapIndex == 0)
			{
				if(CurrentSelectedMap != 0)
				{
					iCurrentMap = CurrentSelectedMap;
					bFocusMessageMove = true;
				}
				else
				{
					// 현 챕터로 이동
					iCurrentMap = iStoryMode;
				}
				
				CurrentSelectedMap = 0;
			}
			else
			{
				iCurrentMap = MainLobbyController.iRetryMapIndex;
				bFocusMessageMove = true;
			}
		}
		
		// Keeps the map within the pages that exist, so GetChapterIndex gets an in-range index.
		iCurrentMap = Mathf.Min(iCurrentMap, ChapterCount * PAGE_MAP_NUM * 3);
		
		CurrentChapter = Utility.Game.GetChapterIndex(iCurrentMap);
		// Clamps the chapter to 0 or more and to at most ChapterCount.
		CurrentChapter = Mathf.Max(0, CurrentChapter);
		CurrentChapter = Mathf.Min(ChapterCount, CurrentChapter);
		
		MyChapterIndex = CurrentChapter;
		
		// 첫번째 스테이지 페이지 세팅
		InitPageInfo(iCurrentMap);
	}
	
	public override void OnCloseUI()
	{
		this.gameObject.SetActive(false);
	}
	
	void InitPageInfo(int MapIndex)
	{
		// On open, view 0 always becomes the visible page at x=0 and view 1 is parked.
		bNextViewFlag = 0;
		
		ResChapter chapter = ResouceManager.instance.GetResChapter(CurrentChapter);
		if(chapter != null)
		{
			LbChapterTitle.text = chapter.strTitle;
			LbChapterDesc.text = chapter.strDesc;
		}
		
		View[bNextViewFlag].SetMapInfo(CurrentChapter, TrViewParent.transform.localScale.y);
		View[bNextViewFlag].SetMyPos(MyPos, MapIndex);
		PnView[bNextViewFlag].cachedTransform.localPosition = Vector3.zero;
		
		// NextView Ready
		bNextViewFlag = (bNextViewFlag+1) % 2;
		
		// Parks the other view 800 units to the right, ready for a right slide.
		Vector3 tmpNextViewPos = Vector3.zero;
		tmpNextViewPos.x += 800f;
		PnView[bNextViewFlag].cachedTransform.localPosition = tmpNextViewPos;
		
		// Enable/ Unable Right/Left Button
		if (ChapterCount <= (CurrentChapter+1))
		{
			if(BtRight.activeSelf)
			{
				BtRight.SetActive(false);
			}	
		}
		else
		{
			if(! BtRight.activeSelf)
			{
				BtRight.SetActive(true);
			}
		}
		
		if (0 >= CurrentChapter)
		{
			if(BtLeft.activeSelf)
			{
				BtLeft.SetActive(false);
			}	
		}
		else
		{
			if(! BtLeft.activeSelf)
			{
				BtLeft.SetActive(true);
			}		
		}	
	}
	

	public void OnClickRight()
	{
		if (bSlideAnim)
			return;

		if (ChapterCount <= (CurrentChapter+1) )
		{
			return;
		}
		
		// Enable Right/Left Button
		if(! BtLeft.activeSelf)
			BtLeft.SetActive(true);
		
		// The chapter is advanced before the slide starts, because the coroutine loads
		// CurrentChapter into the incoming view.
		++CurrentChapter;
		
		// Disable Right/Left Button
		if (ChapterCount <= (CurrentChapter+1))
		{
			if(BtRight.activeSelf)
				BtRight.SetActive(false);
		}
		
		bSlideAnim = true;
		StartCoroutine(AnimateUpdatePageInfoRight());
	}
		
	public void OnClickLeft()
	{
		if (bSlideAnim)
			return;
		
		if (0 >= CurrentChapter )
		{
			return;
		}
		
		// Enable Right/Left Button
		if(! BtRight.activeSelf)
			BtRight.SetActive(true);
		
		--CurrentChapter;
		
		// Disable Right/Left Button
		if (0 >= CurrentChapter)
		{
			if(BtLeft.activeSelf)
				BtLeft.SetActive(false);
		}
		
		bSlideAnim = true;
		StartCoroutine(AnimateUpdatePageInfoLeft());
	}
	
	IEnumerator AnimateUpdatePageInfoLeft()
	{
		// The parked view comes in. Flipping the flag makes the view now on screen the next one to
		// park.
		int NextViewIdx = bNextViewFlag;
		bNextViewFlag = (bNextViewFlag+1) % 2;
		int OldViewIdx = bNextViewFlag;
		
		// The step doubles every 0.03 s until its size reaches 150 or more, then stays there:
		// 0.02, 0.04, … 81.92, then 163.84 per step. The 800 units are covered after 17 steps
		// (total 819.18).
		float fDelta = 0.01f;
		
		float fOldViewPosX = 0;
		// For a left slide the incoming view starts at -800 and moves right, pushing the old view
		// toward +800.
		float fNextViewPosX = -800f;
		
		Vector3 tmpNextViewPos= Vector3.zero;
		Vector3 tmpOldViewPos= Vector3.zero;
		
		tmpNextViewPos.x = fNextViewPosX;
		tmpOldViewPos.x = fOldViewPosX;
		
		ResChapter chapt = ResouceManager.instance.GetResChapter(CurrentChapter);
		
		View[NextViewIdx].SetMapInfo(CurrentChapter, TrViewParent.transform.localScale.y);
		
		// The marker is switched on before the slide. When leaving the player's chapter, it is
		// switched off only after the slide finishes.
		if (CurrentChapter == MyChapterIndex)
		{
			MyPos.SetActive(true);
		}
		
		PnView[NextViewIdx].cachedTransform.localPosition = tmpNextViewPos;
		
		while (true)
		{
			if (Mathf.Abs(fDelta) < 150.0f)
			{
				fDelta = fDelta * 2.0f;
			}
	
			fNextViewPosX += fDelta;
			tmpNextViewPos.x = fNextViewPosX;
			fOldViewPosX += fDelta;
			tmpOldViewPos.x = fOldViewPosX;

			// On arrival the incoming view snaps to exactly 0, because the last step overshoots,
			// and the old view is parked at 800.
			if (tmpNextViewPos.x >= 0)
			{
				PnView[NextViewIdx].cachedTransform.localPosition = Vector3.zero;
				
				tmpOldViewPos.x = 800.0f;
				PnView[OldViewIdx].cachedTransform.localPosition = tmpOldViewPos;
				
				if (CurrentChapter != MyChapterIndex)
				{
					if (MyPos.activeSelf)
					{
						MyPos.SetActive(false);
					}
				}
				
				// Title and description change only once the slide ends.
				if (chapt != null)
				{
					LbChapterTitle.text = chapt.strTitle;
					LbChapterDesc.text = chapt.strDesc;
				}
				
				// Clearing this lets the arrows respond again.
				bSlideAnim = false;
				yield break;
			}
			
			PnView[NextViewIdx].cachedTransform.localPosition = tmpNextViewPos;
			PnView[OldViewIdx].cachedTransform.localPosition = tmpOldViewPos;
			
			yield return new WaitForSeconds(0.03f);
		}
	}

	IEnumerator AnimateUpdatePageInfoRight()
	{
		int NextViewIdx = bNextViewFlag;
		bNextViewFlag = (bNextViewFlag+1) % 2;
		int OldViewIdx = bNextViewFlag;
		
		// Mirror of the left slide. The incoming view starts at +800 and a negative step moves
		// both views left.
		float fDelta = -0.01f;
		
		float fOldViewPosX = 0;
		float fNextViewPosX = 800f;
		
		Vector3 tmpNextViewPos = Vector3.zero;
		Vector3 tmpOldViewPos= Vector3.zero;
		
		tmpNextViewPos.x = fNextViewPosX;
		tmpOldViewPos.x = fOldViewPosX;
		
		ResChapter chapt = ResouceManager.instance.GetResChapter(CurrentChapter);
		
		View[NextViewIdx].SetMapInfo(CurrentChapter, TrViewParent.transform.localScale.y);
		
		if (CurrentChapter == MyChapterIndex)
		{
			MyPos.SetActive(true);
		}
		
		PnView[NextViewIdx].cachedTransform.localPosition = tmpNextViewPos;
		
		while (true)
		{
			if (Mathf.Abs(fDelta) < 150.0f)
			{
				fDelta = fDelta * 2.0f;
			}
	
			fNextViewPosX += fDelta;
			tmpNextViewPos.x = fNextViewPosX;
			fOldViewPosX += fDelta;
			tmpOldViewPos.x = fOldViewPosX;

			// Overshoot past 0 is corrected by snapping the view to zero.
			if (tmpNextViewPos.x <= 0)
			{
				PnView[NextViewIdx].cachedTransform.localPosition = Vector3.zero;
				
				tmpOldViewPos.x = 800f;
				PnView[OldViewIdx].cachedTransform.localPosition = tmpOldViewPos;
				
				if (chapt != null)
				{
					LbChapterTitle.text = chapt.strTitle;
					LbChapterDesc.text = chapt.strDesc;
				}
				
				if (CurrentChapter != MyChapterIndex)
				{
					if (MyPos.activeSelf)
					{
						MyPos.SetActive(false);
					}
				}
				
				bSlideAnim = false;
				yield break;
			}
			
			PnView[NextViewIdx].cachedTransform.localPosition = tmpNextViewPos;
			PnView[OldViewIdx].cachedTransform.localPosition = tmpOldViewPos;
			
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	public void OnClickMap()
	{
		// Reads the clicked map's index from the button's UIButtonTabIndex.
		int MapIndex = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
	}
}
