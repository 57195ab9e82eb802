/*
 * Shows the party of up to four heroes on a battle result screen, with a title and the hero
 * experience bonus. InitUI must run first: it binds the four formation slots by child path and
 * builds the bonus text. SetHero then fills slots, and UpdateResult sets the win or fail title and
 * starts each active slot's result display.
 */
using UnityEngine;

using Utility;

public class UIBattleMsg_UnitResult : MonoBehaviour
{
	UILabel				LbGlobalBuff	= null;
	UILabel				LbPartyTitle	= null;
	/// <summary>
	/// Fixed at four slots, so SetHero indices must be 0 to 3, matching Formation_1 to Formation_4.
	/// </summary>
	UIResultUnit[]		MyPartys		= new UIResultUnit[4];

	public void InitUI()
	{
		for(int i = 0; i < 4; i ++)
		{
			MyPartys[i]		= transform.FindChild(string.Format("BattleResultParty/Formation/Formation_{0}", (i+1))).GetComponent<UIResultUnit>();
		}

		LbPartyTitle		= transform.FindChild("LeftTitle/Label_PartyTitle").GetComponent<UILabel>();
		LbGlobalBuff		= transform.FindChild("BattleResultParty/LbExpBuff").GetComponent<UILabel>();

		// Buff
		float fUpRate	= 0f;
		// The bonus sums Value1 of each global buff with a nonzero consume type, of type HeroExpUp
		// and passing CheckGlobalBuffCool, plus the event buff when in use and of that type; e.g.
		// two qualifying buffs of 10 show 20. With an unusable client or a sum of zero the label
		// is hidden.
		if(Singleton<WebClientController>.instance.IsUsable)
		{
			for(int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; i++)
			{
				if(Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0)
					continue;

				ResGlobalBuff resBuff			= ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex));
				if(resBuff.BuffType != ResGlobalBuff.EBuffType.HeroExpUp)
					continue;

				if(Singleton<AccountInfo>.instance.CheckGlobalBuffCool(i) == true)
					fUpRate += resBuff.Value1;
			}
			if(Singleton<AccountInfo>.instance.CheckUseEventBuff() == true)
			{
				ResGlobalBuff resBuff		= ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
				if(resBuff != null)
				{
					if(resBuff.BuffType == ResGlobalBuff.EBuffType.HeroExpUp)
						fUpRate			+= resBuff.Value1;
				}
			}
		}
		if(fUpRate > 0)
		{
			LbGlobalBuff.text = string.Format(Localization.Get("BattleUIExpBuff"), fUpRate);
		}
		else
		{
			LbGlobalBuff.gameObject.SetActive(false);
		}
	}

	public void SetHero(int Index, HeroInfo hInfo)
	{
		MyPartys[Index].SetHeroInfo(hInfo);
	}

	public void UpdateResult(bool bWin, bool bAnim = false)
	{
		if(bWin)	LbPartyTitle.text = string.Format("[00FF00]{0}", Localization.Get("MissionWin"));
		else		LbPartyTitle.text = string.Format("[FF0000]{0}", Localization.Get("MissionFailed"));

		// Stays true only when every slot holding a hero had a previous level of at least 30;
		// empty slots are skipped. Levels 35, 42 and 28 give false, so each active slot gets true
		// as the second PlayResult argument.
		bool bRaiseLv					= true;
		for(int i = 0; i < MyPartys.Length; i++)
		{
			if(MyPartys[i].hInfoElement.heroInfo != null && MyPartys[i].hInfoElement.heroInfo.PrevLevel < 30)
			{
				bRaiseLv				= false;
				break;
			}
		}
		for(int i = 0; i < MyPartys.Length; i ++)
		{
			if(MyPartys[i].gameObject.activeSelf)
				MyPartys[i].PlayResult(bAnim, !bRaiseLv);
		}
	}
}
