/*
 * Hides the owner for a fixed time while raising its move speed and attack level. Active adds the
 * owner as the single target. EnterUnit swaps its skin to a hidden variant of the owner's shader
 * with a translucent grey tint, and LeaveUnit puts the saved shader and a white tint back. Tick
 * drops the target once the hidden time has passed.
 */
using UnityEngine;

public class Skill_Survivalshadow : Skill
{
	/// <summary>
	/// Filled in EnterUnit and written back in LeaveUnit, so LeaveUnit relies on EnterUnit having
	/// run first.
	/// </summary>
	private Shader OwnerShader;
	private Shader HiddenShader;
	private Color TintColor;

	CryptoFloat encrypted_fHiddenTime = new CryptoFloat( "Skill_Survivalshadow_hidden" );
	CryptoFloat encrypted_fIncreaseSpeed = new CryptoFloat( "Skill_Survivalshadow_Speed" );
	CryptoFloat encrypted_fIncreaseAtk = new CryptoFloat( "Skill_Survivalshadow_Atk" );
	
	private float fHiddenTime
	{
		get
		{
			return encrypted_fHiddenTime.value;
		}
		set
		{
			encrypted_fHiddenTime.value = value;
		}
	}
	
	private float fSpeed
	{
		get
		{
			return encrypted_fIncreaseSpeed.value;
		}
		set
		{
			encrypted_fIncreaseSpeed.value = value;
		}
	}
	
	private float fAttackLevel
	{
		get
		{
			return encrypted_fIncreaseAtk.value;
		}
		set
		{
			encrypted_fIncreaseAtk.value = value;
		}
	}	
		
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		// Param_2 and Param_3 are percentages divided by 100, e.g. Param_2 = 30 gives a speed
		// value of 0.3.
		base.Init( rs, strAnim, InOwner, InGC );
		
		// 은신 유지시간
		fHiddenTime = rs.Param_1;
		
		// 이동속도 증가 (%/100)
		fSpeed = rs.Param_2 / 100.0f;
		
		// 레이팅 증가 (%/100)
		fAttackLevel = rs.Param_3 / 100.0f;

		// Mid grey at 0.2 alpha, written to _TintColor while the unit is hidden.
		TintColor = Color.white;
		TintColor.r = TintColor.g = TintColor.b = 0.5f;
		TintColor.a = 0.2f;

		Singleton<EffectPool>.instance.ForcePrecache( 1016, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1017, 1 );
	}
	
	public override bool IsUsableAI()
    {
		if( base.IsUsableAI() == false )
			return false;
		
		// Weight against a base of 1000 for Utility.Math.IsInRandom, doubled to 800 once the owner
		// is below 30% of max HP, e.g. 250 of 1000.
		int iPercentage = 400;
		
		if( Owner.fHP / Owner.GetMaxHP() < 0.3 )
			iPercentage = 800;
		
		return Utility.Math.IsInRandom( iPercentage, 1000 );
    }
	
	public override void Active()
	{
		base.Active();

		AddTarget( Owner );
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1016, Owner.gameObject );
		ef.PlayEffect( Owner.transform.localPosition );		
		
		Effect ef1 = Singleton<EffectPool>.instance.GetEffect( 1017, Owner.gameObject );
		ef1.PlayEffect( Owner.transform.localPosition );		
	}
	
	public override float GetAttackLevel( Unit ut )
	{
		return fAttackLevel;
	}	
	
	public override float GetMoveSpeed( Unit ut )
	{
		return fSpeed;
	}
	
	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );
		
		// Takes the owner's shader, not ut's.
		OwnerShader = Owner.GetSkin().shader;
		string HiddenShaderName = ResouceManager.instance.GetHiddenShaderName( OwnerShader.name );
		HiddenShader = Shader.Find( HiddenShaderName );
		
		ut.SetHide( true );
		ut.GetSkin().shader = HiddenShader;
		ut.GetSkin().SetColor( "_TintColor", TintColor );
	}
	
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );
		
		ut.SetHide( false );
		ut.GetSkin().shader = OwnerShader;
		ut.GetSkin().SetColor( "_TintColor", Color.white );
	}
	
	protected override void Tick()
	{
		for( int i=0; i<this.Targets.Count; )
		{
			// Expires on the first Tick after StartTime plus the hidden time, e.g. started at 10.0
			// with 5 seconds it goes after 15.0. A successful removal keeps i so the entry now in
			// slot i is checked; a failed one advances i.
			if( Targets[i].StartTime+fHiddenTime < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			
			i++;
		}
	}
}
