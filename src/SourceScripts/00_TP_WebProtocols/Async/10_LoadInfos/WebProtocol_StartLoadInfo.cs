/*
 * Loads the player's startup state from a single server reply to packet type 6. It spreads that
 * state across the AccountInfo singleton, resource tables and static game settings.
 * Ack_StartLoadInfo runs the section parsers in a fixed order: account, deck, map experience,
 * guild, hero book, server values, then promotions. The first section that returns false ends the
 * handling, so later sections are not applied, while earlier ones keep what they wrote. Guild
 * member IDs, promotion banners and unseen notices go into this object's own collections, which
 * Reset empties. PromotionInfo is the image-and-link pair stored for each banner.
 */
using SimpleJSON;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Pairs a banner image address with the address opened on click. StartLoadInfo creates one only
/// when both strings are non-empty.
/// </summary>
public class PromotionInfo
{

    private string ImageURL;

    private string LinkURL;

    public
    PromotionInfo(string InImageURL, string InLinkURL)
    {
        this.ImageURL = InImageURL;
        this.LinkURL = InLinkURL;
    }

    /// <summary>
    /// URL에 쓰일 이미지 주소
    /// </summary>
    public string imageURL
    {
        set { ImageURL = value; }
        get { return ImageURL; }
    }

    /// <summary>
    /// 클릭시에 이동할 사이트 주소
    /// </summary>
    public string linkURL
    {
        set { LinkURL = value; }
        get { return LinkURL; }
    }


}

public class WebProtocol_StartLoadInfo : WebProtocol
{
	
	/// <summary>
	/// Filled only when the reply carries guild info. It holds user_seq values in the world version
	/// and memberaccountid values otherwise.
	/// </summary>
	public List<string>             GuildMembers = new List<string>();
	public List<PromotionInfo>		URLs = new List<PromotionInfo>();
	/// <summary>
	/// Maps notice idx to content, only for notices whose idx is not among the ten saved in
	/// PlayerPrefs.
	/// </summary>
	public Dictionary<int, string>	Notices = new Dictionary<int, string>();
	
	public
	WebProtocol_StartLoadInfo()
	{
		
	}
	
	/// <summary>
	/// Emptying the collections keeps entries from an earlier reply out of the next one.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		GuildMembers.Clear();	
		URLs.Clear();
		Notices.Clear();
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		// post
		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();
		parameters.Add(new WebProtocol.Parameter("os", "2"));
		parameters.Add(new WebProtocol.Parameter("packet_type", "6"));
		
		StartCoroutine(httpPost(parameters, Ack_StartLoadInfo));
		
