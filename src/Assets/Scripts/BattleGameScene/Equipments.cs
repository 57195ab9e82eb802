/*
 * Totals the stats of a unit's equipped items and applies the combat effects of those items.
 * SetOwner chooses where the weapon, armor and accessory come from: friend data, the account for
 * team 0, or the enemy item list in a server protocol. Each source method refills EquipmentInfos
 * and then calls Init, which sums every stat into CryptoFloatWithString-backed properties. Update
 * checks the stat caps and heals on a fixed tick. PostAttack and PostTakeDamage apply life steal
 * and return damage.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

/// <summary>
/// 하나의 유닛에 장착된 모든 Equipment를 관리 합니다.
/// </summary>
public class Equipments
{
	/// <summary>
	/// Seconds between health regeneration heals in Update.
	/// </summary>
	private const float TickTime_HPRegen = 3.0f;
	private Unit Owner = null;
	private Unit FightBackTarget = null;
	private bool bIsHPRegen = false;
	/// <summary>
	/// Game time of the next regeneration heal. Init sets it, and Update advances it by one tick
	/// per heal.
	/// </summary>
	private float NextTime_HPRegen = 0.0f;

	/// <summary>
	/// Each stat lives in its own CryptoFloatWithString, built with its own key string, and is read
	/// and written only through the properties below.
	/// </summary>
	private CryptoFloatWithString encryptedAtkLevel = new CryptoFloatWithString("Equipments_AtkLevel");
	private CryptoFloatWithString encryptedDefLevel = new CryptoFloatWithString("Equipments_DefLevel");
	private CryptoFloatWithString encryptedAtkSpeed = new CryptoFloatWithString("Equipments_AtkSpeed");
	private CryptoFloatWithString encryptedCritical = new CryptoFloatWithString("Equipments_Critical");
	private CryptoFloatWithString encryptedCriticalRate = new CryptoFloatWithString("Equipments_CriticalRate");
	private CryptoFloatWithString encryptedHP = new CryptoFloatWithString("Equipments_HP");
	private CryptoFloatWithString encryptedDodgeRate = new CryptoFloatWithString("Equipments_DodgeRate");
	private CryptoFloatWithString encryptedFightBackDamage = new CryptoFloatWithString("Equipments_FightBackDamage");
	private CryptoFloatWithString encryptedBloodSuckRate = new CryptoFloatWithString("Equipments_BloodSuckRate");
	private CryptoFloatWithString encryptedHPRegen = new CryptoFloatWithString("Equipments_HPRegen");

	public Unit owner
	{
		get { return Owner; }
	}
	public float AtkLevel
	{
		set { encryptedAtkLevel.value = value; }
		get { return encryptedAtkLevel.value; }
	}

	public float DefLevel
	{
		set { encryptedDefLevel.value = value; }
		get { return encryptedDefLevel.value; }
	}
	public float AtkSpeed
	{
		set { encryptedAtkSpeed.value = value; }
		get { return encryptedAtkSpeed.value; }
	}
	public float Critical
	{
		set { encryptedCritical.value = value; }
		get { return encryptedCritical.value; }
	}
	/// <summary>
	/// Integer rate kept as a float. The getter truncates it back to int.
	/// </summary>
	public int CriticalRate
	{
		set { encryptedCriticalRate.value = (float)value; }
		get { return (int)encryptedCriticalRate.value; }
	}
	public float HP
	{
		set { encryptedHP.value = value; }
		get { return encryptedHP.value; }
	}
	public int DodgeRate
	{
		set { encryptedDodgeRate.value = (float)value; }
		get { return (int)encryptedDodgeRate.value; }
	}
	public float FightBackDamage
	{
		set { encryptedFightBackDamage.value = value; }
		get { return encryptedFightBackDamage.value; }
	}
	public float BloodSuckRate
	{
		set { encryptedBloodSuckRate.value = value; }
		get { return encryptedBloodSuckRate.value; }
	}
	public float HPRegen
	{
		set { encryptedHPRegen.value = value; }
		get { return encryptedHPRegen.value; }
	}
	/// <summary>
	/// Derived from HPRegen alone.
	/// </summary>
	public bool IsHPRegen
	{
		get { return (HPRegen > 0.0f); }
	}

	/// <summary>
	/// Items counted by Init. Each Set* method clears it before filling it.
	/// </summary>
	private List<EquipmentInfo> EquipmentInfos = new List<EquipmentInfo>();

	public Equipments()
	{

	}

	/// <summary>
	/// Loads equipment and computes the stats right away through SetOwner.
	/// </summary>
	public Equipments(Unit InOwner)
	{
		SetOwner(InOwner);
	}

	/// <summary>
	/// Applies only when there is no owner or the owner is on team 0. It throws MHException with
	/// the stat name and value for the first total above its cap. Dodge and critical rates are
	/// stored times 1000, so a cap of 600 equals an item sum of 0.6. BloodSuckRate is unscaled and
	/// capped at 0.5.
	/// </summary>
	public void CheckStatLimits() // Fair to Hacker
	{
		if (Owner != null && Owner.TeamIndex > 0)
			return;

		if (AtkLevel > 700)
		{
			string str = "Equipments - Atk : " + AtkLevel;
			throw new MHException(str);
		}
		if (DefLevel > 700)
		{
			string str = "Equipments - Def : " + DefLevel;
			throw new MHException(str);
		}
		if (HP > 6000)
		{
			string str = "Equipments - HP : " + HP;
			throw new MHException(str);
		}
		if (AtkSpeed > 50)
		{
			string str = "Equipments - AtkSpeed : " + AtkSpeed;
			throw new MHException(str);
		}
		if (HPRegen > 500)
		{
			string str = "Equipments - HPRegen : " + HPRegen;
			throw new MHException(str);
		}
		if (DodgeRate > 600)
		{
			string str = "Equipments - DodgeRate : " + DodgeRate;
			throw new MHException(str);
		}
		if (CriticalRate > 600)
		{
			string str = "Equipments - CriticalRate : " + CriticalRate;
			throw new MHException(str);
		}
		if (BloodSuckRate > 0.5f)
		{
			string str = "Equipments - BloodSuckRate : " + BloodSuckRate;
			throw new MHException(str);
		}
		if (FightBackDamage > 600)
		{
			string str = "Equipments - FightBackDamage : " + FightBackDamage;
			throw new MHException(str);
		}
	}

	/// <summary>
	/// A null owner only clears the reference. FriendInfo takes precedence over heroInfo. For a
	/// non-zero team, equipment loads only when the web client is usable and the mode is HeroVS,
	/// FriendVS, Arena7 or Friend7vs7. In any other case no Set* method runs and the stats are left
	/// as they were.
	/// </summary>
	public void SetOwner(Unit InOwner)
	{
		Owner = InOwner;
		if (Owner == null)
			return;

		if (Owner.FriendInfo != null)
		{
			SetFriendInfo(Owner.FriendInfo);
		}
		else if (Owner.heroInfo != null)
		{
			if (Owner.TeamIndex == 0)
			{
				SetHeroInfo(Owner.heroInfo);
			}
			else
			{
				if (Singleton<WebClientController>.instance.IsUsable)
				{
					if (SceneController.Mode == SceneController.EBattleMode.HeroVS
						|| SceneController.Mode == SceneController.EBattleMode.FriendVS)
					{
						WebProtocol_HeroBattleStart protocol = (WebProtocol_HeroBattleStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleStart));
						SetEquipInfoFromDic(Owner.heroInfo, protocol.enemyItems);
					}
					else if (SceneController.Mode == SceneController.EBattleMode.Arena7 ||
						SceneController.Mode == SceneController.EBattleMode.Friend7vs7)
					{
						WebProtocol_ArenaStart protocol2 = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));
						SetEquipInfoFromDic(Owner.heroInfo, protocol2.enemyItems);
					}
				}
			}
		}
	}

	/// <summary>
	/// 계산합니다꺅!
	/// </summary>
	public void Init()
	{
		// Recomputes every stat from EquipmentInfos, so it has to follow any change to that list.
		AtkLevel = GetAttackLevel();
		DefLevel = GetDefLevel();
		AtkSpeed = GetAttackSpeed();
		Critical = GetCriticalDamageRate();
		CriticalRate = GetCriticalRate();
		HP = GetHP();
		DodgeRate = GetDodgeRate();
		FightBackDamage = GetFightBackDamage();
		BloodSuckRate = GetBloodSuckRate();
		HPRegen = GetHPRegen();

		// The first regeneration heal comes one tick, 3 seconds, after Init.
		NextTime_HPRegen = Time.time + TickTime_HPRegen;
	}

	/// <summary>
	/// Looks up the weapon, armor and accessory IDs in the given dictionary. Missing keys and null
	/// entries are skipped.
	/// </summary>
	public void SetEquipInfoFromDic(HeroInfo hInfo, Dictionary<string, EquipmentInfo> ItemDic)
	{
		EquipmentInfos.Clear();

		EquipmentInfo eInfo = null;

		if (ItemDic.ContainsKey(hInfo.WeaponID))
		{
			eInfo = ItemDic[hInfo.WeaponID];
			if (eInfo != null)
				EquipmentInfos.Add(eInfo);
		}
		if (ItemDic.ContainsKey(hInfo.ArmorID))
		{
			eInfo = ItemDic[hInfo.ArmorID];
			if (eInfo != null)
				EquipmentInfos.Add(eInfo);
		}
		if (ItemDic.ContainsKey(hInfo.AccessoryID))
		{
			eInfo = ItemDic[hInfo.AccessoryID];
			if (eInfo != null)
				EquipmentInfos.Add(eInfo);
		}

		Init();
	}

	public void SetHeroInfo(HeroInfo hInfo)
	{
		EquipmentInfos.Clear();

		// Own team's items come from the account's equipment store.
		EquipmentInfo eInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.WeaponID);
		if (eInfo != null)
			EquipmentInfos.Add(eInfo);

		eInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.ArmorID);
		if (eInfo != null)
			EquipmentInfos.Add(eInfo);

		eInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.AccessoryID);
		if (eInfo != null)
			EquipmentInfos.Add(eInfo);

		Init();
	}

	public void SetFriendInfo(FriendBattleInfo fInfo)
	{
		EquipmentInfos.Clear();

		// Friend data already carries the item objects, and empty slots are null.
		if (fInfo.WeaponInfo != null)
			EquipmentInfos.Add(fInfo.WeaponInfo);
		if (fInfo.ArmorInfo != null)
			EquipmentInfos.Add(fInfo.ArmorInfo);
		if (fInfo.AccessoryInfo != null)
			EquipmentInfos.Add(fInfo.AccessoryInfo);

		Init();
	}

	/// <summary>
	/// Sums the dodge values and scales them by 1000 with truncation, so 0.25 + 0.125 gives 375.
	/// </summary>
	private int GetDodgeRate()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.Dodge);

		return (int)(retVal * 1000.0f);
	}

	private float GetFightBackDamage()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.Fightback);
		return retVal;
	}

	private float GetBloodSuckRate()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.BloodSuck);
		return retVal;
	}

	private float GetHPRegen()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.HPRegen);

		return retVal;
	}

	private float GetHP()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.HP);

		return retVal;
	}

	private float GetMoveSpeed()
	{
		float retVal = 0.0f;
		return retVal;
	}

	private float GetAttackSpeed()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.AttackSpeed);

		return retVal;
	}

	private float GetCriticalDamageRate()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.Critical);

		return retVal;
	}

	/// <summary>
	/// Same scaling as dodge: a summed 0.1 becomes 100.
	/// </summary>
	private int GetCriticalRate()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.CriticalRate);
		return (int)(retVal * 1000.0f);
	}

	private float GetAttackLevel()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.Attack);
		return retVal;
	}

	private float GetDefLevel()
	{
		float retVal = 0.0f;
		for (int i = 0; i < EquipmentInfos.Count; i++)
			retVal += EquipmentInfos[i].GetValue(Game.EItemStatus.Defence);
		return retVal;
	}

	public void Update()
	{
		// Runs before the regeneration test, so an exceeded cap throws on every call.
		CheckStatLimits();

		if (IsHPRegen == false || Owner.bIsDied)
			return;

		// The next heal time is advanced from its scheduled value, not from Time.time. If Init ran
		// at t=10, heals fall due at 13, 16 and so on. After a stall until 20, one overdue heal is
		// applied per call until the schedule passes the clock.
		if (NextTime_HPRegen <= Time.time)
		{
			// 체력 회복을 합니다.
			Owner.HealHP(Owner, HPRegen, false);
			// 다음 틱을 돌립니다.
			NextTime_HPRegen += TickTime_HPRegen;
		}
	}

	public void PostAttack(Unit Victim, ref float fDamage, ref bool bIsCritical, Skill sk)
	{
		// 피해를 입혔을 때 체력 흡수가 들어간 경우 체력을 회복합니다.
		if (BloodSuckRate > 0.0f)
		{
			// Heals a share of the damage dealt: 200 damage at a rate of 0.1 heals 20.
			float fHeal = fDamage * BloodSuckRate;
			Owner.HealHP(Owner, fHeal, false);
		}
	}

	public void PostTakeDamage(Unit Attacker, ref float fDamage, ref bool bIsCritical, Skill sk)
	{
		// Zero or negative damage triggers no return damage.
		if (fDamage <= 0)
			return;
		// 피해를 입었을 때 반격 능력이 있으면 반격 합니다.
		if (FightBackDamage > 0.0f)
		{
			// 대미지..
			float Damage = FightBackDamage / Attacker.Res_Creature.AtkFrequency;

			bool bIsFightBackCritical = false;
			// Damage is dealt back with this owner as source, a fresh non-critical flag, no skill,
			// and true as the last argument.
			Attacker.TakeDamage(Owner, ref Damage, ref bIsFightBackCritical, null, true);
		}
	}

	public void TakeDamage(Unit Attacker, ref float fDamage, ref bool bIsCritical, Skill sk)
	{

	}
}
