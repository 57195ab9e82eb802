using UnityEngine;
/// <summary>
/// 그림자활보: 대상 적에게 전차 근거리 공격으로 전환하며 근접하여 '지속시간' 동안 방어력이 상승한다.
/// </summary>
public class Skill_Shadowwalker : Skill
{
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Shadowwalker_For");
    CryptoFloat encrypted_fDefLevel = new CryptoFloat("Skill_Shadowwalker_Def");

    float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } } // 지속 시간
    float fDefLevel { get { return encrypted_fDefLevel.value; } set { encrypted_fDefLevel.value = value; } } // 방어력 추가 비율 (***%)

    // 스킬 초기화
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC ) 
    {
		base.Init( rs, strAnim, InOwner, InGC );
		
		// 테이블 정의에 따라서 스킬 값을 초기화 한다.
		fForSeconds = rs.Param_1; 
		// Param_1 is whole seconds. Param_2 of 20 gives a 0.2 defense rate.
		fDefLevel = rs.Param_2 / 100.0f; 
		
		Singleton<EffectPool>.instance.GetEffect(1036, null, false, 0, false, true); // 착지시 발생 이펙트
		
    }
	
	// ------------------------------------------------------
	// 유닛 관리
	// ------------------------------------------------------
	
	// 유닛 넣기
	public override void EnterUnit( Unit ut ) 
	{ 
		base.EnterUnit( ut );
	}
	
	// 유닛 빼기
	public override void LeaveUnit( Unit ut ) 
	{ 
		base.LeaveUnit( ut );
	}
	
	// ------------------------------------------------------
	// 속성
	// ------------------------------------------------------
	
	// 방어력 비율 ( 모든 ut 동일, CalcSkillDamage 에서 처리 못하는 것 (onhit, poisoned등 에서 일어난 공격 )
	public override float GetDefLevel( Unit ut )
	{
		return fDefLevel;
	}
	
	// 스킬 발동 (AI)
	public override void Active() 
	{
		// The owner is registered before the enemy search, so the defense buff applies even when
		// no enemy is found.
		base.Active();
		
		// 시작할 때 점멸 이펙트.
		Effect effBase = Singleton<EffectPool>.instance.GetEffect(1036, Owner.gameObject, false, 0, false, true);
		effBase.PlayEffect( Owner.transform.localPosition );

		// 타겟이 되었다는 것을 등록한다.
		AddTarget( Owner , null );
		
        // AI 가 선택하도록 함.
        Unit TargetEnemy = GC.FindBestTarget( Owner );

        // 선택된 타겟이 있으면
        if ( TargetEnemy == null )
            return;

        // 타겟을 재설정 한다
        Owner.UnLockTarget( );
        Owner.SetTarget( TargetEnemy.gameObject );
		
		Vector3 vPos;
		
		// 타겟이 설정된 후에 이동 좌표를 구한다.
		vPos = new Vector3( );
		// The search radius is the sum of both radii, attack range and 10, e.g. 15 + 10 + 50 + 10
		// = 85.
		float fRange = Owner.TargetUnit.GetRadius( ) + Owner.GetRadius( ) + Owner.GetAttackRange( ) + 10.0f; // 공격 사거리 + 10.0f 만큼
		if ( !Owner.GetNearestPositionTarget( Owner.TargetUnit.GetFeetPosition( ), ref vPos, fRange ) )
		{
			// Falling back to its own feet means SetPosition leaves the owner in place.
			vPos = Owner.GetFeetPosition( ); // 주변 노드가 없으면 자신의 위치로.
		}
		
		Owner.SetPosition( vPos );
		
		// 종료시 점멸 이펙트.
		Effect effEnd = Singleton<EffectPool>.instance.GetEffect( 1065, Owner.gameObject, false, 0, false, true );
		effEnd.PlayEffect( Owner.transform.localPosition );
	}
	
	// AI 가 사용하기에 적절한지.
	public override bool IsUsableAI() 
	{
		if ( !base.IsUsableAI() )
			return false;
		
		bool bAttackable = false;
		int EnemyCnt = 0;
		for (int index = 0 ; index < GC.GetUnitNum() ; ++index)
		{
			Unit CurUnit = GC.GetUnit(index); 
			if ( CurUnit.GetTeamIndex() == Owner.GetTeamIndex() || CurUnit.bIsDied )
				continue;

			++EnemyCnt;
			
			if ( Owner.IsInAttackRange( CurUnit ) )
			{
				bAttackable = true;
			}
		}
		
		int Probability = 0;
		
		// The AI uses this only to close distance: 800/1000 when enemies live but none is in
		// attack range, otherwise never.
		if ( !bAttackable && EnemyCnt > 0 )
		{
			Probability = 800;
		}
		
		bool bResult = Utility.Math.IsInRandom( Probability, 1000 );
		
		return bResult;
	}
	
    // 주기적으로 호출됨 
    protected override void Tick( )
    {
        // 스킬 대상은 자기 자신으로 AddTarget 되어 있으며 StartTime 으로 부터 지속 시간이 지나면 스킬은 끝난다.
        for ( int i = 0; i < Targets.Count; )
        {
            // The defense buff ends fForSeconds after StartTime. i is not advanced after a
            // removal.
            if ( Targets[ i ].StartTime + fForSeconds < Time.time )
            {
                if ( RemoveTarget( Targets[ i ].Target ) )
                    continue;
            }
            ++i;
        }
    }

}
