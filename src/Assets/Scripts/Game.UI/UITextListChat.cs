/*
 * Chat list built on UITextList: formats each kind of chat line, appends it, optionally pops it
 * up, and lays click boxes over names and items. InitChatList must run first; it loads localized
 * formats, derives line geometry from the label, binds the click delegate and pre-creates 30
 * pooled boxes. Each Add method formats with the shared builder and goes through AddText. AddText
 * appends the line, then shifts every placed box down one line and returns to the pool any box
 * that passes the history limit. System and guild-raid lines then call MakeCollider, placing boxes
 * whose clicks reach PopupUI_Chat.OnClickCollider.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Nettention.Proud;
using Utility;

public class UITextListChat : UITextList {

    public enum EMsgSystem
    {
        None,
        PlusItem,
        Store,
        Story,
        Infinite,
        BossDef,
        Raid,
        DailyCheck,
        GuildTowerBossKill,
        Antique,
        Summon,
        NewbieReward,
        Max
    }

    public bool bInitUI = false;

    private GameObject ParentUI;

    /// <summary>
    /// Grade glyphs indexed by grade. Every caller clamps the index with Mathf.Min to the last of
    /// the 16 entries, so grade 20 uses index 15.
    /// </summary>
    public char[] strGrade = { '㉲', '㉠', '㉡', '㉢', '㉣', '㉥', '㉦', '㉧', '㉨', '㉱', '㉰', '㉯', '㉮', '㉬', '㉫', '㉭' };
    

    //Label 위치
    int NameLength = 0;
    int NoticeLength = 0;
    string OtherUserMsg;
    string GuildOtherUserMsg;
    string MegaphoneMsg;
    
    float ColHeightLoc;
    float ColWidthLoc;
    float HeadPos;

    Bounds ColBound;
    
    /// <summary>
    /// InitChatList fills this for nine event kinds; None, GuildTowerBossKill and NewbieReward stay
    /// null.
    /// </summary>
    string[] MsgSystem = new string[(int)EMsgSystem.Max];
    string MsgSystemPick;
    string MsgSystemGet;
    string MsgUserName;
    string MsgItemName;
    string MsgHeroName;

    UILabel SysUserName;
    UILabel SysItemName;
    /// <summary>
    /// Pixel sizes of the last measured name and item segments, already scaled by LabelScale.
    /// MakeCollider and BoxColUpLine also use NamePixelSize.y as the height of one line.
    /// </summary>
    Vector2 NamePixelSize;
    Vector2 ItemPixelSize;

    float LabelScale;

    /// <summary>
    /// One delegate instance is shared by every click box. InitChatList binds it to
    /// PopupUI_Chat.OnClickCollider before any box subscribes.
    /// </summary>
    EventDelegate ED = new EventDelegate();


    /// <summary>
    /// Wraps a ChatCollider prefab instance. The prefab must have a UIButton, a BoxCollider2D, a
    /// ChatColliderID and a child named BG with a UISprite.
    /// </summary>
    class ClickBox //클릭 가능 유저 영역
    {
        public ClickBox(GameObject go)
        {
            Parent = go;
            button = go.GetComponent<UIButton>();
            box = go.GetComponent<BoxCollider2D>();
            colID = go.GetComponent<ChatColliderID>();
            SpBG = go.transform.FindChild("BG").GetComponent<UISprite>();
        }
        public GameObject Parent;
        public UIButton button;
        public BoxCollider2D box;
        public UISprite SpBG;
        public ChatColliderID colID;
    }
    /// <summary>
    /// BoxList holds boxes placed on visible lines, and DisBoxList is the inactive pool; a box
    /// moves between the two.
    /// </summary>
    List<ClickBox> BoxList = new List<ClickBox>();
    List<ClickBox> DisBoxList = new List<ClickBox>();
    /// <summary>
    /// While in battle, MakeCollider creates no click boxes.
    /// </summary>
    bool bBattle;

    StringBuilder sb = new StringBuilder();

	void Start () {

    }


    public void InitChatList(bool bInBattle)
    {        
        bBattle = bInBattle;
        sb.Length = 0;
        
        OtherUserMsg = Localization.Get("UIChatListOther");
        GuildOtherUserMsg = Localization.Get("UIChatListGuildOther");
        MegaphoneMsg = Localization.Get("UIChatListMegaphone");
        MsgSystem[(int)EMsgSystem.PlusItem] = Localization.Get("MsgSystemPlusItem");
        MsgSystem[(int)EMsgSystem.Store] = Localization.Get("MsgSystemStore");
        MsgSystem[(int)EMsgSystem.Story] = Localization.Get("MsgSystemStory");
        MsgSystem[(int)EMsgSystem.Infinite] = Localization.Get("MsgSystemInfinite");
        MsgSystem[(int)EMsgSystem.BossDef] = Localization.Get("MsgSystemBossDef");
        MsgSystem[(int)EMsgSystem.Raid] = Localization.Get("MsgSystemRaid");
        MsgSystem[(int)EMsgSystem.DailyCheck] = Localization.Get("MsgSystemDaily");
        MsgSystem[(int)EMsgSystem.Antique] = Localization.Get("MsgSystemAntique");
        MsgSystem[(int)EMsgSystem.Summon] = Localization.Get("MsgSystemSummon");
        MsgSystemPick = Localization.Get("MsgSystemPick");
        MsgUserName = Localization.Get("MsgSystemUserName");
        MsgItemName = Localization.Get("MsgSystemItemName");
        MsgHeroName = Localization.Get("MsgSystemHeroName");
        LabelScale = textLabel.transform.localScale.y;
        // Line height in local units, rounded up: a char size of 24 at scale 0.8 gives 19.2, so
        // 20.
        float LabelHeight = Mathf.CeilToInt(textLabel.font.bmFont.charSize * textLabel.transform.localScale.y);

        // Collider y for the newest line: half a line plus 3 above the label's origin.
        ColHeightLoc = textLabel.transform.localPosition.y + LabelHeight / 2 + 3.0f;
        ColWidthLoc = textLabel.transform.localPosition.x;

        // Lowest y a box may reach: paragraphHistory lines below ColHeightLoc, plus 5. With
        // ColHeightLoc 100, a line of 20 and 10 lines of history, it is -95.
        HeadPos = ColHeightLoc - (LabelHeight * paragraphHistory) + 5.0f;

        ED.Set(Singleton_PrefabUI<PopupUI_Chat>.instance, "OnClickCollider");

        BoxList.Clear();
        DisBoxList.Clear();
        InitCollider(30);

        bInitUI = true;
    }

    /// <summary>
    /// Each box is parented here, subscribed to ED and left inactive in DisBoxList for MakeCollider
    /// to reuse.
    /// </summary>
    void InitCollider(int Count)
    {
        for (int i = 0; i < Count; i++)
        {
            //클릭 Box 생성
            GameObject tempObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/ChatCollider"), Vector3.zero, Quaternion.identity);
            tempObj.transform.parent = this.transform;
            tempObj.transform.localPosition = Vector3.zero;
            tempObj.transform.localScale = Vector3.one;
            ClickBox newBox = new ClickBox(tempObj);
            newBox.button.onClick.Add(ED);
            tempObj.SetActive(false);
            DisBoxList.Add(newBox);
        }
    }
    /// <summary>
    /// Handles the player's own input. Text longer than 130 characters is cut to its first 129,
    /// line breaks become spaces, and words are filtered. The result goes to
    /// PopupUI_Chat.SendChatMsg instead of into the list; list lines arrive through the base
    /// two-argument Add called in AddText.
    /// </summary>
    public override void Add(string text)
    {
        sb.Length = 0;
        if (text.Length > 130)
            sb.Append(text.Substring(0, 129));
        else 
            sb.Append(text);
        sb = sb.Replace("\r", " ");
        sb = sb.Replace("\n", " ");
        sb = sb.Replace('\r', ' ');
       
        text = Game.ReplaceFilterWord(sb.ToString());
        sb.Length = 0;
        Singleton_PrefabUI<PopupUI_Chat>.instance.SendChatMsg(text);
    }

    public void AddNotice(string text, bool bNotPopup = false) {
        sb.Length = 0;
        sb.Append(Localization.Get("UIChatListNotice"));
        sb.Append(text);
        AddText(sb.ToString(), bNotPopup);
        sb.Length = 0;
    }

    public void AddGuildRaidBossKill(string InGuildName, string InGuildSeq, string Count, bool bNotPopup = false)
    {
        // Uses its own builder. The whole formatted message is measured and covered by one type-2
        // box that carries the guild seq.
        StringBuilder killSb = new StringBuilder();
        // Loads this label's font settings into NGUIText, so CalculatePrintedSize measures text as
        // the label prints it.
        textLabel.UpdateNGUIText();
        string tempStr = string.Format(Localization.Get("GuildRaidBossKill"), InGuildName, Count);
        killSb.Append(tempStr);
        NamePixelSize = NGUIText.CalculatePrintedSize(tempStr);
        NamePixelSize *= LabelScale;

        AddText(killSb.ToString(), bNotPopup);
        killSb.Length = 0;
        // Called after AddText so that the shift in BoxColUpLine does not move the new box.
        MakeCollider(0.0f, NamePixelSize, InGuildSeq, InGuildName, 2);
    }

    /// <summary>
    /// Shows a player's acquisition notice. It returns with no output if EventLoc is out of range,
    /// if InItemRes is not an integer, or if the id matches neither a creature nor an item.
    /// </summary>
    public void AddSystem(string InUserName, string InUserSeq, int EventLoc, string InItemRes, bool bNotPopup = false) {
    
        sb.Length = 0;

        if(EventLoc >= (int)EMsgSystem.Max)
            return;

        textLabel.UpdateNGUIText();
        int ItemRes = 0;
        if (!Int32.TryParse(InItemRes, out ItemRes))
        { //캐릭터, 아이템을 Res로 Int32 변환을 못했다면?
            return;
        }

        string strItemName;
        int iGrade;
        // Creature ids are tried first; the id is looked up as an item only when no creature
        // matches.
        ResCreature hero = ResouceManager.instance.GetRes(ItemRes);
        //캐릭터 이름, 아이템 이름 받아오기
        if (hero != null) {
            strItemName = hero.GetHeroName(); //캐릭터
            iGrade = hero.Grade;
        }
        else {
            ItemRes resItem = ResouceManager.instance.GetResItem(ItemRes); //아이템
            if (resItem == null)
                return;
            strItemName = resItem.ItemName;
            iGrade = (int)resItem.ItemGrade;
        }

        Vector2 UserTextSize;
        
        string tempStr = string.Format(MsgUserName, InUserName);
        sb.Append(tempStr);
        NamePixelSize = NGUIText.CalculatePrintedSize(tempStr);
        NamePixelSize *= LabelScale;

        //유저 획득 텍스트
        sb.Append(MsgSystem[EventLoc]);
        // Measures the whole prefix, name plus event text, so its width becomes the x offset of
        // the item box.
        UserTextSize = NGUIText.CalculatePrintedSize(sb.ToString());
        UserTextSize *= LabelScale;
        //아이템 얻은 텍스트
        string TempItemName = string.Format("★{0} {1}", iGrade, strItemName);
        if (hero != null)
        {
            tempStr = string.Format(MsgHeroName, TempItemName);
        }
        else
        {
            tempStr = string.Format(MsgItemName, TempItemName);
        }        
        sb.Append(tempStr);
        ItemPixelSize = NGUIText.CalculatePrintedSize(tempStr);
        ItemPixelSize *= LabelScale;

        sb.Append(MsgSystemPick);

        AddText(sb.ToString(), bNotPopup);
        sb.Length = 0;
        //클릭 영역 지정
        //아이템채팅 앞에 유저에게 이벤트를 주자
        MakeCollider(0.0f, NamePixelSize, InUserSeq, InUserName, 0); //유저
        // The item box starts where the prefix ends and carries the item id text with type 1. The
        // user box starts at x 0 and carries the user seq with type 0.
        MakeCollider(UserTextSize.x, ItemPixelSize, InItemRes, InUserName, 1); //아이템
    }

    /// <summary>
    /// Another user's line: the format receives the clamped grade glyph and name, and the message
    /// follows. These lines get no click boxes.
    /// </summary>
    public void AddOtherGuildUser(string UserName, int Grade, string text, bool bNotPopup = false) {
        sb.Length = 0;
        sb.AppendFormat(GuildOtherUserMsg, strGrade[Mathf.Min(strGrade.Length - 1, Grade)], UserName);
        sb.Append(text);
        AddText(sb.ToString(), bNotPopup);
        sb.Length = 0;
    }

    public void AddOtherUser(string UserName, int Grade, string text, bool bNotPopup = false) {        
        sb.Length = 0;
        sb.AppendFormat(OtherUserMsg, strGrade[Mathf.Min(strGrade.Length - 1, Grade)], UserName);
        sb.Append(text);
        AddText(sb.ToString(), bNotPopup);
        sb.Length = 0;
    }

    public void AddMyChat(string text, bool bNotPopup = false) {
        sb.Length = 0;
        // The player's own line uses the account's ArenaRankGrade for the glyph and its NickName.
        sb.AppendFormat(Localization.Get("UIChatListOwner"), strGrade[Mathf.Min(strGrade.Length - 1, (int)Singleton<AccountInfo>.instance.Account.ArenaRankGrade)], Singleton<AccountInfo>.instance.Account.NickName);
        sb.Append(text);
        AddText(sb.ToString(), bNotPopup);
        sb.Length = 0;
    }

    public void AddMyGuildChat(string text, bool bNotPopup = false) {
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("UIChatGuildOwner"), strGrade[Mathf.Min(strGrade.Length - 1, (int)Singleton<AccountInfo>.instance.Account.ArenaRankGrade)], Singleton<AccountInfo>.instance.Account.NickName);
        sb.Append(text);
        AddText(sb.ToString(), bNotPopup);
        sb.Length = 0;
    }

    public void AddNoTargetWhisper(string TargetNick) {
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("UIChatWhisperNone"), TargetNick);
        // This notice is always added without a popup.
        AddText(sb.ToString(), true);
        sb.Length = 0;
    }

    public void AddSendWhisperChat(string Target, int TargetGrade, string text, bool bNotPopup = false) {
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("UIChatWhisperSender"), strGrade[Mathf.Min(strGrade.Length - 1, TargetGrade)], Target, text);
        AddText(sb.ToString(), bNotPopup);
        sb.Length = 0;
    }

    public void AddReceiveWhisperChat(string Sender, int SenderGrade, string text, bool bNotPopup = false) {
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("UIChatWhisperTarget"), strGrade[Mathf.Min(strGrade.Length - 1, SenderGrade)], Sender, text);
        AddText(sb.ToString(), bNotPopup);
        sb.Length = 0;
    }

    /// <summary>
    /// Works like AddText, but the optional popup is the top megaphone banner rather than the chat
    /// popup.
    /// </summary>
    public void AddMegaphoneChat(string UserName, int Grade, string text, bool bNotPopup = false) { //유저 클릭은 적용 안 되는 걸로.
        sb.Length = 0;
        sb.AppendFormat(MegaphoneMsg, strGrade[Mathf.Min(strGrade.Length - 1, Grade)], UserName);
        sb.Append(text);

        //채팅에 등록, 메가폰 띄우기.
        text = sb.ToString();
        sb.Length = 0;
        Add(text, true);
        BoxColUpLine();
        

        if(!bNotPopup)
            Singleton_PrefabUI<PopupUI_ChatTopMegaphone>.instance.InMessage(text);
    }

    void AddText(string text, bool bNotPopup) {
        // Appends through the base Add(text, true), then shifts existing boxes down a line. The
        // caller places any boxes for this line afterwards.
        Add(text, true);
        BoxColUpLine();
        
        if(!bNotPopup)
            Singleton_PrefabUI<PopupUI_Chat>.instance.PopupChatMessage(text);
    }
    
    public void SetGuildChannel() {
        AddNotice(Localization.Get("UIChatMoveGuildChannel"), false);
    }

    /// <summary>
    /// Result 3 selects the full-channel notice; 4 and any other value select the invalid-channel
    /// notice. The notice is shown without a popup.
    /// </summary>
    public void FailedMoveChannel(int iResult) {
        sb.Length = 0;
        switch (iResult) {
            case 3: //채널 인원 가득참.
                sb.AppendFormat(Localization.Get("UINoticeFullChannelMsg")); 
                break; 
            case 4: //유효하지 않은 채널.
                sb.AppendFormat(Localization.Get("UINoticeNotValidChannelMsg")); 
                break; 
            default:
                sb.AppendFormat(Localization.Get("UINoticeNotValidChannelMsg"));
                break;
        }
        AddNotice(sb.ToString(), true);
        sb.Length = 0;
    }

    public void SetChannel(int InCurChannel) {
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("UINoticeDefaultMsg"), InCurChannel);
        AddNotice(sb.ToString(), true);
        sb.Length = 0;
    }

    public void SetMasterMessage(string msg) {
        AddNotice(msg, true);
    }


    void MakeCollider(float locX, Vector2 pixelSize, string id, string userName, int type)
    {
        if (bBattle)
            return;
                
        ClickBox newBox = null;
        
        // Reuses the first inactive pooled box. If none is free, a new one is built and subscribed
        // to ED. Either way, the box ends up in BoxList.
        for (int i = 0; i < DisBoxList.Count; i++) //예전 Box 돌려쓰기
        {
            if (DisBoxList[i].Parent.activeSelf == false)
            {
                newBox = DisBoxList[i];
                newBox.Parent.SetActive(true);
                DisBoxList.RemoveAt(i);
                break;
            }
        }

        if (newBox == null) {
            //클릭 Box 생성
            GameObject tempObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/ChatCollider"), Vector3.zero, Quaternion.identity);
            tempObj.transform.parent = this.transform;
            tempObj.transform.localPosition = Vector3.zero;
            tempObj.transform.localScale = Vector3.one;
            newBox = new ClickBox(tempObj);
            newBox.button.onClick.Add(ED);
        }
        if (newBox.Parent == null)
            return;

        newBox.colID.ID = id;
        newBox.colID.type = type;
        newBox.colID.UserName = userName;
        // The collider and background match the measured text, and the background is moved down by
        // half the height.
        newBox.box.size = new Vector3(pixelSize.x, pixelSize.y, 0.0f);
        newBox.SpBG.width = (int)pixelSize.x;
        Vector3 BGLoc = Vector3.zero;
        BGLoc.y = -1 * pixelSize.y / 2;
        newBox.SpBG.transform.localPosition = BGLoc;
        // Centres the box on its text span, so x adds half the width to the start offset; y is one
        // line height below ColHeightLoc. With ColWidthLoc -200, locX 60 and width 80, x is -100.
        newBox.Parent.transform.localPosition = new Vector3(locX + ColWidthLoc + (newBox.box.size.x / 2), ColHeightLoc - NamePixelSize.y, 0.0f);

        BoxList.Add(newBox);
    }
    
    /// <summary>
    /// Runs once per added line and lowers each placed box by one line height. A box whose y minus
    /// 1.5 lines would fall below HeadPos is hidden and pooled.
    /// </summary>
    void BoxColUpLine()
    {
        List<ClickBox> RemoveList = new List<ClickBox>();
        foreach (ClickBox Item in BoxList)
        {
            if (Item == null) {
                RemoveList.Add(Item);
                continue;
            }

            Transform t = Item.Parent.transform;
            // With HeadPos -95 and a line of 20, a box at -60 tests -90 and moves to -80. A box at
            // -70 tests -100 and is pooled.
            if (t.localPosition.y - (NamePixelSize.y * 1.5f) < HeadPos)
            {
                Item.Parent.SetActive(false);
                DisBoxList.Add(Item);
                RemoveList.Add(Item);
            }
            else
            {
                t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y - NamePixelSize.y, 0.0f);
            }
        }
        // Removal waits until after the loop because BoxList cannot change while foreach walks it.
        foreach (ClickBox Item in RemoveList)
        {
            BoxList.Remove(Item);
        }
        RemoveList.Clear();
    }

    /// <summary>
    /// Returns every placed box to the pool, then empties the text with the base Clear.
    /// </summary>
    public void ClearChat()
    {
        List<ClickBox> RemoveList = new List<ClickBox>();
        foreach (ClickBox Item in BoxList)
        {
            if (Item == null)
            {
                RemoveList.Add(Item);
                continue;
            }

            Item.Parent.SetActive(false);
            DisBoxList.Add(Item);
            RemoveList.Add(Item);
        }
        foreach (ClickBox Item in RemoveList)
        {
            BoxList.Remove(Item);
        }
        RemoveList.Clear();
        Clear();
    }
}
