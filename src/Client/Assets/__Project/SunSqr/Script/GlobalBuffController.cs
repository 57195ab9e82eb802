/*
 * Drives the lobby's buff and timer widgets: five buff icon slots, an event buff, a fading
 * tooltip, the guild present button with its cooldown, and the newbie time reward countdown. Init
 * must run first, because it looks up every UI object from the lobby hierarchy and sets bInitUI.
 * UpdateGlobalBuff then fills the widgets once, guarded by bSetData, and starts the UpdateBuff
 * coroutine, which refreshes the slots and counts down both cooldowns against the account's server
 * time every second. StopGlobalBuff stops that coroutine and clears bSetData so that a later
 * UpdateGlobalBuff fills everything again. All account data is read through
 * Singleton<AccountInfo>. The guild gift click confirms through a popup and sends a web request,
 * and on success the cooldown display is rebuilt.
 */
using System;
using System.Collections;
using UnityEngine;

public class GlobalBuffController : MonoBehaviour
{
    /// <summary>
    /// Set once UpdateGlobalBuff has filled data and started UpdateBuff, and cleared by
    /// StopGlobalBuff, so a second call cannot start a duplicate coroutine.
    /// </summary>
    private bool bSetData;
    private bool bInitUI;
    private UIEventBuff eBuff = new UIEventBuff();
    /// <summary>
    /// Indexed both by buff.slot in AckGloabalBuffList and by position i in UpdateBuff, so slot
    /// numbers must stay in 0..4 and gBuffArray needs at least five entries while UpdateBuff runs.
    /// </summary>
    private UIGlobalBuff[] Buffs = new UIGlobalBuff[5];

    private bool bShowingTooltip;
    /// <summary>
    /// Time.time of the latest ShowTooltip; UpdateToolTip measures from it, so every new show
    /// restarts the hold period.
    /// </summary>
    private float tooltipTime;

    private UIPanel PnGlobalBuffToolTip;
    private UILabel LbCoolTime;
    private UILabel LbTitle;

    private UIButton BtGuildGift;
    private GameObject GuildGiftCool;
    private UILabel LbGuildGiftCool;
    /// <summary>
    /// True only while the guild gift countdown is running; UpdateGuildPresentCool does nothing
    /// while it is false.
    /// </summary>
    private bool bHasGuildGiftCool;
    private TimeSpan GuildPresentCool;

    private UILabel LbNewbieReward;
    private GameObject SpNewbieCanTake;
    private TimeSpan TimeNewbieCool;
    private bool bHasNewbieCool;

    private GameObject EffGuildBox;
    private bool bHasGuild;

    private UIButton BtVIPInfo;
    /// <summary>
    /// Every lookup is by hierarchy path, and a missing child makes FindChild return null, so the
    /// following GetComponent or gameObject access throws.
    /// </summary>
    public void Init(GameObject LobbyUI)
    {
        //Init Icon
        Transform trsParent;
        trsParent = LobbyUI.transform.FindChild("Anchor_Right/PnGlobalBuffIcon");
        Buffs[0] = trsParent.FindChild("Bt01_ClanBuff").GetComponent<UIGlobalBuff>();
        Buffs[0].InitUI(this);
        Buffs[1] = trsParent.FindChild("Buff01").GetComponent<UIGlobalBuff>();
        Buffs[1].InitUI(this);
        Buffs[2] = trsParent.FindChild("Buff02").GetComponent<UIGlobalBuff>();
        Buffs[2].InitUI(this);
        Buffs[3] = trsParent.FindChild("Buff03").GetComponent<UIGlobalBuff>();
        Buffs[3].InitUI(this);
        Buffs[4] = trsParent.FindChild("Buff04").GetComponent<UIGlobalBuff>();
        Buffs[4].InitUI(this);

        //EventBuff
        eBuff.Init(LobbyUI);

        //Init ToolTip
        PnGlobalBuffToolTip = LobbyUI.transform.FindChild("Anchor_Center/PnGlobalBuffToolTip").GetComponent<UIPanel>();
        LbCoolTime = PnGlobalBuffToolTip.transform.FindChild("LbCool").GetComponent<UILabel>();
        LbTitle = PnGlobalBuffToolTip.transform.FindChild("LbTitle").GetComponent<UILabel>();
        // The tooltip is hidden by alpha rather than deactivated, which lets UpdateToolTip fade
        // it.
        PnGlobalBuffToolTip.alpha = 0f;

        //Init GuildPresent
        BtGuildGift = LobbyUI.transform.FindChild("Anchor_Bottom/Panel_Bottom_Menu/Bt_GuildPresent").GetComponent<UIButton>();
        EffGuildBox = BtGuildGift.transform.FindChild("EffGuildBox").gameObject;
        GuildGiftCool = BtGuildGift.transform.FindChild("SpCoolBG").gameObject;
        LbGuildGiftCool = GuildGiftCool.transform.FindChild("Label").GetComponent<UILabel>();

        //Init NewbieReward
        Transform trsNewbieParent = LobbyUI.transform.FindChild("Anchor_Left/MenuParent/MenuList/Bt_Reward");
        LbNewbieReward = trsNewbieParent.FindChild("Label").GetComponent<UILabel>();
        SpNewbieCanTake = trsNewbieParent.FindChild("SpCanTake").gameObject;

        bInitUI = true;
        bSetData = false;
    }

