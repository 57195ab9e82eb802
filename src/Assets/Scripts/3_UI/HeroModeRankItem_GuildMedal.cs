/*
 * A guild ranking row that shows the guild name, its rank, its emblem sprite and six medal counts.
 * InitUI looks up the labels and the sprite among the row's children and must run before SetData.
 * SetData fills each of them from localized format strings.
 */
using UnityEngine;

public class HeroModeRankItem_GuildMedal : MonoBehaviour {

	private UILabel LbGuildName;
	private UILabel LbRank;
	private UISprite SpGuildMark;
	/// <summary>
	/// Fixed at six entries, in the same order as the trophy1 to trophy6 arguments of SetData.
	/// </summary>
	private UILabel[] Medals = new UILabel[6];

	public void InitUI()
	{
		LbGuildName = transform.FindChild("LbGuildName").GetComponent<UILabel>();
		LbRank = transform.FindChild("LbRank").GetComponent<UILabel>();
		for(int i = 0; i < Medals.Length; ++i)
		{
			// The child path takes index plus one with a leading zero, so i = 0 gives
			// "MedalSet/LbMedal01" and i = 5 gives "MedalSet/LbMedal06".
			Medals[i] = transform.FindChild(string.Format("MedalSet/LbMedal0{0}", (i + 1))).GetComponent<UILabel>();
		}

		SpGuildMark = transform.FindChild("SpGuildMark").GetComponent<UISprite>();
	}

	public void SetData(string InUID, string InName, string InIconName, int InRank, int trophy1, int trophy2, int trophy3, int trophy4, int trophy5, int trophy6)
	{
		LbGuildName.text = string.Format(Localization.Get("GuildNameItem"), InName);
		LbRank.text = string.Format(Localization.Get("HeroModeItemRank"), InRank);

		// Each trophy count goes into its own format string, from gold for trophy1 down to leather
		// for trophy6.
		Medals[0].text = string.Format(Localization.Get("GuildInfoMedalGold"), trophy1);
		Medals[1].text = string.Format(Localization.Get("GuildInfoMedalSilver"), trophy2);
		Medals[2].text = string.Format(Localization.Get("GuildInfoMedalBronz"), trophy3);
		Medals[3].text = string.Format(Localization.Get("GuildInfoMedalCopper"), trophy4);
		Medals[4].text = string.Format(Localization.Get("GuildInfoMedalWood"), trophy5);
		Medals[5].text = string.Format(Localization.Get("GuildInfoMedalLeather"), trophy6);

		SpGuildMark.spriteName = InIconName;
	}
}
