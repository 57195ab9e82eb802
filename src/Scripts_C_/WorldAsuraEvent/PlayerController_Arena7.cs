/*
 * Runs the arena battle HUD on top of PlayerController. Init picks the game controller by battle
 * mode, then builds the reserve-party icons, the speed and chat buttons, the kill banner, the chat
 * list and both players' info, starts the tick coroutine and loads options. Kill events come in
 * through PushKillMessage, which queues banner entries and adds to the running gold bonus.
 * Update_PartyUI shows one queued banner at a time, holds it about a second and fades it out over
 * 0.3 seconds. EmptyMessageQueue reports when no banner is queued or still on screen, and many
 * base friend, skill and input hooks are emptied here.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class PlayerController_Arena7 : PlayerController
{
    const float MsgPlayWaitTime = 0.7f;

	/// <summary>
	/// Time after which the next queued banner may be shown; once it passes with no banner queued,
	/// the current banner starts fading.
	/// </summary>
	private float MsgTime;
	/// <summary>
	/// Seconds elapsed in the current fade-out; reset to zero whenever a new banner is shown.
	/// </summary>
	private float MsgHideTime;
	/// <summary>
	/// True from the moment a banner is shown until its fade-out has finished.
	/// </summary>
	private bool bMessagePlayed = false;
    /// <summary>
    /// One pending kill banner; KillMessageIndex indexes KillCountMessage, and the two strings are
    /// sprite names for the unit icons.
    /// </summary>
    private struct SKilledMessage
    {
       public int KillMessageIndex;
       public string Attacker;
       public string DiedUnit;
       public int BonusGold;
    }
    private Queue< SKilledMessage > QueueMessage = new Queue<SKilledMessage>();

    private TweenScale KilledTween;
    private UIPanel PnKilled;
    private UISprite SpIconAttackUnit;
    private UISprite SpIconDiedUnit;
    private UILabel LbMessage;
    private UILabel LbBonusGold;
    private UITextList ChatMessage;
    private UILabel LbAllyKillCount;
    private UILabel LbEnemyKillCount;
    private UILabel LbMainBonusGold;

    /// <summary>
    /// PushKillMessage uses the kill count itself as the index, clamped to the last entry, so a
    /// count of 9 shows index 4.
    /// </summary>
    private string[] KillCountMessage = new string[] { "FIRST KILL!!!", "DOUBLE KILL!!!", "TRIPLE KILL!!!", "QUADRA KILL!!!", "IMMORTAL WARRIORS!!" };
    public UISprite[] AllyWaitPartyIcon = new UISprite[2];
    public UISprite[] EnemyWaitPartyIcon = new UISprite[2];
    /// <summary>
    /// Running total of bonus gold for this battle; PushKillMessage adds each kill's gold here and
    /// redraws the top-left label from it.
    /// </summary>
    public CryptoFloat encryptedGoldBonus = new CryptoFloat("ArenaGoldBonus");

    /// <summary>
    /// The order matters: GC must be set before InitPartyUI and LoadOption, which both use it, and
    /// UICamera must be found before InitGamePlayUI looks up children under it.
    /// </summary>
    protected override void Init()
    {
	    switch( SceneController.Mode )
	    {
		case SceneController.EBattleMode.HeroVS:
		case SceneController.EBattleMode.FriendVS:
            GC = gameObject.GetComponent<GameController_BattleHero>();
			break;
	    default:
            GC = gameObject.GetComponent<GameController>();
			break;
        }

        UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

        InitPartyUI();
        InitGamePlayUI();

        StartCoroutine(StartTick());

		// Starting MsgTime at the current time lets the first queued banner show on the next
		// update.
		MsgTime = Time.time;
        // LoadOption runs after InitGamePlayUI because it sets the sprite on Button_GameSpeedUP,
        // which that method looks up.
        LoadOption();

        //<! 자동 재시작 액션을 추가 한다.
        Singleton<AutoStartBattleController>.instance.AttachAutoBattle( Button_Pause );
    }

    /// <summary>
    /// Fills the two wait-party slots for each side from the sixth and seventh unit entries
    /// (indexes 5 and 6) and hides a slot when there is no such unit. For example, 6 ally units
    /// show index 5 in Party1 and hide Party2. This needs a GameController_Arena7 on the same
    /// object as GC.
    /// </summary>
    protected override void InitPartyUI()
    {
        GameController_Arena7 gcArena7 = ((Component)GC).gameObject.GetComponent<GameController_Arena7>();;
      
        Panel_Party = GameObject.Find("Panel_PartyWaitAlly");
        AllyWaitPartyIcon[0] = Panel_Party.transform.FindChild("Party1/Icon_Unit").GetComponent<UISprite>();
        if (gcArena7.MyUnitsInfo.Count > 5)
        {
            AllyWaitPartyIcon[0].transform.FindChild("Icon_Class").GetComponent<UISprite>().spriteName = Utility.Game.GetClassIconName(gcArena7.MyUnitsInfo[5].ut.Res_Creature.Class);
            AllyWaitPartyIcon[0].spriteName = gcArena7.MyUnitsInfo[5].ut.Res_Creature.IconName;
        }
        else
        {
            AllyWaitPartyIcon[0].gameObject.SetActive(false);
        }
        AllyWaitPartyIcon[1] = Panel_Party.transform.FindChild("Party2/Icon_Unit").GetComponent< UISprite >();
        if (gcArena7.MyUnitsInfo.Count > 6)
        {
            AllyWaitPartyIcon[1].transform.FindChild("Icon_Class").GetComponent<UISprite>().spriteName = Utility.Game.GetClassIconName(gcArena7.MyUnitsInfo[6].ut.Res_Creature.Class);
            AllyWaitPartyIcon[1].spriteName = gcArena7.MyUnitsInfo[6].ut.Res_Creature.IconName;
        }
        else
        {
            AllyWaitPartyIcon[1].gameObject.SetActive(false);
        }

        // Panel_Party is reused for the enemy panel, so after this method the field points at the
        // enemy panel, not the ally one.
        Panel_Party = GameObject.Find("Panel_PartyEnemy");
        EnemyWaitPartyIcon[0] = Panel_Party.transform.FindChild("Party1/Icon_Unit").GetComponent<UISprite>();
        if (gcArena7.EnemysInfo.Count > 5)
        {
            EnemyWaitPartyIcon[0].transform.FindChild("Icon_Class").GetComponent<UISprite>().spriteName = Utility.Game.GetClassIconName(gcArena7.EnemysInfo[5].ut.Res_Creature.Class);
            EnemyWaitPartyIcon[0].spriteName = gcArena7.EnemysInfo[5].ut.Res_Creature.IconName;
        }
        else
        {
            EnemyWaitPartyIcon[0].gameObject.SetActive(false);
        }
        EnemyWaitPartyIcon[1] = Panel_Party.transform.FindChild("Party2/Icon_Unit").GetComponent<UISprite>();
        if (gcArena7.EnemysInfo.Count > 6)
        {
            EnemyWaitPartyIcon[1].transform.FindChild("Icon_Class").GetComponent<UISprite>().spriteName = Utility.Game.GetClassIconName(gcArena7.EnemysInfo[6].ut.Res_Creature.Class);
            EnemyWaitPartyIcon[1].spriteName = gcArena7.EnemysInfo[6].ut.Res_Creature.IconName;
        }
        else
        {
            EnemyWaitPartyIcon[1].gameObject.SetActive(false);
        }
    }

    protected override void InitGamePlayUI()
    {
        BtGameSpeedUP = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/Button_SpeedUP").GetComponent<UIButtonMessage>();
        Button_GameSpeedUP = BtGameSpeedUP.GetComponentInChildren<UISprite>();

        // SpeedCashUser becomes "1" when offline, or when online and any global buff with a
        // non-zero consumeType is BattleSpeedUp and passes CheckGlobalBuffCool; otherwise it stays
        // "0".
        SpeedCashUser = "0";
        if(Singleton<WebClientController>.instance.IsUsable)
        {
            for (int ii = 0; ii < Singleton<AccountInfo>.instance.gBuffArray.Length; ii++)
            {
                if (Singleton<AccountInfo>.instance.gBuffArray[ii].consumeType == 0)
                    continue;

                ResGlobalBuff globalBuff = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[ii].BuffIndex));
                if (globalBuff.BuffType == ResGlobalBuff.EBuffType.BattleSpeedUp && Singleton<AccountInfo>.instance.CheckGlobalBuffCool(ii))
                {
                    SpeedCashUser = "1";
                }
            }
        }
        else
        {
            // Arena전인데, 인터넷이 끊어진 경우.~!!!
            SpeedCashUser = "1";
        }

        // The saved speed is clamped to 3..5 when SpeedCashUser is "1" and to 0..1 otherwise, then
        // written back so LoadOption reads the clamped value. For example, a saved 4 becomes 1
        // without the buff, and a saved 0 becomes 3 with it.
        int iCurGameSpeed = PlayerPrefs.GetInt(StrPreMakeUp.GameSpeedUp);
        if (SpeedCashUser == "1")
        {
            iCurGameSpeed = Mathf.Min(iCurGameSpeed, 5);
            iCurGameSpeed = Mathf.Max(iCurGameSpeed, 3);
        }
        else
        {
            iCurGameSpeed = Mathf.Min(iCurGameSpeed, 1);
            iCurGameSpeed = Mathf.Max(iCurGameSpeed, 0);
        }
        PlayerPrefs.SetInt(StrPreMakeUp.GameSpeedUp, iCurGameSpeed);
        Button_Pause = UICamera.transform.FindChild("Anchor_TopRight/Panel_TopRight/Button_Pause").GetComponentInChildren< UISprite >();
        UIButton chatButton = UICamera.transform.FindChild("Anchor_TopRight/Panel_TopRight/Button_Chat").GetComponent< UIButton >();
        // The click handler is bound by method name, so renaming OnClickChat breaks the chat
        // button without any compile error.
        chatButton.onClick.Add(new EventDelegate(this, "OnClickChat"));
        Button_Chat = chatButton.transform.FindChild("Background").GetComponent< UISprite >();

        KilledTween = UICamera.transform.FindChild("Anchor_Top/PnKilled").GetComponent<TweenScale>();
        PnKilled = KilledTween.GetComponent<UIPanel>();
        SpIconAttackUnit = PnKilled.transform.FindChild("IconAttackUnit").GetComponent< UISprite >();
        SpIconDiedUnit = PnKilled.transform.FindChild("IconDiedUnit").GetComponent<UISprite>();
        LbMessage = PnKilled.transform.FindChild("LbMessage").GetComponent<UILabel>();
        LbBonusGold = PnKilled.transform.FindChild("LbBonusGold").GetComponent<UILabel>();
        // The kill banner starts invisible; only Update_PartyUI makes it visible.
        PnKilled.alpha = 0f;

        ChatMessage = UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BattleChat/ChatBodyPanel/DragObj/ChatList").GetComponent<UITextList>();

        LbMainBonusGold = UICamera.transform.FindChild("Anchor_TopLeft/PnGoldBonus/LbBonusGold").GetComponent<UILabel>();
        // Text_Builder is a shared buffer. Every use here ends by setting Length to 0, so the next
        // caller starts from an empty buffer.
        Text_Builder.AppendFormat(Localization.Get("TowerBonusLabel"), 0);
        LbMainBonusGold.text = Text_Builder.ToString();
        Text_Builder.Length = 0;

        // 캐릭터 이미지 로드
        InitUserInfoUI();
    }

    /// <summary>
    /// Fills the ally header from the local account. The enemy header is filled only when the web
    /// client is usable, from the arena start protocol. When offline, LbEnemyKillCount stays null,
    /// which is why SetKillCountEnemy checks it.
    /// </summary>
    private void InitUserInfoUI()
    {
        // 1. 내 정보
        Transform tTransform = UICamera.transform.FindChild("Anchor_Top/Panel/AllyInfo");
        UISprite sprite = tTransform.FindChild("SpPhoto").GetComponent<UISprite>();
        UILabel label = tTransform.FindChild("LbName").GetComponent<UILabel>();
        Text_Builder.AppendFormat("LV{0} ", Singleton<AccountInfo>.instance.Account.Level);
        Text_Builder.Append(Singleton<AccountInfo>.instance.Account.NickName);
        label.text = Text_Builder.ToString();
        Text_Builder.Length = 0;
        LbAllyKillCount = tTransform.FindChild("LbKillCount").GetComponent<UILabel>();
        LbAllyKillCount.text = "0";
		// The rank grade becomes a two-digit sprite name, for example grade 3 gives
		// "Icon_03_class".
		sprite.spriteName = string.Format("Icon_{0:D2}_class", Singleton<AccountInfo>.instance.Account.ArenaRankGrade);

		// 2. 상대방 정보
		if(Singleton<WebClientController>.instance.IsUsable)
		{
			WebProtocol_ArenaStart startProtocol = (WebProtocol_ArenaStart) Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));
			Transform eTransform = UICamera.transform.FindChild("Anchor_Top/Panel/EnemyInfo");
			sprite = eTransform.FindChild("SpPhoto").GetComponent<UISprite>();
			sprite.spriteName = string.Format("Icon_{0:D2}_class", startProtocol.EnemyGrade);


			label = eTransform.FindChild("LbName").GetComponent<UILabel>();
			Text_Builder.AppendFormat("LV{0} ", startProtocol.EnemyLevel);
			Text_Builder.Append(startProtocol.EnemyNickName);
			label.text = Text_Builder.ToString();
			Text_Builder.Length = 0;
			LbEnemyKillCount = eTransform.FindChild("LbKillCount").GetComponent<UILabel>();
			LbEnemyKillCount.text = "0";
		}
    }

    public void SetKillCountAlly( int KillCount )
    {
        LbAllyKillCount.text = KillCount.ToString();
    }

    public void SetKillCountEnemy( int KillCount )
    {
        if (LbEnemyKillCount != null)
            LbEnemyKillCount.text = KillCount.ToString();
    }

    protected override void Update_PartyUI()
    {
		// Only one banner is taken per update, and only once MsgTime has passed. While entries are
		// waiting, each one replaces the previous banner without a fade.
		if(QueueMessage.Count > 0 && MsgTime < Time.time)
		{
            //<! Kill Message를 출력한다.
			var message = QueueMessage.Dequeue();
            SpIconAttackUnit.spriteName = message.Attacker;
            SpIconDiedUnit.spriteName = message.DiedUnit;
            LbMessage.text = KillCountMessage[message.KillMessageIndex];
            // N0 adds group separators, so 1500 shows as "+1,500" under a culture that uses
            // commas.
            Text_Builder.AppendFormat("+{0:N0}", message.BonusGold);
            LbBonusGold.text = Text_Builder.ToString();
            Text_Builder.Length = 0;
            // The scale tween is reset before playing so every banner replays its pop-in from the
            // start.
            KilledTween.ResetToBeginning();
            KilledTween.Play();
			bMessagePlayed = true;
			MsgHideTime = 0f;
            PnKilled.alpha = 1f;
            // Pushing MsgTime one second ahead keeps the banner fully visible and also stops the
            // fade block below from running this frame.
            MsgTime = Time.time + 1f;
        }
        if (MsgTime < Time.time && bMessagePlayed)
		{
			MsgHideTime += Time.deltaTime;

			// Linear fade over 0.3 seconds; for example, a MsgHideTime of 0.15 gives alpha 0.5.
			PnKilled.alpha = Mathf.Lerp(1f, 0f, MsgHideTime / 0.3f);

			if (MsgHideTime > 0.3f)
			{
				PnKilled.alpha = 0f;
				bMessagePlayed = false;
			}
		}
    }

    public void PushKillMessage(int KillCount, string Attacker, string DiedUnit, int InBonusGold)
    {
        // A kill count of 1 or less queues no banner, but its gold is still added to the total
        // below.
        if (KillCount > 1f )
        {
            SKilledMessage message = new SKilledMessage();
            // KillCount 9 is clamped to KillCountMessage.Length - 1 = 4, the last message.
            message.KillMessageIndex = Mathf.Min(KillCountMessage.Length - 1, KillCount);
            message.Attacker = Attacker;
            message.DiedUnit = DiedUnit;
            message.BonusGold = InBonusGold;

            QueueMessage.Enqueue(message);
        }

		encryptedGoldBonus.value += InBonusGold;
        Text_Builder.AppendFormat(Localization.Get("TowerBonusLabel"), encryptedGoldBonus.value);
        LbMainBonusGold.text = Text_Builder.ToString();
        Text_Builder.Length = 0;
    }

    /// <summary>
    /// Adds one line to the battle chat list, built from the localized kill format string with the
    /// attacker and victim names.
    /// </summary>
    public void AddChatKill(string Attacker, string Died)
    {
        Text_Builder.AppendFormat(Localization.Get("ArenaMessageKill")
            , Attacker
            , Died);
        ChatMessage.Add(Text_Builder.ToString());
        Text_Builder.Length = 0;
    }

    public void AddChatSpawn(string SpawnUnit)
    {
        Text_Builder.AppendFormat(Localization.Get("ArenaMessageSpawn")
            , SpawnUnit);
        ChatMessage.Add(Text_Builder.ToString());
        Text_Builder.Length = 0;
    }

    /// <summary>
    /// These overrides replace the base friend, skill, auto, reason-text, drag and tab hooks with
    /// empty bodies, so those features do nothing in this mode.
    /// </summary>
    protected override void InitFriendUI()
    {
        
    }

    protected override void Update_FriendUI()
    {
        
    }

    protected override void InitSkillUI()
    {
        
    }

    protected override void Update_SkillUI()
    {
        
    }

    public override void OnClick_ActiveSkill1()
    {

    }

    public override void OnClick_ActiveSkill2()
    {

    }

    public override void OnClickAuto()
    {
        
    }

    protected override void ActiveSkillRot(bool bActive)
    {
        
    }

    protected override void Update_ReasonText()
    {
        
    }

	/// <summary>
	/// Always turns auto play on, whatever was saved. It then maps the saved speed to
	/// Time.timeScale and the speed button sprite; a value with no case leaves both unchanged.
	/// </summary>
	protected override void LoadOption()
	{
		int tempOption = 0;

		bIsAuto = true;
		GC.SetAutoPlay(bIsAuto);

		GameSpeedUp = (EGameSpeedUp)PlayerPrefs.GetInt(StrPreMakeUp.GameSpeedUp);
		switch (GameSpeedUp)
		{
		case EGameSpeedUp.NormalSpeed1X:
			Button_GameSpeedUP.spriteName = StrPreMakeUp.Speedup_Off;
			Time.timeScale = 1f;
			break;
		case EGameSpeedUp.CashSpeed1X:
			Button_GameSpeedUP.spriteName = StrPreMakeUp.Speed2X_Off;
			Time.timeScale = 1f;
			break;
		case EGameSpeedUp.NormalSpeed1HalfX:
		case EGameSpeedUp.CashSpeed1HalfX:
			Button_GameSpeedUP.spriteName = StrPreMakeUp.Speedup_On;
			Time.timeScale = 1.4f;
			break;
		case EGameSpeedUp.CashSpeed2X:
			Button_GameSpeedUP.spriteName = StrPreMakeUp.Speed2X_On;
			Time.timeScale = 2f;
			break;
		}

		// Each display option defaults to on (1) and is saved the first time it is missing, so
		// later runs read the stored value.
		if (PlayerPrefs.HasKey(StrPreMakeUp.AlwaysShowHPBar))
			tempOption = PlayerPrefs.GetInt(StrPreMakeUp.AlwaysShowHPBar);
		else
		{
			PlayerPrefs.SetInt(StrPreMakeUp.AlwaysShowHPBar, 1);
			tempOption = 1;
		}
		bIsAlwaysShowHPBar = (tempOption == 0) ? false : true;

		if (PlayerPrefs.HasKey(StrPreMakeUp.ShowBuffIcon))
			tempOption = PlayerPrefs.GetInt(StrPreMakeUp.ShowBuffIcon);
		else
		{
			PlayerPrefs.SetInt(StrPreMakeUp.ShowBuffIcon, 1);
			tempOption = 1;
		}
		bIsShowBuffIcon = (tempOption == 0) ? false : true;

		if (PlayerPrefs.HasKey(StrPreMakeUp.ShowDamage))
			tempOption = PlayerPrefs.GetInt(StrPreMakeUp.ShowDamage);
		else
		{
			PlayerPrefs.SetInt(StrPreMakeUp.ShowDamage, 1);
			tempOption = 1;
		}
		bIsShowDamage = (tempOption == 0) ? false : true;

		if (PlayerPrefs.HasKey(StrPreMakeUp.GraphicEffectQuality))
			tempOption = PlayerPrefs.GetInt(StrPreMakeUp.GraphicEffectQuality);
		else
		{
			PlayerPrefs.SetInt(StrPreMakeUp.GraphicEffectQuality, 1);
			tempOption = 1;
		}
		EffectPool.bIsEffectQuality = (tempOption == 0) ? false : true;

		// Applies the flags read above.
		UpdateShowOption();
	}


    /// <summary>
    /// True only when nothing is queued and no banner is showing or fading, meaning every kill
    /// banner has fully finished.
    /// </summary>
    public bool EmptyMessageQueue()
    {
        return (QueueMessage.Count == 0 && !bMessagePlayed);
    }

    /// <summary>
    /// Player input is ignored here; the only job is to drop a dead owner and stop all effects, and
    /// it does nothing at all while GC has no effect interface.
    /// </summary>
    protected override void UpdateInput()
    {
        if (GC.EffInterface == null)
            return;

        if (Owner != null && Owner.bIsDied == true)
        {
            SetOwner(null);
            GC.EffInterface.StopAllEffect();
        }
    }

    protected override void DragUpdate()
    {

    }

    protected override void TabPartyUnit()
    {

    }

}
