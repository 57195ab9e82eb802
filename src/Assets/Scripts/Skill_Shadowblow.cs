using UnityEngine;
/// <summary>
/// 그림자 가격 (체력이 가장 적은 적을 타겟으로 전환 후 HIDDEN 상태가 된다)
/// </summary>
public class Skill_Shadowblow : Skill
{
    Shader OwnerShader;    // 보여지는 쉐이더
    Shader HiddenShader;    // 숨겨져 있을 때 쉐이더

    Color TintColor;    // 숨겨져 있을 때 틴트 칼라    

    CryptoFloat encrypted_fHiddenTime = new CryptoFloat("Skill_Shadowblow_HiddenTime");
    CryptoFloat encrypted_fDecreaseMoveSpeed = new CryptoFloat("Skill_Shadowblow_Decrease");

    float fHiddenTime { get { return encrypted_fHiddenTime.value; } set { encrypted_fHiddenTime.value = value; } } // 숨는 시간
    float fDecreaseMoveSpeed { get { return encrypted_fDecreaseMoveSpeed.value; } set { encrypted_fDecreaseMoveSpeed.value = value; } } // 이동 속도 감소 (% **)

    // 스킬 초기화
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC ) 
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		// 테이블 정의에 따라서 스킬 값을 초기화 한다.
		fHiddenTime = rs.Param_1; // 숨는시간
		// Param_2 of 25 becomes -0.25. The sign makes GetMoveSpeed act as a slowdown.
		fDecreaseMoveSpeed = rs.Param_2 / 100.0f;			
		fDecreaseMoveSpeed *= -1.0f;

		// 스킬에 따라 쉐이더가 일정하니까 Hidden으로 바꾸면 됨.
		TintColor = Color.white;
		// Hidden units are tinted mid grey at 0.2 alpha.
		TintColor.r = TintColor.g = TintColor.b = 0.5f;
		TintColor.a = 0.2f;
		
		Singleton<EffectPool>.instance.ForcePrecache( 1016, 1); // 스킬 발동시 이펙트
		Singleton<EffectPool>.instance.ForcePrecache( 1017, 1); // 스킬 발동시 이펙트
    }
	
	// 스킬 발동 (AI)
	public override void Active() 
	{
		base.Active();
		
		Effect effBase = Singleton<EffectPool>.instance.GetEffect( 1016, Owner.gameObject, true, 0, false, true );
		effBase.PlayEffect( Owner.transform.localPosition );
		
		Effect effTarget1 = Singleton<EffectPool>.instance.GetEffect( 1017, Owner.gameObject, true, 0, false, true ); // 펄스 이펙트
		effTarget1.PlayEffect( Owner.transform.localPosition );
		
		// The owner is the only target, and the pulse effect is tied to its entry. Tick removes it
		// after fHiddenTime whole seconds.
		AddTarget( Owner , effTarget1 );
		
        // 적중 대상에게 영향을... 
        Unit Target = Owner.FindTargetSmallestHP( );
        // With no enemy found, the owner still hides but keeps its current target.
        if ( Target != null )
        {       
            // 타겟을 재설정 한다
            Owner.UnLockTarget( );
            Owner.SetTarget( Target.gameObject );        
            Owner.AICtrl.ChangeState( AIController.State.ChaseAndAttackTarget, false );
        }
	}
	
	// 이동 속도 비율 (모든 ut 동일)
	public override float GetMoveSpeed( Unit ut )
	{
		return fDecreaseMoveSpeed;
	}
	
	// 유닛 넣기
	public override void EnterUnit( Unit ut ) 
	{ 
		base.EnterUnit( ut );
		
		// The visible shader is saved before the swap so LeaveUnit can restore it. It is read from
		// Owner, which matches ut because only the owner is ever added.
		OwnerShader = Owner.GetSkin( ).shader;
		string HiddenShaderName = ResouceManager.instance.GetHiddenShaderName( OwnerShader.name );
        HiddenShader = Shader.Find( HiddenShaderName );
		ut.SetHide( true );
        ut.Skin.shader = HiddenShader;
        ut.GetSkin( ).SetColor( "_TintColor", TintColor );
	}
	
	// 유닛 빼기
	public override void LeaveUnit( Unit ut ) 
	{ 
		base.LeaveUnit( ut );
		
		ut.SetHide( false );
        ut.GetSkin( ).shader = OwnerShader;
        // The tint is reset to white, not to any earlier value.
        ut.GetSkin( ).SetColor( "_TintColor", Color.white );
	}
	
	// AI 가 사용하기에 적절한지.
	public override bool IsUsableAI() 
	{
		if ( !base.IsUsableAI() )
			return false;
		
		Unit smallestunit = Owner.FindTargetSmallestHP( );
		
		// The base odds are 500/1000, rising to 800 when the weakest enemy is under 20% HP.
		int Probability = 500;
		if ( smallestunit != null )
		{
			float fHPRate = smallestunit.GetHPRate( );
			if ( fHPRate < 0.2f )
			{
				Probability = 800;
			}
		}
	
		
		bool bResult = Utility.Math.IsInRandom( Probability, 1000 );
		
		return bResult;
	}
	
    // 주기적으로 호출됨 
    protected override void Tick( )
    {
        for ( int i = 0; i < Targets.Count; )
        {
            // i only advances when nothing was removed, because removal shifts the list.
            if ( Targets[ i ].StartTime + fHiddenTime < Time.time )
            {
                if ( RemoveTarget( Targets[ i ].Target ) )
                    continue;
            }
            ++i;
        }
    }
}
