/*
 * Resurrection spell for a team. When triggered in the BattleBegin state, it revives dead
 * teammates near the owner with a share of their max HP. If nobody was revived, it instead
 * registers every living teammate as a target, for whom GetDefLevel supplies a defense rate until
 * Tick drops them after fForSeconds. Action stamps the current time as StartTime on every
 * Resurrectionspell held by living creature teammates, so their timers restart together.
 * IsUsableAI rolls a chance that grows with the number of revivable teammates.
 */
using UnityEngine;
// 부활의주문: 주변의 사망한 아군을 부활시키고, 사망한 아군이 없으면 아군 전체의 방어력을 일정 시간 올린다.
public class Skill_Resurrectionspell : Skill
{
	CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Resurrectionspell_Amount");
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Resurrectionspell_For");
	CryptoFloat encrypted_fResSkillDefRate = new CryptoFloat("Skill_Resurrectionspell_Def");
	float fHealAmountRate { get { return encrypted_fHealAmountRate.value; } set { encrypted_fHealAmountRate.value = value; } }
	float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
	float fResSkillDefRate { get { return encrypted_fResSkillDefRate.value; } set { encrypted_fResSkillDefRate.value = value; } }
	
	// 스킬 초기화
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		// Table params are stored as hundredths: Param_1 = 50 gives 0.5, so a revived unit gets
		// half its max HP, and Param_2 = 300 gives a 3-second duration.
		fHealAmountRate = rs.Param_1 / 100.0f;
		fForSeconds = rs.Param_2 / 100.0f;
		fResSkillDefRate = rs.Param_3 / 100.0f;
		
