/*
 * Drives player input and UI for a battle mode where only the first party unit is controlled.
 * Mouse clicks and drags go through stacked raycasts and are turned into a saved attack target or
 * a saved move point. Those saved commands are applied to Owner only on a frame when its AI
 * reports it can be controlled. It also builds four skill buttons, a four-slot party panel and an
 * auto-battle toggle that reuses the call-friend button. Every frame it refreshes skill cooldown
 * fills and labels, and it stores the auto-battle and auto-skill toggles in PlayerPrefs.
 */
using System;
using UnityEngine;

/// <summary>
/// 배틀 구조는 다음과 같다.
/// - 매 프레임마다 Input을 Update한다.
/// - 마우스로 메쉬나 유닛이 선택되면 EffectInterface를 호출하여 빛기둥을 띄운다.
/// - SavedMovePos에 이동할 지점을 갱신하고 SavedAttackTarget에 타겟을 갱신한다.
/// - Owner가 정해져 있다면 SavedMovePos와 SavedAttackTarget을 전달한다.
/// </summary>
public class PlayerController_Antique : PlayerController
{
    private UISprite SpHiddenSkill;
    private UISprite SpHiddenSkill_CoolTime;
    private UILabel LbHiddenSkill_CoolTime;
    private UIButton BtHiddenSkill;

    /// <summary>
    /// Auto-skill effect panels of the third and fourth button sets. ActiveSkillRot switches them
    /// on and off together with the 01/02 panels.
    /// </summary>
    private GameObject PN_SkillAutoActive03;
    private GameObject PN_SkillAutoActive04;

    // 2배속 버튼 보정
    private readonly Vector3 vBattleSpeedPos = new Vector3( 37, 34, 0f );

    // 전투중 우측 하단 버튼 자동 누르기.
    private CameraMover cm;
    /// <summary>
    /// Background sprite of the reused call-friend button; its sprite name shows whether
    /// auto-battle is on or off.
    /// </summary>
    private UISprite SpAutoBattle;
    /// <summary>
    /// Local position that InitFriendUI moves the call-friend button to.
    /// </summary>
    private readonly Vector3 vAutoBattlePos = new Vector3( -32, 135, 0f );
    /// <summary>
    /// In-memory auto-battle flag. InitFriendUI loads it from PlayerPrefs and OnClick_CallFriend
    /// flips it and writes it back.
    /// </summary>
    private bool bIsAutoBattle;

