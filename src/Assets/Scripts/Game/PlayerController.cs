/*
 * Drives the player's side of a battle scene. It binds NGUI widgets found under the tagged UI
 * camera, turns mouse clicks and drags into select, attack, heal-target and move orders for the
 * owned unit, and redraws skill cooldowns, party rows, the friend-call button, a boss HP bar and a
 * fading error label. Start runs the Init steps in a fixed order, then a coroutine calls UpdateUI
 * every 0.05 scaled seconds while Update handles input each frame. Owner is the shared hub:
 * SetOwner changes it, OnChangeOwner redraws around it and UpdateInput orders it. Speed, pause and
 * display options live in PlayerPrefs and Time.timeScale.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Speed steps fall in two bands: NormalSpeed1X=0 and NormalSpeed1HalfX=1 below NormalMax=2,
    /// and CashSpeed1X=3, CashSpeed2X=4 and CashSpeed1HalfX=5 below CashMax=6. The Max members are
    /// only bounds for clamping and wrap-around and have no time scale of their own.
    /// </summary>
    protected enum EGameSpeedUp
    {
        NormalSpeed1X = 0,
        NormalSpeed1HalfX,
        NormalMax,

        /// <summary>
        /// Starting at NormalMax + 1 leaves a gap, so the two bands share no value and a stored int
        /// shows which band it came from.
        /// </summary>
        CashSpeed1X = NormalMax + 1,
        CashSpeed2X,
        CashSpeed1HalfX,

        CashMax,
    }
    /// <summary>
    /// SpeedCashUser holds either "0" or CodeSpeedCaseUser, the string form of this constant ("1").
    /// That string comparison picks the cash band of EGameSpeedUp over the normal one.
    /// </summary>
    private const int iSpeedCashUser = 1;
    protected EGameSpeedUp GameSpeedUp = EGameSpeedUp.NormalSpeed1X;
    protected string SpeedCashUser;

    public string CodeSpeedCaseUser
    {
        get
        {
            return iSpeedCashUser.ToString();
        }
    }
    
    /// <summary>
    /// Holds the PlayerPrefs keys, sprite names, the input button name, a sound id and the color
    /// tags used below. The fields are static but not readonly, so any code can reassign them.
    /// </summary>
    public class StrPreMakeUp
    {
        public static string AlwaysShowHPBar = "AlwaysShowHPBar";
        public static string ShowBuffIcon = "ShowBuffIcon";
        public static string ShowDamage = "ShowDamage";
        public static string GraphicEffectQuality = "GraphicEffectQuality";

        /// <summary>
        /// The GameSpeedUp key stores the EGameSpeedUp value as an int.
        /// </summary>
        public static string GameSpeedUp = "GameSpeedUp";
        public static string Speed2X_Off = "Speed2X_Off";
        public static string Speedup_On = "Speedup_On";
        public static string Speed2X_On = "Speed2X_On";

        /// <summary>
        /// Stores the auto-skill slot flags handed to the auto-skill popup. OnClickAuto writes 15
        /// (bits 0 to 3 set) to it during the tutorial.
        /// </summary>
        public static string AutoSkillOptionFlag = "AutoSkillOptionFlag";

        public static string Speedup_Off = "Speedup_Off";
        public static string AutoStart_off_Base = "AutoStart_off_Base";

        public static string Fire1 = "Fire1";
        public static string Icon_Pause = "Icon_Pause";
        public static string Icon_Play = "Icon_Play";

        /// <summary>
        /// AutoSkill is a separate key that AutoSkillOption_Single writes as 1 or 0.
        /// LoadAutoSkillOption reads AutoSkillOptionFlag, not this key.
        /// </summary>
        public static string AutoSkill = "AutoSkill";
        public static string AutoSkill_On = "AutoSkill_On";
        public static string AutoSkill_Off = "AutoSkill_Off";
        public static string AutoBattle = "AutoBattle";
        public static string AutoCombat_On = "AutoCombat_On";
        public static string AutoCombat_Off = "AutoCombat_Off";

        /// <summary>
        /// Prefix for localization keys. ShowReasonText appends the Skill.Reason name to it, giving
        /// for example CannotReasonCooltime.
        /// </summary>
        public static string CannotReason = "CannotReason";

        public static string soundUiCcombatFriendCall = "sound_Ui_combat_friend_call";
        /// <summary>
        /// Color tag prefixes that UpdateSkillTooltip puts before label text: gray before the
        /// description, yellow before the name.
        /// </summary>
        public static string colorGray = "[F0F0F0]";
        public static string colorYellow = "[FFFF00]";
    }
    
    /// <summary>
    /// Cursor mode checked by UpdateInput and DragUpdate. Heal makes a clicked ally the saved
    /// target instead of the new owner, Attack blocks ally selection, and DragUpdate runs only in
    /// Default.
    /// </summary>
    protected enum ECursorState
    {
        Default = 0,
        Attack,
        Heal,
    }
    protected ECursorState CursorState = ECursorState.Default;
    /// <summary>
    /// Cursor textures loaded from Resources at the end of InitGamePlayUI and applied by
    /// UpdateCursor.
    /// </summary>
    Texture2D CursorAttack;
    Texture2D CursorHeal;
    Texture2D CursorDefault;
    
    /// <summary>
    /// Unit the player currently controls, or null when none is selected or it died. Change it only
    /// through SetOwner, so that effects, TabPartyIndex and the party and skill UI follow.
    /// </summary>
    public Unit Owner;

    /// <summary>
    /// Set in Init from a component on this same GameObject, so GC.gameObject is this object. Most
    /// other methods dereference it, so Init has to run first.
    /// </summary>
    protected GameController GC = null;
    
    /// <summary>
    /// Ground point under the pointer during a drag, with Vector3.zero meaning none. The mouse-up
    /// branch of UpdateInput issues a move only when both x and z are nonzero.
    /// </summary>
    protected Vector3 DragMeshPos = Vector3.zero;
    /// <summary>
    /// Screen position of the last mouse-down, used for the 25-pixel drag threshold.
    /// </summary>
    protected Vector3 DownScreenPos = Vector3.zero;

    /// <summary>
    /// bTouchDragDown marks that a mouse-down landed on a selectable ally. bTouchDrag turns on once
    /// the pointer moves more than 25 pixels from DownScreenPos, and only then does DragUpdate do
    /// its work.
    /// </summary>
    protected bool bTouchDrag = false;
    protected bool bTouchDragDown = false;
    /// <summary>
    /// Unit under the pointer during a drag. On mouse-up it becomes SavedAttackTarget.
    /// </summary>
    protected Unit DragTarget = null;
    /// <summary>
    /// Pending orders: a target or a move point stored by input and applied at the end of
    /// UpdateInput once the Owner can be controlled. They stay pending across frames while control
    /// is blocked, and are cleared whenever the battle state is not BattleBegin.
    /// </summary>
    protected Unit SavedAttackTarget = null;
    protected Vector3 SavedMovePos = Vector3.zero;
    protected bool bSavedMove = false;

    /// <summary>
    /// Maps a friend index to the Time.time of its call. An entry blocks IsUsableFriend for that
    /// index, and nothing in this class removes it, so each index can be called once per
    /// controller.
    /// </summary>
    protected Dictionary<int, float> FriendCallTime = new Dictionary<int, float>();
    /// <summary>
    /// Seconds the called friend lasts. It is passed to SpawnMyFriend and also drives the countdown
    /// label.
    /// </summary>
    protected float FriendDuration = 30;
    
    protected UIButtonMessage Button_CallFriend;
    protected UISprite Button_CallFriend_FriendIcon;

    protected UILabel Button_CallFriend_Duration;
    
    /// <summary>
    /// Per-slot widget arrays sized for four, of which InitSkillUI fills indices 0 and 1.
    /// </summary>
    protected UISprite[] UI_ActiveSkills = new UISprite[4];
    protected UIButton[] UI_Button_ActiveSkills = new UIButton[4];
    protected UISprite[] UI_ActiveSkills_CoolTime = new UISprite[4];
    protected GameObject[] SkillActiveEffect = new GameObject[4];
    /// <summary>
    /// Remaining cooldown seen on the previous tick for each slot. A change from nonzero to exactly
    /// 0 turns on that slot's SkillActiveEffect.
    /// </summary>
    protected float[] fOldRemainTime = new float[4];
    protected UILabel[] UILabel_ActiveSkills_CoolTime = new UILabel[4];

    protected Camera UICamera = null;

    protected GameObject Panel_Skill;

    protected UIPanel Panel_SkillTooltip;
    protected UILabel Label_SkillTooltip_Desc;
    protected UILabel Label_SkillTooltip_Name;
    protected UILabel Label_SkillTooltip_CoolTime;
    /// <summary>
    /// Localized format string filled with the cooldown in whole seconds, read once in InitSkillUI.
    /// </summary>
    protected string Localized_CoolTime;
    /// <summary>
    /// Time.time after which the tooltip hides. Within its last second the panel alpha fades from 1
    /// to 0.
    /// </summary>
    protected float EndTime_SkillTooltip = 0;

    protected StringBuilder Text_Builder = new StringBuilder();
    /// <summary>
    /// Time.time of the last skill-button press, or -1 when no tooltip fill is pending. Press_Skill
    /// is the skill that was pressed.
    /// </summary>
    protected float PressTime_SkillButton;
    protected Skill Press_Skill;

    protected GameObject PN_SkillAutoActive01;
    protected GameObject PN_SkillAutoActive02;

    /// <summary>
    /// PlayerStartSlot of the current Owner, or -1 when there is none. TabPartyUnit starts its
    /// search one past it.
    /// </summary>
    protected int TabPartyIndex = 0;
    
    protected GameObject Panel_Party;
    protected UIPartyElement[] PartyElements = new UIPartyElement[4];

    protected Vector3 PartyElementPos = Vector3.zero;
    protected GameObject Global_GuildBuff = null;
    protected GameObject Global_GuildBuffTooltip = null;

    protected float OldScale = 0.83f;
    protected Vector3 SelectScale = new Vector3(1, 1, 1);
    protected Vector3 NormalScale = new Vector3(0.83f, 0.83f, 0.83f);

    protected UISprite Button_AutoOnOff;
    protected UILabel LbAutoOnOffCnt;

    protected UIButtonMessage BtGameSpeedUP;
    protected UISprite Button_GameSpeedUP;
    protected UISprite Button_Pause;
    protected UISprite Button_Chat;
    
    /// <summary>
    /// bIsAuto is the single-toggle auto state used in the tutorial. bIsPause makes
    /// OnClickGameSpeedUp leave Time.timeScale at 0 while paused.
    /// </summary>
    protected bool bIsAuto = false;
    protected bool bIsPause = false;
    
    

    private GameObject BossHP;
    UISprite SpBossHP;
    UILabel LbBossName;
    UILabel LbBossHP;
    /// <summary>
    /// While this is non-null, UpdateUI refreshes the boss HP bar from this unit on every tick.
    /// </summary>
    public Unit BossUnit;
    
    private UILabel Label_Reason;
    /// <summary>
    /// Time.time at which the reason label is fully faded. fShowReasonDuration sets both the
    /// display time and the fade length in seconds.
    /// </summary>
    private float fEndTime_ReasonText = -1;
    private float fShowReasonDuration = 2;

    /// <summary>
    /// Display options read from PlayerPrefs in LoadOption and CloseOptionWindow, then pushed to
    /// the HUD managers by UpdateShowOption.
    /// </summary>
    protected bool bIsAlwaysShowHPBar = false;
    protected bool bIsShowBuffIcon = false;
    protected bool bIsShowDamage = false;
    
    // Use this for initialization
    void Start()
    {
        Init();
    }
    
    /// <summary>
    /// Order matters here. InitSkillUI creates the skill panel and auto-skill effects, and
    /// InitFriendUI creates the call button that InitGamePlayUI may hide. InitPartyUI builds the
    /// party elements and the popup slot info. SetOwner needs the party elements and skill panel,
    /// LoadOption needs the speed button and the owner, and AttachAutoBattle needs Button_Pause.
    /// </summary>
    protected virtual void Init()
    {
        // HeroVS and FriendVS read the GameController_BattleHero component. Every other mode takes
        // any GameController component on this object.
        switch (SceneController.Mode)
        {
        case SceneController.EBattleMode.HeroVS:
        case SceneController.EBattleMode.FriendVS:
            GC = gameObject.GetComponent<GameController_BattleHero>();
            break;
        default:
            GC = gameObject.GetComponent<GameController>();
            break;
        }

        // The UI lookups below search by path under this tagged camera, so the tag must sit on an
        // object that has a Camera.
        UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

        InitSkillUI();
        InitFriendUI();
        InitPartyUI();
        InitGamePlayUI();

        // The first unit in MyUnits starts as Owner. LoadAutoSkillOption relies on this when it
        // toggles the skill effects only for slot 0.
        SetOwner(GC.MyUnits[0]);
        
        StartCoroutine(StartTick());
        LoadOption();

        Singleton<AutoStartBattleController>.instance.AttachAutoBattle(Button_Pause);

        return;
    }

    void Tick()
    {
        UpdateUI();
    }
    
    /// <summary>
    /// Calls Tick after a 1-second delay and then every 0.05 seconds. WaitForSeconds counts scaled
    /// time, so ticks stop while Time.timeScale is 0 and speed up with game speed, e.g. every 0.025
    /// real seconds at scale 2.
    /// </summary>
    protected IEnumerator StartTick()
    {
        yield return new WaitForSeconds(1.0f);
        while (true)
        {
            Tick();
            yield return new WaitForSeconds(0.05f);        
        }
    }

    void OpenOptionWindow()
    {
        // Passes CloseOptionWindow as the callback, so edited options are reloaded when the window
        // closes.
        Singleton_PrefabUI<PopupUI_InGameOption>.instance.OpenWindow(gameObject, CloseOptionWindow);
    }

    /// <summary>
    /// Reloads the four display flags from PlayerPrefs and applies them, where a nonzero int means
    /// on. It does not touch Time.timeScale.
    /// </summary>
    void CloseOptionWindow(bool bResult)
    {
        int value = PlayerPrefs.GetInt(StrPreMakeUp.AlwaysShowHPBar);
        bIsAlwaysShowHPBar = value == 0 ? false : true;
        
        value = PlayerPrefs.GetInt(StrPreMakeUp.ShowBuffIcon);
        bIsShowBuffIcon = value == 0 ? false : true;
        
        value = PlayerPrefs.GetInt(StrPreMakeUp.ShowDamage);
        bIsShowDamage = value == 0 ? false : true;

        value = PlayerPrefs.GetInt(StrPreMakeUp.GraphicEffectQuality);
        EffectPool.bIsEffectQuality = value == 0 ? false : true;
        UpdateShowOption();
    }

    /// <summary>
    /// Applies the popup's slot choices. Each existing unit's auto play is set from
    /// IsAutoSkillSlot, and the auto-skill effects follow whichever slot holds the current Owner.
    /// Slots beyond MyUnits.Count are skipped.
    /// </summary>
    void CloseAutoSkillOptionWindow(bool bResult)
    {
        for (int i = 0; i < 4; i ++)
        {
            if ( GC.MyUnits.Count > i )
            {
                if ( Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.IsAutoSkillSlot(i) )
                {
                    GC.MyUnits[i].SetAutoPlay( true );
                    if ( Owner == GC.MyUnits[i] )
                    {
                        ActiveSkillRot(true);
                    }
                }
                else
                {
                    GC.MyUnits[i].SetAutoPlay( false );
                    if ( Owner == GC.MyUnits[i] )
                    {
                        ActiveSkillRot(false);
                    }
                }
            }
        }
        
        UpdateActiveAutoSkillCnt();
    }

    /// <summary>
    /// Both exits reset MainLobbyController.iRetryMapIndex to 0. OnClickToMainPage also clears
    /// ScreenChanger.StackFunc before GC.ReturnLobby.
    /// </summary>
    public void OnClickExit()
    {
        MainLobbyController.iRetryMapIndex = 0;
        GC.ReturnLobby();
    }

    public void OnClickToMainPage()
    {
        MainLobbyController.iRetryMapIndex = 0;
        ScreenChanger.StackFunc.Clear();
        GC.ReturnLobby();
    }
    
    protected virtual void InitGamePlayUI()
    {
        Global_GuildBuff = UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_GuildBuff").gameObject;
        Global_GuildBuffTooltip = Global_GuildBuff.transform.FindChild("PnGlobalBuffToolTip").gameObject;
        
        Button_AutoOnOff = UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_AutoSkill").GetComponentInChildren<UISprite>();
        LbAutoOnOffCnt = UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_AutoSkill").GetComponentInChildren<UILabel>();
        // The count label stays hidden until UpdateActiveAutoSkillCnt finds at least one active
        // slot.
        LbAutoOnOffCnt.gameObject.SetActive(false);

        BtGameSpeedUP = UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_SpeedUP").GetComponent<UIButtonMessage>();
        Button_GameSpeedUP = BtGameSpeedUP.GetComponentInChildren<UISprite>();

        // Decides the speed band: "0" means normal and CodeSpeedCaseUser means cash. Without a
        // usable web client the cash band is granted. Otherwise a global buff grants it when its
        // consumeType is nonzero, its resource is BattleSpeedUp and CheckGlobalBuffCool(i) returns
        // true.
        SpeedCashUser = "0";
        if (Singleton<WebClientController>.instance.IsUsable)
        {
            for (int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; i++)
            {
                if (Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0)
                {
                    continue;
                }
                
                // BuffIndex is a string parsed with int.Parse, which throws on non-numeric text.
                ResGlobalBuff speedBuff = ResouceManager.instance.GetResGlobalBuff(int.Parse( Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex ));
                if (speedBuff != null && speedBuff.BuffType == ResGlobalBuff.EBuffType.BattleSpeedUp && Singleton<AccountInfo>.instance.CheckGlobalBuffCool(i))
                {
                    SpeedCashUser = CodeSpeedCaseUser;
                }
            }
        }
        else
        {
            SpeedCashUser = CodeSpeedCaseUser;
        }

        // Clamps the stored speed into its band, cash 3 to 5 and normal 0 to 1, so LoadOption and
        // OnClickGameSpeedUp get a value from that band. For example, a stored 4 for a normal user
        // becomes Min(4,1)=1, and a stored 0 for a cash user becomes Max(0,3)=3.
        int value = PlayerPrefs.GetInt(StrPreMakeUp.GameSpeedUp);
        if( SpeedCashUser == CodeSpeedCaseUser)
        {
            value = Mathf.Min( value, (int)EGameSpeedUp.CashSpeed1HalfX );
            value = Mathf.Max( value, (int)EGameSpeedUp.CashSpeed1X );
        }
        else
        {
            value = Mathf.Min( value, (int)EGameSpeedUp.NormalSpeed1HalfX );
            value = Mathf.Max( value, (int)EGameSpeedUp.NormalSpeed1X );
        }
        PlayerPrefs.SetInt(StrPreMakeUp.GameSpeedUp, value);
        
        Button_Pause = UICamera.transform.FindChild("Anchor_TopRight/Panel_TopRight/Button_Pause").GetComponentInChildren<UISprite>();
        
        UIButton btnUiButton = UICamera.transform.FindChild("Anchor_TopRight/Panel_TopRight/Button_Chat").GetComponent<UIButton>();
        // The chat button is bound by method name, so the handler must stay public and keep the
        // name OnClickChat.
        btnUiButton.onClick.Add(new EventDelegate(this, "OnClickChat"));
        
        Button_Chat = btnUiButton.transform.FindChild("Background").GetComponent<UISprite>();
        // The reason label and the boss HP bar start hidden. ShowReasonText and AddBoss turn them
        // on.
        Label_Reason = UICamera.transform.FindChild("Anchor_Bottom/Label_Reason").GetComponent<UILabel>();
        Label_Reason.gameObject.SetActive(false);
        BossHP = UICamera.transform.FindChild("Anchor_TopRight/Panel_Boss/BossHPBar").gameObject;
        SpBossHP = BossHP.transform.FindChild("SpHp").GetComponent<UISprite>();
        LbBossName = BossHP.transform.FindChild("LbBossName").GetComponent<UILabel>();
        LbBossHP = BossHP.transform.FindChild("LbHPAmount").GetComponent<UILabel>();
        BossHP.SetActive(false);
       
        // The guild title sprite on the boss bar is shown only in the two tower defence modes.
        bool bGuildTitle = SceneController.Mode == SceneController.EBattleMode.TowerDefence || SceneController.Mode == SceneController.EBattleMode.GuildTowerDefence;

        UISprite SpTitle = BossHP.transform.FindChild("SpTitle").GetComponent<UISprite>();
        SpTitle = BossHP.transform.FindChild("SpGuildTitle").GetComponent<UISprite>();
        SpTitle.cachedGameObject.SetActive(bGuildTitle);

        // Only the first entry of gBuffArray decides the guild buff button. With no resource the
        // button is hidden. In Antique, Dungeon, InfiniteTower and WeeklyDungeon the button stays
        // but its tooltip is hidden until clicked, and in other modes the button is hidden.
        ResGlobalBuff resGlobalBuff = ResouceManager.instance.GetResGlobalBuff(int.Parse( Singleton<AccountInfo>.instance.gBuffArray[0].BuffIndex ));
        if (resGlobalBuff == null)
        {
            Global_GuildBuff.SetActive(false);
        }
        else
        {
            if (SceneController.Mode == SceneController.EBattleMode.Antique ||
                SceneController.Mode == SceneController.EBattleMode.Dungeon ||
                SceneController.Mode == SceneController.EBattleMode.InfiniteTower ||
                SceneController.Mode == SceneController.EBattleMode.WeeklyDungeon)
            {
                Global_GuildBuffTooltip.SetActive(false);
            }
            else
            {
                Global_GuildBuff.SetActive(false);
            }
        }
        
        // During the tutorial's battle step the bottom-left panel and the call-friend button are
        // hidden. Button_CallFriend comes from InitFriendUI, which Init runs first.
        if (PopupUI_Tutorial.IsTutorial() == true &&
            Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle)
        {
            UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft").gameObject.SetActive(false);
            UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft").gameObject.SetActive(false);
            
            Button_CallFriend.gameObject.SetActive(false);
        }

        CursorDefault = (Texture2D)Resources.Load("Mouse/Curcor_basic", typeof(Texture2D));
        CursorAttack = (Texture2D)Resources.Load("Mouse/Curcor_attack", typeof(Texture2D));
        CursorHeal = (Texture2D)Resources.Load("Mouse/Curcor_heal", typeof(Texture2D));
    }

    /// <summary>
    /// Pushes the display flags to the HUD singletons. When HP bars are always on, the HUD of each
    /// living, spawned unit is activated first. Effect quality adds or removes the OptionEffect
    /// layer bit in the main camera's culling mask, so those effects are drawn only while it is on.
    /// </summary>
    protected void UpdateShowOption()
    {
        if ( bIsAlwaysShowHPBar == true )
        {
            for (int i = 0; i < GC.GetUnitNum(); i++)
            {
                Unit ct = GC.GetUnit(i);
                if ( ct.bIsDied == true )
                    continue;
                if (ct.IsSpawned == false)
                    continue;
                    
                Singleton<UnitInfoHUDManager>.instance.Active(ct);

            }
        }
        Singleton<UnitInfoHUDManager>.instance.SetAlwaysShowHPBar(bIsAlwaysShowHPBar);
        Singleton<UnitInfoHUDManager>.instance.SetShowBuffIcon(bIsShowBuffIcon);
        Singleton<UnitDamageHUDManager>.instance.bIsShow = bIsShowDamage;
        
        if( EffectPool.bIsEffectQuality == true )
        {
            Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("OptionEffect");
        }
        else
        {
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("OptionEffect"));
        }
    }

    /// <summary>
    /// Outside the tutorial, the speed comes from PlayerPrefs (already clamped by InitGamePlayUI)
    /// and the auto-skill slots are restored. In the tutorial both are forced off. The switch maps
    /// 1X to time scale 1.0, 1HalfX to 1.4 and 2X to 2, and sets the button sprite.
    /// </summary>
    protected virtual void LoadOption()
    {
        int iLoadData = 0;
        
        if ( PopupUI_Tutorial.IsTutorial() == true )
        {
            // 튜토리얼에서는 자동, speed up 강제로 셋팅
            bIsAuto = false;
            GameSpeedUp = EGameSpeedUp.NormalSpeed1X;
            PopupUI_Tutorial.SetPlayerController(this);
        }
        else
        {
            LoadAutoSkillOption();
        
            GameSpeedUp = (EGameSpeedUp)PlayerPrefs.GetInt(StrPreMakeUp.GameSpeedUp);
        }
        
        switch (GameSpeedUp)
        {
            case EGameSpeedUp.NormalSpeed1X:
                Button_GameSpeedUP.spriteName = StrPreMakeUp.Speedup_Off;
                Time.timeScale = 1.0f;
                break;
            case EGameSpeedUp.CashSpeed1X:
                Button_GameSpeedUP.spriteName = StrPreMakeUp.Speed2X_Off;
                Time.timeScale = 1.0f;
                break;
            case EGameSpeedUp.NormalSpeed1HalfX:
            case EGameSpeedUp.CashSpeed1HalfX:
                Button_GameSpeedUP.spriteName = StrPreMakeUp.Speedup_On;
                Time.timeScale = 1.4f;
                break;
            case EGameSpeedUp.CashSpeed2X:
                Button_GameSpeedUP.spriteName = StrPreMakeUp.Speed2X_On;
                Time.timeScale = 2;
                break;
        }

        // Each display option defaults to on. A missing key is written as 1, so later reads in
        // CloseOptionWindow find it.
        if (PlayerPrefs.HasKey(StrPreMakeUp.AlwaysShowHPBar))
        {
            iLoadData = PlayerPrefs.GetInt(StrPreMakeUp.AlwaysShowHPBar);
        }
        else
        {
            PlayerPrefs.SetInt(StrPreMakeUp.AlwaysShowHPBar, 1);
            iLoadData = 1;
        }
        bIsAlwaysShowHPBar = iLoadData == 0 ? false : true;
        
        if (PlayerPrefs.HasKey(StrPreMakeUp.ShowBuffIcon))
        {
            iLoadData = PlayerPrefs.GetInt(StrPreMakeUp.ShowBuffIcon);
        }
        else
        {
            PlayerPrefs.SetInt(StrPreMakeUp.ShowBuffIcon, 1);
            iLoadData = 1;
        }
        bIsShowBuffIcon = iLoadData == 0 ? false : true;

        if (PlayerPrefs.HasKey(StrPreMakeUp.ShowDamage))
        {
            iLoadData = PlayerPrefs.GetInt(StrPreMakeUp.ShowDamage);
        }
        else
        {
            PlayerPrefs.SetInt(StrPreMakeUp.ShowDamage, 1);
            iLoadData = 1;
        }
        bIsShowDamage = iLoadData == 0 ? false : true;
        
        if (PlayerPrefs.HasKey(StrPreMakeUp.GraphicEffectQuality))
        {
            iLoadData = PlayerPrefs.GetInt(StrPreMakeUp.GraphicEffectQuality);
        }
        else
        {
            PlayerPrefs.SetInt(StrPreMakeUp.GraphicEffectQuality, 1);
            iLoadData = 1;
        }
        EffectPool.bIsEffectQuality = iLoadData == 0 ? false : true;

        UpdateShowOption();
    }

    /// <summary>
    /// BattleMain(in battle) 할 때 저장된 자동 스킬 옵션 불러온다. 
    /// </summary>
    protected virtual void LoadAutoSkillOption()
    {
        // The saved flag goes to the popup first, because IsAutoSkillSlot is then asked per slot.
        // Each existing unit gets GC.SetAutoPlay, and the slot state is written back to the popup.
        // Only slot 0 toggles the skill effects, because MyUnits[0] is the Owner set in Init.
        int iAutoSkillOption = PlayerPrefs.GetInt(StrPreMakeUp.AutoSkillOptionFlag);
        Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.AutoSkillFlag = iAutoSkillOption;
        
        for (int i = 0; i < 4; i++)
        {
            if( GC.MyUnits.Count > i )
            {
                if( Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.IsAutoSkillSlot(i) == true )
                {
                    GC.SetAutoPlay( i, true );
                    if( 0 == i )
                    {
                        ActiveSkillRot(true);
                    }
                    
                    Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.SetAutoSkillSlot( i, true );
                }
                else
                {
                    if( 0 == i )
                    {
                        ActiveSkillRot(false);
                    }
                    
                    GC.SetAutoPlay( i, false );
                    Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.SetAutoSkillSlot( i, false );
                }
            }
        }
        
        UpdateActiveAutoSkillCnt();
    }
    
    /// <summary>
    /// Calling a friend needs the battle in BattleBegin, at least one entry in battleFriends, and
    /// no earlier call recorded for this index.
    /// </summary>
    protected bool IsUsableFriend(int index)
    {
        if (GC.battleState != GameController.BattleState.BattleBegin)
        {
            return false;
        }
        
        if (Singleton<AccountInfo>.instance.battleFriends.Count <= 0)
        {
            return false;
        }

        if (FriendCallTime.ContainsKey(index) == true)
        {
            return false;
        }

        return true;    
    }
    
    /// <summary>
    /// Only friend index 0 is used. The call is recorded and the sound played only when
    /// SpawnMyFriend returns non-null, so a spawn that returns null leaves the button usable.
    /// </summary>
    public virtual void OnClick_CallFriend()
    {
        if (IsUsableFriend(0) == false)
        {
            return;
        }
        
        if (GC.SpawnMyFriend(0, Owner, FriendDuration) != null)
        {
            Singleton<SoundManager>.instance.Active(null, StrPreMakeUp.soundUiCcombatFriendCall);
            
            FriendCallTime.Add(0, Time.time);
        }
    }
    
    /// <summary>
    /// Shows or hides the auto-skill effect objects on both skill sets together.
    /// </summary>
    protected virtual void ActiveSkillRot(bool bActive)
    {
        PN_SkillAutoActive01.SetActive( bActive );
        PN_SkillAutoActive02.SetActive( bActive );
    }
    
    /// <summary>
    /// In the tutorial the auto state is a single toggle and the slot flag is saved as 15.
    /// Elsewhere the team popup opens and pauses the game.
    /// </summary>
    public virtual void OnClickAuto()
    {
        if ( PopupUI_Tutorial.IsTutorial() == true )
        {
            AutoSkillOption_Single();
            
            PlayerPrefs.SetInt(StrPreMakeUp.AutoSkillOptionFlag, 1 << 0 | 1 << 1 | 1 << 2 | 1 << 3);
        }
        else
        {
            AutoSkillOption_Team();
        }

        return;
    }

    public void OnClickGlobalGuildBuff()
    {
        // Shows the buff tooltip with the time left until expire, measured from serverTime. An
        // expiry 1 day, 2 hours and 30 minutes after serverTime formats with 1, 2 and 30. The
        // shared Utility.Game.stringBuilder is cleared before and after use.
        ResGlobalBuff resGlobalBuff = ResouceManager.instance.GetResGlobalBuff(int.Parse( Singleton<AccountInfo>.instance.gBuffArray[0].BuffIndex ));
        if (resGlobalBuff != null)
        {
            Global_GuildBuffTooltip.SetActive(true);
            UILabel LbCool = Global_GuildBuffTooltip.transform.FindChild("LbCool").GetComponent<UILabel>();

            DateTime date;
            if (LbCool != null &&
                DateTime.TryParse( Singleton<AccountInfo>.instance.gBuffArray[0].expire, out date ))
            {
                TimeSpan span = date.Subtract( Singleton<AccountInfo>.instance.serverTime );
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat( Localization.Get("GlobalBuffTooltipCool"), span.Days, span.Hours, span.Minutes );
                LbCool.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
            
            UILabel LbTitle = Global_GuildBuffTooltip.transform.FindChild("LbTitle").GetComponent<UILabel>();
            if (LbTitle != null)
            {
                LbTitle.text = string.Format( Localization.Get("GlobalBuffTooltipTitle"), resGlobalBuff.BuffName);
            }
            
            // Restarting the TweenAlpha replays the tooltip's fade on each click.
            TweenAlpha thisTween = Global_GuildBuffTooltip.GetComponent<TweenAlpha>();
            if (thisTween != null)
            {
                thisTween.ResetToBeginning();
                thisTween.Play();
            }
        }
    }

    /// <summary>
    /// Advances the speed within its band and wraps around. Cash goes 3, 4, 5, then 6 % 6 == 0
    /// returns to 3, and normal goes 0, 1, then 2 % 2 == 0 returns to 0. The sprite and saved value
    /// change even while paused, but Time.timeScale changes only when not paused, and
    /// OnClickContinue applies the new speed on resume.
    /// </summary>
    public void OnClickGameSpeedUp()
    {
        if (SpeedCashUser == CodeSpeedCaseUser)
        {
            int value = (int)GameSpeedUp + 1;
            GameSpeedUp = (EGameSpeedUp)(value % (int)EGameSpeedUp.CashMax == 0 ? (int)EGameSpeedUp.CashSpeed1X : value);
        }
        else
        {
            int value = (int)GameSpeedUp + 1;
            GameSpeedUp = (EGameSpeedUp)(value % (int)EGameSpeedUp.NormalMax == 0 ? (int)EGameSpeedUp.NormalSpeed1X : value);
        }
        
        switch (GameSpeedUp)
        {
            case EGameSpeedUp.NormalSpeed1X:
                Button_GameSpeedUP.spriteName = StrPreMakeUp.Speedup_Off;
                if ( bIsPause == false )
                {
                    Time.timeScale = 1.0f;
                }
                break;
            case EGameSpeedUp.CashSpeed1X:
                Button_GameSpeedUP.spriteName = StrPreMakeUp.Speed2X_Off;
                if ( bIsPause == false )
                {
                    Time.timeScale = 1.0f;
                }
                break;
            case EGameSpeedUp.NormalSpeed1HalfX:
            case EGameSpeedUp.CashSpeed1HalfX:
                Button_GameSpeedUP.spriteName = StrPreMakeUp.Speedup_On;
                if ( bIsPause == false )
                {
                    Time.timeScale = 1.4f;
                }                
                break;
            case EGameSpeedUp.CashSpeed2X:
                Button_GameSpeedUP.spriteName = StrPreMakeUp.Speed2X_On;
                if ( bIsPause == false )
                {
                    Time.timeScale = 2;
                }
                break;
        }
        PlayerPrefs.SetInt(StrPreMakeUp.GameSpeedUp, (int)GameSpeedUp);
        return;
    }
    
    /// <summary>
    /// Resumes by restoring Time.timeScale from GameSpeedUp with the same values as LoadOption. The
    /// pause button shows the auto-start sprite while that controller's bUseAutoStartBattle is set.
    /// </summary>
    public void OnClickContinue()
    {
        bIsPause = false;
        if ( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == true )
        {
            Button_Pause.spriteName = StrPreMakeUp.AutoStart_off_Base;
        }
        else
        {
            Button_Pause.spriteName = StrPreMakeUp.Icon_Pause;
        }
        switch ( GameSpeedUp )
        {
        case EGameSpeedUp.NormalSpeed1X:
        case EGameSpeedUp.CashSpeed1X:
            Time.timeScale = 1.0f;
            break;
        case EGameSpeedUp.NormalSpeed1HalfX:
        case EGameSpeedUp.CashSpeed1HalfX:
            Time.timeScale = 1.4f;
            break;
        case EGameSpeedUp.CashSpeed2X:
            Time.timeScale = 2;
            break;
        }
    }

    /// <summary>
    /// Setting Time.timeScale to 0 also halts the StartTick coroutine, so the UI stops updating
    /// until resume.
    /// </summary>
    public void OnClickPause()
    {
        bIsPause = true;
        Button_Pause.spriteName = StrPreMakeUp.Icon_Play;
        Time.timeScale = 0.0f;
        OpenOptionWindow();
    }
    
    public void OnClickChat()
    {
        Singleton_PrefabUI<PopupUI_Chat>.instance.OpenWindow(null, Button_Chat);
    }

    /// <summary>
    /// The call button starts disabled with a gray icon, and Update_FriendUI enables it once
    /// IsUsableFriend(0) is true. With no taken friend the icon is hidden and the button background
    /// grayed. Otherwise the icon shows the friend hero's icon, or is empty when its resource is
    /// missing.
    /// </summary>
    protected virtual void InitFriendUI()
    {
        Button_CallFriend = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/Button_CallFriend").GetComponent<UIButtonMessage>();
        Button_CallFriend.enabled = false;
        
        Button_CallFriend_FriendIcon = Button_CallFriend.gameObject.transform.FindChild("FriendIcon").GetComponent<UISprite>();
        Button_CallFriend_FriendIcon.color = Color.gray;
        
        FriendBattleInfo takeFriend = Singleton<AccountInfo>.instance.GetTakeFriend(0);
        if (takeFriend == null)
        {
            Button_CallFriend_FriendIcon.gameObject.SetActive(false);
            Button_CallFriend.GetComponentInChildren<UISprite>().color = Color.gray;
        }
        else
        {
            FriendInfo friendInfo = Singleton<AccountInfo>.instance.FindFriend(takeFriend.FriendUID);
            ResCreature resCreature = ResouceManager.instance.GetRes(friendInfo.HeroResIdx);
            if (resCreature != null)
            {
                Button_CallFriend_FriendIcon.spriteName = resCreature.IconName;
            }
            else
            {
                Button_CallFriend_FriendIcon.spriteName = string.Empty;
            }
                
            Button_CallFriend.GetComponentInChildren<UISprite>().color = Color.white;
        }
        
        // The countdown label starts empty and hidden.
        Button_CallFriend_Duration = Button_CallFriend.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        Button_CallFriend_Duration.text = string.Empty;
        Button_CallFriend_Duration.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds two skill sets from the ActiveSkillSet prefab, 90 units apart at x -137 and -47,
    /// bound to keys Skill00 and Skill01. Their UIButtonMessage components are retargeted to
    /// GC.gameObject, which is this object, and given the handler name for their trigger. The
    /// OnPress, OnRelease and OnClick methods below must therefore keep these names.
    /// </summary>
    protected virtual void InitSkillUI()
    {
        Panel_Skill = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/SkillSet").gameObject;
        GameObject Resource = (GameObject)Instantiate( Resources.Load ("Prefabs/UI/ActiveSkillSet") , Vector3.zero , Quaternion.identity);
        Resource.transform.parent = Panel_Skill.transform;
        Resource.transform.localPosition = new Vector3(-137.0f, 46.0f, 0.0f);
        Resource.transform.localScale = Vector3.one;
        UIKeyboardIcon btn_KeyBoard = Resource.transform.FindChild("Panel/SpKey").GetComponent<UIKeyboardIcon>();
        btn_KeyBoard.GameKeyCode = KeyManager.EGameKeyCode.Skill00;
        
        PN_SkillAutoActive01 = Resource.transform.FindChild("PanelAutoSkillEffect").gameObject;
        UI_ActiveSkills[0] = Resource.transform.FindChild("ActiveSkill").gameObject.GetComponent<UISprite>();
        UI_Button_ActiveSkills[0] = Resource.transform.FindChild("ActiveSkill").gameObject.GetComponent<UIButton>();
        UI_ActiveSkills_CoolTime[0] = Resource.transform.FindChild("ActiveSkill_CoolTime").gameObject.GetComponent<UISprite>();
        UILabel_ActiveSkills_CoolTime[0] = Resource.transform.FindChild("ActiveSkill_CoolTime_Label").gameObject.GetComponent<UILabel>();
        SkillActiveEffect[0] = Resource.transform.FindChild("ActiveSkillEffect").gameObject;
        SkillActiveEffect[0].SetActive(false);

        UIButtonMessage[] ButtonMessages = UI_Button_ActiveSkills[0].GetComponents<UIButtonMessage>();
        foreach (var btn in ButtonMessages)
        {
            btn.target = GC.gameObject;
            switch (btn.trigger)
            {
                case UIButtonMessage.Trigger.OnPress:
                    btn.functionName = "OnPress_ActiveSkill1";
                    break;
                case UIButtonMessage.Trigger.OnRelease:
                    btn.functionName = "OnRelease_ActiveSkill1";
                    break;
                case UIButtonMessage.Trigger.OnClick:
                    btn.functionName = "OnClick_ActiveSkill1";
                    break;
            }
        }

        GameObject Resource2 = (GameObject)Instantiate( Resources.Load ("Prefabs/UI/ActiveSkillSet") , Vector3.zero , Quaternion.identity);
        Resource2.transform.parent = Panel_Skill.transform;
        Resource2.transform.localPosition = new Vector3(-47.0f, 46.0f, 0.0f);
        Resource2.transform.localScale = Vector3.one;
        btn_KeyBoard = Resource2.transform.FindChild("Panel/SpKey").GetComponent<UIKeyboardIcon>();
        btn_KeyBoard.GameKeyCode = KeyManager.EGameKeyCode.Skill01;
        
        PN_SkillAutoActive02 = Resource2.transform.FindChild("PanelAutoSkillEffect").gameObject;
        UI_ActiveSkills[1] = Resource2.transform.FindChild("ActiveSkill").gameObject.GetComponent<UISprite>();
        UI_Button_ActiveSkills[1] = Resource2.transform.FindChild("ActiveSkill").gameObject.GetComponent<UIButton>();
        UI_ActiveSkills_CoolTime[1] = Resource2.transform.FindChild("ActiveSkill_CoolTime").gameObject.GetComponent<UISprite>();
        UILabel_ActiveSkills_CoolTime[1] = Resource2.transform.FindChild("ActiveSkill_CoolTime_Label").gameObject.GetComponent<UILabel>();
        SkillActiveEffect[1] = Resource2.transform.FindChild("ActiveSkillEffect").gameObject;
        SkillActiveEffect[1].SetActive(false);

        ButtonMessages = UI_Button_ActiveSkills[1].GetComponents<UIButtonMessage>();
        foreach (var btn in ButtonMessages)
        {
            btn.target = GC.gameObject;
            switch (btn.trigger)
            {
                case UIButtonMessage.Trigger.OnPress:
                    btn.functionName = "OnPress_ActiveSkill2";
                    break;
                case UIButtonMessage.Trigger.OnRelease:
                    btn.functionName = "OnRelease_ActiveSkill2";
                    break;
                case UIButtonMessage.Trigger.OnClick:
                    btn.functionName = "OnClick_ActiveSkill2";
                    break;
            }
        }

        // GameObject.Find only finds active objects, so the tooltip panel must be active at Init.
        // It is hidden right after its labels are cached.
        Panel_SkillTooltip = GameObject.Find("Panel_SkillTooltip").GetComponent<UIPanel>();
        Label_SkillTooltip_Desc = Panel_SkillTooltip.transform.FindChild("Label_SkillDesc").GetComponent<UILabel>();
        Label_SkillTooltip_Name = Panel_SkillTooltip.transform.FindChild("Label_SkillName").GetComponent<UILabel>();
        Label_SkillTooltip_CoolTime = Panel_SkillTooltip.transform.FindChild("Label_SkillCoolTime").GetComponent<UILabel>();
        Localized_CoolTime = Localization.Get("DisplaySkillCoolTime");
        Panel_SkillTooltip.gameObject.SetActive(false);

        // PressTime_SkillButton at -1 means no tooltip fill is pending.
        EndTime_SkillTooltip = 0.0f;
        PressTime_SkillButton = -1;
        Tooltip_CurrentSkill = null;
    }

    /// <summary>
    /// Wires each of the elements Party1 to Party4 to OnClick_SelectUnitN by name and builds a
    /// UIPartyElement for it. Slots with a unit get its info and register the hero with the
    /// auto-skill popup. The rest are hidden and marked empty there.
    /// </summary>
    protected virtual void InitPartyUI()
    {
        string[] script = { "OnClick_SelectUnit1", "OnClick_SelectUnit2", "OnClick_SelectUnit3", "OnClick_SelectUnit4" };

        Panel_Party = GameObject.Find("Panel_Party");
        for(int i = 0; i < 4; i++)
        {
            string PartyStr = "Party" + (i + 1);
                
            GameObject PartyElement = Panel_Party.transform.FindChild(PartyStr).gameObject;
            UIButton Button_Party = PartyElement.transform.FindChild("Button").GetComponent<UIButton>();
            Button_Party.onClick.Add (new EventDelegate (this, script[i]));
            
            PartyElements[i] = new UIPartyElement(GC, PartyElement, Button_Party);
            PartyElements[i].Init();

            if( GC.MyUnits.Count > i )
            {
                PartyElements[i].SetHide(false);
                PartyElements[i].SetUnit( GC.MyUnits[i] );
                PartyElements[i].InitUnitInfo();

                Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.SetHeroInfo( i, GC.MyUnits[i].heroInfo, GC.MyUnits[i].PlayerStartSlot );
            }
            else
            {
                PartyElements[i].SetHide(true);
                Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.SetEmptyInfo(i);
            }
        }
    }

    /// <summary>
    /// Selects the unit only if the slot exists, the unit is alive and its AI allows selection;
    /// otherwise nothing changes.
    /// </summary>
    public void OnClick_SelectUnit1()
    {
        if (GC.MyUnits.Count > 0 && GC.MyUnits[0].bIsDied == false && GC.MyUnits[0].AICtrl.IsSelectUnit() == true)
            SetOwner(GC.MyUnits[0]);
        else
            return;    
    }
    
    public void OnClick_SelectUnit2()
    {
        if (GC.MyUnits.Count > 1 && GC.MyUnits[1].bIsDied == false && GC.MyUnits[1].AICtrl.IsSelectUnit() == true)
            SetOwner(GC.MyUnits[1]);
        else
            return;
    }
    
    public void OnClick_SelectUnit3()
    {
        if (GC.MyUnits.Count > 2 && GC.MyUnits[2].bIsDied == false && GC.MyUnits[2].AICtrl.IsSelectUnit() == true)
            SetOwner(GC.MyUnits[2]);
        else
            return;    
    }
    
    public void OnClick_SelectUnit4()
    {
        if (GC.MyUnits.Count > 3 && GC.MyUnits[3].bIsDied == false && GC.MyUnits[3].AICtrl.IsSelectUnit() == true)
            SetOwner(GC.MyUnits[3]);
        else
            return;
    }
    
    /// <summary>
    /// Starts one slot past the current owner and picks the first living, selectable unit up to the
    /// end of the list, without wrapping. With 4 units and TabPartyIndex 3, or with TabPartyIndex
    /// -1, the search starts at 0. If the first match is the current slot, nothing changes.
    /// </summary>
    protected virtual void TabPartyUnit()
    {
        int TabPartyUnit = (TabPartyIndex + 1) % GC.MyUnits.Count;
        for (int i = (TabPartyUnit); i < GC.MyUnits.Count; i++)
        {
            if (GC.MyUnits[i].bIsDied == false && GC.MyUnits[i].AICtrl.IsSelectUnit() == true)
            {
                if (TabPartyIndex == i)
                    break;
                SetOwner(GC.MyUnits[i]);
                break;
            }
            else
            {
                continue;
            }
        }
    }

    /// <summary>
    /// Fades the reason label linearly, with alpha = (end - now) / fShowReasonDuration. Shown at
    /// 10.0 with a duration of 2, alpha is 0.25 at 11.5 and the label hides after 12.0.
    /// </summary>
    protected virtual void Update_ReasonText()
    {
        // 오류 메세지
        if (!Label_Reason.gameObject.activeSelf)
        {
            return;
        }
        
        if (fEndTime_ReasonText < Time.time)
        {
            Label_Reason.gameObject.SetActive(false);
        }
        else
        {
            float Alpha = (fEndTime_ReasonText - Time.time ) / fShowReasonDuration;
            Color color = Label_Reason.color;
            color.a = Alpha;
            Label_Reason.color = color;
        }
    }
    
    /// <summary>
    /// Builds the localization key from the prefix and the enum name, then restarts the 2-second
    /// display. A new reason therefore replaces the text and resets the fade.
    /// </summary>
    protected void ShowReasonText( Skill.Reason reason )
    {
        Text_Builder.Length = 0;                    
        Text_Builder.Append( StrPreMakeUp.CannotReason );
        Text_Builder.Append( reason.ToString() );
        Label_Reason.text = Localization.Get( Text_Builder.ToString() );
        fEndTime_ReasonText = Time.time + fShowReasonDuration;
        if ( Label_Reason.gameObject.activeSelf == false )
        {
            Label_Reason.gameObject.SetActive( true );
        }

        Text_Builder.Length = 0;
    }
    
    public virtual void OnClick_ActiveSkill1()
    {
        if (Owner == null)
        {
            return;
        }
        
        Skill.Reason reason = Skill.Reason.Cooltime;
        // UseActiveSkill fills reason when it returns false, and the reason text is shown only
        // then.
        if ( Owner.UseActiveSkill(0, out reason) == false )
        {
            ShowReasonText( reason );
        }
    }
    
    public virtual void OnClick_ActiveSkill2()
    {
        if (Owner == null)
        {
            return;
        }
        
        Skill.Reason reason = Skill.Reason.Cooltime;
        if ( Owner.UseActiveSkill(1, out reason) == false )
        {
            ShowReasonText( reason );
        }
    }

    /// <summary>
    /// The ResSkill the tooltip currently shows. UpdateSkillTooltip compares against it, so no
    /// refill happens while the same skill is still shown.
    /// </summary>
    protected ResSkill Tooltip_CurrentSkill = null;
    
    /// <summary>
    /// Runs each tick from Update_SkillUI. A pending press fills the tooltip once and clears
    /// PressTime_SkillButton; otherwise Tooltip_CurrentSkill is cleared, so the next press of the
    /// same skill fills again. Visibility follows EndTime_SkillTooltip: a press sets it 10000
    /// seconds ahead, a release 4 seconds ahead, and alpha Min(1, end - now) fades the panel over
    /// the last second.
    /// </summary>
    protected void UpdateSkillTooltip()
    {
        if ( PressTime_SkillButton > 0 && Time.time - PressTime_SkillButton > 0 && Tooltip_CurrentSkill != Press_Skill.Res_Skill )
        {
            ResSkill rs = Press_Skill.Res_Skill;
            Tooltip_CurrentSkill = rs;
            
            Text_Builder.Length = 0;
            Text_Builder.Append( StrPreMakeUp.colorYellow );
            Text_Builder.Append(rs.Name);
            Label_SkillTooltip_Name.text = Text_Builder.ToString();
            Text_Builder.Length = 0;
            Text_Builder.AppendFormat( Localized_CoolTime, (int)rs.CoolTime );
            Label_SkillTooltip_CoolTime.text = Text_Builder.ToString();
            Text_Builder.Length = 0;
            Text_Builder.Append( StrPreMakeUp.colorGray );
            Text_Builder.Append(rs.Desc);
            Label_SkillTooltip_Desc.text = Text_Builder.ToString();
            
            Panel_SkillTooltip.gameObject.SetActive(true);
            PressTime_SkillButton = -1;
            Text_Builder.Length = 0;
        }
        else
        {
            Tooltip_CurrentSkill = null;    
        }
        
        if (Time.time > EndTime_SkillTooltip)
        {
            if (Panel_SkillTooltip.gameObject.activeSelf)
            {
                Panel_SkillTooltip.gameObject.SetActive(false);
            }
        }
        else
        {
            // Example: released at 50.0 gives an end of 54.0, so alpha is 1 at 52.0 and 0.5 at
            // 53.5.
            float fAlpha = Mathf.Min(1.0f, EndTime_SkillTooltip - Time.time);
            Panel_SkillTooltip.alpha = fAlpha;
        }
    }
    
    /// <summary>
    /// Setting the end time to now hides the tooltip on the next tick.
    /// </summary>
    void ShowSkillTooltip(int iIndex)
    {
        EndTime_SkillTooltip = Time.time;
    }
    
    public void OnRelease_ActiveSkill1()
    {
        PressTime_SkillButton = -1;
        
        EndTime_SkillTooltip = Time.time + 4.0f;
    }

    public void OnRelease_ActiveSkill2()
    {
        PressTime_SkillButton = -1;

        EndTime_SkillTooltip = Time.time + 4.0f;
    }

    public void OnPress_ActiveSkill1()
    {
        if (Owner == null)
        {
            return;
        }
        
        PressTime_SkillButton = Time.time;
        // 10000 seconds keeps the tooltip open for the whole press until OnRelease replaces the
        // end time.
        EndTime_SkillTooltip = Time.time + 10000;
        Press_Skill = Owner.ActiveSkills[0];
    }

    public void OnPress_ActiveSkill2()
    {
        if (Owner == null)
        {
            return;
        }
        
        PressTime_SkillButton = Time.time;
        EndTime_SkillTooltip = Time.time + 10000;
        Press_Skill = Owner.ActiveSkills[1];
    }
    
    private void SetUI_AutoSkill(int iIndex)
    {
    }

    /// <summary>
    /// Redraws one skill slot immediately, called from OnChangeOwner, and Update_SkillUI repeats
    /// the cooldown part each tick. A slot past the owner's skill count is blanked. The shown
    /// cooldown is the longer of the skill's and the team's global cooldown, with fill = remaining
    /// / total: 3 of 10 seconds gives 0.3, and the label rounds up, so 2.2 shows 3.
    /// </summary>
    protected void SetUI_ActiveSkill(int iIndex)
    {
        if (iIndex >= Owner.ActiveSkills.Count)
        {
            UI_ActiveSkills[iIndex].enabled = false;
            UI_ActiveSkills[iIndex].spriteName = string.Empty;
            UI_ActiveSkills_CoolTime[iIndex].fillAmount = 0.0f;
            UILabel_ActiveSkills_CoolTime[iIndex].text = string.Empty;
            
            return;
        }

        UI_ActiveSkills[iIndex].enabled = true;
        
        float GlobalCoolDownTime = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        float GlobalCoolTime = GC.GetGlobalCoolTime(Owner.GetTeamIndex());

        float TotalCoolDownTime = 0;
        float TotalCoolTime = 0;
        Owner.GetActiveSkill_CoolTime(iIndex, ref TotalCoolDownTime, ref TotalCoolTime);
        
        if (TotalCoolDownTime < GlobalCoolDownTime)
        {
            TotalCoolDownTime = GlobalCoolDownTime;
            TotalCoolTime = GlobalCoolTime;
        }
        
        ResSkill rs = Owner.ActiveSkills[iIndex].Res_Skill;
        UI_ActiveSkills[iIndex].spriteName = rs.IconName;
        UI_Button_ActiveSkills[iIndex].normalSprite = rs.IconName;
        float fFill = 0.0f;
        if( TotalCoolDownTime > 0 )
        {
            fFill = TotalCoolDownTime / TotalCoolTime;
        }
        UI_ActiveSkills_CoolTime[iIndex].fillAmount = fFill;
        string str;
        if( fFill > 0.0f )
        {
            str = Mathf.CeilToInt( TotalCoolDownTime ).ToString();
        }
        else
        {
            str = string.Empty;
        }
        UILabel_ActiveSkills_CoolTime[iIndex].text = str;
    }
    
    /// <summary>
    /// Lays out the four party rows top-down: the owner's row is followed by an 89-unit gap, every
    /// other row by 72.17. With the owner in slot 1, the rows sit at y 0, -72.17, -161.17 and
    /// -233.34.
    /// </summary>
    public virtual void OnChangeOwner()
    {
        if (Panel_Skill == null)
        {
            return;
        }
        PartyElementPos = Vector3.zero;

        int iOwnerIdx = -1;
        Transform tm;
        
        for (int i = 0; i < 4; i++)
        {
            tm = PartyElements[i].Parent.transform;
            if (Owner == PartyElements[i].LinkUnit)
            {
                PartyElements[i].SetSelect(true);
                tm.localPosition = PartyElementPos;
                PartyElementPos.y -= 89.0f;
                iOwnerIdx = i;
            }
            else
            {
                PartyElements[i].SetSelect(false);
                tm.localPosition = PartyElementPos;
                PartyElementPos.y -= 72.17f;
            }
        }

        // Without an owner the skill panel hides and the first living unit is selected. SetOwner
        // calls back into this method, and if no unit is alive the owner stays null.
        if (Owner == null)
        { 
            Panel_Skill.SetActive(false);
            for (int i = 0; i < GC.MyUnits.Count; i++)
            {
                if (GC.MyUnits[i].bIsDied == false)
                {
                    SetOwner(GC.MyUnits[i]);
                    break;
                }
            }

            return;
        }

        Panel_Skill.SetActive(true);
        SetUI_ActiveSkill(0);
        SetUI_ActiveSkill(1);
        

        // The auto-skill effect follows the owner's popup slot outside the tutorial. In the
        // tutorial, AutoSkillOption_Single sets it from bIsAuto.
        if ( false == PopupUI_Tutorial.IsTutorial() && iOwnerIdx >= 0 )
        {
            if (Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.IsAutoSkillSlot(iOwnerIdx) == true)
            {
                ActiveSkillRot(true);
            }
            else
            {
                ActiveSkillRot(false);
            }
        }
        
        return;
    }

    protected virtual void Update_PartyUI()
    {
        for (int i = 0; i < 4; i++)
        {
            PartyElements[i].Update();
        }
    }
    
    /// <summary>
    /// On each tick every skill uses the longest of its own, the unit's and the team's global
    /// cooldown. A slot whose remaining time went from nonzero to exactly 0 since the last tick
    /// gets its ready effect turned on. The label shows whole seconds rounded up.
    /// </summary>
    protected virtual void Update_SkillUI()
    {
        UpdateSkillTooltip();
        if (Owner == null)
        {
            return;
        }
        
        float GlobalCoolDownTime = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        float GlobalCoolTime = GC.GetGlobalCoolTime(Owner.GetTeamIndex());
        
        float UnitCoolDownTime = Owner.GetUnitCoolDownEndTime() - Time.time;

        if (GlobalCoolDownTime < UnitCoolDownTime)
        {
            GlobalCoolDownTime = UnitCoolDownTime;
            GlobalCoolTime = Owner.GetUnitCoolTime();
        }

        float TotalCoolDownTime = 0;
        float TotalCoolTime = 0;

        for (var i = 0; i < Owner.ActiveSkills.Count; i++)
        {
            Owner.GetActiveSkill_CoolTime(i, ref TotalCoolDownTime, ref TotalCoolTime);

            if (TotalCoolDownTime < GlobalCoolDownTime)
            {
                TotalCoolDownTime = GlobalCoolDownTime;
                TotalCoolTime = GlobalCoolTime;
            }
            if(i < 3 && fOldRemainTime[i] != 0 && TotalCoolDownTime == 0)
            {
                SkillActiveEffect[i].SetActive(true);
            }
            fOldRemainTime[i] = TotalCoolDownTime;            
            
            if (TotalCoolDownTime > 0)
            {
                UI_ActiveSkills_CoolTime[i].fillAmount = TotalCoolDownTime / TotalCoolTime;
            }
            else
            {
                UI_ActiveSkills_CoolTime[i].fillAmount = 0;
            }

            string str;
            if (UI_ActiveSkills_CoolTime[i].fillAmount > 0)
            {
                str = Mathf.CeilToInt( TotalCoolDownTime ).ToString();
            }
            else
            {
                str = string.Empty;
            }
            
            UILabel_ActiveSkills_CoolTime[i].text = str;
        }
    }

    /// <summary>
    /// Enables the call button whenever IsUsableFriend(0) allows a call. After a call the label
    /// counts down ceil(FriendDuration - elapsed) with a white icon: called at 100 and now at 112.3
    /// gives ceil(17.7) = 18. Past the duration the label hides and the icon turns gray, and before
    /// any call a visible icon is white only while a call is possible.
    /// </summary>
    protected virtual void Update_FriendUI()
    {
        bool bUsable = IsUsableFriend(0);
        if (Button_CallFriend.enabled != bUsable)
        {
            Button_CallFriend.enabled = bUsable;
        }

        if (FriendCallTime.ContainsKey(0) == true)
        {
            if (FriendCallTime[0] + FriendDuration >= Time.time)
            {
                int iTime = Mathf.CeilToInt( FriendDuration - (Time.time - FriendCallTime[0]) );
                
                if (Button_CallFriend_Duration.gameObject.activeSelf == false)
                {
                    Button_CallFriend_Duration.gameObject.SetActive(true);
                }
                Button_CallFriend_Duration.text = iTime.ToString();
                Button_CallFriend_FriendIcon.color = Color.white;
            }
            else
            {
                if (Button_CallFriend_Duration.gameObject.activeSelf)
                {
                    Button_CallFriend_Duration.gameObject.SetActive(false);
                }
                Button_CallFriend_FriendIcon.color = Color.gray;
            }
        }
        else
        {
            if (Button_CallFriend_FriendIcon.gameObject.activeSelf == false)
            {
            }
            else
            {
                if (bUsable == true)
                {
                    Button_CallFriend_FriendIcon.color = Color.white;
                }
                else
                {
                    Button_CallFriend_FriendIcon.color = Color.gray;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the boss bar was not found; otherwise shows the bar and names it from the
    /// creature resource. UpdateUI fills the bar and label while BossUnit is set.
    /// </summary>
    public virtual void AddBoss(Unit Boss)
    {
        if( BossHP == null )
        {
            return;
        }

        BossHP.SetActive(true);
        
        LbBossName.text = Boss.Res_Creature.GetHeroName( 0.0f );
        BossUnit = Boss;
    }

    public virtual void RemoveBoss()
    {
        BossHP.SetActive(false);
        BossUnit = null;
    }

    /// <summary>
    /// Called by Tick. The boss label truncates HP and max HP to long, so 1234.7 of 5000 shows
    /// 1234/5000.
    /// </summary>
    private void UpdateUI()
    {
        Update_SkillUI();
        Update_PartyUI();
        Update_FriendUI();
        Update_ReasonText();
        
        if (BossUnit != null )
        {
            Text_Builder.Length = 0;
            SpBossHP.fillAmount = BossUnit.GetHPRate();
            Text_Builder.AppendFormat("{0}/{1}", (long)BossUnit.fHP, (long)BossUnit.GetMaxHP() );
            LbBossHP.text = Text_Builder.ToString();
            Text_Builder.Length = 0;
        }
    }
    
    /// <summary>
    /// Tests the point under the mouse against colliders on layers 12 and 15, using a
    /// zero-direction 2D ray from the UI camera. A hit means the click is on the UI, so UpdateInput
    /// skips world input.
    /// </summary>
    protected bool IsHitUI()
    {
        int layerMask = 1 << 12;
        layerMask |= 1 << 15;

        Vector2 worldPos = (Vector2)UICamera.ScreenToWorldPoint(Input.mousePosition);
        Ray2D ray = new Ray2D(worldPos, Vector2.zero);
        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, layerMask);

        if ( hit.collider != null )
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Escape is ignored in the tutorial and while UIButton.DisableAll is set. With no popup open,
    /// GC.PressBackKey gets the first chance, and the game pauses only when it returns false. With
    /// popups open, the last one receives the back key.
    /// </summary>
    protected virtual void Update()
    {    
        UpdateInput();

        if ( Input.anyKeyDown == true && Input.GetKeyDown( KeyCode.Escape ) == true && ! PopupUI_Tutorial.IsTutorial() )
        {
            if ( UIButton.DisableAll == true )
            {
                return;
            }
            
            if ( Singleton_PrefabUI_Count.IsExistPopupObject == false )
            {
                if ( GC.PressBackKey() == false )
                {
                    OnClickPause();
                }
            }
            else
            {
                Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();                
            }
        }

        return;
    }


    /// <summary>
    /// Runs each frame before the Escape check. A dead owner is dropped first, then DragUpdate runs
    /// and the 25-pixel drag threshold is checked. Mouse-down stores a target or a move point, and
    /// mouse-up turns a drag into an attack or a move. The stored orders are applied at the end,
    /// only during BattleBegin and when the owner can be controlled.
    /// </summary>
    protected virtual void UpdateInput()
    {
        if (GC.EffInterface == null)
            return;

        bool isFind = false;
        if (Owner != null && Owner.bIsDied == true)
        {
            bTouchDrag = false;
            bTouchDragDown = false;
            DragMeshPos = Vector3.zero;
            GC.EffInterface.StopAllEffect();
            
            SetOwner(null);
        }

        DragUpdate();

        if (bTouchDrag == false && bTouchDragDown)
        {
            if (Vector3.Distance(Input.mousePosition, DownScreenPos) > 25.0f)
            {
                bTouchDrag = true;
            }
        }

        // Clicks over the UI are skipped through IsHitUI.
        if (Input.GetButtonDown(StrPreMakeUp.Fire1) && IsHitUI() == false)
        {
            //screenPos
            DownScreenPos = Input.mousePosition;
            // Layer 10번만 충돌 계산시킴.
            // Layer 9번은 충돌 계산에서 제외.
            int layerMask = 1 << 10;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                // The Unit component sits on the parent of the hit collider's object.
                Unit ct = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
                if (ct.AICtrl.IsSelectUnit() == true)
                {
                    // An enemy becomes the saved target only when the cursor is not in heal mode,
                    // the enemy is alive, and it is detected or not hidden.
                    if ( Owner != null && Owner.GetTeamIndex() != ct.GetTeamIndex() )
                    {
                        if ( CursorState != ECursorState.Heal && false == ct.bIsDied )
                        {
                            if ( ct.bIsDetected || false == ct.bIsHidden )
                            {
                                SetMouseCursor(ECursorState.Default);
                                SavedAttackTarget = ct;
                            }
                        }
                    }
                    else if ( CursorState != ECursorState.Attack && ct.GetTeamIndex() < 1 )
                    {
                        // GetType() matches only the exact Unit or Unit_Healer types, not other
                        // subclasses. In heal mode the ally becomes the saved target; otherwise it
                        // becomes the owner and a drag may start from it.
                        if ( ct.GetType() == typeof(Unit) || ct.GetType() == typeof(Unit_Healer) )
                        {
                            if( CursorState == ECursorState.Heal )
                            {
                                SavedAttackTarget = ct;
                            }
                            else
                            {
                                SetOwner(ct);
                            }
                            SetMouseCursor(ECursorState.Default);
                            bTouchDragDown = true;
                        }
                    }

                    isFind = true;
                }
            }

            // With no unit hit, a ground hit on layer 9 becomes the move point and shows the touch
            // effect.
            if (Owner != null && isFind == false)
            {
                layerMask = 1 << 9;
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                {
                    SetMouseCursor(ECursorState.Default);
                    SavedMovePos = hit.point;
                    bSavedMove = true;

                    GC.EffInterface.NormalTouch(hit.point, Owner.gameObject);
                }
            }
        }
        else if (Input.GetButtonUp(StrPreMakeUp.Fire1))
        {
            // On mouse-up, a drag onto a unit becomes an attack order; otherwise a drag that ended
            // on ground becomes a move. The drag state is reset in both cases.
            if (Owner != null && DragTarget != null)
            {
                SavedAttackTarget = DragTarget;
                DragTarget = null;
            }
            else if (DragMeshPos.x != 0.0f && DragMeshPos.z != 0.0f)
            {
                SavedMovePos = DragMeshPos;
                bSavedMove = true;

                GC.EffInterface.NormalTouch(DragMeshPos, Owner.gameObject);
            }

            bTouchDrag = false;
            bTouchDragDown = false;
            DragMeshPos = Vector3.zero;
            DownScreenPos = Vector3.zero;
        }


        // Outside BattleBegin, all drag state, effects and pending orders are cleared, so input
        // given before the battle starts is dropped.
        if (GC.battleState != GameController.BattleState.BattleBegin)
        {
            bTouchDrag = false;
            bTouchDragDown = false;
            DragMeshPos = Vector3.zero;
            GC.EffInterface.StopDrag();
            GC.EffInterface.StopEnemySelect();

            SavedAttackTarget = null;
            bSavedMove = false;

            return;
        }

        //bSavedMove 가 정상 이동 커맨드인데
        if (Owner != null && Owner.AICtrl.IsCanControl() == true)
        {
            // If both orders are pending, the move runs last and unlocks the target, so the move
            // wins. During UsingMoveSkill the AI state is left alone and the owner is only sent
            // toward the target's feet or the point.
            if (SavedAttackTarget != null)
            {
                if (Owner.AICtrl.state != AIController.State.UsingMoveSkill)
                {
                    Owner.LockTarget(SavedAttackTarget.gameObject);
                    Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, true);
                }
                else
                {
                    Owner.UnLockTarget();
                    Owner.SetTarget(null);
                    Owner.MoveTo(SavedAttackTarget.GetFeetPosition());
                }

                if (SavedAttackTarget.GetTeamIndex() != Owner.GetTeamIndex())
                {
                    GC.EffInterface.EnemyNormalSelect(SavedAttackTarget);
                }
                else
                {
                    // 우클릭 타겟 유닛이 아군일때
                    GC.EffInterface.AllyNormalSelect(SavedAttackTarget);
                }

                SavedAttackTarget = null;
            }

            if (bSavedMove == true)
            {
                bSavedMove = false;

                Owner.UnLockTarget();
                Owner.SetTarget(null);

                if (Owner.AICtrl.state != AIController.State.UsingMoveSkill)
                {
                    Owner.SetDestination(SavedMovePos);
                    Owner.AICtrl.ChangeState(AIController.State.MoveTo, true);
                }
                else
                {
                    Owner.MoveTo(SavedMovePos);
                }
            }
        }
    }

    //1. 마우스 클릭으로 매터리얼이 있을만한 곳에 드래그가 되고 있는지 체크
    //2. 매터리얼을 찾아서 타겟으로 이동
    protected virtual void DragUpdate()
    {
        // 마우스 드래그
        // 마우스 클릭 
        // 마우스 클릭해제
        if (bTouchDrag != true || CursorState != ECursorState.Default)
        {
            // Works only while dragging in Default cursor mode; otherwise the drag effect is
            // stopped every frame.
            GC.EffInterface.StopDrag();
            return;
        }

        bool isFind = false;

        // 유닛이 충돌했는가.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        int layerMask = 1 << 10;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            // Hitting a unit zeroes DragMeshPos x and z, so mouse-up issues no ground move.
            DragMeshPos.x = 0.0f;
            DragMeshPos.z = 0.0f;

            DragTarget = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();

            // A healer owner can drag onto a same-team unit whose bCreature is set. Any owner can
            // drag onto an enemy that is detected or not hidden, and other units clear DragTarget.
            if (DragTarget.AICtrl.IsSelectUnit() && DragTarget.bIsDied == false)
            {
                // 회복시킬 유닛이 본진이고 healer이며 적이 아닐경우.     
                if (Owner.GetTeamIndex() == DragTarget.GetTeamIndex() && Owner.GetType() == typeof(Unit_Healer) && DragTarget.bCreature)
                {
                    GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                    isFind = true;
                }
                // 적에게 현재 타겟이 바라보고 있으나 IsDetected 에 의해 숨어있지 않다면
                else if (Owner.GetTeamIndex() != DragTarget.GetTeamIndex() && (DragTarget.bIsDetected == true || DragTarget.bIsHidden == false))
                {
                    GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                    isFind = true;
                }
                else
                {
                    DragTarget = null;
                }
            }
            else
            {
                DragTarget = null;
            }
        }

        // 맵 충돌에대한 위치좌표 받기.
        if (isFind == false)
        {
            layerMask = 1 << 9;
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                DragMeshPos = hit.point;

                // A kept DragTarget stays selected while it is alive and the ground point is
                // within 15 units of it, so small misses keep the target. Farther away, the drag
                // falls back to the ground point.
                if (DragTarget != null && DragTarget.bIsDied == false && Vector3.Distance(DragTarget.transform.position, DragMeshPos) <= 15.0f)
                {
                    GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                }
                else
                {
                    DragTarget = null;
                    GC.EffInterface.DragingTarget(DragMeshPos, Owner, DragTarget);
                }
            }
            else
            {
                // With no ground hit, the last DragMeshPos and target are drawn again.
                GC.EffInterface.DragingTarget(DragMeshPos, Owner, DragTarget);
            }
        }
    }

    /// <summary>
    /// Disabling the component stops Update and so all input, but not the StartTick coroutine,
    /// which keeps the UI updating.
    /// </summary>
    public void SetEnable( bool b )
    {
        this.enabled = b;
    }

    /// <summary>
    /// StopAllEffect runs only on a real change. ChangeUnitNormalSelect receives the old and new
    /// owner, so it must run before Owner is reassigned. OnChangeOwner then redraws the party and
    /// skill UI.
    /// </summary>
    public virtual void SetOwner(Unit ct)
    {
        if (Owner != ct)
        {
            GC.EffInterface.StopAllEffect();
        }

        TabPartyIndex = ct != null ? ct.PlayerStartSlot : -1;

        GC.EffInterface.ChangeUnitNormalSelect(Owner, ct);
        Owner = ct;
        OnChangeOwner();
    }
    
    /// <summary>
    /// Unity calls this when the application is paused or resumed. Pausing opens the options window
    /// with time stopped, except in the tutorial, and resuming does nothing here.
    /// </summary>
    public virtual void OnApplicationPause(bool bPause)
    {
        if( PopupUI_Tutorial.IsTutorial() ==  true )
        {
            return;
        }

        if(bPause)
        {
            OnClickPause();
        }
    }

    /// <summary>
    /// Shows the popup's auto-skill count on the button, or the off sprite with the label hidden
    /// when the count is 0.
    /// </summary>
    private void UpdateActiveAutoSkillCnt()
    {
        // 스킬 자동옵션 스킬 갯수.
        
        if (Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.ActiveAutoSkillCnt > 0)
        {
            Button_AutoOnOff.spriteName = StrPreMakeUp.AutoSkill_On;
            LbAutoOnOffCnt.gameObject.SetActive(true);
            LbAutoOnOffCnt.text = string.Format("{0}",Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.ActiveAutoSkillCnt);
        }
        else
        {
            Button_AutoOnOff.spriteName = StrPreMakeUp.AutoSkill_Off;
            LbAutoOnOffCnt.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Tutorial toggle: flips bIsAuto, passes it to GC.SetAutoPlay, updates the sprite and effects,
    /// and saves 1 or 0 under the AutoSkill key.
    /// </summary>
    protected void AutoSkillOption_Single()
    {
        bIsAuto = !bIsAuto;
        if (bIsAuto)
        {
            Button_AutoOnOff.spriteName = StrPreMakeUp.AutoSkill_On;
        }
        else
        {
            Button_AutoOnOff.spriteName = StrPreMakeUp.AutoSkill_Off;
        }
        GC.SetAutoPlay(bIsAuto);        
        ActiveSkillRot(bIsAuto);

        int ActiveFlag = 0;
        if( bIsAuto == true )
        {
            ActiveFlag = 1;
        }
        PlayerPrefs.SetInt(StrPreMakeUp.AutoSkill, ActiveFlag);
    }

    /// <summary>
    /// Pauses with the same steps as OnClickPause, then opens the auto-skill popup with
    /// CloseAutoSkillOptionWindow as its callback.
    /// </summary>
    protected void AutoSkillOption_Team()
    {
        bIsPause = true; 
        Button_Pause.spriteName = StrPreMakeUp.Icon_Play;
        Time.timeScale = 0.0f;

        Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.OpenWindow( gameObject, CloseAutoSkillOptionWindow );
    }
    
    void UpdateCursor()
    {
        switch(CursorState)
        {
        case ECursorState.Default: Cursor.SetCursor(CursorDefault, Vector2.zero, CursorMode.Auto); break;
        case ECursorState.Attack: Cursor.SetCursor(CursorAttack, Vector2.zero, CursorMode.Auto); break;
        case ECursorState.Heal: Cursor.SetCursor(CursorHeal, Vector2.zero, CursorMode.Auto); break;
        }
    }  
    
    /// <summary>
    /// Skips the cursor swap when the state is unchanged.
    /// </summary>
    protected void SetMouseCursor(ECursorState state)
    {
        if (CursorState == state) return;
        CursorState = state;
        
        UpdateCursor();
    }

    /// <summary>
    /// Empty virtual handlers that do nothing unless a derived controller overrides them.
    /// </summary>
    public virtual void Callback_BossCryUI(float InCryStep)
    {
    }

    public virtual void OnPress_BossActiveSkill1()
    {
    }

    public virtual void OnPress_BossActiveSkill2()
    {
    }

    public virtual void OnPress_BossActiveSkill3()
    {
    }
        
    public virtual void OnPress_BossActiveSkill4()
    {
    }

    public virtual void OnPress_BossActiveSkill5()
    {
    }

    public virtual void ShowSkillSet( bool bVisible )
    {
        // The null check covers calls made before InitSkillUI has run.
        if( Panel_Skill != null )
            Panel_Skill.SetActive(bVisible);
    }
}
