/*
 * Shows a popup inbox split into a heart tab and a tab for all other messages. Opening loads the
 * message list through MsgPtc, or reuses it when no refresh is due. MsgPtc.msgList stays the
 * shared source, while MsgList holds only the current tab's subset, and grid row i shows
 * MsgList[i]. Rows are built lazily: Reset sizes the grid from the rows already generated (ten at
 * first, capped by the list length), and the Tick coroutine adds two at a time as the user nears
 * the end. Taking one message or all hearts sends a request, whose acknowledgement removes the
 * entries from both lists and rebuilds the grid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class PopupUI_MessageBox : Singleton_PrefabUI<PopupUI_MessageBox>
{
	private UIScrollView PnDragMessage;
	private UIGrid MessageGrid;
	/// <summary>
	/// Filtered from MsgPtc.msgList for the current tab; row i of MessageGrid is bound to
	/// MsgList[i].
	/// </summary>
	private List<MessageInfo> MsgList = new List<MessageInfo>();
	private UISprite[] BtTab = new UISprite[2];
	private GameObject[] BtTabNew = new GameObject[2];
	public bool bHeartTab = false;
	public bool bTaking = false;
	/// <summary>
	/// Index into MsgList saved when a single take is requested, read back by AckMessageTake to
	/// find the entry to drop.
	/// </summary>
	int TakeMessageIdx = 0;

	private WebProtocol_MessageLoad MsgPtc = null;
	private UIStickerManager StickerMng = null;
	private GameObject BtMessageTakeAll;

	/// <summary>
	/// Resolves child widgets by fixed hierarchy paths, so renaming any of these objects breaks
	/// Init; the popup starts hidden.
	/// </summary>
	public override void Init()
    {
		StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();
		
		PnDragMessage = transform.FindChild("Anchor_Center/PnRoot/PN_DragMessage").GetComponent<UIScrollView>();
		MessageGrid = PnDragMessage.transform.FindChild("MessageGrid").GetComponent<UIGrid>();
		MsgPtc = (WebProtocol_MessageLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageLoad));

		Transform tr = transform.FindChild("Anchor_Center/PnRoot/ButtonTab01");

		BtTab[0] = tr.FindChild("Background").GetComponent<UISprite>();
		BtTabNew[0] = tr.FindChild("SpNew").gameObject;

		Transform tr2 = transform.FindChild("Anchor_Center/PnRoot/ButtonTab02");
		BtTab[1] = tr2.FindChild("Background").GetComponent<UISprite>();
		BtTabNew[1] = tr2.FindChild("SpNew").gameObject;
		
		BtMessageTakeAll = transform.FindChild("Anchor_Center/PnRoot/BT_MessageTakeAll").gameObject;
		
		this.gameObject.SetActive(false);
	}

    public override void PressBackKey()
    {
        OnClickCancel();
    }

    public void OpenWindow()
    {
		if(MsgPtc != null)
		{
			// When no refresh is due, the cached list is reused by calling the acknowledgement
			// directly with 0, so both paths share one setup.
			if(Singleton<AccountInfo>.instance.IsRefreshTimeMessageBox())
			{
				MsgPtc.Request(AckMessageLoad, AckMessageLoad);
			}
			else
			{
				AckMessageLoad(0);
			}
		}
		else
		{
			// Without the protocol the window opens with no list built.
			base.OpenWindow(null);
		}
	}
	
	void AckMessageLoad(int iErrorCode)
	{
		// Any nonzero error leaves the window closed.
		if(iErrorCode == 0)
		{
			base.OpenWindow(null);
			UpdateNewMark();
			// Always opens on the non-heart tab.
			OnClickItemBox();
			// A new Tick coroutine is started on every successful open.
			StartCoroutine(Tick());
		}
	}

	void UpdateNewMark()
	{
		bool bNormal = false;
		bool bHeart = false;

		// Any type other than Heart counts toward the first tab; the scan stops once both marks
		// are known.
		for(int i = 0; i<MsgPtc.msgList.Count; ++i)
		{
			if(MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.Heart)
				bHeart = true;
			else
				bNormal = true;
			
			if(bHeart && bNormal)
				break;
		}
		
		if(bNormal)
			BtTabNew[0].SetActive(true);
		else
			BtTabNew[0].SetActive(false);
		
		if(bHeart)
			BtTabNew[1].SetActive(true);
		else
			BtTabNew[1].SetActive(false);
	}

	public void OnClickItemBox()
	{
		// Take-all is hidden here because OnClickTakeAll only acts on the heart tab.
		BtMessageTakeAll.SetActive(false);
		BtTab[0].spriteName = "orange_square";
		BtTab[1].spriteName = "green_square";
		bHeartTab = false;

		MsgList.Clear();

		for(int i = 0; i < MsgPtc.msgList.Count; ++i)
		{
			if(MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.Heart)
				continue;

			MsgList.Add(MsgPtc.msgList[i]);
		}

		Reset(true);		
	}

	public void OnClickHeartBox()
	{
		BtMessageTakeAll.SetActive(true);
		BtTab[0].spriteName = "green_square";
		BtTab[1].spriteName = "orange_square";
		bHeartTab = true;

		MsgList.Clear();

		for(int i = 0; i < MsgPtc.msgList.Count; ++i)
		{
			if(MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.Heart)
				MsgList.Add(MsgPtc.msgList[i]);
		}

		Reset(true);		
	}

	/// <summary>
	/// Two rows are added per step once fewer than ten remain below the view; ten is also the
	/// starting row count.
	/// </summary>
	const int GenerateChunkCount = 2;
	const int GenerateWhenRemainNum = 10;
	/// <summary>
	/// MaxCount mirrors MsgList.Count after Reset; GeneratedCount is how many rows the grid should
	/// hold.
	/// </summary>
	int MaxCount;
	int GeneratedCount;
	
	/// <summary>
	/// Called on close to bring the grid back to ten rows, or fewer when the web client is usable
	/// and the list is shorter, so the next open starts small. MsgList is still filled here because
	/// OnClickCancel clears it afterwards.
	/// </summary>
	void InitGrid()
	{
		PnDragMessage.ResetPosition();
		PnDragMessage.DisableSpring();
		
		
		GeneratedCount = GenerateWhenRemainNum;
		
		if(Singleton<WebClientController>.instance.IsUsable)
			GeneratedCount = Mathf.Min(GeneratedCount, MsgList.Count);
		
		if(MessageGrid.transform.childCount != GeneratedCount)
		{
			if(MessageGrid.transform.childCount > GeneratedCount)
			{
				// DestroyImmediate detaches the child at once; a deferred Destroy would leave
				// childCount unchanged and the loop would never end.
				while(MessageGrid.transform.childCount != GeneratedCount)
				DestroyImmediate(MessageGrid.transform.GetChild(MessageGrid.transform.childCount - 1).gameObject);
			}
			else
			{
				while(MessageGrid.transform.childCount != GeneratedCount)
				{
					GameObject child = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/UI/MessageItem"), Vector3.zero, Quaternion.identity);

					Transform t = child.transform;
					t.parent = MessageGrid.transform;
					t.localPosition = Vector3.zero;
					t.localRotation = Quaternion.identity;
					t.localScale = Vector3.one;
					child.SendMessage("InitUI");
				}
			}
		}
	}
	
	/// <summary>
	/// Grows or shrinks the grid to iNeedCount rows; with bSetData only rows added in this call get
	/// data, e.g. growing 10 to 12 fills rows 10 and 11 from MsgList[10] and MsgList[11], so
	/// MsgList must then hold at least iNeedCount entries.
	/// </summary>
	void MatchChildCount(int iNeedCount, bool bSetData=false)
	{
		int OldCount = MessageGrid.transform.childCount;
		
		if(MessageGrid.transform.childCount != iNeedCount)
		{
			if(MessageGrid.transform.childCount > iNeedCount)
			{
				while(MessageGrid.transform.childCount != iNeedCount)
					DestroyImmediate(MessageGrid.transform.GetChild(MessageGrid.transform.childCount - 1).gameObject);
			}
			else
			{
				while(MessageGrid.transform.childCount != iNeedCount)
				{
					GameObject child = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/UI/MessageItem"), Vector3.zero, Quaternion.identity);

					Transform t = child.transform;
					t.parent = MessageGrid.transform;
					t.localPosition = Vector3.zero;
					t.localRotation = Quaternion.identity;
					t.localScale = Vector3.one;
					child.SendMessage("InitUI");
				}
			}
		}
		
		if(bSetData && OldCount < MessageGrid.transform.childCount)
		{
			for(int i = OldCount; i < MessageGrid.transform.childCount; ++i)
			{	
				UIMessageItem MessageItem = MessageGrid.transform.GetChild(i).gameObject.GetComponent<UIMessageItem>();
				MessageItem.SetData(MsgList[i], i);
			}
			MessageGrid.repositionNow = true;
		}
	}

	/// <summary>
	/// Checks about every 0.03 seconds whether more rows are needed, until the coroutine is
	/// stopped.
	/// </summary>
	IEnumerator Tick()
	{
		while(true)
		{
			GenerateChunk();
			
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	/// <summary>
	/// Example: with 25 messages and 10 rows, each trigger adds two rows, 12, 14 up to 24, and the
	/// last step clamps 26 to 25.
	/// </summary>
	void GenerateChunk()
	{
		if(GetRemainObjectCount() < GenerateWhenRemainNum)
		{
			if(GeneratedCount < MaxCount)
			{
				GeneratedCount += GenerateChunkCount;
				if(MaxCount < GeneratedCount)
					GeneratedCount = MaxCount;
				
				MatchChildCount(GeneratedCount, true);
			}
		}
	}
	
	/// <summary>
	/// bResetPos is true for tab switches and false after a single take. Apart from starting at ten
	/// when nothing was generated yet, the count here only shrinks: to at most ten on a tab switch,
	/// otherwise to MaxCount, e.g. 12 rows with 11 messages left become 11. Every row is then
	/// rebound, so indexes shift after a removal.
	/// </summary>
	void Reset(bool bResetPos=false)
	{
		if(bResetPos)
		{
			PnDragMessage.ResetPosition();
			PnDragMessage.DisableSpring();
		}
		
		MaxCount = MsgList.Count;
		
		if(GeneratedCount == 0)
			GeneratedCount = GenerateWhenRemainNum;
		
		if(GeneratedCount > MaxCount)
		{
			if(bResetPos)
				GeneratedCount = Mathf.Min(MaxCount, GenerateWhenRemainNum);
			else
				GeneratedCount = MaxCount;
		}
		
		MatchChildCount(GeneratedCount);
		
		for(int i = 0; i < MessageGrid.transform.childCount; ++i)
		{
			if(MsgList.Count <= i)
			{
				MessageGrid.transform.GetChild(i).gameObject.SetActive(false);
			}
			else
			{	
				UIMessageItem MessageItem = MessageGrid.transform.GetChild(i).gameObject.GetComponent<UIMessageItem>();
				if(!MessageItem.gameObject.activeSelf)
					MessageItem.gameObject.SetActive(true);
				
				MessageItem.SetData(MsgList[i], i);
			}
		}		
		MessageGrid.repositionNow = true;
	}
		
	/// <summary>
	/// Returns how far the list is scrolled, 0 at the top and near 1 at the bottom: the first
	/// offset is content hidden below the clip region, the second content hidden above it, each a
	/// fraction of total height with soft clip margins added. Example: 300 units above and 100
	/// below give 1 - 100/400 = 0.75; with almost nothing hidden the result is 0.
	/// </summary>
	float CalcScrollPercent()
	{
		Bounds b = PnDragMessage.bounds ;
		Vector2 boundsMin = b.min;
		Vector2 boundsMax = b.max;
		
		if(PnDragMessage.panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			Vector2 soft = PnDragMessage.panel.clipSoftness;
			boundsMin -= soft;
			boundsMax += soft;
		}
	
		// Calculate the scrollable view's offsets
		Vector4 clip = PnDragMessage.panel.finalClipRegion;
		float hh = clip.w * 0.5f;

		float top = clip.y - hh - boundsMin.y;
		float bottom = boundsMax.y - hh - clip.y;
		float size = boundsMax.y - boundsMin.y;
		
		top = Mathf.Clamp01(top / size);
		bottom = Mathf.Clamp01(bottom / size);
		
		float sum = top + bottom;
		float scroll = (sum > 0.001f) ? 1f - top / sum : 0f;
	
		return scroll;
	}
	
	/// <summary>
	/// Estimates rows still below the view: 10 rows at 0.35 give 10 - 3 = 7, under ten, so
	/// GenerateChunk adds more.
	/// </summary>
	int GetRemainObjectCount()
	{
		float f = CalcScrollPercent();
		int retVal = GeneratedCount - Mathf.FloorToInt(GeneratedCount * f);
		
		return retVal;
	}
	
	public void OnClickCancel()
	{
		WebProtocol_MainLobbyCall lobbyCall = (WebProtocol_MainLobbyCall)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MainLobbyCall));
		
		// Clears the lobby's new-message count only when no messages remain in either tab.
		if(lobbyCall != null && MsgPtc != null && MsgPtc.msgList.Count == 0)
		{
			lobbyCall.MsgNewValue = 0;
		}
		
		InitGrid();

		if(StickerMng != null && StickerMng.bInitUI == true)
			StickerMng.UpdateNewItemHero();		

		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
		CloseWindow(true);

		MsgList.Clear();
	}
	
	public void OnClickTakeMessageIdx(int idx)
	{
		// Ignored while a take is pending, while buttons are globally disabled, or for an index
		// past the list.
		if(bTaking || UIButton.DisableAll)
			return;
		
		if(idx >= MsgList.Count)
			return;
		
		bTaking = true;
		
		// Heart messages are checked locally against the cap: with 4 of 5 hearts and an item worth
		// 2, 6 exceeds 5, so a notice is shown and nothing is sent. An unknown item counts as 0.
		if(MsgList[idx].ObjType == MessageInfo.EObjectType.Heart)
		{
			int iHeart = int.Parse(Singleton<AccountInfo>.instance.Account.Heart);
			int iHeartMax = int.Parse(Singleton<AccountInfo>.instance.Account.Heart_Max);
			
			ItemRes CheckTemp = ResouceManager.instance.GetResItem(MsgList[idx].ItemIndex);
			
			int iAmount = CheckTemp != null? CheckTemp.Amount : 0;
			
			if(iHeart +iAmount > iHeartMax)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
				                                                        Localization.Get("ErrorFullHeartCount"), null, null, null,
				                                                        null, TextAlignment.Center,
				                                                        "Sound_Ui_lobby_button_click");
				bTaking = false;
				return;
			}
		}
		
		WebProtocol_MessageTake ptc = (WebProtocol_MessageTake)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageTake));
		if(ptc != null)
		{
			TakeMessageIdx = idx;
			ptc.category = MsgList[idx].Category;
			ptc.messageUID = MsgList[idx].UID;
			ptc.Request(AckMessageTake, AckMessageTake);
		}
	}
	
	/// <summary>
	/// On success removes the taken message from the shared list and from MsgList at the saved
	/// index, then rebinds rows without resetting the scroll; if MsgList no longer holds that index
	/// the popup closes instead. bTaking is cleared whatever the error code.
	/// </summary>
	void AckMessageTake(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			if(MsgList.Count <= TakeMessageIdx)
			{
				OnClickCancel();
				return;
			}
			
			MsgPtc.msgList.Remove(MsgList[TakeMessageIdx]);
			
			MsgList.RemoveAt(TakeMessageIdx);
			
			// An emptied tab clears only its own new mark.
			if(MsgList.Count == 0)
			{
				if(bHeartTab)
					BtTabNew[1].SetActive(false);
				else
					BtTabNew[0].SetActive(false);
			}
			
			Reset(false);
			MessageGrid.Reposition();
			PnDragMessage.RestrictWithinBounds(false);
			
			// At the item-take tutorial step the server is asked to advance; at other tutorial
			// steps the same callback runs directly with 0.
			if(PopupUI_Tutorial.IsTutorial())
			{
				if( Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.ItemTake)
				{
					RequestTutorialStep();
				}else
				{
					NetworkCallback_UpdateTutorialStep(0);
				}
			}
		}
		bTaking = false;
	}
	
	void RequestTutorialStep()
	{
		// If no request is created, the callback runs with 0 as if the server had replied.
		if (Singleton<WebClientController>.instance.RequestProtocol(
			typeof(WebProtocol_TutorialUpdate),
			NetworkCallback_UpdateTutorialStep,
			NetworkCallback_UpdateTutorialStep) == null)
		{
			NetworkCallback_UpdateTutorialStep(0);
		}
	}
	
	void NetworkCallback_UpdateTutorialStep(int iErrorCode)
	{
		if (iErrorCode == (int)WebResultCode.SUCCESS)
		{
			if (PopupUI_Tutorial.IsTutorial())
			{
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
		}else
		{
			// Any result other than success reloads the intro scene.
			Application.LoadLevel((int)SceneManagerInGame.eLevel.Intro);
		}
	}	
	
	public void OnClickTakeAll()
	{
		if(bTaking || UIButton.DisableAll)
			return;
		
		if(MsgList.Count == 0)
			return;
		
		if(bHeartTab)
			HeartTakeAll();
	}

	/// <summary>
	/// Counts messages of type None and sends a take-all with takeType "2" only if there is at
	/// least one.
	/// </summary>
	void NormalTakeAll()
	{
		int CheckMessageCount = 0;
		
		for(int i=0; i<MsgList.Count; ++i)
			if(MsgList[i].ObjType == MessageInfo.EObjectType.None)
				CheckMessageCount++;
		
		if( CheckMessageCount <= 0)
			return;

		WebProtocol_MessageTakeAll ptc = (WebProtocol_MessageTakeAll)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageTakeAll));
		if(ptc != null)
		{
			bTaking = true;
			ptc.takeType = "2";
			ptc.Request(AckMessageTakeAll, AckMessageTakeAll);
		}
	}
	
	/// <summary>
	/// Sums the heart amounts of every message in MsgList, unknown items as 0, and refuses the
	/// whole batch if the total would pass the cap; bTaking is set only once a request is sent.
	/// </summary>
	void HeartTakeAll()
	{
		int iHeart = int.Parse(Singleton<AccountInfo>.instance.Account.Heart);
		int iHeartMax = int.Parse(Singleton<AccountInfo>.instance.Account.Heart_Max);
		
		int iHeartCount = 0;
		foreach(MessageInfo info in MsgList)
		{
			ItemRes res = ResouceManager.instance.GetResItem(info.ItemIndex);
			iHeartCount += res != null? res.Amount : 0;
		}
		
		if(iHeart + iHeartCount > iHeartMax)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
			                                                        Localization.Get("ErrorFullHeartCount"), null, null, null, 
			                                                        null, TextAlignment.Center, 
			                                                       "Sound_Ui_lobby_button_click");
			return;
		}
		
		WebProtocol_MessageTakeAll ptc = (WebProtocol_MessageTakeAll)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageTakeAll));
		if(ptc != null)
		{
			bTaking = true;
			ptc.takeType = "1";
			ptc.Request(AckMessageTakeAll, AckMessageTakeAll);
		}		
	}
	
	/// <summary>
	/// On success removes every message of the taken kind from the shared list, collecting them
	/// first because removing inside a foreach over the same List throws. The other branch removes
	/// only type None, so other non-heart types stay. OnClickHeartBox or OnClickItemBox then
	/// refills MsgList and resets the rows.
	/// </summary>
	void AckMessageTakeAll(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			if(bHeartTab)
			{
				BtTabNew[1].SetActive(false);
				List<MessageInfo> deleteList = new List<MessageInfo>();
				for(int i = 0 ; i < MsgPtc.msgList.Count ; ++i)
				{
					if(MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.Heart)
						deleteList.Add(MsgPtc.msgList[i]);
				}
				foreach(MessageInfo item in deleteList)
				{
					MsgPtc.msgList.Remove(item);
				}
				
				OnClickHeartBox();
			}
			else
			{
				BtTabNew[0].SetActive(false);
				List<MessageInfo> deleteList = new List<MessageInfo>();
				foreach(MessageInfo item in MsgPtc.msgList)
				{
					if(item.ObjType == MessageInfo.EObjectType.None)
						deleteList.Add(item);
				}
				foreach(MessageInfo item in deleteList)
				{
					MsgPtc.msgList.Remove(item);
				}
				OnClickItemBox();
			}
			
			MessageGrid.Reposition();
			PnDragMessage.ResetPosition();
			PnDragMessage.RestrictWithinBounds(false);
		}
		bTaking = false;
	}
}