		// 스킬 전용 이펙트 미리 생성
		Singleton<EffectPool>.instance.ForcePrecache( 1074, 1); // 스킬 발동시 이펙트
		Singleton<EffectPool>.instance.ForcePrecache( 1075, 3); // 아군 부활시 이펙트
		Singleton<EffectPool>.instance.ForcePrecache( 1076, 3); // 범위 표시기
		Singleton<EffectPool>.instance.ForcePrecache( 1002, 4); // 스킬 효과
		
	}
	
	// 스킬 사용
	public override void Action()
	{
		base.Action();

		// Runs only when the owner's IsFriend is 0; the loop below also matches the owner itself,
		// since it is a living teammate.
		if( Owner.IsFriend == 0 )
		{
			for( int index =0; index < GC.GetUnitNum(); ++index )
			{
				// 모든 팀원의 부활의 주문 쿨타임이 함께 돌아간다.
				Unit CurUnit = GC.GetUnit( index );
				if( CurUnit.GetTeamIndex() == Owner.GetTeamIndex() && !CurUnit.bIsDied && CurUnit.bCreature && CurUnit.IsFriend == 0 )
				{
					// 부활의 주문이 있다면.
					for( int cooltimenum = 0; cooltimenum < CurUnit.ActiveSkills.Count; ++cooltimenum  )
					{
						// This is an exact type comparison, so a subclass of this skill would not
						// have its StartTime reset.
						if( CurUnit.ActiveSkills[ cooltimenum ].GetType( ) == typeof( Skill_Resurrectionspell ) )
						{
							CurUnit.ActiveSkills[ cooltimenum ].StartTime = Time.time;
						}
					}
					
					for( int cooltimenum = 0; cooltimenum < CurUnit.AutoSkills.Count; ++cooltimenum  )
					{
						if( CurUnit.AutoSkills[ cooltimenum ].GetType( ) == typeof( Skill_Resurrectionspell ) )
						{
							CurUnit.AutoSkills[ cooltimenum ].StartTime = Time.time;
						}
					}
					
				}
			}
		}


	}

	// 스킬 발동 (AI)
	public override void Active()
	{
		if ( GC.battleState != GameController.BattleState.BattleBegin )
			return;
		
		// The state check comes before base.Active, so outside BattleBegin nothing runs at all,
		// including the base step.
		base.Active();
		
		// 자신 주변에 이펙트
		Effect effbase = Singleton<EffectPool>.instance.GetEffect(1074, Owner.gameObject, true, 0, false, true);
		effbase.PlayEffect( Owner.transform.localPosition );
		
		bool bRevive = false;
		
		// 사망한 사람이 있으면 부활시킨다.
		for (int index = 0 ; index < GC.GetUnitNum() ; ++index)
		{
			Unit CurUnit = GC.GetUnit(index); 
			// A unit qualifies for revival only if it is a dead teammate in the owner's AreaIndex,
			// has a null Owner and is within sight range; IsUsableAI counts units with the same
			// test.
			if( CurUnit.GetTeamIndex( ) == Owner.GetTeamIndex( ) && CurUnit.bIsDied && Owner.AreaIndex == CurUnit.AreaIndex && CurUnit.Owner == null && Owner.IsInSiteRange( CurUnit ))
			{ 
				// Revive HP is max HP times the rate: a unit with 1200 max HP at rate 0.3 comes
				// back with 360.
				CurUnit.Revive( (CurUnit.GetMaxHP( ) * fHealAmountRate), null, false );
				bRevive = true;
			}
		}
		
		// 없다면 
		if ( !bRevive )
		{
			// This fallback runs only when nobody was revived, and the owner is included as a
			// living teammate.
			for (int index = 0 ; index < GC.GetUnitNum() ; ++index)
			{
				Unit CurUnit = GC.GetUnit(index); 
				if( CurUnit.GetTeamIndex() == Owner.GetTeamIndex() && !CurUnit.bIsDied )
				{
					// 타겟에 추가
					AddTarget(CurUnit, null);
					
					Effect eff = Singleton<EffectPool>.instance.GetEffect(1002, CurUnit.gameObject, true, 0, false, true);
					eff.PlayEffect(CurUnit.transform.localPosition);
				}
			}
		}
		
	}

	// 방어력 비율 ( 모든 ut 동일, CalcSkillDamage 에서 처리 못하는 것 (onhit, poisoned등 에서 일어난 공격 )
	public override float GetDefLevel( Unit ut )
	{
		return fResSkillDefRate;
	}
		
	// 사용 여부 체크 (적이 있는지만 체크)
	public override bool IsUsableAI_CheckExistEnemy()
	{
		return true;
	}
	
	// AI 가 사용하기에 적절한지.
	public override bool IsUsableAI()
	{
		if ( !base.IsUsableAI() )
			return false;
		
		int Probability = 0;
		
		int UnitCount = 0;
		for( int index =0; index < GC.GetUnitNum(); ++index )
		{
			Unit CurUnit = GC.GetUnit( index );
			if( CurUnit.GetTeamIndex() == Owner.GetTeamIndex() && CurUnit.bIsDied && Owner.AreaIndex == CurUnit.AreaIndex && CurUnit.Owner == null && Owner.IsInSiteRange( CurUnit ) )
			{
				UnitCount = UnitCount + 1;
			}
		}
		
		// Maps the count to a chance out of 1000: three or more gives 800, two gives 600, one
		// gives 200, and none leaves it at 0.
		if (UnitCount > 2)
			Probability = 800;
		else if (UnitCount > 1)
			Probability = 600;
		else if (UnitCount > 0)
			Probability = 200;
		
		
		
		bool bResult = Utility.Math.IsInRandom (Probability, 1000);
		
		return bResult;
	}
	
	// 주기적으로 호출됨 
	protected override void Tick()
	{
		for (int i = 0; i < Targets.Count; )
		{
			if ( Targets[i].StartTime + fForSeconds < Time.time )
			{
				// The index advances only when nothing was removed, because a successful removal
				// shifts the next target into slot i.
				if ( RemoveTarget(Targets[i].Target) )
					continue;
			}
			++i;
		}

	}

}
