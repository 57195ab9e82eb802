using UnityEngine;
/// <summary>
/// 뿌리파괴
/// </summary>
public class Skill_Rootattack : Skill
{
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Rootattack_For");
	CryptoFloat encrypted_fAttackLevel = new CryptoFloat("Skill_Rootattack_AtkLevel");
	CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Rootattack_Tick");
	
	Unit TargetEnemy; //타겟 적
	
	float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } } // 지속 시간
	float fAttackLevel { get { return encrypted_fAttackLevel.value; } set { encrypted_fAttackLevel.value = value; } } // 공격력 비율
	float fTickSeconds { get { return encrypted_fTickSeconds.value; } set { encrypted_fTickSeconds.value = value; } } // 몇초마다 대미지 반영	
	
	FX_AnimateMesh EffectAnim;
	
	// 스킬 초기화
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC ) 
	{
		// Param_1 and Param_2 are used as whole seconds. Param_3 is a percentage: 150 gives 1.5x
		// attack.
		base.Init( rs, strAnim, InOwner, InGC );
		// 테이블 정의에 따라서 스킬 값을 초기화 한다.
		// 발동 시간(초)
		fForSeconds = rs.Param_1;
		
		// 적용 시간
		fTickSeconds = rs.Param_2;
		
		// 공격력 비율
		fAttackLevel = rs.Param_3 / 100.0f; 
	}

	// 스킬 사용여부 
	public override bool IsUsable() 
	{
		if ( !base.IsUsable() )
			return false;
		
		// Reason_CannotUse is set before each check, so a false return reports the stage that
		// failed. NoTarget covers a missing or friendly target, FarTarget covers range.
		Reason_CannotUse = Reason.NoTarget; // 조건에 맞지 않아 사용할 수 없는 경우 
		
		// TargetEnemy is cached here and used by Active, so Active depends on a preceding
		// successful IsUsable.
		TargetEnemy = Owner.TargetUnit; // 타겟을 얻어옴
		if ( TargetEnemy == null )  
			return false;
		
		if ( TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex() ) // 상대편이 아님 
			return false;	
		
		Reason_CannotUse = Reason.FarTarget; // 타겟이 너무 멀어서 사용할 수 없는 경우 	
		
		return Owner.IsInAttackRange( TargetEnemy ); // 타겟이 사용 가능 거리에 있나?
	}
	
	// 스킬 발동
	public override void Active() 
	{	
		// 스킬 사용 (사용자)
		Effect effBase = Singleton<EffectPool>.instance.GetEffect( 1125, null, false, 0, false, true );
		effBase.PlayEffect( Owner.transform.localPosition );
		
		// 스킬 사용 (타겟)
		if ( Res_Skill.BulletResID > 0 )
		{
			Effect effTarget1 = Singleton<EffectPool>.instance.GetEffect( Res_Skill.BulletResID, null, false, 0, false, true );
			effTarget1.PlayEffect( TargetEnemy.transform.localPosition );
			
			EffectAnim = effTarget1.GetComponentInChildren<FX_AnimateMesh>();
			if ( EffectAnim != null )
			{
				EffectAnim.SetForTime(fForSeconds);
			}
		}
		
		// 지속 시간 설정 
		AddTarget(TargetEnemy , null);
	}
	
	// 공격력 비율 계산
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		fDamage = fDamage * fAttackLevel;
		return true;
	}
	
	// 유닛 넣기
	public override void EnterUnit( Unit ut ) 
	{ 
		base.EnterUnit( ut );

		float TotalTime = 0.0f;
		// If the state is refused, the unit is dropped immediately.
		if ( !ut.SetDistemperature( AIController.State.None, Time.time , fForSeconds, out TotalTime ))
		{
			RemoveTarget(ut);
		}
		else
		{
			// 이곳에 타겟으 등록할 시간이 있다면 연출 시간을 뺍니다.
			Skill.TargetElement element = FindTarget( ut );
			
			if ( element != null )
			{
				// This shortens the stay to TotalTime. With fForSeconds 5 and TotalTime 3,
				// StartTime moves back 2, so the unit leaves 3 seconds after entering.
				element.StartTime -= fForSeconds - TotalTime;
			}
		}
	}
	
	// 유닛 빼기
	public override void LeaveUnit( Unit ut ) 
	{ 
		base.LeaveUnit( ut );
	}
	
	// 주기적으로 호출됨 
	protected override void Tick()
	{
		// TickTime
		for (int i = 0; i < Targets.Count; ++i)
		{
			// Adding fTickSeconds instead of resetting to now keeps ticks on a fixed schedule. A
			// late frame is caught up on later calls, one tick per call.
			if ( Targets[i].TickTime + fTickSeconds <= Time.time )
			{
				// 데미지 적용
				float fDamage = Utility.Game.GetBasicD(Owner, Targets[i].Target) * fAttackLevel;			
                bool IsCritical = false;
                Targets[ i ].Target.TakeDamage( Owner, ref fDamage, ref IsCritical, this, false );
				
				// Tick Time 갱신 (큰 폭으로 갱신하는 것을 방지)
				Targets[i].TickTime += fTickSeconds;
			}
		}
		
		// StartTime
        for ( int i = 0; i < Targets.Count; )
        {
            // A target ends either when time runs out or when it dies. Either way the shared mesh
            // animation is faded.
            if ( Targets[ i ].StartTime + fForSeconds < Time.time || Targets[i].Target.bIsDied )
            {
				if(EffectAnim != null)
				{
					EffectAnim.EndAnim(1.5f);
				}
				
                if ( RemoveTarget( Targets[ i ].Target ) )
                    continue;
            }
            ++i;
        }      
	}
}
