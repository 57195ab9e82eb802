/*
 * Drives a community board popup that shows either a hero board (BoardType 1, keyed by a creature
 * resource ID) or a guild board (BoardType 2, keyed by the account's guild ID). Opening a board
 * first makes sure the pool of 13 post rows exists, then sends a view request through the shared
 * WebProtocol_CommunityBoard object. The view request clears PostInfos and fills in the protocol's
 * fields; AddPostInfo appends entries to PostInfos, and the acknowledgement copies them into the
 * rows and rebuilds the page buttons. Register, delete and like requests reuse the same protocol
 * fields. A single bRequest flag allows only one request at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_CommunitUI : Singleton_PrefabUI<PopupUI_CommunitUI>
{
    /// <summary>
    /// Widget references for one pooled post row. Hero rows fill LbLikeCount and use the SpLike
    /// child as the like button. Guild rows leave LbLikeCount unset and use SpLike to show the
    /// author's hero icon.
    /// </summary>
    private struct SHeroPostItem
    {
        public GameObject obj;
        public UILabel LbUserLevel;
        public UILabel LbUserName;
        public UILabel LbPost;
        public UILabel LbLikeCount;
        public UISprite SpBest;
        public UISprite SpLike;
        public GameObject SpDelete;
    }

    /// <summary>
    /// Nine page buttons form one page set; 10 + 3 = 13 rows are pooled for the post list.
    /// </summary>
    private const byte PAGENUM = 9;
    private const byte POSTNUM = 10;
    private const byte BEST_POSTNUM = 3;

    /// <summary>
    /// Set just before a request is sent and cleared in its acknowledgement; view, register, like
    /// and confirmed delete actions do nothing while it is set.
    /// </summary>
    private bool bRequest = false;
    /// <summary>
    /// Registering is refused while Time.time is below this value. It is set to the current time
    /// when the board type changes and to 30 seconds ahead after a successful post.
    /// </summary>
    private float PostCool = 0.0f;

    /// <summary>
    /// 0 until a board is first opened, then 1 for the hero board or 2 for the guild board.
    /// </summary>
    private byte BoardType = 0;

    private GameObject[] Pages = new GameObject[(int)PAGENUM];
    private GameObject PrevPage;
    private GameObject NextPage;


    /// <summary>
    /// Zero-based page set; each set covers nine pages.
    /// </summary>
    private int CurPageSet = 0;
    /// <summary>
    /// Zero-based button index within the current set, from 0 to 8.
    /// </summary>
    private int CurrentPageIndex = 0;

    private UISprite SpHeroIcon;
    private UISprite SpHeroGrade;
    private UISprite SpGuildMark;

    private int HeroResID;

    private UIScrollView PnPostList;
    private UIGrid grid;
    private UIInput uiInput;

    private WebProtocol_CommunityBoard PtcCommunity;

    /// <summary>
    /// Row pool shared by both boards; each row's position in this list equals the TabIndex set on
    /// its object.
    /// </summary>
    private List<SHeroPostItem> HeroPostItemList = new List<SHeroPostItem>();
    private List<SPostInfo> PostInfos = new List<SPostInfo>();

    /// <summary>
    /// Row index of the post most recently chosen for delete or like; the acknowledgements read it.
    /// </summary>
    private int CurPostIndex = 0;

	public override void Init()
	{
        // Anchors are collected before reparenting, so they can all be pointed at the chosen
        // camera.
        UIAnchor[] anchors = base.gameObject.GetComponentsInChildren<UIAnchor>();
        GameObject UiCamera = null;

        // The UIMsgCamera is preferred, with UICamera as the fallback; if neither exists the popup
        // keeps its current parent and camera.
        UiCamera = GameObject.FindGameObjectWithTag("UIMsgCamera");

        if (UiCamera == null)
            UiCamera = GameObject.FindGameObjectWithTag("UICamera");

        if (UiCamera != null)
        {
            base.gameObject.transform.parent = UiCamera.transform;
            NGUITools.SetLayer(base.gameObject, UiCamera.layer);

            base.gameObject.transform.localPosition = Vector3.zero;
            base.gameObject.transform.localRotation = Quaternion.identity;
            base.gameObject.transform.localScale = Vector3.one;

            for (int i = 0; i < anchors.Length; ++i)
                anchors[i].uiCamera = UiCamera.GetComponent<Camera>();
        }

    	Transform panelT = base.transform.FindChild("Anchor_Center/PnRoot");
        SpHeroIcon = panelT.FindChild("SpHeroIcon").GetComponent<UISprite>();
        SpHeroGrade = SpHeroIcon.transform.FindChild("SpHeroGrade").GetComponent<UISprite>();
        SpGuildMark = panelT.FindChild("SpGuildMark").GetComponent<UISprite>();


        PnPostList = panelT.FindChild("PnPostList").GetComponent<UIScrollView>();
        grid = PnPostList.transform.FindChild("Grid").GetComponent<UIGrid>();
        // The shared string builder is emptied before and after each page name, so every lookup
        // gets exactly "BtPage0" through "BtPage8".
        Utility.Game.stringBuilder.Length = 0;
        Transform PageHolder = panelT.transform.FindChild("PnPageList");
        for (int i = 0; i < Pages.Length; ++i )
        {
            Utility.Game.stringBuilder.AppendFormat("BtPage{0}", i);
            Pages[i] = PageHolder.FindChild(Utility.Game.stringBuilder.ToString()).gameObject;
            Utility.Game.stringBuilder.Length = 0;
        }
        PrevPage = PageHolder.transform.FindChild("BtPrevPage").gameObject;
        NextPage = PageHolder.transform.FindChild("BtNextPage").gameObject;

        uiInput = panelT.FindChild("Input_Post").gameObject.GetComponent<UIInput>();

        PtcCommunity = (WebProtocol_CommunityBoard)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_CommunityBoard));
		
		// Stays hidden until OpenHeroCommunity or OpenGuildCommunity activates it.
		base.gameObject.SetActive(false);
	}

    public override void PressBackKey()
    {
    }

    /// <summary>
    /// Shows the hero board for creature ResID, with that creature's icon, name and grade in the
    /// header, and loads page 1.
    /// </summary>
    public void OpenHeroCommunity(int ResID, ResultDelegate InResultDelegate = null)
    {
        UIButton.DisableAll = false;
        
        if (!base.gameObject.activeSelf)
        {
            base.gameObject.SetActive(true);
        }

        um = InResultDelegate;
        
        
        if (SpHeroIcon.gameObject.activeSelf == false)
            SpHeroIcon.gameObject.SetActive(true);
        if (SpGuildMark.gameObject.activeSelf == true)
            SpGuildMark.gameObject.SetActive(false);

        HeroResID = ResID;

        ResCreature res = ResouceManager.instance.GetRes(HeroResID);
        if (res != null)
        {
            SpHeroIcon.spriteName = res.IconName;
            SpHeroIcon.GetComponentInChildren<UILabel>().text = res.GetHeroName(0.0f);
            SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(res.Grade, false);
        }

        // Moving from another board, or opening for the first time, clears the posting cooldown;
        // reopening the same board keeps it.
        if( BoardType != 1 )
            PostCool = Time.time;

        // Rows survive until OnCloseWindow destroys them, so rows are only created when the pool
        // has fewer than 13.
        HeroPostPrecache();

		uiInput.defaultText = Localization.Get( "CommInputHeroPos" );
        // BoardType must be set before RequestViewPage, because the request and its
        // acknowledgement branch on it.
        BoardType = 1;
        CurPageSet = 0;
        RequestViewPage(0);
    }

    /// <summary>
    /// Shows the guild board, with the account's guild mark and name in the header, and loads page
    /// 1.
    /// </summary>
    public void OpenGuildCommunity(ResultDelegate InResultDelegate = null)
    {
        UIButton.DisableAll = false;
        if (base.gameObject.activeSelf == false)
        {
            base.gameObject.SetActive(true);
        }

        um = InResultDelegate;
        
        if (SpHeroIcon.gameObject.activeSelf == true)
            SpHeroIcon.gameObject.SetActive(false);
        if (SpGuildMark.gameObject.activeSelf == false)
            SpGuildMark.gameObject.SetActive(true);

        if( BoardType != 2 )
            PostCool = Time.time;

        GuildPostPrecache();

		uiInput.defaultText = Localization.Get( "CommInputGuild" );
        BoardType = 2;
        CurPageSet = 0;
        RequestViewPage(0);

		SpGuildMark.spriteName = Singleton<AccountInfo>.instance.Guild.MarkIcon;
		SpGuildMark.GetComponentInChildren<UILabel>().text = Singleton<AccountInfo>.instance.Guild.Name;
    }

	/// <summary>
	/// Because the rows are destroyed here, the next open rebuilds the full pool from the prefab of
	/// the board being opened.
	/// </summary>
	public void OnCloseWindow()
	{
		// 박스, 레이블 삭제
		for(int i = 0; i < HeroPostItemList.Count; ++i)
		{
			NGUITools.DestroyImmediate(HeroPostItemList[i].obj);
		}

		HeroPostItemList.Clear();

		CloseWindow(true);
	}
    
    /// <summary>
    /// Requests one page of posts; the server page number is one-based across all sets. Example:
    /// CurPageSet 1 and PageNum 2 give 1 * 9 + 2 + 1 = 12. While a request is pending the call
    /// returns without changing CurrentPageIndex.
    /// </summary>
    private void RequestViewPage(int PageNum)
    {
        if (bRequest) return;
        bRequest = true;

        CurrentPageIndex = PageNum;
        int RequestPage = CurPageSet * PAGENUM + PageNum + 1;

        Singleton_PrefabUI<WaitingIndicator>.instance.Open(0.5f);

        // Cleared before the request, so the acknowledgement only sees entries added for this
        // page.
        PostInfos.Clear();

        PtcCommunity.bIsRequesting = false;
        PtcCommunity.BoardType = BoardType;
        PtcCommunity.ReqeustType = WebProtocol_CommunityBoard.ERequestType.View;
        PtcCommunity.RequestPageNum = RequestPage;

        if (BoardType == 1)
            PtcCommunity.RequestGroupIndex = HeroResID.ToString();
        else
            PtcCommunity.RequestGroupIndex = Singleton<AccountInfo>.instance.Account.Guild_ID;

        // The same handler is passed for both callbacks, so page and row state are refreshed
        // whatever the outcome.
        PtcCommunity.Request(AckPostInfo, AckPostInfo);
    }

    /// <summary>
    /// The error code is not checked: rows are rebuilt from PostInfos as it stands and page buttons
    /// from the protocol's MaxPageNum, and only then is the request flag cleared.
    /// </summary>
    private void AckPostInfo(int iErrorCode)
    {
        if (BoardType == 1)
            UpdateHeroPostInfo();
        else
            UpdateGuildPostInfo();

        UpdatePageInfo();

        bRequest = false;
    }

    /// <summary>
    /// Checks run in this order: cooldown, then length (empty or a single character is rejected),
    /// then a pending request, then the word filter. Each rejection except the pending request
    /// shows a message box.
    /// </summary>
    public void RegisterPost()
    {
        if (PostCool > Time.time)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommPostCool"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
            

        bool bShowErrorMsg = false;
        if (string.IsNullOrEmpty(uiInput.value))
            bShowErrorMsg = true;
        else if (uiInput.value.Length < 2)
            bShowErrorMsg = true;

        if (bShowErrorMsg)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommLowLength"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if (bRequest == true)
            return;

		if( !Utility.Game.CheckFilterNickWord(uiInput.value) )
		{
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FilterString"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
		}
		
        bRequest = true;

        PtcCommunity.BoardType = BoardType;
        PtcCommunity.ReqeustType = WebProtocol_CommunityBoard.ERequestType.Register;
        PtcCommunity.PostBody = uiInput.value;
        
        if (BoardType == 1)
            PtcCommunity.RequestGroupIndex = HeroResID.ToString();
        else
            PtcCommunity.RequestGroupIndex = Singleton<AccountInfo>.instance.Account.Guild_ID;

        PtcCommunity.Request(AckRegisterPost, AckRegisterPost);
    }

    /// <summary>
    /// The flag is cleared first so the reload below is not blocked. On success, posting is locked
    /// for 30 seconds and the view jumps to page 1.
    /// </summary>
    private void AckRegisterPost(int iErrorCode)
    {
        bRequest = false;
        if (iErrorCode == 0)
        {
            PostCool = Time.time + 30.0f;
            CurPageSet = 0;
            RequestViewPage(0);
        }
    }

    /// <summary>
    /// The clicked button's parent row carries the TabIndex, which indexes PostInfos. The post ID
    /// travels in RequestPageNum. The fields are set now, but nothing is sent until the
    /// confirmation box answers.
    /// </summary>
    public void DeletePost(GameObject Target)
    {
        CurPostIndex = Target.transform.parent.GetComponent<UIButtonTabIndex>().TabIndex;

        PtcCommunity.BoardType = BoardType;
        PtcCommunity.ReqeustType = WebProtocol_CommunityBoard.ERequestType.Delete;
        PtcCommunity.RequestPageNum = PostInfos[CurPostIndex].PostID;
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("CommHeroDeletePost"), CallbackDelete, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    /// <summary>
    /// Only a confirmed answer sends the delete. If another request is pending, the delete is
    /// dropped without a message.
    /// </summary>
    private void CallbackDelete(bool bResult)
    {
        if (bResult)
        {
            if (bRequest == true)
                return;

            bRequest = true;

            PtcCommunity.Request(AckDeletePost, AckDeletePost);
        }
    }

    /// <summary>
    /// On success the page the user was viewing is reloaded; CurPageSet is unchanged.
    /// </summary>
    private void AckDeletePost(int iErrorCode)
    {
        bRequest = false;
        if (iErrorCode == 0)
        {
            RequestViewPage(CurrentPageIndex);
        }
    }

    /// <summary>
    /// The own-post check runs before the pending-request check, so it shows its message even while
    /// a request is in flight. The post ID is passed through RequestPageNum.
    /// </summary>
    public void LikePost(GameObject Target)
    {
        CurPostIndex = Target.transform.parent.GetComponent<UIButtonTabIndex>().TabIndex;

        if (PostInfos[CurPostIndex].UserSeq == Singleton<AccountInfo>.instance.Account.UID)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommCantLikeMyPost"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        
        if (bRequest == true)
            return;

        bRequest = true;

        PtcCommunity.BoardType = BoardType;
        PtcCommunity.ReqeustType = WebProtocol_CommunityBoard.ERequestType.Recommend;
        PtcCommunity.RequestPageNum = PostInfos[CurPostIndex].PostID;

        PtcCommunity.Request(AckLikePost, AckLikePost);
    }

    /// <summary>
    /// Only the very first page is fetched again in full. Any other page just copies the protocol's
    /// LikeCount into the stored entry and that row's label.
    /// </summary>
    private void AckLikePost(int iErrorCode)
    {
        bRequest = false;

        if (iErrorCode == 0)
        {
            if (CurPageSet == 0 && CurrentPageIndex == 0)
            {
                RequestViewPage(0);
            }
            else
            {
                SPostInfo info = PostInfos[CurPostIndex];
                info.LikeCount = PtcCommunity.LikeCount;
                PostInfos[CurPostIndex] = info;
                HeroPostItemList[CurPostIndex].LbLikeCount.text = PostInfos[CurPostIndex].LikeCount.ToString();
            }
        }
    }

    /// <summary>
    /// Tops the pool up to 13 hero rows. Each new row's TabIndex is the list count before it is
    /// added, so it matches its list position. Its like and delete buttons send their messages to
    /// this popup, and the row starts hidden.
    /// </summary>
    private void HeroPostPrecache()
    {
        int CreateCnt = (POSTNUM + BEST_POSTNUM) - HeroPostItemList.Count;
        if (CreateCnt > 0)
        {
            for (int i = 0; i < CreateCnt; ++i)
            {
				GameObject post = Instantiate(Resources.Load("Prefabs/UI/UIHeroPost"), Vector3.zero, Quaternion.identity) as GameObject;
                Transform tPost = post.transform;
                tPost.parent = grid.transform;
                tPost.localPosition = Vector3.zero;
                tPost.localRotation = Quaternion.identity;
                tPost.localScale = Vector3.one;
                post.GetComponent<UIButtonTabIndex>().TabIndex = HeroPostItemList.Count;

                SHeroPostItem Item = new SHeroPostItem();
                Item.obj = post;
				Item.LbUserName = tPost.FindChild("LbUserName").GetComponent<UILabel>();
				Item.LbUserLevel = tPost.FindChild("LbUserLevel").GetComponent<UILabel>();
				Item.LbPost = tPost.FindChild("LbPost").GetComponent<UILabel>();
				Item.LbLikeCount = tPost.FindChild("LbLikeCount").GetComponent<UILabel>();
                GameObject SpLike = tPost.FindChild("SpLike").gameObject;
                SpLike.GetComponent<UIButtonMessage>().target = base.gameObject;
				Item.SpBest = tPost.FindChild("SpBest").GetComponent<UISprite>();
				Item.SpDelete = tPost.FindChild("SpDelete").gameObject;
                Item.SpDelete.GetComponent<UIButtonMessage>().target = base.gameObject;

                HeroPostItemList.Add(Item);
                post.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Appends in arrival order, so row i shows the i-th entry added since the last view request.
    /// </summary>
    public void AddPostInfo(SPostInfo info)
    {
        PostInfos.Add(info);
        
    }

    /// <summary>
    /// Same pooling as HeroPostPrecache with the guild prefab. Only the delete button is wired to
    /// this popup; SpLike is kept as a sprite for the author's hero icon.
    /// </summary>
    private void GuildPostPrecache()
    {
        int CreateCnt = (POSTNUM + BEST_POSTNUM) - HeroPostItemList.Count;
        if (CreateCnt > 0)
        {
            for (int i = 0; i < CreateCnt; ++i)
            {
                GameObject post = Instantiate(Resources.Load("Prefabs/UI/UIGuildPost"), Vector3.zero, Quaternion.identity) as GameObject;
                Transform tPost = post.transform;
                tPost.parent = grid.transform;
                tPost.localPosition = Vector3.zero;
                tPost.localRotation = Quaternion.identity;
                tPost.localScale = Vector3.one;
                post.GetComponent<UIButtonTabIndex>().TabIndex = HeroPostItemList.Count;

                SHeroPostItem Item = new SHeroPostItem();
                Item.obj = post;
                Item.LbUserName = tPost.FindChild("LbUserName").GetComponent<UILabel>();
                Item.LbUserLevel = tPost.FindChild("LbUserLevel").GetComponent<UILabel>();
				Item.LbPost = tPost.FindChild("LbPost").GetComponent<UILabel>();
				Item.SpLike = tPost.FindChild("SpLike").GetComponent<UISprite>();
                Item.SpBest = tPost.FindChild("SpBest").GetComponent<UISprite>();
				Item.SpDelete = tPost.FindChild("SpDelete").gameObject;
                Item.SpDelete.GetComponent<UIButtonMessage>().target = base.gameObject;

                HeroPostItemList.Add(Item);
                post.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The button's TabIndex is its position within the set; clicking the page already shown sends
    /// nothing.
    /// </summary>
    public void OnClick_Page()
    {
        int ClickPageIndex = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
        if (ClickPageIndex == CurrentPageIndex)
            return;

        RequestViewPage(ClickPageIndex);
    }

    /// <summary>
    /// Clamped at set 0. Going back from set 0 still reloads its first page.
    /// </summary>
    public void OnClickPrevPageSet()
    {
        CurPageSet--;
        CurPageSet = Mathf.Max(0, CurPageSet);
        RequestViewPage(0);
    }

    /// <summary>
    /// No upper limit is applied here; UpdatePageInfo hides the next button on the last set.
    /// </summary>
    public void OnClickNextPageSet()
    {
        CurPageSet++;
        RequestViewPage(0);
    }

    /// <summary>
    /// Fills one row per entry and assumes no more entries than pooled rows. The best badge follows
    /// IsBest. The delete button shows only on posts whose UserSeq equals the account UID.
    /// Visibility is changed only when it differs.
    /// </summary>
    private void UpdateHeroPostInfo()
    {
        Utility.Game.stringBuilder.Length = 0;

        for( int i = 0; i < PostInfos.Count; ++i )
        {
            if( !HeroPostItemList[i].obj.activeSelf )
                HeroPostItemList[i].obj.SetActive(true);

            
			HeroPostItemList[i].LbUserName.text = PostInfos[i].UserName;
			
			Utility.Game.stringBuilder.AppendFormat("LV.{0}", PostInfos[i].UserLevel);
			HeroPostItemList[i].LbUserLevel.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0; 
            HeroPostItemList[i].LbPost.text = PostInfos[i].PostMessage; 
			HeroPostItemList[i].LbLikeCount.text = PostInfos[i].LikeCount.ToString();

            if (HeroPostItemList[i].SpBest.gameObject.activeSelf != PostInfos[i].IsBest)
                HeroPostItemList[i].SpBest.gameObject.SetActive(PostInfos[i].IsBest);

            bool bMyPost = PostInfos[i].UserSeq == Singleton<AccountInfo>.instance.Account.UID;
            if (HeroPostItemList[i].SpDelete.activeSelf != bMyPost)
                HeroPostItemList[i].SpDelete.SetActive(bMyPost);
        }

        // Rows past the last entry are hidden, so a short page leaves no stale posts; the grid is
        // then re-laid out and the list scrolled to the top.
        for( int i = PostInfos.Count; i < HeroPostItemList.Count; ++i )
        {
            if( HeroPostItemList[i].obj.gameObject.activeSelf )
                HeroPostItemList[i].obj.gameObject.SetActive(false);
        }
        grid.Reposition();
        PnPostList.SetDragAmount(0.0f, 0.0f, false);
    }

    /// <summary>
    /// Same row filling as the hero board. Here the SpBest slot shows a guild master or elder
    /// badge, and the SpLike slot shows the author's hero icon.
    /// </summary>
    private void UpdateGuildPostInfo()
    {
        Utility.Game.stringBuilder.Length = 0;

		for(int i = 0; i < PostInfos.Count; ++i)
		{
			if(!HeroPostItemList[i].obj.activeSelf)
				HeroPostItemList[i].obj.SetActive(true);
				

			HeroPostItemList[i].LbUserName.text = PostInfos[i].UserName;
			
			Utility.Game.stringBuilder.AppendFormat("LV.{0}", PostInfos[i].UserLevel);
			HeroPostItemList[i].LbUserLevel.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
			HeroPostItemList[i].LbPost.text = PostInfos[i].PostMessage; 
            switch ((GuildUserInfo.EGrade)PostInfos[i].UserGrade)
            {
                case GuildUserInfo.EGrade.Master:
                    HeroPostItemList[i].SpBest.gameObject.SetActive(true);
                    HeroPostItemList[i].SpBest.spriteName = "GuildMaster";
                    break;
                case GuildUserInfo.EGrade.Elder:
                    HeroPostItemList[i].SpBest.gameObject.SetActive(true);
                    HeroPostItemList[i].SpBest.spriteName = "GuildElder";
                    break;
                default:
                    HeroPostItemList[i].SpBest.gameObject.SetActive(false);
                    break;
            }
            // An unknown hero index leaves the icon sprite name empty.
            ResCreature res = ResouceManager.instance.GetRes(PostInfos[i].HeroIndex);
            HeroPostItemList[i].SpLike.spriteName = res != null ? res.IconName : string.Empty;

            // A post also needs a positive PostID before it can show a delete button.
            bool bMyPost = PostInfos[i].PostID > 0 && PostInfos[i].UserSeq == Singleton<AccountInfo>.instance.Account.UID;
            if (HeroPostItemList[i].SpDelete.activeSelf != bMyPost)
                HeroPostItemList[i].SpDelete.SetActive(bMyPost);
		}

		for(int i = PostInfos.Count; i < HeroPostItemList.Count; ++i)
		{
			if(HeroPostItemList[i].obj.gameObject.activeSelf)
 				HeroPostItemList[i].obj.gameObject.SetActive(false);
		}
        grid.Reposition();
        PnPostList.SetDragAmount(0.0f, 0.0f, false);
    }


    /// <summary>
    /// Example with MaxPageNum 20: 20 / 9 = 2, so next shows on sets 0 and 1. Set 2 starts at page
    /// 19 and shows buttons 19 and 20, hiding the other seven. Previous shows on any set above 0.
    /// </summary>
    private void UpdatePageInfo()
    {
        bool bActive = CurPageSet > 0;
        if (PrevPage.activeSelf != bActive)
            PrevPage.SetActive(bActive);

        bActive = CurPageSet < (PtcCommunity.MaxPageNum / PAGENUM);
        if (NextPage.activeSelf != bActive)
            NextPage.SetActive(bActive);

        int PageNum = CurPageSet * PAGENUM + 1;

        for (int i = 0; i < Pages.Length; ++i)
        {
            if (PageNum > PtcCommunity.MaxPageNum)
            {
                if (Pages[i].activeSelf)
                    Pages[i].SetActive(false);
            }
            else
            {
                if (!Pages[i].activeSelf)
                    Pages[i].SetActive(true);

                // The button at CurrentPageIndex gets the highlighted sprite; every other visible
                // button gets the normal one.
                if (i == CurrentPageIndex)
                    Pages[i].GetComponentInChildren<UISprite>().spriteName = "Hero_base03";
                else
                    Pages[i].GetComponentInChildren<UISprite>().spriteName = "Hero_base06";
                Pages[i].GetComponentInChildren<UILabel>().text = PageNum.ToString();
                ++PageNum;
            }
        }
    }

	
	public override void OnEnable()
	{
	}
	public override void OnDisable()
	{	
	}
}
