/*
 * Shows the arena result for up to seven allied heroes, each with a kill count. InitUI binds slots
 * ArenaParty00 to ArenaParty06 by two-digit child names and must run before SetHero or
 * UpdateResult, whose indices must lie in 0 to 6. SetResultWin sets the win or fail title.
 */
using UnityEngine;
using System.Text;

using Utility;

public class UIBattleMsg_UnitResult_Arena : MonoBehaviour
{
	StringBuilder					sb			= new StringBuilder();

	UIArenaPartyButton[]			AllyParty	= new UIArenaPartyButton[7];
	UILabel[]						LbKillCount	= new UILabel[7];

	public void InitUI()
	{
		for(int i = 0; i < AllyParty.Length; i ++)
		{
			sb.AppendFormat("BattleResultParty/Panel_Party/ArenaParty{0:D2}", i);
			AllyParty[i] = transform.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
			sb.Length = 0;

			AllyParty[i].InitUI(gameObject, i);
			LbKillCount[i] = AllyParty[i].transform.FindChild("LbKillCount").GetComponent<UILabel>();
		}
	}

	public void SetHero(int Index, HeroInfo hInfo)
	{
		AllyParty[Index].SetHeroData(hInfo);
	}

	public void SetResultWin(bool bWin)
	{
		UILabel lb				= transform.FindChild("LeftTitle/Label_PartyTitle").GetComponent<UILabel>();
		if(bWin)
			lb.text				= string.Format("[00FF00]{0}", Localization.Get("MissionWin"));
		else
			lb.text				= string.Format("[FF0000]{0}", Localization.Get("MissionFailed"));
	}

	public void UpdateResult(int Index, int KillCount)
	{
		// The kill count in red, then the word Kill in white, through the label's colour codes.
		sb.AppendFormat("[FF0000]{0} [FFFFFF]Kill", KillCount);
		LbKillCount[Index].text = sb.ToString();
		sb.Length = 0;
	}
}
