/*
 * A guild ranking row showing the guild name, rank, points and emblem. InitUI must run before
 * SetData so the labels and the sprite are found.
 */
using UnityEngine;

public class HeroModeRankItem_Guild : MonoBehaviour {

	private UILabel LbRank;
	private UILabel LbPoint;
	private UILabel LbGuildName;
	private UISprite SpGuildMark;

	public void InitUI()
	{
		LbGuildName = transform.FindChild("LbGuildName").GetComponent<UILabel>();
		LbRank = transform.FindChild("LbRank").GetComponent<UILabel>();
		LbPoint = transform.FindChild("LbPoint").GetComponent<UILabel>();
		SpGuildMark = transform.FindChild("SpGuildMark").GetComponent<UISprite>();
	}

	public void SetData(string InUID, string InName, string InIconName, int InRank, long InPoint)
	{
		LbGuildName.text = string.Format(Localization.Get("GuildNameItem"), InName);
		LbRank.text = string.Format(Localization.Get("HeroModeItemRank"), InRank);
		// Points arrive as a long and go into the same point format string used by player rows.
		LbPoint.text = string.Format(Localization.Get("HeroModeItemPoint"), InPoint);
		SpGuildMark.spriteName = InIconName;
	}
}
