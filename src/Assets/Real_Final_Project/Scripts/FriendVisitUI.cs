/*
 * Shows a visit to another player's profile: a confirmation popup, a web request, then a screen
 * with the friend's account panel and up to four hero models that can be dragged to spin and
 * tapped to animate. ActiveFriendVisitUI(Seq, NickName) opens the popup, CallbackVisit sends
 * WebProtocol_FriendVisit, and a successful AckFriendVisit pushes SetActiveFriendVisitUI onto the
 * screen changer. That method then calls UpdateCurrentDeck and UpdateAccountInfo. The hero models
 * and transcend effect arrays belong to MainLobbyController and are written here in place. The
 * friend, guild and hero-list buttons each send their own request from data left by the last visit
 * response.
 */
using UnityEngine;

public class FriendVisitUI : MonoBehaviour {
    /// <summary>
    /// Created on the first guild visit and reused after that; only its UID is reset before each
    /// guild request.
    /// </summary>
    private GuildInfo gInfo = null;
    /// <summary>
    /// The same objects are handed to the visit protocol in CallbackVisit, and UpdateAccountInfo
    /// and UpdateCurrentDeck read them after the reply.
    /// </summary>
    public FriendInfo fVisitInfo = new FriendInfo();
    public HeroInfo[] hInfos = new HeroInfo[4];

    private bool bInitUI = false;
    private MainLobbyController MainCtrl = null;

    private GameObject[] TranscendEffect = null;
    private GameObject[] Transcend2ndEffect = null;

    private UILabel LbTopInfoTitle = null;

    private bool bIsTouched = false; // 모델을 건드렸는지..
    /// <summary>
    /// Pointer position from the previous frame while a model is held; each frame's drag rotation
    /// is measured from it.
    /// </summary>
    private Vector3 TouchedPosition = Vector3.zero;
    /// <summary>
    /// Root object of the model under the pointer, set on press and cleared on release; a non-null
    /// value means a drag is in progress.
    /// </summary>
    private GameObject TouchedModel = null; // 건드린 모델 저장

    private Camera uiCamera = null;

    /// <summary>
    /// Slot i shows the stats of hInfos[i] and sits beside MainCtrl.Models[i].
    /// </summary>
    private UILobby_UnitInfo[] UnitInfos = new UILobby_UnitInfo[4] { null, null, null, null };

    /// <summary>
    /// Kept after the request so later code can read FriendEXP, FriendGuildUID and FriendGuildName
    /// from the last visit reply.
    /// </summary>
    private WebProtocol_FriendVisit VisitPtc = null;

    GameObject FriendVisitMain = null;
    GameObject FriendViewMain = null;

    /// <summary>
    /// UID of the player being visited; set when the popup opens and emptied if it is cancelled.
    /// </summary>
    private string UserUID = null;
    private UIButton BtGuildView = null;

    /// <summary>
    /// Optional callback, called with true once the player confirms the visit.
    /// </summary>
    private ResultDelegate CallerFunc = null;

    void Start()
    {
        // CallbackVisit may have run InitUI already, so the flag keeps it from running twice.
        if (!bInitUI)
            InitUI();
    }

    /// <summary>
    /// Runs once, from Start or CallbackVisit, whichever comes first. TranscendEffect and
    /// Transcend2ndEffect take MainCtrl's array references, so later writes to their slots also
    /// change MainCtrl's arrays.
    /// </summary>
    private void InitUI()
    {
        uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();

        MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
        TranscendEffect = MainCtrl.TranscendEffect;
        Transcend2ndEffect = MainCtrl.Transcend2ndEffect;

        Transform TopTr = uiCamera.transform.FindChild("TopUserInfoUI");
        LbTopInfoTitle = TopTr.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle").GetComponent<UILabel>();

        FriendVisitMain = transform.FindChild("FriendVisitMain").gameObject;
        FriendViewMain = transform.FindChild("FriendHeroView").gameObject;

        UnitInfos[0] = FriendVisitMain.transform.FindChild("Anchor_Center/UnitInfo0").GetComponent<UILobby_UnitInfo>();
        UnitInfos[1] = FriendVisitMain.transform.FindChild("Anchor_Center/UnitInfo1").GetComponent<UILobby_UnitInfo>();
        UnitInfos[2] = FriendVisitMain.transform.FindChild("Anchor_Center/UnitInfo2").GetComponent<UILobby_UnitInfo>();
        UnitInfos[3] = FriendVisitMain.transform.FindChild("Anchor_Center/UnitInfo3").GetComponent<UILobby_UnitInfo>();

        BtGuildView = FriendVisitMain.transform.FindChild("Anchor_Bottom/Panel_Bottom_Menu/BtGuildVisit").GetComponent<UIButton>();

        bInitUI = true;
    }

