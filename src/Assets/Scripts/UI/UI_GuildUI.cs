/*
 * Drives the guild screen: a tab set switches between the player's own guild, a paged guild
 * ranking, a name search and a recommended list, plus tabs that open guild management or the guild
 * board. Every list tab shares one pool of UIGuildInfoItem objects in GuildList, which are
 * re-parented into whichever grid is showing; ActiveGuildCount marks the next free item and
 * ClearGuildInfo empties the pool between lists. Each list is filled by a web protocol request
 * whose per-entry delegate or result list fills pooled items, and whose ack callback lays out and
 * resets the scroll view. Start must finish (bInitUI) before tab clicks or OnEnable do any work,
 * and the auto-join checkbox state is kept in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildUI : MainUIParent 
{
	/// <summary>
	/// Numeric values are the tab indices that OnClickGuildTab receives and that ForceClickTab is
	/// given, so their order has to match the tab set.
	/// </summary>
	private enum EGuildUITab : int
	{
		MyGuild = 0,
		RankGuild,
		RecGuildList,
		FindGuild,
		ManageGuild,
		GuildBoard,
		Max
	}

	/// <summary>
	/// Page size of the rank list and the starting size of the item pool; a rank request asks for
	/// RankRange to RankRange + 14, which is 15 entries.
	/// </summary>
	private const int SearchRange = 15;

	/// <summary>
	/// Set at the end of Start; OnEnable and OnClickGuildTab do nothing until then, because the
	/// child references are still null.
	/// </summary>
	private bool								bInitUI = false;

	private UIButton_Tab						GuildTabs = null;
	private GameObject							MyGuildNone = null;
	private GameObject							PnGuildRank = null;	
	private UIPanel								PnGuildRankDrag = null;
	private UIScrollView						PnDraggableRank = null;
	private UIGrid								GuildRankGrid = null;
	/// <summary>
	/// One pool shared by the rank, find and recommended lists; it only grows, by 15 in Start and
	/// then by 5 whenever a list needs more items.
	/// </summary>
	private List<UIGuildInfoItem>				GuildList = new List<UIGuildInfoItem>();
	/// <summary>
	/// Number of pool items in use by the current list, which is also the index of the next item to
	/// fill; ClearGuildInfo resets it to 0.
	/// </summary>
	private int									ActiveGuildCount = 0;
	private bool								bNext = false;
	/// <summary>
	/// First rank of the page on screen, starting at 1 and moving by SearchRange.
	/// </summary>
	private int									RankRange = 0;
	private GameObject							PnGuildFind = null;
	private UIScrollView						PnGuildFindDrag = null;
	private UIGrid								GuildFindGrid = null;
	private UILabel								LbInputFindGuildName = null;
	/// <summary>
	/// Kept in a field so AckFindGuild can read the results of the request sent by
	/// OnClickFindGuild.
	/// </summary>
	private WebProtocol_GuildFind				FindGuildProtocol = null;
	private GameObject							PnRecGuild = null;
	private UIScrollView						PnRecGuildDrag = null;
	private UIGrid								RecGuildGrid = null;
	private UISliderOption						SoRecommendGuildFlag = null;
	private UITweenRotation						TwServerRequestReady = null;
	private GameObject							CantFindGuild = null;
	/// <summary>
	/// Set by InitGuildDisplay so that, the first time the My Guild tab sees the player has no
	/// guild, it jumps to the recommended list instead of the empty-guild panel.
	/// </summary>
	private bool								bChkFirstEnter = false;

#region MyGuildFlag
	/// <summary>
	/// Persisted as 1 or 0 in PlayerPrefs; the getter writes 0 first when the key is missing, so an
	/// unset value reads as false.
	/// </summary>
	private bool GuildAutoJoinFlag
	{
		get
		{
			if( PlayerPrefs.HasKey("GuildAutoJoinFlag") == false )
			{
				PlayerPrefs.SetInt("GuildAutoJoinFlag", 0);
			}

			return ( PlayerPrefs.GetInt("GuildAutoJoinFlag") == 1 );
		}
		set
		{
			if( value )
				PlayerPrefs.SetInt("GuildAutoJoinFlag", 1);
			else
				PlayerPrefs.SetInt("GuildAutoJoinFlag", 0);
		}
	}
#endregion

	/// <summary>
	/// Looks up every panel by its hierarchy path, hides the panels, and fills the pool with 15
	/// items under the rank grid. It sets bInitUI last. Unity calls OnEnable before the first
	/// Start, so that first OnEnable returns early.
	/// </summary>
	void Start()
	{
		GuildTabs				= transform.FindChild("GuildAnchor_Center/GuildTabSet").GetComponent<UIButton_Tab>();
		MyGuildNone				= transform.FindChild("GuildAnchor_Center/Pn_MyGuild_None").gameObject;
		MyGuildNone.SetActive(false);
		PnGuildRank				= transform.FindChild("GuildAnchor_Center/PN_GuildRank").gameObject;
		PnGuildRankDrag			= PnGuildRank.transform.FindChild("PN_GuildRankList").GetComponent<UIPanel>();
		PnDraggableRank			= PnGuildRankDrag.GetComponent<UIScrollView>();
		GuildRankGrid			= PnGuildRankDrag.transform.FindChild("GuildRankGrid").GetComponent<UIGrid>();
		PrecacheGuildList(SearchRange);
		PnGuildRank.SetActive(false);
		PnGuildFind				= transform.FindChild("GuildAnchor_Center/PN_GuildFind").gameObject;
		PnGuildFindDrag			= PnGuildFind.transform.FindChild("PN_GuildFindList").GetComponent<UIScrollView>();
		GuildFindGrid			= PnGuildFindDrag.transform.FindChild("GuildFindGrid").GetComponent<UIGrid>();
		LbInputFindGuildName	= PnGuildFind.transform.FindChild("Input_FindGuildName/LB_InputFindGuildName").GetComponent<UILabel>();
		PnGuildFind.SetActive(false);
		CantFindGuild			= PnGuildFind.transform.FindChild("LbCantFind").gameObject;
		PnRecGuild				= transform.FindChild("GuildAnchor_Center/PN_RecGuildList").gameObject;
		PnRecGuildDrag			= PnRecGuild.transform.FindChild("PN_RecGuildList").GetComponent<UIScrollView>();
		RecGuildGrid			= PnRecGuildDrag.transform.FindChild("RecGuildGrid").GetComponent<UIGrid>();
		PnRecGuild.SetActive(false);
		SoRecommendGuildFlag	= PnRecGuild.transform.FindChild("SO_RecommendGuildFlag").GetComponent<UISliderOption>();
		TwServerRequestReady	= PnRecGuild.transform.FindChild("BT_WorkingMark/Background").GetComponent<UITweenRotation>();
		TwServerRequestReady.ResetToBeginning();
		
		bInitUI = true;
	}

	/// <summary>
	/// On each later activation it reopens on the My Guild tab with the first-entry redirect armed,
	/// and it hides the "can't find" label from the last search.
	/// </summary>
	void OnEnable()
	{
		if( bInitUI == false )
			return;

		InitGuildDisplay();
		CantFindGuild.SetActive(false);
	}
	
	/// <summary>
	/// Saves the auto-join checkbox before hiding, because closing the whole UI skips
	/// OnCloseAllTab, which would otherwise save it. It also closes either guild popup that is
	/// still open.
	/// </summary>
	public override void OnCloseUI()
	{
		GuildAutoJoinFlag = SoRecommendGuildFlag.CheckState;

		if( Singleton_PrefabUI<PopupUI_MakeGuild>.instance.gameObject.activeSelf )
		{
			Singleton_PrefabUI<PopupUI_MakeGuild>.instance.CloseWindow(true);
		}

		if( Singleton_PrefabUI<PopupUI_GuildInfo>.instance.gameObject.activeSelf )
		{
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow(true);
		}

		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Each tab first closes whatever the old tab showed. For My Guild it asks the server only when
	/// AccountInfo says a refresh is due; otherwise it runs both ack handlers with 0 so the cached
	/// account data is shown the same way.
	/// </summary>
	public void OnClickGuildTab(int TabIdx, int OldTabIdx)
	{
        if ( bInitUI == false || gameObject.activeSelf == false)
            return;

		OnCloseOldTab();
		
		switch ( (EGuildUITab)TabIdx )
		{
		case EGuildUITab.MyGuild:
		{
			if( Singleton<AccountInfo>.instance.IsRefreshTimeGuildFriends() )
			{
				Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_GuildMyInfo), 
																		new OnAckDelegate(AckMyGuildInfo),
																		new OnAckDelegate(AckMyGuildUserInfo));
			}
			else
			{
				AckMyGuildInfo(0);
				AckMyGuildUserInfo(0);
			}
		}
		break;
		case EGuildUITab.RankGuild:
		{
			PnGuildRank.SetActive(true);
			
			InitGuildRankList();
		}
		break;
		case EGuildUITab.FindGuild:
		{
			PnGuildFind.SetActive(true);
		}
		break;
		case EGuildUITab.RecGuildList:
		{
			PnRecGuild.SetActive(true);
			SoRecommendGuildFlag.CheckState = GuildAutoJoinFlag;
			RequestRecommendedGuildList();
		}
		break;
		case EGuildUITab.ManageGuild:
		{
			// Members of Normal grade get an error box; other grades open the make-guild popup in
			// manage mode, and its result saves through PopupUI_MakeGuildManageResult.
			if( Singleton<AccountInfo>.instance.Account.HasGuild() )
			{
				if( Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Normal )
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
																			Localization.Get("ErrorGuildGrade"),
																			null, null, null, null,
																			TextAlignment.Center,
                                                                            "Sound_Ui_lobby_button_click");
				}
				else
				{
					Singleton_PrefabUI<PopupUI_MakeGuild>.instance.OpenWindow(PopupUI_MakeGuild.EUIType.GuildManage,
																			  Singleton<AccountInfo>.instance.Guild,
																			  PopupUI_MakeGuildManageResult);
				}
			}
			else
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
																		Localization.Get("Guild_MyGuildNone"),
																		null, null, null, null,
																		TextAlignment.Center,
                                                                        "Sound_Ui_lobby_button_click");
				
				// Without a guild there is nothing to manage, so it switches to the recommended
				// list and returns.
				OnClickOpenRecGuildList();				
				return;
			}
		}
		break;

		case EGuildUITab.GuildBoard:
		{
			if( Singleton<AccountInfo>.instance.Account.HasGuild() )
			{
				// The board is opened by the lobby controller through SendMessage, found by its
				// object name.
				GameObject.Find("MainLobbyController").SendMessage("OnClickGuildCommunity");
			}
			else
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
																		Localization.Get("Guild_MyGuildNone"),
																		null, null, null, null,
																		TextAlignment.Center,
                                                                        "Sound_Ui_lobby_button_click");

				// 닫히는데 다시 불러주기
				GuildTabs.ForceClickTab(OldTabIdx);
				return;
			}
		}
		break;	
		}		
	}
	
	/// <summary>
	/// The ack for the guild info request (or a direct call with 0 from cached data). With no
	/// guild, the first entry redirects once to the recommended list, and later visits show the
	/// empty-guild panel with its create option. With a guild it opens the guild info popup.
	/// </summary>
	void AckMyGuildInfo(int iErrorCode)
	{
		if( iErrorCode == 0 )
		{
			if( Singleton<AccountInfo>.instance.Account.HasGuild() == false )
			{
				if( bChkFirstEnter )
				{
					// 서버에서 던져주는 내정보가 없으면 길드 리스트를 뿌린다.
					OnClickOpenRecGuildList();
					bChkFirstEnter = false;
				}
				else
					MyGuildNone.SetActive(true);
			}
			else
			{
				Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow(Singleton<AccountInfo>.instance.Guild,
		                                 										gameObject, null);
			}
		}
	}

	/// <summary>
	/// Fills the member list of the guild info popup. It runs after AckMyGuildInfo on the same
	/// request, so the popup has already been opened.
	/// </summary>
	void AckMyGuildUserInfo(int iErrorCode)
	{
		if( iErrorCode == 0 )
		{
			// 멤버 리스트 셋팅
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();
		}
	}

	/// <summary>
	/// These OnClickOpen handlers all route through the tab set, so the matching tab is highlighted
	/// and the usual tab-switch steps run.
	/// </summary>
	public void OnClickMyGuildInfo()
	{
		GuildTabs.ForceClickTab((int)EGuildUITab.MyGuild);
	}

	public void OnClickOpenFindGuild()
	{
		GuildTabs.ForceClickTab((int)EGuildUITab.FindGuild);
	}
	
	public void OnClickOpenGuildRank()
	{
		GuildTabs.ForceClickTab((int)EGuildUITab.RankGuild);
	}
	
	public void OnClickOpenRecGuildList()
	{
		GuildTabs.ForceClickTab((int)EGuildUITab.RecGuildList);
	}
	
	/// <summary>
	/// Hides the empty-guild panel before opening the create popup without guild data or callback.
	/// </summary>
	public void OnClickOpenMakeGuild()
	{
		MyGuildNone.SetActive(false);
		Singleton_PrefabUI<PopupUI_MakeGuild>.instance.OpenWindow(PopupUI_MakeGuild.EUIType.MakeGuild, null, null);
	}
	
	void PopupUI_MakeGuildManageResult(bool bResult)
	{
		//길드 정보를 수정한 경우 서버에 정보를 업데이트 한다.
		Singleton_PrefabUI<PopupUI_MakeGuild>.instance.SaveGuildInfo();
	}
	
	/// <summary>
	/// Instantiates Count inactive items under the rank grid with a reset local transform and adds
	/// them to the end of GuildList. Calling it from a setter with 5 extends the pool just past the
	/// current index.
	/// </summary>
	void PrecacheGuildList(int Count)
	{
		for ( int i = 0; i < Count; i++ )
		{
			GameObject GuildInfoObj		= Instantiate( Resources.Load("Prefabs/UI/UIGuildInfoItem"), 
														Vector3.zero, 
														Quaternion.identity) as GameObject;

			Transform myTr				= GuildInfoObj.transform;
			myTr.parent					= GuildRankGrid.transform;
			myTr.localPosition			= Vector3.zero;
			myTr.localRotation			= Quaternion.identity;
			myTr.localScale				= Vector3.one;
			
			UIGuildInfoItem GuildItem	= GuildInfoObj.GetComponent<UIGuildInfoItem>();
			GuildItem.Init();
			GuildList.Add(GuildItem);

			GuildInfoObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Hides every tab panel and also closes the two guild popups, which OnCloseAllTab leaves
	/// alone.
	/// </summary>
	public void OnCloseOldTab()
	{
		OnCloseAllTab();

		if( Singleton_PrefabUI<PopupUI_MakeGuild>.instance.gameObject.activeSelf )
		{
			Singleton_PrefabUI<PopupUI_MakeGuild>.instance.CloseWindow(true);
		}

		if( Singleton_PrefabUI<PopupUI_GuildInfo>.instance.gameObject.activeSelf )
		{
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow(true);
		}
	}	

	public void OnCloseAllTab()
	{
		if( MyGuildNone.activeSelf )
			MyGuildNone.SetActive(false);
		
		if( PnGuildRank.activeSelf )
			PnGuildRank.SetActive(false);
		
		if( PnGuildFind.activeSelf )
			PnGuildFind.SetActive(false);

		if( MyGuildNone.activeSelf )
			MyGuildNone.SetActive(false);

		// The checkbox is saved whenever the recommended panel closes, so a tab switch keeps the
		// choice.
		if( PnRecGuild.activeSelf )
		{
			GuildAutoJoinFlag = SoRecommendGuildFlag.CheckState;
			PnRecGuild.SetActive(false);
		}
	}

	/// <summary>
	/// Always shows the first page, ranks 1 to 15. bNext is set true so the next-page check applies
	/// to this page.
	/// </summary>
	void InitGuildRankList()
	{	
		ClearGuildInfo();
		
		System.DateTime DtServer = Singleton<AccountInfo>.instance.serverTime;
		// During minutes 0 to 30 of hour 0 on day 26 the list is left empty and only a message is
		// shown.
		if(DtServer.Day == 26 && DtServer.Hour == 0 && DtServer.Minute >=0 && DtServer.Minute < 31)
		{
            // 가르펜 업데이트 시간은 0시 ~ 0시30분 까지 진행되는 이유로 아직 데이터가 없는 시간대를 정의 해놓았음.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
																	Localization.Get("NotTimeGuildPresent"),
																	null, null, null, null,
																	TextAlignment.Center,
                                                                    "Sound_Ui_lobby_button_click");
			return;
		}
		
		WebProtocol_RankingSearch RankingProtocol = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
		if( RankingProtocol != null )
		{
			// The protocol calls SetGuildRankInfo once per returned guild, which fills the pool in
			// order.
			RankingProtocol.GuildRankDele				= SetGuildRankInfo;
			
			//1~15위 UI 구성
			bNext										= true;
			RankRange									= 1;
			RankingProtocol.rangeMin					= RankRange;
			RankingProtocol.rangeMax					= RankRange + 14;
			RankingProtocol.rankType					= WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
			RankingProtocol.searchScope					= WebProtocol_RankingSearch.ESearchScope.AllUser;
			// The same handler serves as both callbacks; it only relays out the grid when the
			// error code is 0.
			RankingProtocol.Request( AckSearchGuildRank, AckSearchGuildRank );
		
			return;
		}
	}

	/// <summary>
	/// Per-entry callback of the ranking request. When the pool is full (for example
	/// ActiveGuildCount 15 with 15 items), it adds 5 items before using index 15.
	/// </summary>
	void SetGuildRankInfo(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, 
								string InName, string InIconName, int InRank, Int64 InPoint)
	{
		if( ActiveGuildCount > ( GuildList.Count - 1 ) )
		{
			PrecacheGuildList(5);
		}
		
		GuildList[ActiveGuildCount].gameObject.SetActive(true);
		GuildList[ActiveGuildCount].transform.parent	= GuildRankGrid.transform;
		GuildList[ActiveGuildCount].SetData(gameObject, InUID, InName, InIconName, InPoint,
											MemberCount, MaxMemberCount, bIsAutoJoinFlag, InRank);
		ActiveGuildCount++;
	}	

	/// <summary>
	/// Resets the drag position and repositions the grid so the new entries start at the top with
	/// no spring motion.
	/// </summary>
	void AckSearchGuildRank(int iErrorCode)
	{	
		if( iErrorCode == 0 )
		{
			PnDraggableRank.ResetPosition();
			GuildRankGrid.Reposition();
			PnDraggableRank.DisableSpring();		
			PnDraggableRank.SetDragAmount(0f, 0f, false);
		}
	}
	
	/// <summary>
	/// Next only works after a full page (15 entries), since a shorter page is taken as the end of
	/// the ranking. Previous only works when RankRange - 15 is not negative: from 16 it goes back
	/// to 1, but from 1 it stops. Example: the first page is 1–15 and Next requests 16–30.
	/// </summary>
	void RequestRankList(bool bInNext)
	{
		if( bInNext )
		{
			if( ActiveGuildCount < SearchRange )
				return;
		}
		else
		{
			if( ( RankRange - SearchRange ) < 0 )
				return;
		}
		
		bNext = bInNext;
		
		if( bNext )
			RankRange += SearchRange;
		else
			RankRange -= SearchRange;

		WebProtocol_RankingSearch RankingProtocol = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
		if( RankingProtocol != null )
		{
			// The old entries are cleared only once a protocol object exists, so the current page
			// stays up if none is available.
			ClearGuildInfo();
			RankingProtocol.rangeMin					= RankRange;
			RankingProtocol.rangeMax					= RankRange + 14;			
			RankingProtocol.rankType					= WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
			RankingProtocol.searchScope					= WebProtocol_RankingSearch.ESearchScope.AllUser;
			RankingProtocol.Request( AckSearchGuildRank, AckSearchGuildRank );
		}
	}

	/// <summary>
	/// Same pooled fill as SetGuildRankInfo, except the target grid is passed in. The pn argument
	/// is not read here.
	/// </summary>
	void SetGuildItemInfo(string UID, string GuildName, string IconName, Int64 GtdPoint, int Count, int MaxCount, bool bIsAutoJoinFlag, UIScrollView pn, UIGrid grid, int Rank)
	{
		if( ActiveGuildCount > ( GuildList.Count - 1 ) )
		{
			PrecacheGuildList(5);
		}
		
		GuildList[ActiveGuildCount].gameObject.SetActive(true);
		GuildList[ActiveGuildCount].transform.parent = grid.transform;
		GuildList[ActiveGuildCount].SetData(gameObject, UID, GuildName, IconName, GtdPoint, Count, MaxCount, bIsAutoJoinFlag, Rank );
		ActiveGuildCount++;
	}
	
	/// <summary>
	/// Only deactivates items; they keep their parent and data until the next fill re-parents and
	/// overwrites them.
	/// </summary>
	void ClearGuildInfo()
	{
		ActiveGuildCount = 0;
		
		for( int i = 0; i < GuildList.Count; i++ )
		{
			GuildList[i].gameObject.SetActive(false);
		}
	}
	
	public void OnClickFindGuild()
	{
		// Names shorter than 2 characters are rejected before any request is made.
		if( LbInputFindGuildName.text.Length < 2 )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
																	Localization.Get("ErrorGuildFind"),
																	null, null, null, null,
																	TextAlignment.Center,
                                                                    "Sound_Ui_lobby_button_click");
			return;
		}
		
		CantFindGuild.SetActive(false);
		
		FindGuildProtocol = (WebProtocol_GuildFind)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildFind));
		if( FindGuildProtocol != null )
		{
			FindGuildProtocol.guildName				= LbInputFindGuildName.text;
			FindGuildProtocol.Request( AckFindGuild, AckFindGuild );
			return;
		}
	}
	
	/// <summary>
	/// Rebuilds the find list from the stored protocol's results. It clears the list even when
	/// nothing matched, so an empty search leaves an empty grid. findGuilds is cleared afterwards
	/// so the next search starts fresh.
	/// </summary>
	void AckFindGuild(int iErrorCode)
	{
		if( iErrorCode == 0 )
		{
			if( FindGuildProtocol != null )
			{
				ClearGuildInfo();

				if( FindGuildProtocol.findGuilds.Count > 0 )
				{
					for ( int gi = 0 ; gi < FindGuildProtocol.findGuilds.Count; gi++)
					{
						SetGuildItemInfo(FindGuildProtocol.findGuilds[gi].UID, FindGuildProtocol.findGuilds[gi].Name, FindGuildProtocol.findGuilds[gi].IconName, 
						                 FindGuildProtocol.findGuilds[gi].GtdPoint, 
						                 FindGuildProtocol.findGuilds[gi].UserCount, FindGuildProtocol.findGuilds[gi].MaxUserCount,
						                 FindGuildProtocol.findGuilds[gi].IsAutoJoinFlag,
						                 PnGuildFindDrag, GuildFindGrid, FindGuildProtocol.findGuilds[gi].Rank);
					}
				
					GuildFindGrid.repositionNow = true;	
					FindGuildProtocol.findGuilds.Clear();				
				}
				
				PnGuildFindDrag.ResetPosition();
				GuildFindGrid.Reposition();
				PnGuildFindDrag.DisableSpring();
				PnGuildFindDrag.SetDragAmount(0f, 0f, false);
				FindGuildProtocol.findGuilds.Clear();
			}
		}
	}

	/// <summary>
	/// Stops the busy-mark animation from an earlier request; the string form of StopCoroutine
	/// matches the string StartCoroutine in AckRecommendedGuildList. The request sends the checkbox
	/// state as the auto-join filter, and SetRecGuildInfo receives each returned guild.
	/// </summary>
	void RequestRecommendedGuildList()
	{
		StopCoroutine("WorkingServerRequest");
		
		ClearGuildInfo();
		
		ActiveGuildCount = 0;
		
		WebProtocol_RecommendedGuildList RecommendedGuildProtocol = (WebProtocol_RecommendedGuildList)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RecommendedGuildList));
		if( RecommendedGuildProtocol != null )
		{
			RecommendedGuildProtocol.isAutoJoinFlag = SoRecommendGuildFlag.CheckState;
			RecommendedGuildProtocol.GuildInfoDele = SetRecGuildInfo;
			RecommendedGuildProtocol.Request( AckRecommendedGuildList, AckRecommendedGuildList );
		}
	}
	
	/// <summary>
	/// Refresh button: it requests again only when AccountInfo says the refresh interval has
	/// passed, and otherwise ignores the click.
	/// </summary>
	public void OnClickFindGuildList()
	{
		if( Singleton<AccountInfo>.instance.IsRefreshTimeRecGuildList() )
			RequestRecommendedGuildList();
	}

	/// <summary>
	/// Per-entry callback of the recommended request, filling pooled items into the recommended
	/// grid, with the same 5-item growth as the other setters.
	/// </summary>
	void SetRecGuildInfo(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag,
							string InName, string InIconName, int InRank, Int64 InPoint)
	{
		if( ActiveGuildCount > ( GuildList.Count - 1 ) )
		{
			PrecacheGuildList(5);
		}
		
		GuildList[ActiveGuildCount].gameObject.SetActive(true);
		GuildList[ActiveGuildCount].transform.parent = RecGuildGrid.transform;
		GuildList[ActiveGuildCount].SetData(gameObject, InUID, InName, InIconName, InPoint,
											MemberCount, MaxMemberCount, bIsAutoJoinFlag, InRank);
		ActiveGuildCount++;
	}
	
	void AckRecommendedGuildList(int iErrorCode)
	{
		// The busy-mark animation starts after every answer, success or error, and runs until
		// RequestRecommendedGuildList stops it.
		StartCoroutine("WorkingServerRequest");
		if( iErrorCode == 0 )
		{
			PnRecGuildDrag.ResetPosition();
			RecGuildGrid.Reposition();
			PnRecGuildDrag.DisableSpring();

			PnRecGuildDrag.SetDragAmount(0f, 0f, false);
		}
	}

	// 자동가입 조건보기 이벤트	
	public void OnClickRecommendationGuild()
	{
		SoRecommendGuildFlag.CheckState = !SoRecommendGuildFlag.CheckState;
	}

	/// <summary>
	/// Replays the rotation tween once every 0.9 seconds, MaxRecGuildListSec times, then resets it
	/// to the start pose.
	/// </summary>
	IEnumerator WorkingServerRequest()
	{
		for( int Number = 0; Number < Singleton<AccountInfo>.instance.MaxRecGuildListSec; Number++ )
		{
			TwServerRequestReady.ResetToBeginning();
			TwServerRequestReady.Play();
			
			if( Number < Singleton<AccountInfo>.instance.MaxRecGuildListSec )
			{
				yield return new WaitForSeconds(0.9f);
			}
		}

		TwServerRequestReady.ResetToBeginning();
	}

	/// <summary>
	/// Arms the first-entry redirect before selecting My Guild, because AckMyGuildInfo reads and
	/// clears that flag.
	/// </summary>
	public void InitGuildDisplay()
	{
		bChkFirstEnter = true;
		GuildTabs.ForceClickTab((int)EGuildUITab.MyGuild);
	}

	public void OnClickRankNext()
	{
		RequestRankList(true);
	}
	
	public void OnClickRankPrev()
	{
		RequestRankList(false);
	}
}
