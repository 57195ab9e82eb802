using UnityEngine;
/// <summary>
/// 그림자잠복(체력이 일정 비율 이하인 상태에서 발동 시, 일정 시간 동안 HIDDEN 상태가 된다)
/// </summary>
public class Skill_Shadowhiding : Skill
{
    Shader OwnerShader;    // 보여지는 쉐이더
    Shader HiddenShader;    // 숨겨져 있을 때 쉐이더

    Color TintColor;    // 숨겨져 있을 때 틴트 칼라    

    CryptoFloat encrypted_fUnderHP = new CryptoFloat("Skill_Shadowhiding_Under");
    CryptoFloat encrypted_fHiddenTime = new CryptoFloat("Skill_Shadowhiding_Hidden");
    CryptoFloat encrypted_fDecreaseMoveSpeed = new CryptoFloat("Skill_Shadowhiding_Speed");

    float fUnderHP { get { return encrypted_fUnderHP.value; } set { encrypted_fUnderHP.value = value; } } // 체력% ** 이하일 때 부터 스킬 발동 
    float fHiddenTime { get { return encrypted_fHiddenTime.value; } set { encrypted_fHiddenTime.value = value; } } // 숨는 시간
    float fDecreaseMoveSpeed { get { return encrypted_fDecreaseMoveSpeed.value; } set { encrypted_fDecreaseMoveSpeed.value = value; } } // 이동 속도 감소 (% **)

    // 스킬 초기화
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC ) 
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		// 테이블 정의에 따라서 스킬 값을 초기화 한다.
		
		// 체력% ** 이하일 때 부터 스킬 발동
		fUnderHP = rs.Param_1 / 100.0f;
	
		// 숨는 시간
		fHiddenTime = rs.Param_2; 
		
		// 이동 속도 감소 (% **)
		fDecreaseMoveSpeed = rs.Param_3 / 100.0f;			
		// Param_3 of 25 becomes -0.25, which GetMoveSpeed returns as a slowdown. Param_1 of 30
		// triggers at 30% HP.
		fDecreaseMoveSpeed *= -1.0f;

		// 숨김 연출.
		// 스킬에 따라 쉐이더가 일정하니까 Hidden으로 바꾸면 됨.
		TintColor = Color.white;
		// The hidden tint is mid grey at 0.2 alpha.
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
		
		// 스킬의 대상에 자신을 넣어 투명하게 만든다.
		AddTarget( Owner , null );
	}
	
	// 체력이 발동 비율 이하로 떨어졌는지.
	public override bool IsUsableAI() 
	{
		// This skips base.IsUsableAI and uses no randomness. At exactly the threshold (HP rate
		// 0.3, fUnderHP 0.3) it returns true.
		float HPRate = Owner.GetHPRate( );
		
		return ( HPRate <= fUnderHP ); // 스킬이 발동 되는 체력 이하로 떨어지면 발동	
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
		
		// The shader is saved before it is replaced so LeaveUnit can put it back.
		OwnerShader = Owner.GetSkin( ).shader;
		string HiddenShaderName = ResouceManager.instance.GetHiddenShaderName( OwnerShader.name );
        HiddenShader = Shader.Find( HiddenShaderName );	
		
		ut.SetHide( true );
		ut.GetSkin( ).shader = HiddenShader;
        ut.GetSkin( ).SetColor( "_TintColor", TintColor );
	}
	
	// 유닛 빼기
	public override void LeaveUnit( Unit ut ) 
	{ 
		base.LeaveUnit( ut );
		
		// Unhide and restore together; the tint always returns to white.
		ut.SetHide( false );
        ut.GetSkin( ).shader = OwnerShader;
        ut.GetSkin( ).SetColor( "_TintColor", Color.white );
	}

    // 주기적으로 호출됨 
    protected override void Tick( )
    {
        for ( int i = 0; i < Targets.Count; )
        {
            // The hide lasts fHiddenTime whole seconds from StartTime.
            if ( Targets[ i ].StartTime + fHiddenTime < Time.time )
            {
                if ( RemoveTarget( Targets[ i ].Target ) )
                    continue;
            }
            ++i;
        }
    }
}