    /// <summary>
    /// Detaches and hides every transcend effect still active, clears its slot, then destroys the
    /// four lobby models so the next visit builds them from fresh data.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < TranscendEffect.Length; ++i)
        {
            if (TranscendEffect[i] != null && TranscendEffect[i].gameObject.activeSelf)
            {
                TranscendEffect[i].transform.parent = null;
                TranscendEffect[i].gameObject.SetActive(false);
                TranscendEffect[i] = null;
            }

            if (Transcend2ndEffect[i] != null && Transcend2ndEffect[i].gameObject.activeSelf)
            {
                Transcend2ndEffect[i].transform.parent = null;
                Transcend2ndEffect[i].gameObject.SetActive(false);
                Transcend2ndEffect[i] = null;
            }
        }

        for (int i = 0; i < 4; ++i)
        {
            DestroyImmediate(MainCtrl.Models[i]);
        }
    }

    /// <summary>
    /// 팝업창을 띄우고 확인시 방문처리
    /// </summary>
    public void ActiveFriendVisitUI(string Seq, string NickName, ResultDelegate InCallerFunc = null)
    {
        // Visiting your own account does nothing.
        if (Seq == Singleton<AccountInfo>.instance.Account.UID)
            return;

        UserUID = Seq;
        CallerFunc = InCallerFunc;

        //OkCancle 메시지 띄우기
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
            string.Format(Localization.Get("NoticeWinBodyMsg"), NickName),
            new ResultDelegate(this.CallbackVisit), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    /// <summary>
    /// On confirm, closes the chat window, calls the caller's callback, and makes sure the UI is
    /// set up. It then destroys the current models before sending the request. On cancel, it only
    /// clears UserUID.
    /// </summary>
    void CallbackVisit(bool bResult)
    {
        if (bResult)
        {
            // 채팅창 닫기
            if (Singleton_PrefabUI<PopupUI_Chat>.instance.gameObject.activeSelf)
            {
                Singleton_PrefabUI<PopupUI_Chat>.instance.CloseWindow(true);
            }

            if (CallerFunc != null)
                CallerFunc(true);
            
            if (!bInitUI)
                InitUI();

            // Clearing the models makes UpdateCurrentDeck create every hero again instead of
            // reusing the previous deck's models.
            for (int i = 0; i < 4; ++i)
            {
                DestroyImmediate(MainCtrl.Models[i]);
            }

            VisitPtc = (WebProtocol_FriendVisit)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendVisit));
            if (VisitPtc != null)
            {
                VisitPtc.friendSeq = UserUID;
                VisitPtc.hInfos = hInfos;
                VisitPtc.fVisitInfo = fVisitInfo;
                // The same handler is passed for both callbacks; AckFriendVisit opens the screen
                // only when the error code is 0.
                VisitPtc.Request(new OnAckDelegate(this.AckFriendVisit), new OnAckDelegate(this.AckFriendVisit));
            }
        }
        else
        {
            UserUID = string.Empty;
        }
    }

    /// <summary>
    /// Error code 0 opens the visit screen; any other code leaves the lobby as it is.
    /// </summary>
    private void AckFriendVisit(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            ActiveFriendVisitUI();
        }
    }

    // 친구 방문UI 활성화
    private void ActiveFriendVisitUI()
    {
        // Pushes the show or hide function onto the screen changer stack with the FriendVisit
        // state. Update checks for that state to allow model dragging.
        MainCtrl.screenChanger.PushUItack(SetActiveFriendVisitUI, ScreenChanger.ECurrentUIState.FriendVisit, 0.2f, 0.05f);
    }

    /// <summary>
    /// The screen changer calls this with true to show the screen. The deck and account panel are
    /// refreshed only then, so each showing reflects the latest hInfos and fVisitInfo.
    /// </summary>
    void SetActiveFriendVisitUI(bool b)
    {
        gameObject.SetActive(b);
        FriendVisitMain.SetActive(b);

        if (b)
        {
            // 데이터 갱신
            UpdateCurrentDeck();
            UpdateAccountInfo();

            LbTopInfoTitle.text = Localization.Get("UIFriendVisit");
        }
    }

    /// <summary>
    /// Fills the account panel from fVisitInfo and VisitPtc. Example: ArenaRank 3 gives the sprite
    /// "Icon_03_class". If the web client is not usable, it returns early and the panel keeps its
    /// old values.
    /// </summary>
    private void UpdateAccountInfo()
    {
        if (!Singleton<WebClientController>.instance.IsUsable)
            return;

        Transform PnAccountTr = FriendVisitMain.transform.FindChild("Anchor_Top/PnAccountInfo");

        // 계정 레벨
        PnAccountTr.FindChild("Label_Level").GetComponent<UILabel>().text = string.Format(Localization.Get("Level"), fVisitInfo.Level);
        
        // 계정 닉네임
        PnAccountTr.FindChild("Label_Name").GetComponent<UILabel>().text = fVisitInfo.NickName;

        // EXP 계산
        int PrevLevel = fVisitInfo.Level;
        float ClientPrevLvEXP = ResouceManager.instance.GetAccountExp(PrevLevel); // 전레벨의 EXP
        float ClientNextLvEXP = ResouceManager.instance.GetAccountExp(PrevLevel + 1); // 다행레벨의 EXP

        float BarValue = VisitPtc.FriendEXP;
        // Progress within the current level. Example: thresholds 100 and 200 with FriendEXP 150
        // give (150-100)/(200-100) = 0.5, so the bar is half full and the label reads "50%". The
        // clamp keeps values outside those thresholds within 0 to 1.
        BarValue = (BarValue - ClientPrevLvEXP) / (ClientNextLvEXP - ClientPrevLvEXP);
        BarValue = Mathf.Clamp(BarValue, 0, 1f);
        PnAccountTr.FindChild("EXP_Bar").GetComponent<UISprite>().fillAmount = BarValue;

        PnAccountTr.FindChild("LB_Percent").GetComponent<UILabel>().text = string.Format("{0}%", Mathf.FloorToInt(BarValue * 100f));

        // 대표 영웅 사진
        ResCreature res = ResouceManager.instance.GetRes(fVisitInfo.HeroResIdx);
        if (res != null)
            PnAccountTr.FindChild("Photo").GetComponent<UISprite>().spriteName = res.IconName;
        else
            PnAccountTr.FindChild("Photo").GetComponent<UISprite>().spriteName = string.Empty;

        // 길드
        if (VisitPtc.FriendGuildUID.Length > 5) // 길드 가입자
        {
            // A guild UID longer than five characters shows the guild name and enables the guild
            // button; anything shorter shows the none text and disables it.
            PnAccountTr.FindChild("Label_Guild").GetComponent<UILabel>().text =
                string.Format(Localization.Get("ProfileGuild"), VisitPtc.FriendGuildName);
            BtGuildView.isEnabled = true;
        }
        else // 미가입자
        {
            PnAccountTr.FindChild("Label_Guild").GetComponent<UILabel>().text =
                string.Format(Localization.Get("ProfileGuild"), Localization.Get("NoneText"));
            BtGuildView.isEnabled = false;
        }
        
        // 랭크
        PnAccountTr.FindChild("SpRankMark").GetComponent<UISprite>().spriteName =
                    string.Format("Icon_{0:D2}_class", fVisitInfo.ArenaRank);
    }

    /// <summary>
    /// Processes the four slots in order. An empty slot (null or ResID &lt;= 0) loses its model and
    /// its info panel. A slot that already has a model is shown again, and its stats are refreshed
    /// without rebuilding effects. Any other slot gets a new model, a ground circle, any transcend
    /// effects and its stats.
    /// </summary>
    private void UpdateCurrentDeck()
    {
        GameObject[] Models = MainCtrl.Models;
        GameObject[] DisplayPoint = MainCtrl.DisplayPoint;

        for (int i = 0; i < 4; ++i)
        {
            HeroInfo hInfo = hInfos[i];

            if (hInfo == null || hInfo.ResID <= 0)
            {
                // Only the references are dropped here; OnDisable is what detaches and hides
                // effects still in the arrays.
                TranscendEffect[i] = null;
                Transcend2ndEffect[i] = null;

                DestroyImmediate(Models[i]);

                if (UnitInfos[i].gameObject.activeSelf)
                {
                    UnitInfos[i].gameObject.SetActive(false);
                }
                continue;
            }

            ResCreature res = ResouceManager.instance.GetRes(hInfo.ResID);
            // Models surviving from an earlier showing keep the effects they were given when
            // created.
            if (Models[i] != null)
            {
                if (!Models[i].activeSelf)
                {
                    Models[i].SetActive(true);
                }
                if (!UnitInfos[i].gameObject.activeSelf)
                {
                    UnitInfos[i].gameObject.SetActive(true);
                }

                UnitInfos[i].SetUnitInfo((int)hInfo.Level, (int)hInfo.Enchant,
                    res.GetHeroName(hInfo.Transcend), (int)hInfo.Grade, hInfo.ResID, hInfo.Is2ndTranscend);
                
                continue;
            }

            // 모델이 비어있는 경우에는 모델을 만든다.
            if (Models[i] != null)
            {
                DestroyImmediate(Models[i]);
            }
            // Transcend 2 or more selects model variant 1; lower values select variant 0.
            Models[i] = ResouceManager.instance.Create3DModel(hInfo.ResID,
                (hInfo.Transcend >= 2f) ? 1 : 0);

            // The model takes the pose of its matching display point and is scaled by the hero's
            // resource Scale.
            Models[i].transform.rotation = DisplayPoint[i].transform.localRotation;
            Models[i].transform.localPosition = DisplayPoint[i].transform.position;
            Models[i].transform.localScale *= res.Scale;

            // 서클이펙트
            GameObject circle = Instantiate(Resources.Load(ResouceManager.instance.GetResEffect(5).ResEffectPath)
                , Vector3.zero, Quaternion.identity) as GameObject;
            // Parenting the circle to the model makes it follow the model. A local y of -0.5 puts
            // it under the model.
            circle.transform.parent = Models[i].transform;
            Vector3 pos = Vector3.zero;
            pos.y = -0.5f;
            circle.transform.localPosition = pos;
            circle.transform.localScale = Vector3.one;
            circle.SetActive(true);

            // Transcend 1 or more adds a first effect at the display point. It is stored in the
            // shared array so OnDisable can release it.
            if (hInfo.Transcend >= 1f)
            {
                // 진화 이펙트
                GameObject Effect = Singleton<UIEffectManager>.instance.GetEffect(7019, false, true);
                if (Effect != null)
                {
                    Effect.transform.localPosition = DisplayPoint[i].transform.position;
                    Effect.transform.localScale *= res.Scale;
                    Effect.SetActive(true);

                    TranscendEffect[i] = Effect;
                }

                if (hInfo.Transcend >= 2f)
                {
                    // 2차 진화 이펙트
                    Effect = Singleton<UIEffectManager>.instance.GetEffect(7031, false, true);
                    if (Effect != null)
                    {
                        // The second effect is attached to the spine bone, so it follows the
                        // model's animation. If the bone is missing, the effect is left inactive
                        // and its slot stays unset.
                        Transform BoneTr = Models[i].transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine");
                        if (BoneTr != null)
                        {
                            Effect.transform.parent = BoneTr;
                            Effect.transform.localPosition = BoneTr.transform.localPosition;
                            Effect.transform.localRotation = BoneTr.transform.localRotation;
                            Effect.SetActive(true);

                            Transcend2ndEffect[i] = Effect;
                        }
                    }
                }
            }

            // UnitInfo활성화
            if (!UnitInfos[i].gameObject.activeSelf)
            {
                UnitInfos[i].gameObject.SetActive(true);
            }

            UnitInfos[i].SetUnitInfo((int)hInfo.Level, (int)hInfo.Enchant,
                res.GetHeroName(hInfo.Transcend), (int)hInfo.Grade, hInfo.ResID,
                hInfo.Is2ndTranscend);
        }
    }

    #region OnClickButtons

    //친구 신청하기
    public void OnClickFriendReq()
    {
        //OkCancle 메시지 띄우기
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
            string.Format(Localization.Get("FriendRecMessage"), fVisitInfo.NickName),
            new ResultDelegate(this.CallbackReqFriend), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    /// <summary>
    /// Only a confirmed answer sends the friend request. It is sent with no callbacks, so nothing
    /// here reacts to the result.
    /// </summary>
    void CallbackReqFriend(bool bResult)
    {
        if (bResult)
        {
            WebProtocol_FriendRequest FriReq = (WebProtocol_FriendRequest)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendRequest));
            if (FriReq != null)
            {
                FriReq.FriendUID = fVisitInfo.UID;
                FriReq.Request(null, null);
            }
        }
    }

    /// <summary>
    /// 길드 방문
    /// </summary>
    public void OnClickGuildVisit()
    {
        WebProtocol_GuildGetInfo GildGet = (WebProtocol_GuildGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGetInfo));
        if (GildGet != null)
        {
            if (gInfo == null)
                gInfo = new GuildInfo();

            // Uses the guild UID from the last visit reply. This button is only enabled when that
            // UID passed the length check in UpdateAccountInfo.
            gInfo.UID = VisitPtc.FriendGuildUID;

            GildGet.gInfo = gInfo;
            // AckGuildGetInfo does nothing; AckGuildGetUserInfo opens the guild screen when the
            // error code is 0.
            GildGet.Request(this.AckGuildGetInfo, this.AckGuildGetUserInfo);
        }
    }

    private void AckGuildGetInfo(int iErrorCode)
    {
    }

    private void AckGuildGetUserInfo(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            MainCtrl.screenChanger.PushUItack(SetActiveGuildVisit, ScreenChanger.ECurrentUIState.FriendVisitGuild, 0.2f, 0.05f);
        }
    }

    /// <summary>
    /// Shows the guild popup with gInfo as filled by the request, loads its member data and changes
    /// the top title. Called with false, it closes the popup.
    /// </summary>
    void SetActiveGuildVisit(bool b)
    {
        if (b)
        {
            // 길드창 활성화
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow(gInfo);
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();

            LbTopInfoTitle.text = Localization.Get("UIFriendVisitGuild");
        }
        else
        {
            // 길드창 종료
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow(true);
        }
    }

    /// <summary>
    /// 친구의 전체 영웅덱 리스팅
    /// </summary>
    public void OnClickFriendHeroList()
    {
        WebProtocol_FriendVisitInventory FriVisit = (WebProtocol_FriendVisitInventory)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendVisitInventory));
        if (FriVisit != null)
        {
            FriVisit.friendSeq = fVisitInfo.UID;
            // Sends the request with no callbacks, so this class shows no result.
            FriVisit.Request(null, null);
        }
    }
    #endregion

    private bool IsHitUI()
    {
        // Mask with layers 12 and 15 set. A hit on either layer means the press landed on UI and
        // should not grab a model.
        int layer = (1 << 12);
        layer |= (1 << 15);

        //Collider물체 감지
        Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitinfo;
        if (Physics.Raycast(ray, out hitinfo, float.PositiveInfinity, layer))
            return true;

        return false;
    }

    void Update()
    {
        // Input is handled only while the friend visit screen is on top of the screen changer
        // stack; the guild screen pushed over it blocks dragging.
        if (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.FriendVisit)
            return;

        if (Input.GetButtonDown("Fire1"))
        {
            // On press, if no UI was hit, a ray from the main camera against layer 10 picks a
            // model. The whole root object is stored, so a hit on any child collider selects the
            // full model.
            if (!IsHitUI())
            {
                //모델 감지
                int layer = (1 << 10);

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitinfo;
                if (Physics.Raycast(ray, out hitinfo, float.PositiveInfinity, layer))
                {
                    TouchedModel = hitinfo.collider.gameObject.transform.root.gameObject;
                    TouchedPosition = Input.mousePosition;
                }
            }
        }

        // On release, the animation plays only if the pointer is still over a model. The held
        // model is cleared either way, so the rotation block below does nothing on the release
        // frame.
        if (Input.GetButtonUp("Fire1")) //마우스를 눌렀다 땠을 때
        {
            if (TouchedModel != null)
            {
                //모델 감지
                int layer = (1 << 10);
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitinfo;
                if (Physics.Raycast(ray, out hitinfo, float.PositiveInfinity, layer))
                {
                    //터치했다면 애니메이션 실행
                    PlayModelAnimation(TouchedModel);
                }
            }

            TouchedModel = null;
        }

        if (TouchedModel != null)
        {
            Vector3 tempVector = TouchedModel.transform.localEulerAngles;
            // Horizontal drag maps to yaw. Example: on a 1000-pixel-wide screen, moving 100 pixels
            // left gives (100/1000)*800 = 80 degrees added to y.
            float fValue = TouchedPosition.x - Input.mousePosition.x;
            fValue /= Screen.width;
            fValue *= 800f;
            tempVector.y += fValue;
            TouchedPosition = Input.mousePosition;

            TouchedModel.transform.localEulerAngles = tempVector;
        }
    }

    //애니메이션
    void PlayModelAnimation(GameObject TouchedModel)
    {
        // Picks a random clip other than the default one and fades into it, then queues a fade
        // back to the model's default clip.
        string baseName = TouchedModel.animation.clip.name;
        string[] clipNames = new string[TouchedModel.animation.GetClipCount()];

        int i = 0;
        // States whose names contain "Clone" are skipped, so they take no slot in clipNames.
        foreach (AnimationState state in TouchedModel.animation)
        {
            if (state.name.Contains("Clone") == true)
                continue;
            clipNames[i++] = state.name;
        }

        int remain = clipNames.Length;

        // Shuffles in place: each pass swaps the last unshuffled entry with a random one at or
        // before it, then shrinks the range by one.
        for (int j = 0; j < clipNames.Length - 1; ++j)
        {
            int pick = Random.Range(0, remain);
            string val = clipNames[remain - 1] as string;
            clipNames[remain - 1] = clipNames[pick] as string;
            clipNames[pick] = val;
            --remain;
        }

        int MinRange = 0;

        // Finds the first shuffled name that is not Run, Idle, LobbyIdle or Die, so a tap plays a
        // non-idle action.
        for (; MinRange < clipNames.Length; MinRange++)
        {
            if (clipNames[MinRange] == "Run" || clipNames[MinRange] == "Idle" ||
                clipNames[MinRange] == "LobbyIdle" || clipNames[MinRange] == "Die")
                continue;
            break;
        }

        TouchedModel.animation.CrossFade(clipNames[MinRange]);
        // CompleteOthers waits for the random clip to finish before fading back to baseName over
        // 0.5 seconds.
        TouchedModel.animation.CrossFadeQueued(baseName, 0.5f, QueueMode.CompleteOthers);
    }
}
