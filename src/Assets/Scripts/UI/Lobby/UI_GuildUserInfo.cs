/*
 * Fills one guild member row. Init caches the child labels and sprites by path, along with an
 * optional parent, and must run before SetData. SetData writes the number, name, level, heart
 * count, score, time since last login, rank icon, raid join count and grade mark. ChangeGrade and
 * AddHeartPoint each update one field in place. A click is forwarded to the parent only when the
 * viewer is in the same guild.
 */
using UnityEngine;

public class UIGuildUserInfo : MonoBehaviour {

	private string GuildUID;

	private UILabel LbNumber;				// 순서 번호

	private UILabel LbName;					// 플레이어 닉네임

	private UILabel LbLevel;				// 플레이어 레벨

	private UILabel LbHeartPoint;			// 하트 선물 횟수

	private UILabel LbTowerScore;			// 대전탑 최고 점수

	private UILabel LbLastLoginTime;		// 마지막으로 게임 접속한 시간.

	private UISprite SpGradeMark;			// 등급 마크

    private UISprite SpRankMark;            // 승급전 아이콘용.

    private UILabel LbGuildRaidJoinCount;   // 중단전 참여 횟수;

	private GameObject ParentUI;

	public GuildUserInfo gUserInfo;

	// Use this for initialization
	public void Init (GameObject InParentUI = null) {
		LbNumber = transform.FindChild("LB_Number").GetComponent<UILabel>();
		LbName = transform.FindChild("LB_UserName").GetComponent<UILabel>();
		LbLevel = transform.FindChild("LB_UserLevel").GetComponent<UILabel>();
		LbHeartPoint = transform.FindChild("LB_HeartPoint").GetComponent<UILabel>();
		LbTowerScore = transform.FindChild("LB_TowerPoint").GetComponent<UILabel>();
		LbLastLoginTime = transform.FindChild("LB_LoginTime").GetComponent<UILabel>();
		SpGradeMark = transform.FindChild("SP_Grademark").GetComponent<UISprite>();
        SpRankMark  = transform.FindChild("SpRankMark").GetComponent<UISprite>();
        LbGuildRaidJoinCount = transform.FindChild("LB_GuildRaidJoinCount").GetComponent<UILabel>();

        // The mark stays hidden until SetData or ChangeGrade shows it for a Master or Elder.
        SpGradeMark.gameObject.SetActive(false);

		ParentUI = InParentUI;
	}

	public void SetData(GuildUserInfo InUserInfo, string InGuildUID, int Index, int GuildRaidMaxJoinCount)
	{
		GuildUID = InGuildUID;

		gUserInfo = InUserInfo;

		// Index is zero-based, so the first row shows 1.
		LbNumber.text = (Index + 1).ToString();
		LbName.text = gUserInfo.fInfo.NickName;
		LbLevel.text = string.Format(Localization.Get("Level"), gUserInfo.fInfo.Level);
		LbHeartPoint.text = gUserInfo.GiveHeartCount.ToString();
		LbTowerScore.text = string.Format(Localization.Get("Score"), gUserInfo.GtdPoint);

		// If LastConnectTime does not parse, gap stays zero and the label shows 0 days and 0
		// hours.
		System.TimeSpan gap = System.TimeSpan.Zero;
		System.DateTime LastTime;
        string stringUse = "LastLoginTimeValue";

		if (System.DateTime.TryParse(gUserInfo.LastConnectTime, out LastTime))
		{
			// The gap is server time minus last connect. For example, a gap of 2 days 5 hours 40
			// minutes fills the format with 2 and 5, and the minutes are dropped.
			gap = Singleton<AccountInfo>.instance.serverTime.Subtract(LastTime);
        }
        LbLastLoginTime.text = string.Format(Localization.Get(stringUse), gap.Days, gap.Hours);

        // D2 pads the rank to two digits, so rank 3 gives Icon_03_class.
        SpRankMark.spriteName = string.Format("Icon_{0:D2}_class", gUserInfo.fInfo.ArenaRank);

        // The builder is shared, so it is emptied before use and again after, so that no text
        // carries over to the next user.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildRaidJoinCount"), InUserInfo.GuildRaidJoinCount, GuildRaidMaxJoinCount);
        LbGuildRaidJoinCount.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // Only Master and Elder get a mark; every other grade hides it, so a reused row does not
        // keep a stale mark.
        switch (gUserInfo.GuildGrade)
		{
			case GuildUserInfo.EGrade.Master:
				{
					SpGradeMark.gameObject.SetActive(true);
					SpGradeMark.spriteName = "GuildMaster";
				}
				break;
			case GuildUserInfo.EGrade.Elder:
				{
					SpGradeMark.gameObject.SetActive(true);
					SpGradeMark.spriteName = "GuildElder";
				}
				break;
			default:
				{
					SpGradeMark.gameObject.SetActive(false);
				}
				break;
		}
	}

	public void ChangeGrade(GuildUserInfo.EGrade grade)
	{
		// The stored info is updated as well as the mark, so later reads of gUserInfo see the new
		// grade.
		gUserInfo.GuildGrade = grade;

		switch (grade)
		{
			case GuildUserInfo.EGrade.Master:
				{
					SpGradeMark.gameObject.SetActive(true);
					SpGradeMark.spriteName = "GuildMaster";
				}
				break;
			case GuildUserInfo.EGrade.Elder:
				{
					SpGradeMark.gameObject.SetActive(true);
					SpGradeMark.spriteName = "GuildElder";
				}
				break;
			default:
				{
					SpGradeMark.gameObject.SetActive(false);
				}
				break;
		}
	}

	public void AddHeartPoint(int Point)
	{
		gUserInfo.GiveHeartCount += Point;
		LbHeartPoint.text = gUserInfo.GiveHeartCount.ToString();
	}

	void OnClick()
	{
		if( UIButton.DisableAll )
		{
			return;
		}

		// Rows set up without a parent, or showing another guild, ignore clicks.
		if (ParentUI != null && 
			Singleton<AccountInfo>.instance.Account.Guild_ID == GuildUID)
		{
			ParentUI.SendMessage("OnClickGuildUserInfo", gameObject);
		}
	}
}
