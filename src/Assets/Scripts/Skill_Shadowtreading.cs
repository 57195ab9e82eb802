using UnityEngine;
/// <summary>
/// 그림자추걸음
/// </summary>
public class Skill_Shadowtreading : Skill {

    /// <summary>
    /// This pairs a marked hidden enemy with its marker effect so both can be released together.
    /// </summary>
    struct SDetectInfo
    {
        public Effect eff;
        public Unit Owner;
        public SDetectInfo(Unit InOwner, Effect InEff)
        {
            Owner = InOwner;
            eff = InEff;
        }

    }

    System.Collections.Generic.List<SDetectInfo> DetectedMark = new System.Collections.Generic.List<SDetectInfo>();

    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Shadowtreading_For");
    CryptoFloat encrypted_fIncreaseDefLevel = new CryptoFloat("Skill_Shadowtreading_Def");

    float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } } // 발동시간 (초)
    float fIncreaseDefLevel { get { return encrypted_fIncreaseDefLevel.value; } set { encrypted_fIncreaseDefLevel.value = value; } } // 방어력 추가 비율 (%)

    // 스킬 초기화
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC ) 
	{
		base.Init( rs, strAnim, InOwner, InGC );
		// 테이블 정의에 따라서 스킬 값을 초기화 한다.
		
		// 발동시간 (초)
		fForSeconds = rs.Param_1;
		
		// 방어력 추가 비율 (%)
		fIncreaseDefLevel = rs.Param_2 / 100.0f;
		
		Singleton<EffectPool>.instance.ForcePrecache( 1018, 1); // 스킬 발동시 이펙트
		Singleton<EffectPool>.instance.ForcePrecache( 1019, 1); // 스킬 발동시 이펙트
		
		// The pool for effect 6 is topped up to at least 4, counting what is already cached; with
		// 1 cached, 3 are added.
		int PreCached = Singleton<EffectPool>.instance.GetPrecachedNum( 6 );
		if ( PreCached < 4 )
		{
			Singleton<EffectPool>.instance.ForcePrecache( 6, 4 - PreCached); // 스킬 발동시 이펙트
		}

    }
	
	// 스킬 발동 (AI)
	public override void Active() 
	{
		base.Active();
		
		Effect effBase = Singleton<EffectPool>.instance.GetEffect(1018, Owner.gameObject, true, 0, false, true);
		effBase.PlayEffect( Owner.transform.localPosition );
		
		Effect effTarget1 = Singleton<EffectPool>.instance.GetEffect(1019, Owner.gameObject, true, 0, false, true); // 펄스 이펙트
		effTarget1.PlayEffect( Owner.transform.localPosition );
		
		// While the owner is a target, Tick keeps marking hidden enemies.
		AddTarget( Owner , effTarget1 );
	}
	
	// 방어력 비율 ( 모든 ut 동일, CalcSkillDamage 에서 처리 못하는 것 (onhit, poisoned등 에서 일어난 공격 )
	public override float GetDefLevel( Unit ut )
	{
		return fIncreaseDefLevel;
	}
	
	// AI 가 사용하기에 적절한지.
	public override bool IsUsableAI() 
	{
		if ( !base.IsUsableAI() )
			return false;

		bool Exist = false; 
		for (int index = 0 ; index < GC.GetUnitNum() ; ++index)
		{
			Unit CurUnit = GC.GetUnit(index); 
			// Only living enemies count toward the hidden check.
			if ( CurUnit.GetTeamIndex() == Owner.GetTeamIndex() || CurUnit.bIsDied )
				continue;

			if ( CurUnit.bIsHidden )
			{
				Exist = true;
				break;
			}
		}
		
		int Probability = 0;
		
		// The odds are 800 with a hidden enemy present, otherwise 600 below 30% own HP, otherwise
		// 0.
		if ( Exist ) //  Hide 상태인 캐릭터가 존재한다면 그림자 추걸음 시전 
		{
			Probability = 800; 
		}
		else
		{
			float fHPRate = Owner.GetHPRate( );
			if ( fHPRate < 0.3f ) // 체력이 30% 이하라면 도망간다.
			{
				Probability = 600;
			}
		}
		
		bool bResult = Utility.Math.IsInRandom( Probability, 1000 );
		
		return bResult;
	}
	
    // 주기적으로 호출됨 
    protected override void Tick( )
    {
		if ( Targets.Count == 0 )
			return;

		// 스킬이 시작하고 fForSeconds 이후 부터 
		for ( int i =0; i < Targets.Count; ++i )
		{
			// Once any target expires, everything ends: targets are removed and every mark is
			// released and cleared. Targets is then empty, so no new marks are added this tick.
			if ( Targets[i].StartTime + fForSeconds < Time.time )
			{
				// 타겟에 등록된 모든 유닛의 디텍트 상태를 종료하고 표시를 제거한다.
				RemoveAllTargets();
				
				for ( int j=0; j<DetectedMark.Count; ++j )
				{
					DetectedMark[j].Owner.bIsDetected = false;
					DetectedMark[j].eff.TurnOffEffect( ); // 이펙트 종료	
				}
				
				DetectedMark.Clear();
				break;
			}
		}
		
		// 스킬 사용 유닛이 없지 않다면
		if ( Targets.Count > 0 )
		{
			// Hide 상태의 유닛을 찾는다. 이펙트를 붙인다.
			for ( int i=0; i<GC.GetUnitNum(); ++i )
			{
				Unit CurUnit = GC.GetUnit(i);
				
				// 스킬 사용자와 다른 팀이면서 숨어 있고 죽지 않았다면
				if ( CurUnit.GetTeamIndex() != Owner.GetTeamIndex() && CurUnit.bIsHidden && !CurUnit.bIsDied )
				{
					bool bGo = true;
					
					// Each enemy is marked at most once.
					for ( int j=0; j<DetectedMark.Count; ++j )
					{
						if ( DetectedMark[j].Owner == CurUnit )
						{
							bGo = false;
							break;
						}
					}
					
					if ( bGo )
					{
						// The marker is placed 1 unit above the unit's height.
						Effect eff1 = Singleton<EffectPool>.instance.GetEffect( 6, CurUnit.gameObject, true, CurUnit.GetHeight( ) + 1.0f , false, true ); // 펄스 이펙트
						eff1.PlayEffect( CurUnit.transform.localPosition );
						
						SDetectInfo s = new SDetectInfo(CurUnit, eff1 );
						DetectedMark.Add( s );
					}
					
				}
			}
		}

		// Entries are collected first and removed afterwards, because removing while indexing
		// would skip entries.
		System.Collections.Generic.List<SDetectInfo> Remove = new System.Collections.Generic.List<SDetectInfo>( );
		// 스킬 사용 유닛이 사망하였거나 hide 상태가 아니게 된 유저는 표시를 제거하고 Update 대상에서 뺀다.
		for ( int i=0; i< DetectedMark.Count; ++i )
		{
			if ( !DetectedMark[i].Owner.bIsHidden || DetectedMark[i].Owner.bIsDied )
			{
				DetectedMark[i].Owner.bIsDetected = false;
				DetectedMark[i].eff.TurnOffEffect( ); // 이펙트 종료	
				Remove.Add( DetectedMark[i] );
			}
			else
			{
				// bIsDetected is set here each tick, so a unit marked this tick is flagged right
				// away.
				DetectedMark[i].Owner.bIsDetected = true;
			}
		}

		foreach(SDetectInfo s in Remove)
		{
			DetectedMark.Remove( s );
		}
    }
}
