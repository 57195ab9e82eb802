/*
 * Requests a ranking page and hands its rows to the caller. The caller sets rankType, rangeMin,
 * rangeMax and searchScope, then Request posts them with the account's guild id and picks one of
 * four reply handlers by rank type. Player rankings fill RankList, while the two guild tower
 * rankings are passed row by row to GuildRankDele or GuildMedalDele. Ack maps three server codes
 * to a FailedReason, which Completed turns into a message box.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_RankingSearch : WebProtocol
{
    /// <summary>
    /// Set in Ack from codes 893, 1087 and 1091 and read in Completed; Reset puts it back to None.
    /// </summary>
    private FailedReason Reason = FailedReason.None;
    public List<UserRankInfo> RankList = new List<UserRankInfo>();

    /// <summary>
    /// Receives one guild tower medal row: guild id, name, mark, rank and six trophy counts.
    /// </summary>
    public delegate void SetGuildRankMedalDelegate(string InUID, string InName, string InIconName, int InRank,
        int trophy1, int trophy2, int trophy3, int trophy4, int trophy5, int trophy6);

    public delegate void SetGuildRankelegate(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, 
        string InName, string InIconName, int InRank, long InPoint);

    /// <summary>
    /// These must be assigned before Request for their rank types; when one is null, the rows for
    /// that type are ignored.
    /// </summary>
    public SetGuildRankMedalDelegate GuildMedalDele;
    public SetGuildRankelegate GuildRankDele;

    private ERankSearchType RankType;
    private int RangeMin;
    private int RangeMax;
    private ESearchScope SearchScope;

    public WebProtocol_RankingSearch()
    {
        fWaitingIndicatorDelayTime = 0;
    }

    public ERankSearchType rankType
    {
        get { return RankType; }
        set { RankType = value; }
    }

    public int rangeMin
    {
        get { return RangeMin; }
        set { RangeMin = value; }
    }

    public int rangeMax
    {
        get { return RangeMax; }
        set { RangeMax = value; }
    }

    public ESearchScope searchScope
    {
        get { return SearchScope; }
        set { SearchScope = value; }
    }

    protected override void Reset()
    {
        Reason = FailedReason.None;
        RankList.Clear();
        base.Reset();
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
        {
            return false;
        }

        List<Parameter> parameters = new List<Parameter>();
        // Enums are sent as their numbers: rank_type runs from 0 for HeroBattle to 5 for
        // ArenaRank, and b_is_friend is 0 for AllUser and 1 for OnlyFriendUser.
        parameters.Add(new Parameter("rank_type", ((int)RankType).ToString()));
        parameters.Add(new Parameter("min", RangeMin.ToString()));
        parameters.Add(new Parameter("max", RangeMax.ToString()));
        parameters.Add(new Parameter("b_is_friend", ((int)SearchScope).ToString()));
        // The guild id is sent for every rank type, not only for guild rankings.
        parameters.Add(new Parameter("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
        parameters.Add(new Parameter("packet_type", "54"));
        // GuildTowerGuildRank, GuildTowerMedalRank and ArenaRank have their own handlers;
        // HeroBattle, TowerDefence and GuildTowerMemberRank share Ack_SearchRank.
        switch (RankType)
        {
            case ERankSearchType.GuildTowerGuildRank:
                StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_GuildRank)));
                break;
            case ERankSearchType.GuildTowerMedalRank:
                StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_GuildTowerMedalRank)));
                break;
            case ERankSearchType.ArenaRank:
                StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_ArenaRank)));
                break;
            default:
                StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_SearchRank)));
                break;
        }
        return true;
    }

    void Ack_SearchRank(bool bError, string result)
    {
        Ack(bError, result);
        // A non-zero code still calls Succeed, with no rows added to RankList.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        SimpleJSON.JSONNode RAW_JsonRankList = JsonData_Ack["rank_list"];
        for (int i = 0; i < RAW_JsonRankList.Count; i++)
        {
            SimpleJSON.JSONNode item = RAW_JsonRankList[i];
            UserRankInfo Rank = new UserRankInfo();
            Rank.UID = item["user_seq"].Value;
            // Points are read as float and truncated, so 1234.9 becomes 1234.
            Rank.Point = (int)item["point"].AsFloat;
            Rank.Rank = item["rank"].AsInt;
            Rank.NickName = item["nickname"].Value;
            Rank.Level = item["level"].AsInt;
            Rank.ResIndex = item["hero_index"].AsInt;
            RankList.Add(Rank);
        }

        Succeed(result);
    }
    
    /// <summary>
    /// Orders two rank entries. The same UID compares equal, a higher Point sorts first, and equal
    /// points fall back to string.Compare on NickName. For example, points 500 and 300 give -1,
    /// putting the 500 entry ahead.
    /// </summary>
    int FriendRankSortDelegate(UserRankInfo u1, UserRankInfo u2)
    {
        if (u1.UID == u2.UID)
        {
            return 0;
        }

        if (u1.Point > u2.Point)
        {
            return -1;
        }
        else if (u1.Point < u2.Point)
        {
            return 1;
        }

        return string.Compare(u1.NickName, u2.NickName);
    }

    void Ack_GuildTowerMedalRank(bool bError, string result)
    {
        Ack(bError, result);

        // Without a medal delegate the rows are not parsed at all and the call goes straight to
        // Succeed.
        if( ErrorCode != 0 || GuildMedalDele == null )
        {
            Succeed(result);
            return;
        }
        SimpleJSON.JSONNode RAW_JsonRankList = JsonData_Ack["rank_list"];

        for (int i = 0; i < RAW_JsonRankList.Count; i++)
        {
            SimpleJSON.JSONNode item = RAW_JsonRankList[i];
		
            GuildMedalDele.Invoke(item["guild_seq"].Value, item["guildname"].Value, item["guildmark"].Value, item["rank"].AsInt,
                item["trophy1"].AsInt, item["trophy2"].AsInt, item["trophy3"].AsInt, item["trophy4"].AsInt, item["trophy5"].AsInt, item["trophy6"].AsInt);
        }

        Succeed(result);
    }

    void Ack_GuildRank(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0 || GuildRankDele == null)
        {
            Succeed(result);
            return;
        }

        SimpleJSON.JSONNode RAW_JsonRankList = JsonData_Ack["rank_list"];
        for (int i = 0; i < RAW_JsonRankList.Count; i++)
        {
            SimpleJSON.JSONNode item = RAW_JsonRankList[i];

            // An is_auto value of 1 becomes true and any other number false; point is read as
            // double and cast to long.
            GuildRankDele.Invoke(item["uid"].Value, item["member_count"].AsInt, item["max_member"].AsInt,
                item["is_auto"].AsInt == 1, item["guildname"].Value, item["guildmark"].Value, 
                item["rank"].AsInt, (long)item["point"].AsDouble);
        }

        Succeed(result);
    }

    void Ack_ArenaRank(bool bError, string result)
    {
        Ack(bError, result);
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        SimpleJSON.JSONNode RAW_JsonRankList = JsonData_Ack["rank_list"];
        for (int i = 0; i < RAW_JsonRankList.Count; i++)
        {
            SimpleJSON.JSONNode item = RAW_JsonRankList[i];
            UserRankInfo Rank = new UserRankInfo();
            Rank.UID = item["user_seq"].Value;
            Rank.Point = (int)item["point"].AsFloat;
            Rank.Rank = item["rank"].AsInt;
            Rank.NickName = item["nickname"].Value;
            Rank.Level = item["level"].AsInt;
            // For friend rankings the grade comes from local data. The player's own row uses the
            // account's ArenaRankGrade, other rows use the matching friend's ArenaRank, and a row
            // whose UID is not a known friend keeps the default grade. Otherwise the reply's grade
            // is cast to byte.
            if(SearchScope == ESearchScope.OnlyFriendUser)
            {
                if (Rank.UID == Singleton<AccountInfo>.instance.Account.UID)
                {
                    Rank.ArenaGrade = Singleton<AccountInfo>.instance.Account.ArenaRankGrade;
                }
                else
                {
                    FriendInfo fInfo = Singleton<AccountInfo>.instance.FindFriend(Rank.UID);
                    if(fInfo != null)
                    {
                        Rank.ArenaGrade = fInfo.ArenaRank;
                    }
                }
            }
            else
            {
                Rank.ArenaGrade = (byte)item["grade"].AsInt;
            }

            Rank.ResIndex = item["hero_index"].AsInt;
            RankList.Add(Rank);
        }

        Succeed(result);
    }
    
    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {            
            // A transport error always becomes ErrorCode_CannotConnect, whatever the text in
            // result.
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);

		// Code 0 passes. Codes 893, 1087 and 1091 record a reason and then become
		// ErrorCode_HandledException, and any other code calls Failed and is returned unchanged.
		// For example, 1087 sets HeroBattleCalcTime, the reply handler then calls Succeed, and
		// when Completed runs it shows the NotTimeHeroMode box.
		switch(ErrorCode)
		{
			case 0:
			    break;
			case 893:
			    Reason = FailedReason.GuildRankCalcTime;
			    break;
			case 1087:
			    Reason = FailedReason.HeroBattleCalcTime;
			    break;
			case 1091:
			    Reason = FailedReason.TowerCalcTime;
			    break;
			default:
			    Failed(ErrorCode.ToString());
			    return ErrorCode;
		}	        				
        
        if (ErrorCode != 0)
        {
            ErrorCode = ErrorCode_HandledException;
        }

        return ErrorCode;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        // Only the three calc-time reasons show a box, and None shows nothing. Each box is a
        // confirm box with centred text and the lobby click sound.
        switch (Reason)
        {
            case FailedReason.GuildRankCalcTime:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeGuildPresent"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
            case FailedReason.HeroBattleCalcTime:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeHeroMode"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
            case FailedReason.TowerCalcTime:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeTowerDefence"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
        }        
    }

    /// <summary>
    /// The order fixes the numbers sent as rank_type, so inserting or reordering values changes
    /// what the server receives.
    /// </summary>
    public enum ERankSearchType
    {
        HeroBattle, // 영역전
        TowerDefence, // 디펜스
        GuildTowerGuildRank,
        GuildTowerMedalRank,
        GuildTowerMemberRank,
        ArenaRank
    };

    /// <summary>
    /// Sent as b_is_friend; OnlyFriendUser also makes Ack_ArenaRank take grades from local account
    /// data.
    /// </summary>
    public enum ESearchScope
    {
        AllUser,
        OnlyFriendUser
    }

    /// <summary>
    /// Reasons recorded by Ack for Completed to report.
    /// </summary>
    enum FailedReason
    {
        None,
        HeroBattleCalcTime,
        TowerCalcTime,
        GuildRankCalcTime
    }
}
