/*
 * Shows the result for a single hero: the win or fail title, the experience bonus and, on a win,
 * an animated experience bar. The bar runs through each gained level before settling on the new
 * percentage. InitUI binds the children and hides the level-up effect and the experience display.
 * SetHero supplies the hero, and UpdateResult with a win turns the display on and calls
 * PlayResult, which starts AnimateRaiseEXP. All text goes through one StringBuilder emptied after
 * each use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Utility;

public class UIBattleMsg_UnitResult_Antique : MonoBehaviour
{
	StringBuilder sb				= new StringBuilder();

	UILabel		LbGlobalBuff		= null;
	UILabel		LbPartyTitle		= null;
	UILabel 	LbOldEXP			= null;
	UILabel 	LbNewEXP			= null;

	GameObject	SpEXPDisplay		= null;

	GameObject	EffLevelUp			= null;

	public HeroItemElement MyUnitElement = new HeroItemElement();

	public void InitUI()
	{
		EffLevelUp						= transform.FindChild("BattleResultParty/Formation/HeroInfo/EffLevelUp").gameObject;
		EffLevelUp.SetActive(false);

		MyUnitElement.Init(transform.FindChild("BattleResultParty/Formation/HeroInfo").gameObject);

		LbPartyTitle					= transform.FindChild("LeftTitle/Label_PartyTitle").GetComponent<UILabel>();

		SpEXPDisplay					= transform.FindChild("BattleResultParty/SpEXPDisplay").gameObject;
		LbOldEXP						= SpEXPDisplay.transform.FindChild("LbOldExpPer").GetComponent<UILabel>();
		LbNewEXP						= SpEXPDisplay.transform.FindChild("LbNewExpPer").GetComponent<UILabel>();
		SpEXPDisplay.SetActive(false);

		LbGlobalBuff					= transform.FindChild("BattleResultParty/LbExpBuff").GetComponent<UILabel>();

		// Buff
		float fUpRate					= 0f;
		// Same bonus rule as the party panel: consumed HeroExpUp buffs passing the cooldown check
		// plus a matching event buff; a total of zero hides the label.
		if(Singleton<WebClientController>.instance.IsUsable)
		{
			for(int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; i++)
			{
				if(Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0)
					continue;

				ResGlobalBuff resBuff	= ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex));
				if(resBuff.BuffType != ResGlobalBuff.EBuffType.HeroExpUp)
					continue;

				if(Singleton<AccountInfo>.instance.CheckGlobalBuffCool(i) == true)
					fUpRate			+= resBuff.Value1;
			}
			if(Singleton<AccountInfo>.instance.CheckUseEventBuff() == true)
			{
				ResGlobalBuff resBuff = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
				if(resBuff != null)
				{
					if(resBuff.BuffType == ResGlobalBuff.EBuffType.HeroExpUp)
						fUpRate		+= resBuff.Value1;
				}
			}
		}
		if(fUpRate > 0)
		{
			sb.AppendFormat(Localization.Get("BattleUIExpBuff"), fUpRate);
			LbGlobalBuff.text = sb.ToString();
			sb.Length = 0;
		}
		else
		{
			LbGlobalBuff.gameObject.SetActive(false);
		}
	}

	public void SetHero(HeroInfo hInfo)
	{
		MyUnitElement.SetHeroInfo(hInfo);
	}

	public void UpdateResult(bool bWin, bool bAnim = false)
	{
		if(bWin)
		{
			sb.AppendFormat("[00FF00]{0}", Localization.Get("MissionWin"));
			LbPartyTitle.text = sb.ToString();
			sb.Length		= 0;

			SpEXPDisplay.SetActive(true);

			PlayResult();
		}
		else
		{
			sb.AppendFormat("[FF0000]{0}", Localization.Get("MissionFailed"));
			LbPartyTitle.text = sb.ToString();
			sb.Length		= 0;
		}
	}


	public void PlayResult()
	{
		// Without a hero nothing is shown or animated.
		if(MyUnitElement.heroInfo == null)
			return;

		int	iPrevLevel				= (int)MyUnitElement.heroInfo.PrevLevel;
		int	iNowLevel				= (int)MyUnitElement.heroInfo.Level;

		float	StartExp			= ResouceManager.instance.GetExp(iPrevLevel);
		float	EndExp				= ResouceManager.instance.GetExp(iPrevLevel + 1);

		// Progress within the previous level as a percentage of that level's experience span; e.g.
		// GetExp(5)=1000, GetExp(6)=2000 and PrevExp 1250 give 25.000%. A value below the level's
		// start is clamped to 0.
		float	OldExpPer			= (MyUnitElement.heroInfo.PrevExp - StartExp) / (EndExp - StartExp) * 100f;
		if(OldExpPer < 0)
			OldExpPer = 0f;

		sb.AppendFormat("{0:F3}%", OldExpPer);
		LbOldEXP.text				= sb.ToString();
		sb.Length					= 0;

		// Number of level-ups the animation plays through; 0 goes straight to the final count.
		int iMaxLevelUpCount		= iNowLevel - iPrevLevel;

		StartExp					= ResouceManager.instance.GetExp(iNowLevel);
		EndExp						= ResouceManager.instance.GetExp(iNowLevel + 1);

		// Same calculation against the current level, giving the percentage the bar ends on.
		float	NewExpPer			= (MyUnitElement.heroInfo.Exp - StartExp) / (EndExp - StartExp) * 100f;
		if(NewExpPer < 0)
			NewExpPer				= 0;

		StartCoroutine(AnimateRaiseEXP(OldExpPer, NewExpPer, 1.4f, iMaxLevelUpCount));
	}

	IEnumerator AnimateRaiseEXP(float From, float To, float IncMaxTime, int UpCount)
	{
		// SetLevel receives CurLevel minus the levels still pending, so the shown level climbs and
		// reaches the current one when UpCount hits 0.
		int CurLevel					= (int)MyUnitElement.heroInfo.Level;
		float StartTime					= Time.time;
		float Score						= From;

		while(UpCount > 0)
		{
			float Delta					= Time.time - StartTime;
			// Once more than one second has passed since the coroutine began, each tick resets the
			// value to 0, consumes one pending level, updates the shown level and restarts the
			// effect by switching it off and on; the sound starts only when IsPlayedSound reports
			// false.
			if(Delta > 1.0f)
			{
				From					= 0f;
				sb.AppendFormat("{0:F3}%", From);
				LbNewEXP.text			= sb.ToString();
				sb.Length				= 0;

				UpCount					-= 1;
				MyUnitElement.SetLevel(CurLevel - UpCount);

				if(EffLevelUp.activeSelf)
					EffLevelUp.SetActive(false);

				EffLevelUp.SetActive(true);
				if(Singleton<SoundManager>.instance.IsPlayedSound("sound_Ui_combat_level_up") == false)
					Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_level_up");
			}

			// Fills from From toward 100 over one second; Mathf.Lerp clamps its factor, so past
			// one second this stays at 100.
			Score						= Mathf.Lerp(From, 100f, Delta / 1.0f);
			sb.AppendFormat("{0:F3}%", Score);
			LbNewEXP.text				= sb.ToString();
			sb.Length					= 0;

			yield return new WaitForSeconds(0.05f);
		}


		// Second phase counts from From, which is 0 after any level-up, to the new percentage over
		// IncMaxTime, then writes the exact value and ends.
		StartTime						= Time.time;

		Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_result_count");

		while(true)
		{
			float Delta					= Time.time - StartTime;
			if(Delta > IncMaxTime)
			{
				sb.AppendFormat("{0:F3}%", To);
				LbNewEXP.text			= sb.ToString();
				sb.Length				= 0;
				yield break;
			}

			Score						= Mathf.Lerp(From, To, Delta / IncMaxTime);
			sb.AppendFormat("{0:F3}%", Score);
			LbNewEXP.text				= sb.ToString();
			sb.Length					= 0;

			yield return new WaitForSeconds(0.05f);
		}
	}
}