    public void UpdateGlobalBuff()
    {
        // Skips the call if data is already set or Init has not run yet.
        if (bSetData || !bInitUI)
            return;

        bHasGuild = Singleton<AccountInfo>.instance.Account.HasGuild();

        bSetData = true;
        // Passes error code 0 to the server ack handler so it applies the cached gBuffArray to the
        // slots.
        AckGloabalBuffList(0);
        PnGlobalBuffToolTip.alpha = 0f;
        bShowingTooltip = false;

        bHasNewbieCool = false;

        //GuildPresent
        if (bHasGuild)
        {
            SetGuildPresentTime();
        }
        else
        {
            GuildGiftCool.SetActive(false);
            BtGuildGift.isEnabled = true;
            bHasGuildGiftCool = false;
            EffGuildBox.SetActive(false);
        }

        // 강제 뉴비 보상 모드에서는 tiemReward 사용 안함
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) >= ResouceManager.instance.NewbieStartLevel)
        {
            // At or above NewbieStartLevel the countdown label is hidden, and the can-take marker
            // shows only while a level reward is pending; int.Parse throws if Level is not
            // numeric.
            LbNewbieReward.gameObject.SetActive(false);
            if (CheckNewbieRewardLevel())
            {
                SpNewbieCanTake.SetActive(true);
            }
            else
            {
                if (SpNewbieCanTake.activeSelf)
                    SpNewbieCanTake.SetActive(false);
            }
        }
        else
        {
            //NewBieReward
            SetTimeRewardInfo();
        }

        // Started by name so that StopCoroutine("UpdateBuff") in StopGlobalBuff can stop it.
        StartCoroutine("UpdateBuff");
    }

    public void StopGlobalBuff()
    {
        if(EffGuildBox != null)
        {
            EffGuildBox.SetActive(false);
        }
        
        StopCoroutine("UpdateBuff");
        bSetData = false;
    }

    //-------------Newbie
    bool CheckNewbieRewardLevel()
    {
        // Scans rewards from last to first and returns true at the first level-type entry that is
        // both past NewbieRewardIndex and reached by the account level; for example, with
        // NewbieRewardIndex 2 and level 15, an entry at i=3 with Value 10 returns true.
        for (int i = ResouceManager.instance.ListNewbieReward.Count - 1; i >= 0; i--)
        {
            ResNewbieReward RewardData = ResouceManager.instance.ListNewbieReward[i];

            if ((RewardData.RewardType == ResNewbieReward.ERewardType.ELevel) &&
                ((i + 1) > Singleton<AccountInfo>.instance.Account.NewbieRewardIndex) &&
                (RewardData.Value <= int.Parse(Singleton<AccountInfo>.instance.Account.Level)))
            {
                return true;
            }
        }
        return false;
    }

    //-------------GuildPresent
    void SetGuildPresentTime()
    {
        // A valid time at DateTime.MinValue means there is no cooldown, so the gift is shown as
        // available with its glow effect.
        if(Singleton<AccountInfo>.instance.Account.GuildPresentValidTime <= DateTime.MinValue)
        {
            GuildGiftCool.SetActive(false);
            EffGuildBox.SetActive(true);
            BtGuildGift.isEnabled = true;
            bHasGuildGiftCool = false;
            return;
        }

        // Remaining cooldown is the valid time minus the current server time; zero or less means
        // it is already over.
        GuildPresentCool = Singleton<AccountInfo>.instance.Account.GuildPresentValidTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
        if (GuildPresentCool <= TimeSpan.Zero)
        {
            bHasGuildGiftCool = false;
            GuildGiftCool.SetActive(false);
            EffGuildBox.SetActive(true);
            BtGuildGift.isEnabled = true;
        }
        else
        {
            bHasGuildGiftCool = true;
            GuildGiftCool.SetActive(true);
            BtGuildGift.isEnabled = false;
            EffGuildBox.SetActive(false);
            BtGuildGift.transform.FindChild("Background").GetComponent<UISprite>().color = Color.gray;
            // Shows only the Minutes and Seconds components, so 1h05m30s remaining is displayed as
            // "05:30".
            LbGuildGiftCool.text = string.Format("{0:D2}:{1:D2}", GuildPresentCool.Minutes, GuildPresentCool.Seconds);
        }
    }

    /// <summary>
    /// Called every second from UpdateBuff; when the countdown ends it re-enables the button and
    /// shows the glow only if the account still has a guild.
    /// </summary>
    void UpdateGuildPresentCool()
    {
        if (!bHasGuildGiftCool)
            return;

        GuildPresentCool = Singleton<AccountInfo>.instance.Account.GuildPresentValidTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
        if (GuildPresentCool <= TimeSpan.Zero)
        {
            bHasGuildGiftCool = false;
            GuildGiftCool.SetActive(false);
            BtGuildGift.isEnabled = true;

            if(bHasGuild)
                EffGuildBox.SetActive(true);

        }
        else
        {
            LbGuildGiftCool.text = string.Format("{0:D2}:{1:D2}", GuildPresentCool.Minutes, GuildPresentCool.Seconds);
        }
    }


    //-------------TimeReward

    void SetTimeRewardInfo()
    {
        // Same pattern as the guild gift: MinValue means no timed reward, so the label and marker
        // are both hidden.
        if(Singleton<AccountInfo>.instance.NewbieRewardNextTime <= DateTime.MinValue)
        {
            if(LbNewbieReward.gameObject.activeSelf)
                LbNewbieReward.gameObject.SetActive(false);

            SpNewbieCanTake.SetActive(false);
            bHasNewbieCool = false;
            return;
        }

        if (!LbNewbieReward.gameObject.activeSelf)
            LbNewbieReward.gameObject.SetActive(true);

        // A countdown of zero or less means the reward can be taken, so the marker is shown and
        // the label hidden.
        TimeNewbieCool = Singleton<AccountInfo>.instance.NewbieRewardNextTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
        if (TimeNewbieCool <= TimeSpan.Zero)
        {
            bHasNewbieCool = false;
            SpNewbieCanTake.SetActive(true);
            LbNewbieReward.gameObject.SetActive(false);
        }
        else
        {
            bHasNewbieCool = true;
            SpNewbieCanTake.SetActive(false);
            LbNewbieReward.text = string.Format("{0:D2}:{1:D2}", TimeNewbieCool.Minutes, TimeNewbieCool.Seconds);
        }
    }

    void UpdateTimeNewbieReward()
    {
        if (!bHasNewbieCool)
            return;

        TimeNewbieCool = Singleton<AccountInfo>.instance.NewbieRewardNextTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
        if (TimeNewbieCool <= TimeSpan.Zero)
        {
            // On expiry the time-reward popup refreshes its data before the can-take marker
            // appears, and the flag stops further ticks.
            Singleton_PrefabUI<PopupUI_TimeLevelReward>.instance.UpdatePopupData();
            SpNewbieCanTake.SetActive(true);
            bHasNewbieCool = false;
        }
        else
        {
            if (SpNewbieCanTake.activeSelf)
                SpNewbieCanTake.SetActive(false);

            LbNewbieReward.text = string.Format("{0:D2}:{1:D2}", TimeNewbieCool.Minutes, TimeNewbieCool.Seconds);
        }
    }
    private void AckGloabalBuffList(int iErrorCode)
    {
        // Applies data only in scene index 1 while this object is active; otherwise it returns
        // without touching the slots.
        if (Application.loadedLevel != 1 || !gameObject.activeSelf)
            return;

        if (iErrorCode == 0)
        {
            for (int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; i++)
            {
                GlobalBuff buff = Singleton<AccountInfo>.instance.gBuffArray[i];
                // Slots whose consumeType is TYPE_NONE have their cooldown ended; other slots are
                // marked inactive and then given the buff data.
                if (buff.consumeType == (int)Consts.ConsumeType.TYPE_NONE)
                    Buffs[buff.slot].EndCoolTime();
                else
                {
                    Buffs[buff.slot].bActive = false;
                    Buffs[buff.slot].SetData(buff);
                }
            }
            if (Singleton<AccountInfo>.instance.CheckUseEventBuff())
                eBuff.SetData(Singleton<AccountInfo>.instance.eventBuff);
        }
    }

    public void ShowTooltip(UIGlobalBuff UIgBuff)
    {
        PnGlobalBuffToolTip.alpha = 1.0f;
        tooltipTime = Time.time;
        // The title and cool texts are localized format strings; the cool line is cleared when
        // UpdateCool returns false.
        LbTitle.text = string.Format(Localization.Get("GlobalBuffTooltipTitle"), UIgBuff.BuffRes.BuffName);
        if (UIgBuff.UpdateCool())
            LbCoolTime.text = string.Format(Localization.Get("GlobalBuffTooltipCool"), UIgBuff.BuffCool.Days, UIgBuff.BuffCool.Hours, UIgBuff.BuffCool.Minutes);
        else
            LbCoolTime.text = string.Empty;

        // Only one fade coroutine runs; repeated shows while it runs just move tooltipTime
        // forward.
        if (!bShowingTooltip)
        {
            bShowingTooltip = true;
            StartCoroutine(UpdateToolTip());
        }
    }

    /// <summary>
    /// Holds full alpha for 2 s, then fades over 1 s, polling every 0.05 s; for example, at t=2.5
    /// alpha is Lerp(1,0,0.5)=0.5, and once t passes 3 alpha is set to 0 and the loop ends.
    /// </summary>
    private IEnumerator UpdateToolTip()
    {
        float MaxTime = 2.0f;
        float FadeOutTime = 1.0f;

        while (true)
        {
            float t = Time.time - tooltipTime;
            if (MaxTime < t)
            {
                var FadeT = t - MaxTime;
                PnGlobalBuffToolTip.alpha = Mathf.Lerp(1f, 0f, FadeT / FadeOutTime);

                if (FadeT > FadeOutTime)
                {
                    PnGlobalBuffToolTip.alpha = 0f;
                    bShowingTooltip = false;
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void OnClickGuildGift()
    {
        // Checks run in order: guild membership, then at least 10 guild hearts, then the
        // server-time window, and each failure shows a message and returns.
        if (!Singleton<AccountInfo>.instance.Account.HasGuild())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("GlobalBuffErrorNotGuild")), null, null, null, null);
            return;
        }else if (Singleton<AccountInfo>.instance.Guild.HeartCount < 10)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GlobalBuffErrorHeartCount"), null, null, null, null);
            return;
        }

        DateTime ServerTime = Singleton<AccountInfo>.instance.serverTime;
        // Opening is refused from 00:00 to 00:30 server time on day 26 of any month.
        if (ServerTime.Day == 26 && ServerTime.Hour == 0 && ServerTime.Minute >= 0 && ServerTime.Minute < 31)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeGuildPresent"), null, null, null, null);
            return;
        }

        int Grade = Singleton<AccountInfo>.instance.Guild.Grade;
        // A guild grade of 0 is shown as 11 in the description text.
        Grade = Grade == 0 ? 11 : Grade;
        Singleton_PrefabUI<PopupMessageBox_WithImage>.instance.MessageBox(
            MessageBoxType.MBT_Both,
            string.Format(Localization.Get("GuildPresentDesc"), Grade, Grade),
            "ShopBoxItem_High",
            Localization.Get("GuildPresent"),
            OnConfirmBuyItem, "Sound_Ui_lobby_button_click");

    }
    private void OnConfirmBuyItem(bool bResult)
    {
        if (bResult)
        {
            // The protocol object is fetched by type and cast; if none is returned, no request is
            // sent.
            WebProtocol_GuildPresentOpen request = (WebProtocol_GuildPresentOpen)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildPresentOpen));
            if (request != null)
            {
                // The same handler serves both success and failure callbacks, and iErrorCode tells
                // them apart.
                request.Request(AckGuildPresentOpen, AckGuildPresentOpen);
            }
        }
    }

    private void AckGuildPresentOpen(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            // Rebuilds the cooldown display from the account's valid time.
            SetGuildPresentTime();
        }
    }

    public void OnClickMonthlyEvent()
    {
        // Opens the monthly event window at the current server time unless it is already open.
        if (!Singleton_PrefabUI<PopupUI_MonthEvent>.instance.bIsOpened)
            Singleton_PrefabUI<PopupUI_MonthEvent>.instance.OpenEventWindow(Singleton<AccountInfo>.instance.serverTime);
    }

    /// <summary>
    /// Each second, every slot recomputes its cooldown and takes its gBuffArray entry, then the
    /// event buff and both countdowns are ticked.
    /// </summary>
    private IEnumerator UpdateBuff()
    {
        while (true)
        {
            for(int i =0; i < Buffs.Length; i++)
            {
                Buffs[i].UpdateCool();
                Buffs[i].SetData(Singleton<AccountInfo>.instance.gBuffArray[i]);
            }
            eBuff.UpdateCool();

            UpdateGuildPresentCool();
            UpdateTimeNewbieReward();
            yield return new WaitForSeconds(1.0f);
        }
    }
}