    /// <summary>
    /// Runs the base initialisation first, then overwrites the speed-up button's local position
    /// with vBattleSpeedPos.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        BtGameSpeedUP.transform.localPosition = vBattleSpeedPos;
    }
    /// <summary>
    /// Instantiates the ActiveSkillSet prefab four times under SkillSet. Array slots and keys do
    /// not follow screen order: from left, x = -317 is slot 3 (Skill00), -227 is slot 2 (Skill01),
    /// -137 is slot 0 (Skill02) and -47 is slot 1 (Skill03).
    /// </summary>
    protected override void InitSkillUI()
    {
        Panel_Skill = UICamera.transform.FindChild( "Anchor_BottomRight/Panel_BottomRight/SkillSet" ).gameObject;


        GameObject Skill0 = UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/UI/ActiveSkillSet" ), Vector3.zero, Quaternion.identity ) as GameObject;
        Skill0.transform.parent = Panel_Skill.transform;
        Skill0.transform.localPosition = new Vector3( -137, 46, 0 );
        // Scale is set after reparenting because assigning transform.parent keeps world scale,
        // which would otherwise leave a panel-dependent local scale.
        Skill0.transform.localScale = Vector3.one;

        UIKeyboardIcon KeyBoard_Skill0 = Skill0.transform.FindChild( "Panel/SpKey" ).GetComponent<UIKeyboardIcon>();
        KeyBoard_Skill0.GameKeyCode = KeyManager.EGameKeyCode.Skill02;

        PN_SkillAutoActive01 = Skill0.transform.FindChild( "PanelAutoSkillEffect" ).gameObject;
        UI_ActiveSkills[ 0 ] = Skill0.transform.FindChild( "ActiveSkill" ).gameObject.GetComponent<UISprite>();
        UI_Button_ActiveSkills[ 0 ] = Skill0.transform.FindChild( "ActiveSkill" ).gameObject.GetComponent<UIButton>();
        UI_ActiveSkills_CoolTime[ 0 ] = Skill0.transform.FindChild( "ActiveSkill_CoolTime" ).gameObject.GetComponent<UISprite>();
        UILabel_ActiveSkills_CoolTime[ 0 ] = Skill0.transform.FindChild( "ActiveSkill_CoolTime_Label" ).gameObject.GetComponent<UILabel>();
        SkillActiveEffect[ 0 ] = Skill0.transform.FindChild( "ActiveSkillEffect" ).gameObject;
        // Only slots 0 and 1 have their ready effect hidden here; slots 2 and 3 keep whatever
        // state the prefab gives them.
        SkillActiveEffect[ 0 ].SetActive( false );

        // Every UIButtonMessage on the button is pointed at GC's object and named by its trigger;
        // triggers other than press, release and click keep the prefab's function name.
        UIButtonMessage[] ButtonMessages = UI_Button_ActiveSkills[ 0 ].GetComponents<UIButtonMessage>();
        foreach ( UIButtonMessage BM in ButtonMessages )
        {
            BM.target = GC.gameObject;
            switch ( BM.trigger )
            {
                case UIButtonMessage.Trigger.OnPress:
                    BM.functionName = "OnPress_ActiveSkill1";
                    break;
                case UIButtonMessage.Trigger.OnRelease:
                    BM.functionName = "OnRelease_ActiveSkill1";
                    break;
                case UIButtonMessage.Trigger.OnClick:
                    BM.functionName = "OnClick_ActiveSkill1";
                    break;
            }
        }



        GameObject Skill1 = Instantiate( Resources.Load( "Prefabs/UI/ActiveSkillSet" ), Vector3.zero, Quaternion.identity ) as GameObject;
        Skill1.transform.parent = Panel_Skill.transform;
        Skill1.transform.localPosition = new Vector3( -47, 46, 0 );
        Skill1.transform.localScale = Vector3.one;

        // The same local is reused for each set's key icon.
        KeyBoard_Skill0 = Skill1.transform.FindChild( "Panel/SpKey" ).GetComponent<UIKeyboardIcon>();
        KeyBoard_Skill0.GameKeyCode = KeyManager.EGameKeyCode.Skill03;

        PN_SkillAutoActive02 = Skill1.transform.FindChild( "PanelAutoSkillEffect" ).gameObject;
        UI_ActiveSkills[ 1 ] = Skill1.transform.FindChild( "ActiveSkill" ).gameObject.GetComponent<UISprite>();
        UI_Button_ActiveSkills[ 1 ] = Skill1.transform.FindChild( "ActiveSkill" ).gameObject.GetComponent<UIButton>();
        UI_ActiveSkills_CoolTime[ 1 ] = Skill1.transform.FindChild( "ActiveSkill_CoolTime" ).gameObject.GetComponent<UISprite>();
        UILabel_ActiveSkills_CoolTime[ 1 ] = Skill1.transform.FindChild( "ActiveSkill_CoolTime_Label" ).gameObject.GetComponent<UILabel>();
        SkillActiveEffect[ 1 ] = Skill1.transform.FindChild( "ActiveSkillEffect" ).gameObject;
        SkillActiveEffect[ 1 ].SetActive( false );

        ButtonMessages = UI_Button_ActiveSkills[ 1 ].GetComponents<UIButtonMessage>();
        foreach ( UIButtonMessage BM in ButtonMessages )
        {
            BM.target = GC.gameObject;
            switch ( BM.trigger )
            {
                case UIButtonMessage.Trigger.OnPress:
                    BM.functionName = "OnPress_ActiveSkill2";
                    break;
                case UIButtonMessage.Trigger.OnRelease:
                    BM.functionName = "OnRelease_ActiveSkill2";
                    break;
                case UIButtonMessage.Trigger.OnClick:
                    BM.functionName = "OnClick_ActiveSkill2";
                    break;
            }
        }




        // Slot 2 sends the HiddenSkill handler names, which this class also defines as the
        // handlers for skill index 2.
        GameObject Skill2 = Instantiate( Resources.Load( "Prefabs/UI/ActiveSkillSet" ), Vector3.zero, Quaternion.identity ) as GameObject;
        Skill2.transform.parent = Panel_Skill.transform;
        Skill2.transform.localPosition = new Vector3( -227, 46, 0 );
        Skill2.transform.localScale = Vector3.one;

        KeyBoard_Skill0 = Skill2.transform.FindChild( "Panel/SpKey" ).GetComponent<UIKeyboardIcon>();
        KeyBoard_Skill0.GameKeyCode = KeyManager.EGameKeyCode.Skill01;

        PN_SkillAutoActive03 = Skill2.transform.FindChild( "PanelAutoSkillEffect" ).gameObject;
        UI_ActiveSkills[ 2 ] = Skill2.transform.FindChild( "ActiveSkill" ).gameObject.GetComponent<UISprite>();
        UI_Button_ActiveSkills[ 2 ] = Skill2.transform.FindChild( "ActiveSkill" ).gameObject.GetComponent<UIButton>();
        UI_ActiveSkills_CoolTime[ 2 ] = Skill2.transform.FindChild( "ActiveSkill_CoolTime" ).gameObject.GetComponent<UISprite>();
        UILabel_ActiveSkills_CoolTime[ 2 ] = Skill2.transform.FindChild( "ActiveSkill_CoolTime_Label" ).gameObject.GetComponent<UILabel>();
        SkillActiveEffect[ 2 ] = Skill2.transform.FindChild( "ActiveSkillEffect" ).gameObject;

        ButtonMessages = UI_Button_ActiveSkills[ 2 ].GetComponents<UIButtonMessage>();
        foreach ( UIButtonMessage BM in ButtonMessages )
        {
            BM.target = GC.gameObject;
            switch ( BM.trigger )
            {
                case UIButtonMessage.Trigger.OnPress:
                    BM.functionName = "OnPress_HiddenSkill";
                    break;
                case UIButtonMessage.Trigger.OnRelease:
                    BM.functionName = "OnRelease_HiddenSkill";
                    break;
                case UIButtonMessage.Trigger.OnClick:
                    BM.functionName = "OnClick_HiddenSkill";
                    break;
            }
        }


        // Slot 3 sends the HiddenSkill2 names, matching the handlers for skill index 3.
        GameObject Skill3 = Instantiate( Resources.Load( "Prefabs/UI/ActiveSkillSet" ), Vector3.zero, Quaternion.identity ) as GameObject;
        Skill3.transform.parent = Panel_Skill.transform;
        Skill3.transform.localPosition = new Vector3( -317, 46, 0 );
        Skill3.transform.localScale = Vector3.one;

        KeyBoard_Skill0 = Skill3.transform.FindChild( "Panel/SpKey" ).GetComponent<UIKeyboardIcon>();
        KeyBoard_Skill0.GameKeyCode = KeyManager.EGameKeyCode.Skill00;

        PN_SkillAutoActive04 = Skill3.transform.FindChild( "PanelAutoSkillEffect" ).gameObject;
        UI_ActiveSkills[ 3 ] = Skill3.transform.FindChild( "ActiveSkill" ).gameObject.GetComponent<UISprite>();
        UI_Button_ActiveSkills[ 3 ] = Skill3.transform.FindChild( "ActiveSkill" ).gameObject.GetComponent<UIButton>();
        UI_ActiveSkills_CoolTime[ 3 ] = Skill3.transform.FindChild( "ActiveSkill_CoolTime" ).gameObject.GetComponent<UISprite>();
        UILabel_ActiveSkills_CoolTime[ 3 ] = Skill3.transform.FindChild( "ActiveSkill_CoolTime_Label" ).gameObject.GetComponent<UILabel>();
        SkillActiveEffect[ 3 ] = Skill3.transform.FindChild( "ActiveSkillEffect" ).gameObject;

        ButtonMessages = UI_Button_ActiveSkills[ 3 ].GetComponents<UIButtonMessage>();
        foreach ( UIButtonMessage BM in ButtonMessages )
        {
            BM.target = GC.gameObject;
            switch ( BM.trigger )
            {
                case UIButtonMessage.Trigger.OnPress:
                    BM.functionName = "OnPress_HiddenSkill2";
                    break;
                case UIButtonMessage.Trigger.OnRelease:
                    BM.functionName = "OnRelease_HiddenSkill2";
                    break;
                case UIButtonMessage.Trigger.OnClick:
                    BM.functionName = "OnClick_HiddenSkill2";
                    break;
            }
        }

        // The tooltip is found by scene name, so the scene must contain an active object called
        // Panel_SkillTooltip when this runs.
        Panel_SkillTooltip = GameObject.Find( "Panel_SkillTooltip" ).GetComponent<UIPanel>();
        Label_SkillTooltip_Desc = Panel_SkillTooltip.transform.FindChild( "Label_SkillDesc" ).GetComponent<UILabel>();
        Label_SkillTooltip_Name = Panel_SkillTooltip.transform.FindChild( "Label_SkillName" ).GetComponent<UILabel>();
        Label_SkillTooltip_CoolTime = Panel_SkillTooltip.transform.FindChild( "Label_SkillCoolTime" ).GetComponent<UILabel>();
        Localized_CoolTime = Localization.Get( "DisplaySkillCoolTime" );

        EndTime_SkillTooltip = 0;
        // -1 marks that no skill button is held; both release handlers restore this value.
        PressTime_SkillButton = -1;

        Tooltip_CurrentSkill = null;

        // 기존것 보다 심하게 커져서 아예 옆으로 이동시킵니다
        Vector3 pos = Panel_SkillTooltip.transform.localPosition;
        // Moves the tooltip 180 units left of its scene position.
        pos.x -= 180;
        Panel_SkillTooltip.transform.localPosition = pos;

        Panel_SkillTooltip.gameObject.SetActive( false );
    }

    /// <summary>
    /// Fills Party1 with MyUnits[0], then gives every other team-0 unit the next slot until
    /// PartyElements is full, and hides the rest up to four. Example: the main unit plus two allies
    /// fill Party1 to Party3, iIndex ends at 3 and Party4 is hidden.
    /// </summary>
    protected override void InitPartyUI()
    {
        // Indexed by slot; EventDelegate calls these methods on this controller by name.
        string[] ButtonMethodNames = new string[] { "OnClick_SelectUnit1", "OnClick_SelectUnit2", "OnClick_SelectUnit3", "OnClick_SelectUnit4" };

        // 파티UI

        Panel_Party = GameObject.Find( "Panel_Party" );

        SpawnPoint SP = null;
        SpawnPoint NSP = null;
        cm = Camera.main.gameObject.GetComponent<CameraMover>();

        if( GC.MyUnits.Count > 0 )
        {
            // The later loops append without clearing first, so they rely on the builder being
            // emptied right after each FindChild.
            Text_Builder.Length = 0;
            Text_Builder.AppendFormat( ("Party{0}"), 1 );

            GameObject UI_Party0 = Panel_Party.transform.FindChild( Text_Builder.ToString() ).gameObject;

            Text_Builder.Length = 0;

            UIButton UI_Party_Button = UI_Party0.transform.FindChild( "Button" ).GetComponent<UIButton>();
            UI_Party_Button.onClick.Add( new EventDelegate( this, ButtonMethodNames[ 0 ] ) );

            PartyElements[ 0 ] = new UIPartyElement_Antique( GC, UI_Party0, UI_Party_Button, false );
            PartyElements[ 0 ].Init();
            PartyElements[ 0 ].SetHide( false );
            PartyElements[ 0 ].SetUnit( GC.MyUnits[ 0 ] );
            PartyElements[ 0 ].InitUnitInfo();

            SP = GC.FindSpawnPoint( GC.MyUnits[ 0 ].SpawnPointIndex );
            // Looks up the spawn point of the first unit, then the point its NextMoveIndex names,
            // and aims the camera from the unit toward that point.
            NSP = GC.FindSpawnPoint( SP.NextMoveIndex );

            cm.SetCameraTarget( GC.MyUnits[ 0 ].transform, NSP.transform.position );
        }

        int iIndex = 1;
        for( int i = 0; i < GC.ListUnits.Count; ++i )
        {
            if( iIndex >= PartyElements.Length )
                break;

            Unit elem = GC.ListUnits[ i ];
            if( elem.GetTeamIndex() == 0 )
            {
                // Skips the main unit because it already holds Party1.
                if( elem != GC.MyUnits[ 0 ] )
                {
                    Text_Builder.AppendFormat( ("Party{0}"), iIndex + 1 );

                    GameObject UI_Party0 = Panel_Party.transform.FindChild( Text_Builder.ToString() ).gameObject;

                    Text_Builder.Length = 0;

                    UIButton UI_Party_Button = UI_Party0.transform.FindChild( "Button" ).GetComponent<UIButton>();
                    UI_Party_Button.onClick.Add( new EventDelegate( this, ButtonMethodNames[ iIndex ] ) );

                    // Allies pass true as the last constructor argument; the main slot and empty
                    // slots pass false.
                    PartyElements[ iIndex ] = new UIPartyElement_Antique( GC, UI_Party0, UI_Party_Button, true );
                    PartyElements[ iIndex ].Init();
                    PartyElements[ iIndex ].SetHide( false );
                    PartyElements[ iIndex ].SetUnit( elem );
                    PartyElements[ iIndex ].InitUnitInfo();
                    ++iIndex;
                }
            }
        }

        // Empty slots still get an element and a click handler, but are hidden.
        for( int i = iIndex; i < 4; ++i )
        {
            Text_Builder.AppendFormat( ("Party{0}"), i + 1 );

            GameObject UI_Party0 = Panel_Party.transform.FindChild( Text_Builder.ToString() ).gameObject;

            Text_Builder.Length = 0;

            UIButton UI_Party_Button = UI_Party0.transform.FindChild( "Button" ).GetComponent<UIButton>();
            UI_Party_Button.onClick.Add( new EventDelegate( this, ButtonMethodNames[ i ] ) );

            PartyElements[ i ] = new UIPartyElement_Antique( GC, UI_Party0, UI_Party_Button, false );
            PartyElements[ i ].Init();
            PartyElements[ i ].SetHide( true );
        }

        Panel_Party.collider2D.enabled = false;
    }




    /// <summary>
    /// Reuses the call-friend button as the auto-battle toggle. It moves the button, resizes its
    /// background to 59x59, shows the saved on/off state and hides the friend icon and duration
    /// label.
    /// </summary>
    protected override void InitFriendUI()
    {
     
        // 우측 아래 맥락 버튼을 변경.
        Button_CallFriend = UICamera.transform.FindChild( "Anchor_BottomRight/Panel_BottomRight/Button_CallFriend" ).GetComponent<UIButtonMessage>();
        Button_CallFriend.transform.localPosition = vAutoBattlePos;

        // 오토가 꺼져 있으면 오토로 다시 돌리기.
        SpAutoBattle = Button_CallFriend.transform.FindChild( "Background" ).GetComponent<UISprite>();
        SpAutoBattle.width = 59;
        SpAutoBattle.height = 59;

 
        // Writes 0 when the key is missing, so a first run starts with auto-battle off.
        if( false == PlayerPrefs.HasKey( StrPreMakeUp.AutoBattle ) )
        {
            PlayerPrefs.SetInt( StrPreMakeUp.AutoBattle, 0 );
        }


        // Any positive stored value counts as on.
        if( PlayerPrefs.GetInt( StrPreMakeUp.AutoBattle ) > 0 )
        {
            bIsAutoBattle = true;
            SpAutoBattle.spriteName = StrPreMakeUp.AutoCombat_On;
        }
        else
        {
            bIsAutoBattle = false;
            SpAutoBattle.spriteName = StrPreMakeUp.AutoCombat_Off;
        }


        //AutoBattle




        Button_CallFriend_FriendIcon = Button_CallFriend.transform.FindChild( "FriendIcon" ).GetComponent<UISprite>();
        Button_CallFriend_FriendIcon.gameObject.SetActive( false );

        Button_CallFriend_Duration = Button_CallFriend.transform.FindChild( "Label" ).GetComponent<UILabel>();
        Button_CallFriend_Duration.gameObject.SetActive( false );
    }

    protected override void LoadAutoSkillOption()
    {
        // Any nonzero stored value turns auto-skill on.
        int nSaveData = PlayerPrefs.GetInt( StrPreMakeUp.AutoSkill );
        bIsAuto = nSaveData == 0 ? false : true;


        // The tutorial override changes only the in-memory flag and speed; the stored AutoSkill
        // value is left as it is.
        if( PopupUI_Tutorial.IsTutorial() )
        {
            bIsAuto = false;
            // 튜토리얼이면 항상 1배속으로 하자.
            GameSpeedUp = EGameSpeedUp.NormalSpeed1X;
            PopupUI_Tutorial.SetPlayerController( this );
        }

        if( true == bIsAuto )
        {
            Button_AutoOnOff.spriteName = StrPreMakeUp.AutoSkill_On;
        }
        else
        {
            Button_AutoOnOff.spriteName = StrPreMakeUp.AutoSkill_Off;
        }

        // Pushes the final flag to GC and to the four auto-effect panels, after any tutorial
        // override.
        GC.SetAutoPlay( bIsAuto );
        ActiveSkillRot( bIsAuto );
    }

    // 우측 하단 버튼 자동 누르기
    public override void OnClick_CallFriend()
    {
        // The new state is written to PlayerPrefs at once, so InitFriendUI restores it in the next
        // battle.
        bIsAutoBattle = !bIsAutoBattle;
        if( bIsAutoBattle )
        {
            PlayerPrefs.SetInt( StrPreMakeUp.AutoBattle, 1 );
            SpAutoBattle.spriteName = StrPreMakeUp.AutoCombat_On;
        }
        else
        {
            PlayerPrefs.SetInt( StrPreMakeUp.AutoBattle, 0 );
            SpAutoBattle.spriteName = StrPreMakeUp.AutoCombat_Off;

            // 전투가 중지되면 현재 위치에서 멈추도록 합니다
            if( null != Owner && Owner.AICtrl.IsCanControl() )
            {
                // When auto-battle turns off, a controllable owner stops where it is and its AI is
                // sent to FindTarget with false as the second argument.
                Owner.MoveStop();
                Owner.AICtrl.ChangeState( AIController.State.FindTarget, false );
            }
        }

        GC.SetAutoBattle( bIsAutoBattle );
    }

    public void OnRelease_HiddenSkill()
    {
        // After release the tooltip end is set 3 seconds ahead, replacing the far-future time set
        // on press.
        PressTime_SkillButton = -1;
        EndTime_SkillTooltip = Time.time + 3f;
    }

    /// <summary>
    /// Needs at least three active skills, because it reads index 2. It sets the press time,
    /// tooltip end time and Press_Skill that the release handler later resets.
    /// </summary>
    public void OnPress_HiddenSkill()
    {
        if( Owner == null )
        {
            return;
        }

        // 스킬이 없었으면 처리를 더 하지 않는다.
        if( Owner.ActiveSkills.Count < 3 )
        {
            return;
        }

        PressTime_SkillButton = Time.time;
        // 10000 seconds ahead acts as "until released", since OnRelease_HiddenSkill overwrites it.
        EndTime_SkillTooltip = Time.time + 10000f;

        Press_Skill = Owner.ActiveSkills[ 2 ];
    }

    public void OnClick_HiddenSkill()
    {
        if( Owner == null )
        {
            return;
        }

        Skill.Reason reason;
        // A failed use reports the returned Reason through ShowReasonText; a success shows nothing
        // here.
        if( false == Owner.UseActiveSkill( 2, out reason ) )
        {
            ShowReasonText( reason );
        }
    }

    public void OnRelease_HiddenSkill2()
    {
        PressTime_SkillButton = -1;
        EndTime_SkillTooltip = Time.time + 3f;

    }

    public void OnPress_HiddenSkill2()
    {
        if( Owner == null )
        {
            return;
        }

        // Index 3 is read, so four active skills are required.
        if( Owner.ActiveSkills.Count < 4 )
        {
            return;
        }

        PressTime_SkillButton = Time.time;
        EndTime_SkillTooltip = Time.time + 10000f;


        Press_Skill = Owner.ActiveSkills[ 3 ];
    }

    public void OnClick_HiddenSkill2()
    {
        if( Owner == null )
        {
            return;
        }

        Skill.Reason reason;
        if( false == Owner.UseActiveSkill( 3, out reason ) )
        {
            ShowReasonText( reason );
        }
    }
    /// <summary>
    /// Depends on InitSkillUI having assigned all four panels; called before that, these would be
    /// null.
    /// </summary>
    protected override void ActiveSkillRot( bool bActive )
    {
        PN_SkillAutoActive01.SetActive( bActive );
        PN_SkillAutoActive02.SetActive( bActive );
        PN_SkillAutoActive03.SetActive( bActive );
        PN_SkillAutoActive04.SetActive( bActive );
    }
    //전술 스킬 마치고 나와서 패널 원상복귀
    public override void OnChangeOwner()
    {
        // Returns early until InitSkillUI has assigned Panel_Skill.
        if( Panel_Skill == null )
        {
            return;
        }

        // Stacks the four party slots downward. Each slot takes the current y, then y drops 89
        // after the owner's slot and 72.17 after any other. Example with the owner in slot 1: y =
        // 0, -72.17, -161.17, -233.34.
        PartyElementPos = Vector3.zero;

        Transform PTr;
        for( int i = 0 ; i < 4 ; ++i )
        {
            PTr = PartyElements[ i ].Parent.transform;
            if( Owner == PartyElements[ i ].LinkUnit )
            {
                PartyElements[ i ].SetSelect( true );
                PTr.localPosition = PartyElementPos;
                PartyElementPos.y -= 89f;
            }
            else
            {
                PartyElements[ i ].SetSelect( false );
                PTr.localPosition = PartyElementPos;
                PartyElementPos.y -= 72.17f;
            }
        }

        if( null == Owner )
        {
            Panel_Skill.SetActive( false );

            // Picks the first living unit, but SetOwner in this class installs GC.MyUnits[0] for
            // any non-null argument. SetOwner calls back into this method, so the layout runs
            // again. If every unit is dead, Owner stays null and the panel stays hidden.
            for( int i = 0 ; i < GC.MyUnits.Count ; ++i )
            {
                if( !GC.MyUnits[ i ].bIsDied )
                {
                    SetOwner( GC.MyUnits[ i ] );
                    break;
                }
            }

            return;
        }

        Panel_Skill.SetActive( true );

        // Refreshes all four skill slots for the new owner.
        SetUI_ActiveSkill( 0 );
        SetUI_ActiveSkill( 1 );
        SetUI_ActiveSkill( 2 );
        SetUI_ActiveSkill( 3 );

    }

    /// <summary>
    /// Empty override, so no friend-button refresh runs each frame.
    /// </summary>
    protected override void Update_FriendUI()
    {
    }
    /// <summary>
    /// The tooltip is updated even without an owner. Each skill's shown cooldown is the longest of
    /// its own, the global team cooldown and the unit cooldown. Example: global 1.2 s left of 3 s,
    /// skill 0.5 s left gives fill 0.4 and label "2".
    /// </summary>
    protected override void Update_SkillUI()
    {
        UpdateSkillTooltip();

        // 스킬 UI 상태 갱신
        if( null == Owner )
        {
            return;
        }


        float GlobalCT_Remain = GC.GetGlobalCoolDownEndTime( Owner.GetTeamIndex() ) - Time.time;
        float GlobalCT_Time = GC.GetGlobalCoolTime( Owner.GetTeamIndex() );

        float UnitCT_Remain = Owner.GetUnitCoolDownEndTime() - Time.time;

        // Whichever of the global and unit cooldowns ends later is used, together with its own
        // total time, so the fill ratio stays consistent.
        if( GlobalCT_Remain < UnitCT_Remain )
        {
            GlobalCT_Remain = UnitCT_Remain;
            GlobalCT_Time = Owner.GetUnitCoolTime();
        }

        float SkillCT_Remain = 0;
        float SkillCT_Time = 0;

        for( int i = 0 ; i < Owner.ActiveSkills.Count ; ++i )
        {
            //Sprite
            Owner.GetActiveSkill_CoolTime( i, ref SkillCT_Remain, ref SkillCT_Time );
            if( SkillCT_Remain < GlobalCT_Remain )
            {
                SkillCT_Remain = GlobalCT_Remain;
                SkillCT_Time = GlobalCT_Time;
            }

            // Switches the ready effect on when the remaining time goes from nonzero to zero; this
            // method never switches it off.
            if( fOldRemainTime[ i ] != 0 && SkillCT_Remain == 0 )
            {
                SkillActiveEffect[ i ].SetActive( true );
            }

            fOldRemainTime[ i ] = SkillCT_Remain;

            // Divides only when time remains, so a zero SkillCT_Time is not reached through this
            // branch.
            if( SkillCT_Remain > 0 )
            {
                UI_ActiveSkills_CoolTime[ i ].fillAmount = ( SkillCT_Remain / SkillCT_Time );
            }
            else
            {
                UI_ActiveSkills_CoolTime[ i ].fillAmount = 0f;
            }

            // Label

            string strRemainTime;
            // The label follows the fill, so it is empty exactly when the sprite shows no
            // cooldown.
            if( UI_ActiveSkills_CoolTime[ i ].fillAmount > 0f )
            {
                strRemainTime = Mathf.CeilToInt( SkillCT_Remain ).ToString();
            }
            else
            {
                strRemainTime = string.Empty;
            }

            UILabel_ActiveSkills_CoolTime[ i ].text = strRemainTime;
        }
    }

    protected override void UpdateInput()
    {
        bool bIsTouchUI = false;

        // When the owner dies, drag state and effects are cleared, and SetOwner(null) lets
        // OnChangeOwner try to install a living unit.
        if( null != Owner && Owner.bIsDied )
        {
            bTouchDrag = false;
            bTouchDragDown = false;
            DragMeshPos = Vector3.zero;

            GC.EffInterface.StopAllEffect();

            SetOwner( null );
        }
        // Drag visuals are updated before this frame's button events, using the previous frame's
        // drag flags.
        DragUpdate();

        // A press becomes a drag only after the pointer moves more than 25 pixels from where it
        // went down.
        if( false == bTouchDrag && true == bTouchDragDown )
        {
            if( Vector3.Distance( Input.mousePosition, DownScreenPos ) > 25 )
            {
                bTouchDrag = true;
            }
        }

        // MouseButton 0
        if( Input.GetButtonDown( StrPreMakeUp.Fire1 ) && false == IsHitUI() )
        {
            // Records where the press started; this is later compared against the 25-pixel
            // threshold.
            DownScreenPos = Input.mousePosition;

            Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
            RaycastHit hitUI;
            RaycastHit hitMesh;
            RaycastHit hitUnit;

            // Three nested raycasts with different masks. The first must hit for anything to
            // happen, the second gives the ground point and the third looks for a unit collider.
            int Mask = 0x200;
            if( Physics.Raycast( ray, out hitUI, Mathf.Infinity, Mask ) )
            {
                Mask = 0x40000;

                if( Physics.Raycast( ray, out hitMesh, Mathf.Infinity, Mask ) )
                {
                    Mask = 0x400;

                    if( Physics.Raycast( ray, out hitUnit, Mathf.Infinity, Mask ) )
                    {
                        // The Unit component is read from the parent of the collider that was hit.
                        Unit Unit = hitUnit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
                        if( Unit.AICtrl.IsSelectUnit() )
                        {
                            // An enemy becomes the attack target only when the cursor is not Heal
                            // and the unit is alive and either detected or not hidden.
                            if( Owner != null && Owner.GetTeamIndex() != Unit.GetTeamIndex() )
                            {
                                // 오너가 있고 아군이 아니면 공격하기
                                if( CursorState != ECursorState.Heal )
                                {
                                    if( false == Unit.bIsDied )
                                    {
                                        if( Unit.bIsDetected == true || Unit.bIsHidden == false )
                                        {
                                            SetMouseCursor( ECursorState.Default );
                                            SavedAttackTarget = Unit;
                                        }
                                    }
                                }
                            }
                            else if( CursorState != ECursorState.Attack )
                            {
                                // Own-side units of exactly type Unit or Unit_Healer are accepted.
                                // With the Heal cursor the unit becomes the target; otherwise
                                // SetOwner is called, which installs MyUnits[0].
                                if( Unit.GetTeamIndex() < 1 )
                                {
                                    if( typeof( Unit ) == Unit.GetType() || typeof( Unit_Healer ) == Unit.GetType() )
                                    {
                                        if( CursorState == ECursorState.Heal )
                                        {
                                            SavedAttackTarget = Unit;
                                        }
                                        else
                                        {
                                            SetOwner( Unit );
                                        }

                                        SetMouseCursor( ECursorState.Default );
                                        // 드래그 시작
                                        bTouchDragDown = true;
                                    }
                                }
                            }


                            // Set for any selectable unit that was hit, even when no branch acted,
                            // so the click never also orders a move.
                            bIsTouchUI = true;
                        }
                    }

                    if( null != Owner && !bIsTouchUI )
                    {
                        SetMouseCursor( ECursorState.Default );
                        // A ground click with no unit under it saves a move to the hit point.
                        SavedMovePos = hitMesh.point;
                        bSavedMove = true;
                        GC.EffInterface.NormalTouch( hitMesh.point, Owner.gameObject );
                    }

                }
                else
                {
                    if( Owner != null )
                    {
                        // The first layer was hit but no ground was, so only the cannot-move
                        // effect is shown at that point.
                        GC.EffInterface.CantMoveTouch( hitUI.point );
                    }
                }

            }
        }

        else if( Input.GetButtonUp( StrPreMakeUp.Fire1 ) )
        {
            if( null != Owner && null != DragTarget )
            {
                // Releasing over a drag target turns it into the attack target.
                SavedAttackTarget = DragTarget;
                DragTarget = null;
            }
            else if( DragMeshPos.x != 0 && DragMeshPos.z != 0 )
            {
                SavedMovePos = DragMeshPos;
                bSavedMove = true;
                GC.EffInterface.NormalTouch( DragMeshPos, Owner.gameObject );
            }

            // Release always clears drag state, whatever was saved.
            bTouchDrag = false;
            bTouchDragDown = false;

            DragMeshPos = Vector3.zero;
            DownScreenPos = Vector3.zero;

        }

        // Saved commands wait here until the owner's AI allows control, then each is used once.
        if( null != Owner && Owner.AICtrl.IsCanControl() )
        {
            if( null != SavedAttackTarget )
            {
                // While a move skill is running, the target is not locked; the owner just moves to
                // the target's feet.
                if( Owner.AICtrl.state != AIController.State.UsingMoveSkill )
                {
                    Owner.LockTarget( SavedAttackTarget.gameObject );
                    Owner.AICtrl.ChangeState( AIController.State.ChaseAndAttackTarget, true );
                }
                else
                {
                    Owner.UnLockTarget();
                    Owner.SetTarget( null );

                    Owner.MoveTo( SavedAttackTarget.GetFeetPosition() );
                }

                // The selection effect is chosen by comparing the target's team with the owner's.
                if( SavedAttackTarget.GetTeamIndex() != Owner.GetTeamIndex() )
                {
                    GC.EffInterface.EnemyNormalSelect( SavedAttackTarget );
                }
                else
                {
                    GC.EffInterface.AllyNormalSelect( SavedAttackTarget );
                }

                SavedAttackTarget = null;
            }

            // Handled after the attack block and it unlocks the target, so if both are saved in
            // one frame the move wins.
            if( bSavedMove )
            {
                bSavedMove = false;
                Owner.UnLockTarget();
                Owner.SetTarget( null );
                if( Owner.AICtrl.state != AIController.State.UsingMoveSkill )
                {
                    Owner.SetDestination( SavedMovePos );
                    Owner.AICtrl.ChangeState( AIController.State.MoveTo, true );
                }
                else
                {
                    Owner.MoveTo( SavedMovePos );
                }
            }
        }
        return;
    }

    protected override void DragUpdate()
    {
        // Drag visuals run only during a drag with the Default cursor; anything else stops them.
        if( false == bTouchDrag || ECursorState.Default != CursorState ) // DefaultCursor 일 때만 사용한다
        {
            GC.EffInterface.StopDrag();
            return;
        }

        bool bDontMove = false;

        // Target
        Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
        RaycastHit hitUI;
        RaycastHit hitMesh;

        int Mask = 0x40000; // layer 18, 속이 뚫린 곳을 체크하기 위해서
        if( Physics.Raycast( ray, out hitUI, Mathf.Infinity, Mask ) )
        {
            Mask = 0x200;   // layer 9

            // The order differs from UpdateInput's click path, which tests the 0x200 mask before
            // the 0x40000 mask.
            if( Physics.Raycast( ray, out hitUI, Mathf.Infinity, Mask ) )
            {
                Mask = 0x400;

                if( Physics.Raycast( ray, out hitMesh, Mathf.Infinity, Mask ) )
                {
                    // A unit hit zeroes the drag point's x and z, which the release path treats as
                    // "no move point".
                    DragMeshPos.x = 0;
                    DragMeshPos.z = 0;
                    DragTarget = hitMesh.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();

                    if( DragTarget.AICtrl.IsSelectUnit() && !DragTarget.bIsDied )
                    {
                        //아군이냐? 힐러냐?
                        if( Owner.GetTeamIndex() == DragTarget.GetTeamIndex() && typeof( Unit_Healer ) == Owner.GetType() && DragTarget.bCreature )
                        {
                            GC.EffInterface.DragingTarget( DragTarget.transform.position, Owner, DragTarget );
                            bDontMove = true;
                        }
                        //원래 기초 상태. 히든팔 있고 잠입 걸린 놈은 그냥 바닥으로 처리한다.
                        else if( Owner.GetTeamIndex() != DragTarget.GetTeamIndex() && ( DragTarget.bIsDetected == true || DragTarget.bIsHidden == false ) )
                        {
                            GC.EffInterface.DragingTarget( DragTarget.transform.position, Owner, DragTarget );
                            bDontMove = true;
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

                // 타겟이 없는데, 만약 DragMeshPos가 0이면 버그. 버그 처리.
                if( false == bDontMove )
                {
                    // Without a valid unit, the ground point becomes the drag point. A previous
                    // DragTarget is kept only while it is alive and within 15 units of that point.
                    DragMeshPos = hitUI.point;

                    if( DragTarget != null && !DragTarget.bIsDied && Vector3.Distance( DragTarget.transform.position, DragMeshPos ) <= 15f )
                    {
                        GC.EffInterface.DragingTarget( DragTarget.transform.position, Owner, DragTarget );
                    }
                    else
                    {
                        // 타겟이 죽었거나 멀어진경우
                        DragTarget = null;
                        GC.EffInterface.DragingTarget( DragMeshPos, Owner, DragTarget );
                    }
                }
            }
            else
            {
                // When a later raycast misses, the last saved drag point and target are shown
                // again.
                GC.EffInterface.DragingTarget( DragMeshPos, Owner, DragTarget );
            }
        }
        else
        {
            GC.EffInterface.DragingTarget( DragMeshPos, Owner, DragTarget );
        }
    }

    /// <summary>
    /// Null clears the owner; any other unit installs GC.MyUnits[0], so clicking an ally still
    /// selects the first unit. Example: SetOwner(ally in slot 2) leaves Owner = MyUnits[0].
    /// </summary>
    public override void SetOwner( Unit ct )
    {
        if( ct == null )
        {
            Owner = ct;
        }
        else
        {
            Owner = GC.MyUnits[ 0 ];
        }
        
            // When MyUnits is not empty, the selection effect is refreshed and OnChangeOwner is
            // called even for a null owner.
            if( GC.MyUnits.Count > 0 )
            {
                GC.EffInterface.ChangeUnitNormalSelect(Owner, GC.MyUnits[0]);
                OnChangeOwner();
            }

    }

    public override void OnClickAuto()
    {
        // Auto toggling is passed to the base single-option handler.
        AutoSkillOption_Single();
    }

    public void KillFriends()
    {
        for( int i = 0 ; i < GC.ListUnits.Count ; ++i )
        {
            Unit unit = GC.ListUnits[ i ];
            // Calls Died on every living team-0 unit except MyUnits[0].
            if( unit.GetTeamIndex() == 0 && unit != GC.MyUnits[ 0 ] && false == unit.bIsDied )
            {
                unit.Died();
            }
        }
    }

    public void ClearFriendLife()
    {
        int ElementLength = PartyElements.Length;

        for( int i = 0 ; i < ElementLength ; ++i )
        {
            // Goes over the full PartyElements array, so every slot must have been created, as
            // InitPartyUI does for slots 0 to 3.
            PartyElements[ i ].ClearFriendReviveInfo();
        }
    }

    /// <summary>
    /// Empty override, so no party tabbing happens in this mode.
    /// </summary>
    protected override void TabPartyUnit()
    {
    }
}
