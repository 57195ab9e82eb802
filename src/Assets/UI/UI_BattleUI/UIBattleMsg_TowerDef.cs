/*
 * Builds the tower defence result screen and its in-battle score title. InitUI must run first. It
 * caches the labels by child path and, in guild tower defence with boss HP left, prepares the boss
 * HP message. It also spawns the party result panel, fills it from the current deck and hides
 * everything. During battle, SetTowerTimeTitle and SetTowerPointTitle rewrite the top-left title,
 * and SetTakeBattlePoint stores the gold and score values. BattleEnd works out the boss HP after
 * this run and calls OnClickResultWindow, which reveals the result and counts the score up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Utility;

public class UIBattleMsg_TowerDef : MonoBehaviour, IUIBattleResult
{
	/// <summary>
	/// Set in InitUI only when the mode is guild tower defence and the guild boss still has HP
	/// above zero; it gates the boss HP result, the retry button and where OK leads.
	/// </summary>
	bool							bGuildTowerDefUI	= false;
	bool							bTowerWin			= false;

	GameObject						GuildRaidMsg		= null;
	UILabel							BossOldHP			= null;
	UILabel							BossNewHP			= null;
	GameObject						BossKill			= null;

	GameObject						ResultParent		= null;
	GameController					GC					= null;
	UIBattleMsg_UnitResult			UnitResult			= null;
	GameObject						LBNewScore			= null;
	UILabel							LbTowerTotalPoint	= null;
	UILabel							LbGoldSum			= null;

	GameObject						TowerTitle			= null;
	UILabel							LbTowerTime			= null;
	UILabel							LbTowerPoint		= null;

	int								TowerGetGold		= 0;
	int								TowerScore			= 0;

	string							TowerBounusLabel	= null;
	string							ScoreLabel			= null;

	/// <summary>
	/// Shared by every formatting step here, including the score coroutine; each use empties it by
	/// setting Length to 0 right after reading it.
	/// </summary>
	StringBuilder					sb					= new StringBuilder();

	public void InitUI(GameController InGC)
	{
		GC		= InGC;

		// Every lookup below depends on the prefab's child paths; a renamed child makes FindChild
		// return null and the chained call throws.
		TowerTitle = transform.FindChild("Anchor_TopLeft/SP_TowerBattleScoreBG").gameObject;
		LbTowerTime = TowerTitle.transform.FindChild("LB_Time").GetComponent<UILabel>();
		LbTowerPoint = TowerTitle.transform.FindChild("LB_Score").GetComponent<UILabel>();
		TowerBounusLabel = Localization.Get("TowerBonusLabel");
		ScoreLabel = Localization.Get("ScoreLabel");

		ResultParent = transform.FindChild("Parent").gameObject;
		LBNewScore = ResultParent.transform.FindChild("LBNewScore").gameObject;
		LBNewScore.SetActive(false);
		LbTowerTotalPoint = ResultParent.transform.FindChild("LB_TotalPoint").GetComponent<UILabel>();

		LbGoldSum = ResultParent.transform.FindChild("GoldSumInfo/LB_GoldSum").GetComponent<UILabel>();

		GuildRaidMsg = ResultParent.transform.FindChild("GuildRaidMsg").gameObject;
		if(SceneController.Mode == SceneController.EBattleMode.GuildTowerDefence)
		{
			// Remaining boss HP as a fraction, computed in double; e.g. 300 of 1000 gives 0.3,
			// which the format receives as 30.
			float fNowBossHP = (float)((double)Singleton<AccountInfo>.instance.Guild.GuildBossHP / (double)Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP);
			if(fNowBossHP > 0f)
			{
				bGuildTowerDefUI = true;

				BossKill	= ResultParent.transform.FindChild("LB_BossKill").gameObject;

				BossNewHP	= GuildRaidMsg.transform.FindChild("LB_NewBossHP").GetComponent<UILabel>();
				BossOldHP	= GuildRaidMsg.transform.FindChild("LB_OldBossHP").GetComponent<UILabel>();

				sb.AppendFormat(Localization.Get("GuildRaidMsgBossHP"), fNowBossHP * 100f);
				BossOldHP.text = sb.ToString();
				sb.Length = 0;
			}
		}
		else
		{
			GuildRaidMsg.SetActive(false);
		}

		// Spawns the party result panel as a sibling of this UI, fills its slots from the current
		// deck in slot order, then hides it until BattleEnd.
		GameObject obj		= Instantiate(Resources.Load("Prefabs/UI/PnBattleResulUnit"), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.parent = transform.parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		UnitResult = obj.GetComponent<UIBattleMsg_UnitResult>();
		UnitResult.InitUI();

		DeckInfo DI			= Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		for(int i = 0; i < DI.Length; i ++)
		{
			string HeroUID	= DI.GetSlot(i);
			HeroInfo hInfo	= Singleton<AccountInfo>.instance.GetHero(HeroUID);
			UnitResult.SetHero(i, hInfo);
		}
		UnitResult.gameObject.SetActive(false);
		ResultParent.SetActive(false);
	}

	public void SetTakeBattlePoint(int InOldPoint, int InNewPoint)
	{
		// The first value is what BattleEnd writes into the gold label; the second is the total
		// the result screen counts up to.
		TowerGetGold	= InOldPoint;
		TowerScore		= InNewPoint;
	}

	public void SetTowerTimeTitle(string time)
	{
		sb.AppendFormat(TowerBounusLabel, time);
		LbTowerTime.text = sb.ToString();
		sb.Length = 0;
	}

	public void SetTowerPointTitle(double point)
	{
		sb.AppendFormat(ScoreLabel, (long)point);
		LbTowerPoint.text = sb.ToString();
		sb.Length = 0;
	}

	public void SetTakeETC(string IconName, int amount)
	{

	}

	public void BattleEnd(bool bWin, float GetGold = 0, int OrigGold = 0, int BuffGold = 0, int CharGold = 0)
	{
		bTowerWin = bWin;
		// The caller's gold argument is replaced by the value stored through SetTakeBattlePoint.
		GetGold = TowerGetGold;
		LbGoldSum.text = GetGold.ToString();

		if(bGuildTowerDefUI)
		{
			WebProtocol_TowerDefenceEnd dwDefenceEnd = (WebProtocol_TowerDefenceEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceEnd));
			double dGiveBossDamage = 0;
			// A missing or unparsable damage string counts as zero damage.
			if(!double.TryParse(dwDefenceEnd.bossGiveDamage, out dGiveBossDamage))
				dGiveBossDamage = 0;

			double dAfterHPPer = 0;
			// Remaining HP after this run's damage, as a fraction of max; if it would not stay
			// above zero the fraction stays 0. Example: HP 300, damage 120, max 1000 gives 0.18,
			// shown as 18; damage of 300 or more leaves 0.
			if((long)Singleton<AccountInfo>.instance.Guild.GuildBossHP - (long)dGiveBossDamage > 0)
				dAfterHPPer = (Singleton<AccountInfo>.instance.Guild.GuildBossHP - dGiveBossDamage) / Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP;

			// A boss brought to zero counts as a win whatever bWin was, swaps the HP message for
			// the kill label and is passed on to the party panel as a win.
			if(dAfterHPPer <= 0)
			{
				bTowerWin = true;
				BossKill.gameObject.SetActive(true);
				GuildRaidMsg.SetActive(false);
			}
			else
			{
				ResultParent.transform.FindChild("BT_Exit").gameObject.SetActive(true);
				sb.AppendFormat(Localization.Get("GuildRaidMsgDecBossHP"), dAfterHPPer * 100f);
				BossNewHP.text = sb.ToString();
				sb.Length = 0;
			}
		}

		OnClickResultWindow(true);
		return;
	}

	void OnClickResultWindow(bool bResult)
	{
		// The in-battle title is hidden and both panels shown before the count starts, so the
		// animated label is visible from its first value.
		TowerTitle.SetActive(false);
		UnitResult.gameObject.SetActive(true);
		ResultParent.SetActive(true);

		int iInitPower	= TowerScore.ToString().Length;
		iInitPower		= (int)Mathf.Pow(10, iInitPower * 0.7f);

		// Counts the total from 0 to TowerScore over 1.5 seconds; the party results and sound
		// start at once, not after the count.
		StartCoroutine(AnimateRaiseScore(LbTowerTotalPoint, Localization.Get("TowerResultTotalPoint"), 0, TowerScore, 1.5f));

		UnitResult.UpdateResult(bTowerWin);
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_result_count");
	}

	/// <summary>
	/// Rewrites the label about every 0.05 seconds with From interpolated toward To by elapsed
	/// time, then writes To exactly and stops once IncMaxTime has passed; e.g. 0 to 5000 over 1.5 s
	/// shows 2500 at 0.75 s, with the int cast truncating.
	/// </summary>
	IEnumerator AnimateRaiseScore(UILabel lb, string format, int From, int To, float IncMaxTime)
	{
		float StartTime			= Time.time;
		int Score				= From;

		while(true)
		{
			float Delta			= Time.time - StartTime;
			if(Delta > IncMaxTime)
			{
				sb.AppendFormat(format, To);
				lb.text = sb.ToString();
				sb.Length = 0;
				yield break;
			}
			Score			= (int)Mathf.Lerp(From, To, Delta / IncMaxTime);
			sb.AppendFormat(format, Score);
			lb.text = sb.ToString();
			sb.Length = 0;
			yield return new WaitForSeconds(0.05f);
		}
	}

	public void OnClickRetry()
	{
		// Outside guild tower defence this button does nothing.
		if(!bGuildTowerDefUI)
			return;

		MainLobbyController.iRetryMapIndex = 0;

		UnitResult.gameObject.SetActive(false);
		gameObject.SetActive(false);

		// Sends true to the controller's OnClickGuildTowerEnd handler; OnClickOK sends the same
		// message with false.
		GC.SendMessage("OnClickGuildTowerEnd", true);
	}

	public void HideObject()
	{
		UnitResult.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void OnClickOK()
	{
		MainLobbyController.iRetryMapIndex = 0;

		// Without a controller only the retry index is reset.
		if(GC != null)
		{
			if(!bGuildTowerDefUI)
				GC.ReturnLobby();
			else
				GC.SendMessage("OnClickGuildTowerEnd", false);
		}
	}

	public void	SetTakeHero(HeroInfo hInfo)
	{
		return;
	}

	public void SetTakeItem(EquipmentInfo item)
	{
	}

	public void SetArenaKillCount(int iIndex, int KillCount)
	{
	}


	public bool PressBackKey()
	{
		// While the result panel is hidden this returns false without acting; once it is shown,
		// back acts like OK.
		if(ResultParent.activeSelf == false)
			return false;

		OnClickOK();
		return true;
	}
}
