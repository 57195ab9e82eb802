/*
 * Builds the weekly dungeon result screen. InitUI caches the gold and reward widgets and sums the
 * gold bonus rate. It also spawns the party result panel, fills it from the current deck and hides
 * both. BattleEnd shows the gold and reads the weekly dungeon server response to pick which summon
 * stone was earned and how many. It shows that stone through SetGainStone and then reveals the
 * result. Most tower and arena callbacks of IUIBattleResult are empty here.
 */
using UnityEngine;
using System.Text;

using Utility;

public class UIBattleMsg_WeeklyDungeon : MonoBehaviour, IUIBattleResult
{
	bool							bDungeonWin			= false;
	bool							bKilledBoss			= false;

	GameController					GC					= null;
	float							GoldUpRate			= 0f;	// 골드획득향상 버프
	float							BattleGoldSum		= 0f;	// 총 획득 골드

	UILabel							LbGoldSum			= null;
	GameObject						HeroGetInfo			= null;
	UISprite						SpItemIcon			= null;
	UILabel							LbHeroName			= null;
	UILabel							LbHeroTitle			= null;

	UIBattleMsg_UnitResult			UnitResult			= null;
	StringBuilder					sb					= new StringBuilder();

	public void InitUI(GameController InGC)
	{
		GC = InGC;

		LbGoldSum = transform.FindChild("GoldSumInfo/LB_GoldSum").GetComponent<UILabel>();
		HeroGetInfo = transform.FindChild("HeroGetInfo").gameObject;
		SpItemIcon = HeroGetInfo.transform.FindChild("SP_ItemIcon").GetComponent<UISprite>();
		LbHeroName = HeroGetInfo.transform.FindChild("LB_HeroName").GetComponent<UILabel>();
		LbHeroTitle = HeroGetInfo.transform.FindChild("LB_HeroTitle").GetComponent<UILabel>();
		HeroGetInfo.SetActive(true);

		// Buff
		if(Singleton<WebClientController>.instance.IsUsable)
		{
			// Adds Value1 of each consumed global buff of type GoldGetUp or StoryModeUp that
			// passes the cooldown check, then the event buff if it is in use and of either type.
			for(int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; i++)
			{
				if(Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0)
					continue;

				ResGlobalBuff resBuff	= ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex));
				if(resBuff.BuffType != ResGlobalBuff.EBuffType.GoldGetUp && resBuff.BuffType != ResGlobalBuff.EBuffType.StoryModeUp)
					continue;

				if(Singleton<AccountInfo>.instance.CheckGlobalBuffCool(i) == true)
					GoldUpRate			+= resBuff.Value1;
			}
			if(Singleton<AccountInfo>.instance.CheckUseEventBuff() == true)
			{
				ResGlobalBuff resBuff	= ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
				if(resBuff != null)
				{
					if(resBuff.BuffType == ResGlobalBuff.EBuffType.GoldGetUp || resBuff.BuffType == ResGlobalBuff.EBuffType.StoryModeUp)
						GoldUpRate	+= resBuff.Value1;
				}
			}
		}

		// The party panel is a sibling of this UI rather than a child, so OnClickResultWindow and
		// HideObject show and hide it separately.
		GameObject obj				= Instantiate(Resources.Load("Prefabs/UI/PnBattleResulUnit"), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.parent		= transform.parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale	= Vector3.one;
		UnitResult					= obj.GetComponent<UIBattleMsg_UnitResult>();
		UnitResult.InitUI();

		DeckInfo DI					= Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		for(int i = 0; i < DI.Length; i++)
		{
			string HeroUID			= DI.GetSlot(i);
			HeroInfo hInfo			= Singleton<AccountInfo>.instance.GetHero(HeroUID);
			UnitResult.SetHero(i, hInfo);
		}
		UnitResult.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void BattleEnd(bool bWin, float GetGold = 0, int OrigGold = 0, int BuffGold = 0, int CharGold = 0)
	{
		bDungeonWin					= bWin;
		LbGoldSum.text				= GetGold.ToString();

		WebProtocol_WeeklyDungeon resWeeklyDungeon = (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon));
		// Without a server response no stone reward is set and the reward widgets keep their
		// prefab content.
		if(resWeeklyDungeon != null)
		{
			int iStone = 0;
			ResWeeklyDungeonInfo.EBossType eBoss = ResWeeklyDungeonInfo.EBossType.None;

			// Maps the server's boss type to a stone count and local boss type; any other value
			// leaves None and 0, for which SetGainStone only sets the title.
			switch((WebProtocol_WeeklyDungeon.ESendBossType)resWeeklyDungeon.iBossType)
			{
				case WebProtocol_WeeklyDungeon.ESendBossType.Defence:
				{
					iStone = resWeeklyDungeon.iGainDefenceStone;
					eBoss = ResWeeklyDungeonInfo.EBossType.Defence;
				} break;

				case WebProtocol_WeeklyDungeon.ESendBossType.Melee:
				{
					iStone = resWeeklyDungeon.iGainMeleeStone;
					eBoss = ResWeeklyDungeonInfo.EBossType.Melee;
				} break;

				case WebProtocol_WeeklyDungeon.ESendBossType.Ranged:
				{
					iStone = resWeeklyDungeon.iGainRangedStone;
					eBoss = ResWeeklyDungeonInfo.EBossType.Ranged;
				} break;

				case WebProtocol_WeeklyDungeon.ESendBossType.Heal:
				{
					iStone = resWeeklyDungeon.iGainHealStone;
					eBoss = ResWeeklyDungeonInfo.EBossType.Heal;
				} break;
			}

			SetGainStone(eBoss, iStone);
		}

		OnClickResultWindow(true);
		return;
	}

	void OnClickResultWindow(bool bResult)
	{
		UnitResult.gameObject.SetActive(true);
		gameObject.SetActive(true);
		// Title colour and hero results follow the win flag stored by BattleEnd.
		UnitResult.UpdateResult(bDungeonWin);
	}

	public void HideObject()
	{
		UnitResult.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void OnClickOK()
	{
		// Returns to the lobby through the controller when one was given; the retry index is reset
		// either way.
		if(GC != null)
		{
			GC.ReturnLobby();
		}
		MainLobbyController.iRetryMapIndex = 0;
	}

	public void SetTakeETC(string IconName, int amount)
	{
		LbHeroTitle.text			= Localization.Get("MissionResultItemInfo");
		bKilledBoss					= true;
	}

	public void SetGainStone(ResWeeklyDungeonInfo.EBossType type, int InAmount)
	{
		LbHeroTitle.text			= Localization.Get("MissionResultItemInfo");
		// Uses the game-wide shared StringBuilder, emptied before and after, so no earlier or
		// later text mixes with this one.
		Utility.Game.stringBuilder.Length = 0;

		// Each boss type picks its coloured stone sprite and shows the amount with a plus sign,
		// e.g. 3 becomes +3; None matches no case and leaves icon and count as they were.
		switch(type)
		{
			case ResWeeklyDungeonInfo.EBossType.Defence:
			{
				SpItemIcon.spriteName = "summons_stone_yellow";
				Utility.Game.stringBuilder.AppendFormat("+{0}", InAmount);
				LbHeroName.text		= Utility.Game.stringBuilder.ToString();
			}
			break;

			case ResWeeklyDungeonInfo.EBossType.Ranged:
			{
				SpItemIcon.spriteName = "summons_stone_blue";
				Utility.Game.stringBuilder.AppendFormat("+{0}", InAmount);
				LbHeroName.text		= Utility.Game.stringBuilder.ToString();
			}
			break;

			case ResWeeklyDungeonInfo.EBossType.Melee:
			{
				SpItemIcon.spriteName = "summons_stone_red";
				Utility.Game.stringBuilder.AppendFormat("+{0}", InAmount);
				LbHeroName.text		= Utility.Game.stringBuilder.ToString();
			}
			break;

			case ResWeeklyDungeonInfo.EBossType.Heal:
			{
				SpItemIcon.spriteName = "summons_stone_green";
				Utility.Game.stringBuilder.AppendFormat("+{0}", InAmount);
				LbHeroName.text		= Utility.Game.stringBuilder.ToString();
			}
			break;
		}

		Utility.Game.stringBuilder.Length = 0;
	}

	public void	SetTakeHero(HeroInfo hInfo)
	{
		// 이번 던전은 히어로 획득 없음
		return;
	}

	public void SetTakeItem(EquipmentInfo item)
	{
	}

	public void SetTakeBattlePoint(int OldPoint, int NewPoint)
	{
	}

	public void SetTowerTimeTitle(string time)
	{
	}

	public void SetTowerPointTitle(double point)
	{
	}

	public void SetArenaKillCount(int iIndex, int KillCount)
	{
	}
	public bool PressBackKey()
	{
		// Back is ignored while this screen is hidden; otherwise it acts as OK.
		if(gameObject.activeSelf == false)
			return false;

		OnClickOK();
		return true;
	}
}
