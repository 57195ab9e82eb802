using UnityEngine;
/// <summary>
/// 희생: 대상 아군 중 체력이 낮은 아군 1명을 대상으로 발동.
/// </summary>
public class Skill_Sacrifice : Skill {
    float fSkillDamage;

    CryptoFloat encrypted_fHPDecRate = new CryptoFloat("Skill_Sacrifice_Dec");
    CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Sacrifice_Amount");

    float fHPDecRate { get { return encrypted_fHPDecRate.value; } set { encrypted_fHPDecRate.value = value; } } // HP% 소모
    float fHealAmountRate { get { return encrypted_fHealAmountRate.value; } set { encrypted_fHealAmountRate.value = value; } } // 치유력 비율
    Unit LowHelathUnit;

    // 스킬 초기화
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC ) 
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		// The target is picked anew on every Active.
		LowHelathUnit = null;
		
		// 테이블 정의에 따라서 스킬 값을 초기화 한다.
		
		// HP 소모량
		fHPDecRate = rs.Param_1 / 100.0f; // 1 ~ 99
				
		//치유력 비율
		fHealAmountRate = rs.Param_2 / 100.0f; // 1.1 ~ 200
		
        Singleton<EffectPool>.instance.ForcePrecache(1077, 1); // 스킬 발동시 이펙트
        Singleton<EffectPool>.instance.ForcePrecache(1078, 1); // 스킬 발동시 이펙트
    }	
	
	// 스킬 AI 사용여부: 범위 안에 체력이 줄어든 유닛이 있으면 사용한다.
	public override bool IsUsableAI() 
	{
		if ( !base.IsUsableAI() )
			return false;
		
		int Probability = 0;
		for (int index = 0 ; index < GC.GetUnitNum() ; ++index)
		{
			Unit CurUnit = GC.GetUnit(index); 
			if ( CurUnit.bIsDied || !Owner.IsInSiteRange(CurUnit)) // 죽어있거나 범위 밖에 있으면 스킵
				continue;
			
			// Team is not checked: any living unit in sight range below 90% HP sets the 500/1000
			// odds.
			if( CurUnit.fHP / CurUnit.GetMaxHP() < 0.9f )
			{
				Probability = 500;	
			}
			
		}
		
		// Below 30% own HP this overrides the loop, and the AI never casts.
		if ( Owner.fHP / Owner.GetMaxHP() < 0.3f) // 자신의 체력이 30%보다 작을 때 사용 안되도록 한다.
		{
			Probability = 0;
		}
		
		bool bResult = Utility.Math.IsInRandom(Probability, 1000); 
		
		return bResult;
	}
	
	public override bool IsUsable()
	{
		if ( !base.IsUsable() )
			return false;
		
		// The cost is compared with current HP; a cost exactly equal to fHP still passes.
		if ( Owner.GetMaxHP() * fHPDecRate > Owner.fHP ) // 필요 HP량 보다 적을 때 사용 불가.
			return false; 
		return true;
	}
	
	// 스킬 발동 (AI)
	public override void Active() 
	{
		base.Active();
		
		Effect effBase = Singleton<EffectPool>.instance.GetEffect( 1077, Owner.gameObject, true, 0, false, true );
		effBase.PlayEffect( Owner.transform.localPosition );
		
        // AI 가 선택하도록 함.
		LowHelathUnit = GC.FindLowHealthUnit( Owner.GetTeamIndex() );
				
		// 선택된 타겟이 있으면
		if ( LowHelathUnit != null )
		{
			// With max HP 1000, a rate of 0.2 and a heal rate of 1.5, the caster loses 200 and the
			// target is healed for 300.
			fSkillDamage = (float)(Owner.GetMaxHP() * fHPDecRate); // 스킬값 = 최대체력 * 제물로제공되는체력
			
			// HP is subtracted directly here, not through TakeDamage.
			Owner.fHP -= fSkillDamage; // 제물로 제공한 체력만큼 자신의 체력 감소
			
			LowHelathUnit.HealHP(Owner, fSkillDamage * fHealAmountRate, false, this);
			
			Effect effTarget1 = Singleton<EffectPool>.instance.GetEffect(1014, LowHelathUnit.gameObject, true, 0, false, true); // 펄스 이펙트
			effTarget1.PlayEffect(LowHelathUnit.transform.localPosition);
			
			Effect effTarget2 = Singleton<EffectPool>.instance.GetEffect(1078, LowHelathUnit.gameObject, true, 0, false, true);
			effTarget2.PlayEffect(LowHelathUnit.transform.localPosition);
			
		}
	}
}
