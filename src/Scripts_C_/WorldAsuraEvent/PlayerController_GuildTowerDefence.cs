/*
 * Replaces the single friend-call button with a three-slot guild panel created from a prefab, and
 * adds a boss active-skill display. Slots are filled from the account's taken friends. CallFriend
 * spawns a friend through GC and writes cooldown end times into FriendCallTime, which
 * Update_FriendUI reads every update to drive each slot's countdown, tint and enabled state. Boss
 * add, remove, update and cry events go to both the base class and BossActiveSkillDisplayComp, and
 * the five press handlers pick skill slots 0 to 4 for the tooltip.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PlayerController_GuildTowerDefence : PlayerController
{
    /// <summary>
    /// Cooldown in seconds for the slot that was just called; the other slots get FriendGlobalCool
    /// instead.
    /// </summary>
    public const float FriendCool = 90f;
    public const float FriendGlobalCool = 33f;


    protected Transform AnchorBottomRight;

    private UIButton[] BtCallFriends = new UIButton[3];
    private UISprite[] BtCallFriends_Icon = new UISprite[3];
    private UILabel[] BtCallFriends_Duration = new UILabel[3];

    private BossActiveSkillDisplayComp ActiveBossSkillDisplay = new BossActiveSkillDisplayComp();

    protected override void InitFriendUI()
    {
        // The base call-friend button is disabled and hidden so that only the guild panel below
        // can call friends.
        Button_CallFriend = GameObject.Find("Button_CallFriend").GetComponent< UIButtonMessage >();
        Button_CallFriend.enabled = false;
        Button_CallFriend_FriendIcon = Button_CallFriend.gameObject.transform.FindChild("FriendIcon").GetComponent<UISprite>();
        Button_CallFriend_FriendIcon.gameObject.SetActive(false);
        Button_CallFriend_Duration = Button_CallFriend.gameObject.transform.FindChild("Label").gameObject.GetComponent< UILabel >();
        Button_CallFriend_Duration.text = String.Empty;
        Button_CallFriend_Duration.gameObject.SetActive(false);
        Button_CallFriend.gameObject.SetActive(false);

        AnchorBottomRight = UICamera.transform.FindChild("Anchor_BottomRight");
        GameObject pnCallFriend = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/PnGuildCallFriend"), Vector3.zero, Quaternion.identity) as GameObject;

        pnCallFriend.transform.parent = AnchorBottomRight;
        pnCallFriend.transform.localPosition = Vector3.zero;
        pnCallFriend.transform.localScale = Vector3.one;

        // Slot buttons are found as GuildCallFriend01 to GuildCallFriend03 and start disabled and
        // gray. A slot with no taken friend has its icon hidden, and Update_FriendUI skips it from
        // then on.
        for (int ii = 0; ii < 3; ii++)
        {
            Text_Builder.AppendFormat("GuildCallFriend{0:D2}", ii + 1);
            BtCallFriends[ii] = pnCallFriend.transform.FindChild(Text_Builder.ToString()).GetComponent<UIButton>();
            BtCallFriends[ii].enabled = false;
            // The handler is bound by method name, so renaming OnClickGuildCallFriend silently
            // disconnects all three slots.
            BtCallFriends[ii].onClick.Add(new EventDelegate(this, "OnClickGuildCallFriend"));
            Text_Builder.Length = 0;
            BtCallFriends_Icon[ii] = BtCallFriends[ii].transform.FindChild("FriendIcon").GetComponent< UISprite >();
            BtCallFriends_Icon[ii].color = Color.gray;
            FriendBattleInfo friendInfo = Singleton<AccountInfo>.instance.GetTakeFriend(ii);
            if(null == friendInfo)
            {
                BtCallFriends_Icon[ii].gameObject.SetActive(false);
            }
            else
            {
                BtCallFriends_Icon[ii].spriteName = ResouceManager.instance.GetRes(friendInfo.heroInfo.ResID).IconName;
            }

            BtCallFriends_Duration[ii] = BtCallFriends[ii].transform.FindChild("Label").GetComponent<UILabel>();
            BtCallFriends_Duration[ii].text = String.Empty;
            BtCallFriends_Duration[ii].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The base runs first, then the boss display is set up in Panel_Boss.
    /// </summary>
    protected override void InitSkillUI()
    {
        // 원본 InitSKillUI를 미리 호출한다.
        base.InitSkillUI();

        // 원본의 내용을 모두 숨기고, 새로운 내용으로 초기화를 한다.
        Transform DisplaySkillPanel = UICamera.transform.FindChild("Anchor_TopRight/Panel_Boss");
        ActiveBossSkillDisplay.InitSkillUI(DisplaySkillPanel);
    }

    public override void AddBoss(Unit Boss)
    {
        if (null == Boss)
            return;

        //! 액션을 붙인다.
        base.AddBoss(Boss);

        // The display is attached only if the base call actually left BossUnit set.
        if (null != BossUnit)
        {
            ActiveBossSkillDisplay.AddBoss(Boss, GC);
        }
    }

    public override void RemoveBoss()
    {
        // The display is detached before the base clears the boss.
        ActiveBossSkillDisplay.RemoveBoss();
        //!< 액션을 떼어낸다.
        base.RemoveBoss();
    }

    protected override void Update_SkillUI()
    {
        base.Update_SkillUI();

        // 쿨타임 갱신
        ActiveBossSkillDisplay.Update_SkillUI();
    }

    public void OnClickGuildCallFriend()
    {
        // The slot index comes from the UIButtonTabIndex on the clicked button, which must match
        // its position in BtCallFriends.
        CallFriend(UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex);
    }

    private void CallFriend(int idx)
    {
        if (!IsUsableFriend(idx))
            return;

        // The sound and cooldowns happen only when the spawn returns a unit.
        if (null != GC.SpawnMyFriend(idx, Owner, FriendDuration))
        {
            Singleton<SoundManager>.instance.Active(null, StrPreMakeUp.soundUiCcombatFriendCall);

            // The called slot gets now+90 through Add, so it must not already have an entry. Each
            // other slot with no entry gets now+33. One with 33 s or less left is raised to
            // now+33, and one with more left keeps its time; for example, 60 s left stays 60, and
            // 10 s left becomes 33.
            for (int ii = 0; ii < BtCallFriends.Length; ii++)
            {
                if (idx == ii)
                    FriendCallTime.Add(ii, Time.time + FriendCool);
                else if (!FriendCallTime.ContainsKey(ii))
                    FriendCallTime.Add(ii, Time.time + FriendGlobalCool);
                else if (FriendCallTime[ii] - Time.time <= FriendGlobalCool)
                    FriendCallTime[ii] = Time.time + FriendGlobalCool;
            }
        }
    }

    /// <summary>
    /// For each slot that has a friend, keeps the button's enabled state in step with
    /// IsUsableFriend and shows any cooldown.
    /// </summary>
    protected override void Update_FriendUI()
    {
        for (int ii = 0; ii < BtCallFriends.Length; ii++)
        {
            // 친구가 존재하지 않는경우 넘어간다.
            if (false == BtCallFriends_Icon[ii].gameObject.activeSelf)
                continue;

            bool CanCall = IsUsableFriend(ii);

            if (BtCallFriends[ii].enabled != CanCall)
                BtCallFriends[ii].enabled = CanCall;

            if (FriendCallTime.ContainsKey(ii))
            {
                if ((FriendCallTime[ii] - Time.time) > 0)
                {
                    // Remaining time is rounded up, so 2.1 s shows "3" and the label never reads 0
                    // while time is left.
                    int duration = Mathf.CeilToInt(FriendCallTime[ii] - Time.time);
                    if (!BtCallFriends_Duration[ii].gameObject.activeSelf)
                        BtCallFriends_Duration[ii].gameObject.SetActive(true);
                    BtCallFriends_Duration[ii].text = duration.ToString();

                    BtCallFriends_Icon[ii].color = Color.white;
                }
                else
                {
                    // 전역으로 등록된 쿨타임이 끝난경우
                    if (BtCallFriends_Duration[ii].gameObject.activeSelf)
                        BtCallFriends_Duration[ii].gameObject.SetActive(false);

                    // An expired entry is removed, so from the next update the slot's tint follows
                    // CanCall.
                    FriendCallTime.Remove(ii);
                }
            }
            else
            {
                if (CanCall)
                    BtCallFriends_Icon[ii].color = Color.white;
                else
                    BtCallFriends_Icon[ii].color = Color.gray;
            }
        }
    }

    public override void Callback_BossCryUI(float InCryStep)
    {
        base.Callback_BossCryUI(InCryStep);

        ActiveBossSkillDisplay.Update_DisplayBossCryStep(InCryStep);
    }

    //! 보스 스킬 관련한 연결을 한다.
    public override void OnPress_BossActiveSkill1()
    {
        if (null == BossUnit)
            return;

        // Slot index 0 for this button. Press_Skill is overwritten even when the lookup returns
        // null; only the press and tooltip times are skipped then.
        Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(0);
        if (null != Press_Skill)
        {
            // Records the press time and keeps the tooltip for 5 seconds.
            PressTime_SkillButton = Time.time;
            EndTime_SkillTooltip = Time.time + 5f;
        }
    }

    //! 보스 스킬 관련한 연결을 한다.
    public override void OnPress_BossActiveSkill2()
    {
        if (null == BossUnit)
            return;

        Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(1);
        if (null != Press_Skill)
        {
            PressTime_SkillButton = Time.time;
            EndTime_SkillTooltip = Time.time + 5f;
        }
    }

    //! 보스 스킬 관련한 연결을 한다.
    public override void OnPress_BossActiveSkill3()
    {
        if (null == BossUnit)
            return;

        Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(2);
        if (null != Press_Skill)
        {
            PressTime_SkillButton = Time.time;
            EndTime_SkillTooltip = Time.time + 5f;
        }
    }

    //! 보스 스킬 관련한 연결을 한다.
    public override void OnPress_BossActiveSkill4()
    {
        if (null == BossUnit)
            return;

        Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(3);
        if (null != Press_Skill)
        {
            PressTime_SkillButton = Time.time;
            EndTime_SkillTooltip = Time.time + 5f;
        }
    }

    //! 보스 스킬 관련한 연결을 한다.
    public override void OnPress_BossActiveSkill5()
    {
        if (null == BossUnit)
            return;

        // The same flow as the other press handlers, using the fifth slot (index 4).
        Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(4);
        if (null != Press_Skill)
        {
            PressTime_SkillButton = Time.time;
            EndTime_SkillTooltip = Time.time + 5f;
        }
    }
}
