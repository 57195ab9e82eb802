/*
 * Defines one message row with an int category and type, an item index, an icon choice and body
 * text.
 */
using UnityEngine;

[System.Serializable]
public class ResMessage {
    public enum ECategory
    {
        None                = 0,
        HeroBattle          = 1,
        TowerDefence        = 2,
        GuildRaid           = 3,
        FriendHeart         = 4,
        AntiqueMode         = 5,
        GuildMaster         = 6,
        System              = 7,
        FriendInvite        = 8,
        GuildRaidMember     = 9,
        FriendRecomend      = 10,
        DailyCheck          = 11,   // 출석
        TutorialMsg         = 12,
        FriendMentee        = 19,
        StoryGradeReward    = 22,
    }

    public enum EIconName
    {
        System             = 0,
        User               = 1,
    }

    /// <summary>
    /// Stored as int, so values outside ECategory, such as 13, still load; compare by casting
    /// ECategory members to int.
    /// </summary>
    public int Category;
    public int Type;
    public int ItemIndex;
    public EIconName IconName;
    public string Body;
}
