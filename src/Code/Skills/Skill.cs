/*
 * Base component for one skill of a unit. It holds the skill's resource data, owner and game
 * controller, decides when the skill may be cast, and tracks the units it currently affects. Init
 * must run first. Start, and OnEnable on later re-enables, then launch two coroutines: one casts
 * through Action when IsAuto, IsUsable and IsUsableAI all pass, and the other calls Tick for
 * ongoing effects. Affected units live in Targets, whose entries come from a static pool shared by
 * every skill. By default each add or remove also registers or unregisters the skill on that unit
 * through AddBuffer and RemoveBuffer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Skill : MonoBehaviour
{
	/// <summary>
	/// Set once Start has run, so OnEnable can tell a re-enable, which must restart the coroutines,
	/// from the first enable that comes before Start.
	/// </summary>
	private bool bIsStarted;

    // Info
    public ResSkill Res_Skill;

	// Method
	protected Unit Owner;
	protected GameController GC;

	protected int Index;
    /// <summary>
    /// Units this skill affects now. Each entry is a pooled element owned by this skill, so entries
    /// must leave through RemoveTarget, RemoveTargetIndex or RemoveAllTargets to be handed back to
    /// the pool.
    /// </summary>
    protected List<TargetElement> Targets = new List<TargetElement>();
	protected string AniName;

	protected bool bIsNeedTick;
	protected bool bIsAutoAI;
	protected bool bIsAutoSkill;
	/// <summary>
	/// Seconds between Tick calls; subclasses that need another rate overwrite it after calling
	/// base.Init.
	/// </summary>
	protected float TickInterval;

	protected float TickTime_AutoAI;

	/// <summary>
	/// Written by Action and shifted by ResetCoolTime; the cooldown left is CoolTime minus the time
	/// elapsed since this value.
	/// </summary>
	public float StartTime;

	/// <summary>
	/// Lets only the first tick coroutine to finish deactivate the object; OnEnable clears it
	/// again.
	/// </summary>
	protected bool bIsDisable;
	/// <summary>
	/// Only IsUsable writes this: Normal at the start of each check, and NoTarget when a debuff
	/// finds no living enemy.
	/// </summary>
	public Reason Reason_CannotUse;
	public int AnimIndex;

	public ResSkill.eBuffType buffType
	{
		get
		{
			return Res_Skill.BuffType;
		}
	}

	public Unit owner
	{
		get
		{
			return Owner;
		}
	}

	/// <summary>
	/// Read by CompareFunc, where higher values sort first; the base gives 0.
	/// </summary>
	public virtual int Priority
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// Must be called before the component starts. Subclasses call it first and then read their own
	/// parameters. Animation names other than SkillA to SkillE leave AnimIndex unchanged.
	/// </summary>
	public virtual void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		Index = rs.Index;
		Owner = InOwner;
		GC = InGC;
		AniName = strAnim;

		switch (strAnim)
		{
		case "SkillA" :
			AnimIndex = 0;
			break;
		case "SkillB" :
			AnimIndex = 1;
			break;
		case "SkillC" :
			AnimIndex = 2;
			break;
		case "SkillD" :
			AnimIndex = 3;
			break;
		case "SkillE" :
			AnimIndex = 4;
			break;
		}

		Res_Skill = rs;
		TickInterval = 0.2f;
		TickTime_AutoAI = 0.2f;	// 모든 버프 스킬은 0.2초마다 타겟을 찾음.

		if (Res_Skill.Type == ResSkill.eActionType.Auto)
		{
			bIsAutoSkill = true;
		}

		// Far in the past, so GetSkillRemainTime returns 0 and the cooldown test passes on the
		// first query.
		StartTime = -99999;
	}

	protected virtual void StartSkill()
	{
	}

	/// <summary>
	/// Unity runs Start once per component, so later re-enables restart the skill through OnEnable
	/// instead.
	/// </summary>
	private void Start()
	{
		bIsStarted = true;
		StartSkill();
		StartCoroutine(AutoAITickCoroutine());
		StartCoroutine(TickCoroutine());
	}

	private void OnEnable()
	{
		if (bIsStarted)
		{
			StartSkill();
			StartCoroutine(AutoAITickCoroutine());

			StartCoroutine(TickCoroutine());
		}

		bIsDisable = false;
	}

	public void SetAutoAI(bool b)
	{
		bIsAutoAI = b;
	}

	/// <summary>
	/// Stat-modifier hooks. A subclass returns the amount it contributes for the given unit, and
	/// the base contributes 0 for every stat.
	/// </summary>
	public virtual float GetHP(Unit ut)
	{
		return 0;
	}

	public virtual float GetMoveSpeed(Unit ut)
	{
		return 0;
	}

	public virtual float GetAttackSpeed(Unit ut)
	{
		return 0;
	}

	public virtual float GetCriticalDamageRate(Unit ut)
	{
		return 0;
	}

	public virtual float GetCriticalRate(Unit ut)
	{
		return 0;
	}

	public virtual float GetAttackLevel(Unit ut)
	{
		return 0;
	}

	public virtual float GetTargetDefLevelRate(Unit ut)
	{
		return 0;
	}

	public virtual float GetDefLevel(Unit ut)
	{
		return 0;
	}

	public virtual int GetDodgeRate(Unit ut)
	{
		return 0;
	}

	public virtual float GetResistDistemperatureRate(Unit ut)
	{
		return 0;
	}

	// UI에 버프 표시?
	public virtual bool IsShowBuffIcon(Unit ut)
	{
		if (Res_Skill.BuffType == ResSkill.eBuffType.None)
		{
			return false;
		}
		return true;
	}

	// 스킬 실행
	public virtual void Action()
	{
		// With an animation name, the owner plays it through SkillAction; without one, Active
		// fires at once. In both cases the cooldown clock and the team's global cooldown start
		// now.
		if (!String.IsNullOrEmpty(AniName))
		{
			Owner.SkillAction(AniName, this);
		}
		else
		{
			Active();
		}

		StartTime = Time.time;
		GC.SetGlobalCoolDownEndTime(Owner.GetTeamIndex(), Res_Skill.Global_CoolTime);
	}

	/// <summary>
	/// Empty hooks that a subclass may override to react to AI state changes, buffs, heals and
	/// damage; the ref parameters let it change the amount or the critical flag.
	/// </summary>
	public virtual void PostChangeAIState(Unit ut, AIController.State changedState)
	{
	}

	public virtual void PostAddBuffer(Unit ut, Skill sk)
	{
	}

	public virtual void PostRemoveBuffer(Unit ut, Skill sk)
	{
	}

	public virtual void PreHeal(Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk)
	{
	}

	public virtual void PostHeal(Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk)
	{
	}

	public virtual void PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
	}

	public virtual void PostAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
	}

	public virtual bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		return true;
	}

	public virtual bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		return true;
	}

	public virtual void PostTakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
	}

	public virtual void Revive(Unit ut)
	{
	}

	public virtual void StartBattleState(GameController.BattleState State)
	{
	}

	public virtual void Active()
	{
		if (Res_Skill.Sound_Active != String.Empty)
		{
			SoundManager.instance.Active(Owner.gameObject, Res_Skill.Sound_Active);
		}
	}

	/// <summary>
	/// True when either the AI toggle (SetAutoAI or SetAuto) or the resource's Auto action type is
	/// set.
	/// </summary>
	public bool IsAuto()
	{
		return bIsAutoAI || bIsAutoSkill;
	}

	public void SetAuto(bool b)
	{
		bIsAutoAI = b;
	}

	public float GetSkillRemainTime()
	{
		// Example: with CoolTime 10 and a cast at 100, the value at 104 is 6, and from 110 on it
		// is clamped to 0.
		float t = Res_Skill.CoolTime - 1 * (Time.time - StartTime);

		if (t < 0)
		{
			return 0;
		}
		return t;
	}

	public virtual void ResetCoolTime(float fRate)
	{
		// Moves StartTime back by a share of the cooldown left. At time 104 with StartTime 100 and
		// CoolTime 10, rate 1 gives StartTime 94 and 0 left, while rate 0.5 gives 97 and 3 left.
		StartTime = StartTime - GetSkillRemainTime() * fRate;
	}

	// 스킬을 쓸 수 있는지? (글로벌 & 유닛 쿨링 시간)
	public virtual bool IsUsable()
	{
		// Checks run in order: the owner's own cooldown, whether the AI is already in a skill
		// state, then this skill's cooldown and controllability. Auto skills skip the team's
		// global cooldown. The early false returns leave the reason at Normal.
		Reason_CannotUse = Reason.Normal;

		if (Owner.GetUnitCoolDownEndTime() > Time.time)
		{
			return false;
		}

		bool b = false;

		if (Owner.AICtrl.IsUsingSkillState())
		{
			return false;
		}

		if (bIsAutoSkill)
		{
			b = ((StartTime + Res_Skill.CoolTime) < Time.time) && Owner.AICtrl.IsCanControl();
		}
		else
		{
			b = (GC.IsEndGlobalCoolDown(Owner.GetTeamIndex()) && (StartTime + Res_Skill.CoolTime) < Time.time && Owner.AICtrl.IsCanControl());
		}

		if (!b)
		{
			return false;
		}

		// 광역 디버프류는 살아있는 적이 있을 때에만 쓸 수 있다.
		if (Res_Skill.BuffType == ResSkill.eBuffType.Debuff)
		{
			Reason_CannotUse = Reason.NoTarget;

			for (int i = 0; i < GC.GetUnitNum(); i++)
			{
				Unit ut = GC.GetUnit(i);

				if (ut.TeamIndex == Owner.TeamIndex || ut.bIsDied)
				{
					continue;
				}

				return true;
			}
		}
		else // 나머지는 쓰면 된다.
		{
			return true;
		}

		return false;
	}

	// [AI] 적이 있는지 확인하는 범용화된 함수
	public virtual bool IsUsableAI_CheckExistEnemy()
	{
		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.TeamIndex == Owner.TeamIndex || ut.bIsDied)
			{
				continue;
			}

			return true;
		}

		return false;
	}

	// [AI] 스킬을 쓸지 판단하는 함수로 각 스킬마다 재정의
	public virtual bool IsUsableAI()
	{
		// Auto skills pass once the target check is done. Other skills also need a living enemy
		// and at least 3 seconds past the end of the team's global cooldown.
		if (Res_Skill.BuffType == ResSkill.eBuffType.Buff || Res_Skill.BuffType == ResSkill.eBuffType.Debuff)
		{
			if (Targets.Count > 0)	// 이미 버프를 가지고 있으면 쓰지 않음.
			{
				return false;
			}
		}

		if (bIsAutoSkill)
		{
			return true;
		}

		// 적이 있는지 확인	
		if (!IsUsableAI_CheckExistEnemy())
		{
			return false;
		}

		return Time.time > GC.GlobalCoolDownEndTime[Owner.GetTeamIndex()] + 3;
	}

	// 멀티규격 스킬(광역 스킬)이 유닛을 찾았을 때 호출
	public virtual void EnterUnit(Unit ut)
	{
		// 버프 사운드 재생
		if (Res_Skill.Sound_EnterBuffer != String.Empty)
		{
			SoundManager.instance.Active(ut.gameObject, Res_Skill.Sound_EnterBuffer);
		}

		// Registers this skill on the unit; LeaveUnit undoes it with RemoveBuffer.
		ut.AddBuffer(this);
	}

	// 멀티규격 스킬(광역 스킬)이 유닛을 잃어버렸을 때 호출
	public virtual void LeaveUnit(Unit ut)
	{
		ut.RemoveBuffer(this);
	}

	protected bool IsContinue()
	{
		// The tick coroutines keep running while the owner is alive, or still holds targets, or
		// its area equals the controller's current area; they stop only when all three fail.
		return (!Owner.bIsDied || Targets.Count > 0 || Owner.AreaIndex == GC.CurrentArea);
	}

	protected TargetElement FindTarget(Unit ut)
	{
		// Linear search that returns null when the unit is not targeted.
		for (int i = 0; i < Targets.Count; i++)
		{
			if (Targets[i].Target == ut)
			{
				return Targets[i];
			}
		}
		return null;
	}

	protected void RemoveAllTargets()
	{
		if (Targets.Count == 0)
		{
			return;
		}

		// Turns off each effect and calls LeaveUnit per target, then frees every pool slot this
		// skill owns in one pass before clearing the list.
		for (int i = 0; i < Targets.Count; i++)
		{
			if (Targets[i].SkillEffect != null)
			{
				Targets[i].SkillEffect.TurnOffEffect();
			}

			LeaveUnit(Targets[i].Target);
		}

		TargetElementPool.PutAll(this);
		Targets.RemoveRange(0, Targets.Count);
	}

	public bool RemoveTargetIndex(int i)
	{
		if (Targets.Count <= i)
		{
			return false;
		}

		Unit ut = Targets[i].Target;

		if (Targets[i].SkillEffect != null)
		{
			Targets[i].SkillEffect.TurnOffEffect();
		}

		// Put finds the slot by this skill and the unit, so it must run while the element still
		// points at ut. LeaveUnit then uses the saved unit after the entry is gone.
		TargetElementPool.Put(this, ut);
		Targets.RemoveAt(i);

		LeaveUnit(ut);

		return true;
	}

	public bool RemoveTarget(Unit ut)
	{
		for (int i = 0; i < Targets.Count; i++)
		{
			if (Targets[i].Target == ut)
			{
				if (Targets[i].SkillEffect != null)
				{
					Targets[i].SkillEffect.TurnOffEffect();
				}

				// Same release order as RemoveTargetIndex.
				TargetElementPool.Put(this, ut);
				Targets.RemoveAt(i);

				LeaveUnit(ut);
				return true;
			}
		}
		return false;
	}

	protected bool AddTarget(Unit ut, Effect mEffect = null)
	{
		// A null unit is refused. A unit already targeted is first removed, which calls LeaveUnit,
		// and then added again with a fresh element, so its duration restarts from now and it gets
		// EnterUnit again.
		if (ut == null)
		{
			return false;
		}

		for (int i = 0; i < Targets.Count; i++)
		{
			if (Targets[i].Target == ut)
			{
				RemoveTarget(ut);
				break;
			}
		}

		// The new element's StartTime is the current time; the duration checks in the subclasses'
		// Tick compare against it.
		Targets.Add(TargetElementPool.Get(this, ut, mEffect, Time.time));
		EnterUnit(ut);

		return true;
	}

	protected virtual void Tick()
	{
	}

	protected virtual void TickAutoAI()
	{
		// Because of short-circuiting, IsUsable runs first and refreshes Reason_CannotUse.
		// IsUsableAI, which in subclasses may roll a random chance, runs only once a cast is
		// allowed.
		if (IsAuto() && IsUsable() && IsUsableAI())
		{
			Action();
		}
	}

	protected virtual IEnumerator AutoAITickCoroutine()
	{
		// A random start delay of 0.1 to 0.3 s spreads skills so they do not all tick on the same
		// frame.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));

		while (IsContinue())
		{
			TickAutoAI();

			yield return new WaitForSeconds(TickTime_AutoAI);
		}

		// Reached once IsContinue is false. Both coroutines end here, and the flag lets only the
		// first one deactivate the object, which ends the other one too.
		if (!bIsDisable)
		{
			bIsDisable = true;
			gameObject.SetActive(false);	// 모든 코루틴 중지 처리
		}
	}
//////////////////

	protected virtual IEnumerator TickCoroutine()
	{
		// Same pattern as AutoAITickCoroutine, but it calls Tick every TickInterval seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));

		while (IsContinue())
		{
			Tick();
			yield return new WaitForSeconds(TickInterval);
		}

		if (!bIsDisable)
		{
			bIsDisable = true;
			gameObject.SetActive(false);	// 모든 코루틴 중지 처리
		}
	}

	public static int CompareFunc(Skill lhs, Skill rhs) // 우선순위 정렬에 사용하기 위한 비교 함수 (우선순위 높은 순)
	{
		// Sorts by descending Priority, so 5 comes before 2; when either skill is null, the pair
		// counts as equal.
		if (lhs != null && rhs != null)
		{
			if (lhs.Priority > rhs.Priority)
			{
				return -1;
			}
			else if (lhs.Priority < rhs.Priority)
			{
				return 1;
			}
		}
		return 0;
	}

	//////////////////////////////////////////////////////////////////////
	//
	// class TargetElement
	// 
	// 타겟 리스트에 들어갈 타겟 오브젝트 요소
	//
	//////////////////////////////////////////////////////////////////////
	public class TargetElement
	{
		/// <summary>
		/// Links a target unit to the optional effect shown on it; StartTime and TickTime both
		/// begin at the time the unit was added.
		/// </summary>
		public Unit Target;
		public Effect SkillEffect;
		public float StartTime;
		public float TickTime;

		public TargetElement(Unit ut, Effect mEffect, float t)
		{
			Target = ut;
			SkillEffect = mEffect;
			StartTime = t;
			TickTime = t;
		}

		public void Set(Unit ut, Effect mEffect, float t)
		{
			Target = ut;
			SkillEffect = mEffect;
			StartTime = t;
			TickTime = t;
		}
	}

	//////////////////////////////////////////////////////////////////////
	//
	// class TargetElementPool
	//
	// 엘리먼트의 제작 비용 줄이기 위한 Pool
	//
	//////////////////////////////////////////////////////////////////////
	public class TargetElementPool
	{
		/// <summary>
		/// Pool shared by all skills. A slot is free when both its owner and its element's target
		/// are null, and the first Get creates 50 such slots.
		/// </summary>
		static private int InitCount	= 50;               // 풀 초기 생성 개수

		// Pool
		static List<PoolElement> Pool = new List<PoolElement>();

		//////////////////
		//
		// class PoolElement
		//
		private class PoolElement
		{
			public Skill		Owner;
			public TargetElement	Element;

			public PoolElement(Skill InOwner, Unit ut, Effect mEffect, float t)
			{
				Owner = InOwner;
				Element = new TargetElement(ut, mEffect, t);
			}

			public void Set(Skill InOwner, Unit ut, Effect mEffect, float t)
			{
				Owner = InOwner;
				Element.Set(ut, mEffect, t);
			}
		}

		//////////////////////////////////////////////////////////////////////
		//
		// 이하 Pool에서 인스턴스 받기 / 반납하기
		//
		//////////////////////////////////////////////////////////////////////
		static public TargetElement Get(Skill Owner, Unit ut, Effect mEffect, float t)
		{
			if (Pool.Count == 0)
			{
				for (int i = 0; i < InitCount; ++i)
				{
					Pool.Add(new PoolElement(null, null, null, 0));
				}
			}

			// Takes the first free slot by linear scan. When none is free, the pool grows by one
			// slot that then stays for reuse.
			for (int i = 0; i < Pool.Count; ++i)
			{
				if (Pool[i].Owner == null && Pool[i].Element.Target == null)
				{
					Pool[i].Set(Owner, ut, mEffect, t);
					return Pool[i].Element;
				}
			}

			Pool.Add(new PoolElement(Owner, ut, mEffect, t));
			return Pool[Pool.Count - 1].Element;
		}

		static public void Put(Skill Owner, Unit ut)
		{
			// Frees only the first slot that matches both skill and unit. The element object stays
			// in the pool, so callers must drop their own reference to it.
			for (int i = 0; i < Pool.Count; ++i)
			{
				if (Pool[i].Owner == Owner && Pool[i].Element.Target == ut)
				{
					Pool[i].Set(null, null, null, 0);
					break;
				}
			}
		}

		static public void PutAll(Skill Owner)
		{
			// Frees every slot this skill owns, whatever its target.
			for (int i = 0; i < Pool.Count; ++i)
			{
				if (Pool[i].Owner == Owner)
				{
					Pool[i].Set(null, null, null, 0);
				}
			}
		}

		static public void Reset()
		{
			// Clears the slots of every skill, including elements still listed in some Targets
			// list, since those lists hold the same objects.
			for (int i = 0; i < Pool.Count; ++i)
			{
				Pool[i].Set(null, null, null, 0);
			}
		}
	}

	//////////////////////////////////////////////////////////////////////
	public enum Reason
	{
		Normal,
		FarTarget,		// 타겟이 너무 멂
		NoTarget,		// 타겟이 없음
		Cooltime,		// 쿨타임 중

	}
}