		return true;
	}
	
	/// <summary>
	/// GetValueState is the only section that reports its own failure, setting ErrorCode and
	/// calling Failed itself. For that reason its caller just returns, while every other section's
	/// failure is reported here with Failed(result).
	/// </summary>
	void Ack_StartLoadInfo(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != 0)
		{
			return;
		}
		
		// 유저 정보
		if (!GetAccountInfo(JsonData_Ack["user_info"]))
		{
			Failed(result);
			return;
		}
		
		// 덱 정보
		if (!GetDeckInfo(JsonData_Ack["hero_deck_info"]))
		{
			Failed(result);
			return;
		}

		// 스토리 모드 경험치 정보
		if (!LoadStoryModeExp(JsonData_Ack["rankinfo"]))
		{
			Failed(result);
			return;
		}
		
		// 길드 정보
		if (!MyGuildInfo(JsonData_Ack["guild"]))
		{
			Failed(result);
			return;
		}
		
		// 영웅 도감
		if (!LoadHeroBook(JsonData_Ack["picktorialbook"]))
		{
			Failed(result);
			return;
		}
		
		// 기타 수치 정보
		if (!GetValueState(JsonData_Ack["server_info"]))
			return;
		
		// 공지 & 이벤트
		if (!PromotionInfo(JsonData_Ack["notice_event"]))
		{
			Failed(result);
			return;
		}

		//마트 핸들러 시작
		MATHandler.Login();
		// Reached only after every section succeeded, so this handler and the one started just
		// before it run only on a complete load, right before Succeed.
		Singleton<AdFrescaHandler>.instance.AdFrescaStart();
		
		Succeed(result);
	}
	
	// 유저 정보
	bool GetAccountInfo(JSONNode data)
	{
		// The UID is read before ResetAccount and written back afterwards, so the account keeps
		// the same UID whatever the reset does.
		string UID = Singleton<AccountInfo>.instance.Account.UID;
		
		Singleton<AccountInfo>.instance.ResetAccount();
		
		Singleton<AccountInfo>.instance.Account.UID = UID;
		Singleton<AccountInfo>.instance.Account.NickName = data["nickname"].Value;
		Singleton<AccountInfo>.instance.Account.Level = data["level"].Value;
		// PrevLevel starts equal to Level, so the two differ only after later code changes one of
		// them.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.Exp = data["exp"].Value;
		Singleton<AccountInfo>.instance.Account.Gem = data["crystal"].Value;
		Singleton<AccountInfo>.instance.Account.Key = data["game_key"].Value;
		Singleton<AccountInfo>.instance.Account.Key_Max = data["game_key_max"].Value;
		Singleton<AccountInfo>.instance.Account.Heart = data["heart"].Value;
		Singleton<AccountInfo>.instance.Account.Heart_Max = data["heart_max"].Value;
		Singleton<AccountInfo>.instance.Account.Gold = data["gold"].Value;
		Singleton<AccountInfo>.instance.Account.Hammer = data["hammer"].Value;
		Singleton<AccountInfo>.instance.Account.DeckIndex = data["deck"].Value;
		Singleton<AccountInfo>.instance.Account.Guild_ID = data["guild_seq"].Value;
		Singleton<AccountInfo>.instance.Account.GuildPresentGrade = data["guild_present_grade"].AsInt;
		// TryParse uses the current culture. A missing or unparsable time becomes
		// DateTime.MinValue instead of throwing.
		if (!System.DateTime.TryParse(data["guild_present_valid_time"].Value, out Singleton<AccountInfo>.instance.Account.GuildPresentValidTime))
			Singleton<AccountInfo>.instance.Account.GuildPresentValidTime = System.DateTime.MinValue;
		
		Singleton<AccountInfo>.instance.Account.RemainedSpeedUP = data["two_rate_battle_rest_time"].Value;
		Singleton<AccountInfo>.instance.Account.RemainedExpUP = data["exp_up_rest_time"].Value;
		Singleton<AccountInfo>.instance.Account.RemainedMegaphone = data["loudspeaker_rest_time"].Value;
		Singleton<AccountInfo>.instance.Account.PurchasePointMonth = data["use_crystal_this_month"].Value;
		Singleton<AccountInfo>.instance.Account.PurchasePointAllTime = data["acc_use_crystal"].Value;
		
		Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap	= data["last_stage"].AsInt;
		Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor = data["infinite_tower"].AsInt;
		Singleton<AccountInfo>.instance.Account.Friend_InviteNum = data["katok_friend_count"].Value;
		Singleton<AccountInfo>.instance.Account.Friend_CommendedNum = data["friend_recommand_count"].Value;
		Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day = data["tower_defense_join_day"].Value;
		Singleton<AccountInfo>.instance.Account.Relic_CurrentStep = data["relic_explore_progress_stage"].AsInt;
		Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num = data["relic_explore_anc_relic_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = data["relic_explore_magic_meal_count"].AsInt;
		
		Singleton<AccountInfo>.instance.Account.SharedHeroUID = data["hero_share_seq"].Value;
		Singleton<AccountInfo>.instance.Account.TutorialStep = data["tutorial_step"].Value;
		Singleton<AccountInfo>.instance.Account.TutorialStep2 = data["tutorial_re_step"].AsInt;
		Singleton<AccountInfo>.instance.Account.AccountSanction = data["account_deter"].Value;
		Singleton<AccountInfo>.instance.Account.MaxItemInvenCount = data["item_inventory_count"].AsFloat;
		Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount = data["hero_inventory_count"].AsFloat;
		// Parsed with the current culture, unlike the server values in GetValueState, which are
		// parsed with InvariantCulture.
		Singleton<AccountInfo>.instance.Account.Key_PassedTimeAfterUpdated = float.Parse(data["key_time"].Value);
		Singleton<AccountInfo>.instance.Account.AllowRecvMsg = data["msg_recv"].AsInt == 1;
		Singleton<AccountInfo>.instance.Account.FriendDeleteCount = data["friend_daily_delete_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.FriendBattleKey = data["friend_battle_get_key_count"].AsInt;

		Singleton<AccountInfo>.instance.Account.bFristRecharge = (data["first_buy_cash"].AsInt > 0);

		Singleton<AccountInfo>.instance.Account.ArenaRankGrade = (byte)data["champions_grade"].AsInt;

		// 레벨업 보상
		Singleton<AccountInfo>.instance.Account.NewbieRewardIndex = data["levelup_reward"].AsInt;
		
		// VIP
		Singleton<AccountInfo>.instance.Account.VIPExp = data["vip_point"].AsInt;
		Singleton<AccountInfo>.instance.Account.VIPLevel = data["vip_level"].AsInt;

		//무료 상품 쿨타임
		JSONNode FreeShopList = data["free_shop_cooltime"];
		// Same upsert as the shop list reply: listed items are overwritten or added, and unlisted
		// items keep their previous cooldown.
		for(int freeIndex = 0; freeIndex < FreeShopList.Count; freeIndex++)
		{
			var ItemData = FreeShopList[freeIndex];
			int ItemID = ItemData["item_index"].AsInt;
			if(Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey(ItemID) == false)
			{
				Singleton<AccountInfo>.instance.FreeShopCool.Add(ItemID, ItemData["cooltime"].Value);
			}
			else
			{
				Singleton<AccountInfo>.instance.FreeShopCool[ItemID] = ItemData["cooltime"].Value;
			}
		}

		//레벨별 상점 혜택 확인
		ResVipExp VipLevel = ResouceManager.instance.GetVIPExp(Singleton<AccountInfo>.instance.Account.VIPLevel);
		// The three VIP limits are set only when the VIP table has a row for the level. Otherwise
		// they are not touched here.
		if(VipLevel != null)
		{
			Singleton<AccountInfo>.instance.Account.HeroBattleMax = VipLevel.arenaMax;
			Singleton<AccountInfo>.instance.Account.ArenaMax = VipLevel.champsMax;
			Singleton<AccountInfo>.instance.Account.Relic_TicketMax = VipLevel.relicMax;
		}

		// Returns true on every path, so this section never stops the load through its return
		// value.
		return true;
	}
	
	//덱 정보
	bool GetDeckInfo(JSONNode data)
	{
		// The deck is reset first. Each entry then places its hero_seq at its party and slot
		// through SetDeckInfo.
		Singleton<AccountInfo>.instance.ResetDeckInfo();
		
        JSONNode HeroDeck = data["load_hero_deck"];

        for (int i = 0; i < HeroDeck.Count; ++i )
        {
			JSONNode HeroData = HeroDeck[i];

			string HeroSeq = HeroData["hero_seq"].Value;
			int InParty, InSlot;
			InParty = HeroData["party"].AsInt;
			InSlot = HeroData["slot"].AsInt;
			Singleton<AccountInfo>.instance.SetDeckInfo(InParty, InSlot, HeroSeq);
		}

		return true;
	}
	
	bool LoadStoryModeExp(JSONNode data)
	{
		// rankinfo is read as a list of map entries. Entries whose map_index has no ResMap are
		// skipped.
		for (int i = 0; i < data.Count; ++i)
		{
			JSONNode MapData = data[i];
			
			ResMap ResMap = ResouceManager.instance.GetResMap(MapData["map_index"].AsInt);
			
			if ( ResMap != null)
			{
				ResMap.MapEXP = MapData["exp"].AsInt;
			}
		}

		return true;

	}
	
	bool LoadHeroBook(JSONNode data)
	{
		// Entries are added without clearing the book first, and master above 0 marks the hero as
		// mastered.
		JSONNode HeroBook = data["load_pictorialbook"];
		for ( int i = 0; i < HeroBook.Count; ++i )
		{
			JSONNode HeroData = HeroBook[i];
			int HeroID = HeroData["hero_index"].AsInt;
			bool IsMaster = (HeroData["master"].AsInt > 0) ? true : false;
			
			Singleton<AccountInfo>.instance.AddHeroBookItem(HeroID, IsMaster);
		}

		return true;
	}
	
	bool GetValueState(JSONNode data)
	{
		// These values overwrite static settings shared by the whole game, not fields on this
		// protocol object.
		Launch.LaunchConfig.ContentVersion = data["client_ver"].AsFloat;
		Utility.Game.DefenceGold = data["boss_defence_gold"].AsInt;
		
		Utility.Game.BattleHeroMeleeRate = data["battle_hero_melee_rate"].AsInt;
		Utility.Game.BattleHeroRangeRate = data["battle_hero_range_rate"].AsInt;
		Utility.Game.BattleHeroMeleeSeconds = data["melee_changed_seconds"].AsInt;
		Utility.Game.BattleHeroRangeSeconds = data["range_changed_seconds"].AsInt;
		
		Utility.Game.ArenaHeroMeleeRate = data["arena_melee_rate"].AsInt;
		Utility.Game.ArenaHeroRangeRate = data["arena_range_rate"].AsInt;
		Utility.Game.ArenaHeroMeleeSeconds = data["arena_melee_changed_seconds"].AsInt;
		Utility.Game.ArenaHeroRangeSeconds = data["arena_range_changed_seconds"].AsInt;
		
		// Client - Server 간 정보로 수치 검사
		Unit.checkMinMulti.value = float.Parse(data["mindmg_multiply"].Value, System.Globalization.CultureInfo.InvariantCulture);
		Unit.checkMaxLevel10.value = float.Parse(data["lv_10_maxdmg"].Value, System.Globalization.CultureInfo.InvariantCulture);
		Unit.checkMaxLevel20.value = float.Parse(data["lv_20_maxdmg"].Value, System.Globalization.CultureInfo.InvariantCulture);
		Unit.checkMaxLevel33.value = float.Parse(data["lv_33_maxdmg"].Value, System.Globalization.CultureInfo.InvariantCulture);
		Unit.checkCriticalMulti.value = float.Parse(data["cri_thing_multiply"].Value, System.Globalization.CultureInfo.InvariantCulture);
		HackChecker.strExtraMulti = data["speed_hack_multiply"].Value;
		
		//자동 진행 스테이지 설정
		Utility.Game.AutoRestartLevel = data["auto_restart_level"].AsInt;

		Utility.Game.GuideLastStage = data["guide_last_stage"].AsInt;
		
		// The speed multiplier is stored as the raw string and parsed here only for the range
		// check below.
		float speedMulti = float.Parse(HackChecker.strExtraMulti, System.Globalization.CultureInfo.InvariantCulture);
		// Any of the six values below 0.1 rejects the load. For example, mindmg_multiply "0.05"
		// fails. The statics assigned above keep the values just written.
		if(Unit.checkMinMulti.value < 0.1 || Unit.checkMaxLevel10.value < 0.1 || Unit.checkMaxLevel20.value < 0.1 || 
			Unit.checkMaxLevel33.value < 0.1 || Unit.checkCriticalMulti.value < 0.1 || speedMulti < 0.1)
		{
			// Failure is reported here with its own ErrorCode and message, which is why the caller
			// skips Failed.
			ErrorCode = ErrorCode_CannotConnect;
			Failed("Not Receive");
			return false;
		}
		
		return true;
	}

	bool PromotionInfo(JSONNode data)
	{
		//--------------------------------------------------
		//Promotion --> Button

		var PromotionList = data["url_event_list"];

		// A banner needs both a url and an image. An entry missing either is dropped.
		for ( int i = 0; i < PromotionList.Count; ++i )
		{
			var Prnode = PromotionList[i];

			if (string.IsNullOrEmpty(Prnode["url"].Value) || string.IsNullOrEmpty(Prnode["image"].Value))
				continue;

			PromotionInfo info = new PromotionInfo(Prnode["image"].Value, Prnode["url"].Value);
			URLs.Add(info);
		}
		
		//--------------------------------------------------
		//Promotion --> Scrolll Msg

		var NoticeList = data["notice_list"];

		for ( int i = 0; i < NoticeList.Count; ++i )
		{
			var Nnode = NoticeList[i];

			bool bCheck = true;
			int LastSeq = Nnode["idx"].AsInt;

			// Checks the saved keys Notice00 to Notice09 ("{0:D2}" pads, so j = 3 gives Notice03).
			// A notice whose idx matches any stored value counts as seen. Because an absent key
			// reads as 0, a notice with idx 0 is always treated as seen.
			for ( int j = 0; j < 10; ++j )
			{
				string saveKey;
				int cNum;
				
				saveKey = string.Format( "Notice{0:D2}", j );

				if ( UnityEngine.PlayerPrefs.HasKey( saveKey ) )
					cNum = UnityEngine.PlayerPrefs.GetInt( saveKey );
				else
					cNum = 0;

				if ( cNum == LastSeq )
				{
					bCheck = false;
					break;
				}
			}

			// 공지사항에 등록되지 않음
			if ( bCheck )
				Notices.Add( LastSeq, Nnode["content"].Value );
		}
		
		return true;
	}
	
	/// <summary>
	/// The member list is cleared up front. Only the first element of guild_info is used.
	/// </summary>
	bool MyGuildInfo(JSONNode data)
	{
		GuildInfo Guild = Singleton<AccountInfo>.instance.Guild;
		Guild.userList.Clear();

		JSONNode GuildInfo = data["guild_info"];
		if (GuildInfo.Count > 0)
		{
			// The refresh time is recorded in local time and only when guild data is present.
			Singleton<AccountInfo>.instance.RefreshGuildInfoTime = System.DateTime.Now;
			var c_GuildInfo = GuildInfo[0];
			
			// The guild ID comes from guild_seq in the world version and from uid otherwise,
			// matching the member ID choice below.
			if(Launch.LaunchConfig.IsWorldVersion())
				Guild.UID = c_GuildInfo["guild_seq"].Value;
			else
				Guild.UID = c_GuildInfo["uid"].Value;

			Guild.Name = c_GuildInfo["guildname"].Value;
			Guild.MarkIcon = c_GuildInfo["guildmark"].Value;
			Guild.HeartCount = c_GuildInfo["guildheart"].AsInt;
			Guild.Notice = c_GuildInfo["guildmessage"].Value;
			Guild.gtdPoint = 0;			// GTDPoint 제거로 인한 0처리
			Guild.trophy1 = c_GuildInfo["trophy1"].AsInt;
			Guild.trophy2 = c_GuildInfo["trophy2"].AsInt;
			Guild.trophy3 = c_GuildInfo["trophy3"].AsInt;
			Guild.trophy4 = c_GuildInfo["trophy4"].AsInt;
			Guild.trophy5 = c_GuildInfo["trophy5"].AsInt;
			Guild.trophy6 = c_GuildInfo["trophy6"].AsInt;
			Guild.Grade = c_GuildInfo["guildgrade"].AsInt;
			Guild.Ranking = c_GuildInfo["guildranking"].AsInt;
			Guild.GuildMaxUserCount = c_GuildInfo["max_member"].AsInt;
			Guild.GuildRaidMaxJoinCount = c_GuildInfo["max_guild_raid_count"].AsInt;
			//자동가입여부
			Guild.AutoJoinFlag = c_GuildInfo["is_auto"].AsInt == 1 ? true : false;
			Guild.BoardNotice = c_GuildInfo["board_message"].Value;
			
            // Overwrites the guild_seq that GetAccountInfo stored earlier, so this section must
            // run after the account section.
            Singleton<AccountInfo>.instance.Account.Guild_ID = Guild.UID;

			var UserList = data["enter_guild"];

			// Member IDs go into this protocol's GuildMembers, not into Guild.userList, which
			// stays empty here.
			for ( int i = 0; i < UserList.Count; ++i )
			{
				if(Launch.LaunchConfig.IsWorldVersion())
					GuildMembers.Add(UserList[i]["user_seq"].Value);
				else
					GuildMembers.Add(UserList[i]["memberaccountid"].Value);
			}
		}
		else
		{
			// 길드 정보를 가져오지 못했습니다.
			InitGuildInfo();
		}
		
		// Returns true whether or not a guild was found, so guild data never stops the load.
		return true;
	}

	// 길드 정보 초기화
	void InitGuildInfo()
	{
		Singleton<AccountInfo>.instance.Account.Guild_ID = "0";
		Singleton<AccountInfo>.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Normal;
		Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore = string.Empty;
		
		GuildInfo GuildInfo = Singleton<AccountInfo>.instance.Guild;
		GuildInfo.userList.Clear();
		GuildInfo.UID = string.Empty;
		GuildInfo.Name = string.Empty;
		GuildInfo.MarkIcon = string.Empty;
		GuildInfo.HeartCount = 0;
		GuildInfo.Notice = string.Empty;
		GuildInfo.gtdPoint = 0;
		GuildInfo.trophy1 = 0;
		GuildInfo.trophy2 = 0;
		GuildInfo.trophy3 = 0;
		GuildInfo.trophy4 = 0;
		GuildInfo.trophy5 = 0;
		GuildInfo.trophy6 = 0;
		GuildInfo.Grade = 0;
		GuildInfo.Ranking = 0;
	}
}
