#define CRYPTO_ENABLE

using Utility;

public class Skill_Coldcounterattack : Skill
{
	private Unit TargetEnemy;

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fSkillDamageRate = new CryptoFloat("Skill_Coldcounterattack_Damage");
#endif
    private float fSkillDamageRate
    {
#if CRYPTO_ENABLE
        get { return encrypted_fSkillDamageRate.value; }
        set { encrypted_fSkillDamageRate.value = value; }
#else
        get; set;
#endif
    }

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Coldcounterattack_For");
#endif
    private float fForSeconds
    {
#if CRYPTO_ENABLE
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
#else
        get; set;
#endif
    }

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fAttackSpeedRate = new CryptoFloat("Skill_Coldcounterattack_Speed");
#endif
    private float fAttackSpeedRate
    {
#if CRYPTO_ENABLE
        get { return encrypted_fAttackSpeedRate.value; }
        set { encrypted_fAttackSpeedRate.value = value; }
#else
        get; set;
#endif
    }

									
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fSkillDamageRate = rs.Param_1 / 100.0f;
		fForSeconds = rs.Param_2;
		fAttackSpeedRate = -1.0f * rs.Param_3 / 100.0f;

		if( Res_Skill.BulletResID > 0 )
		{
			ProjectilePool.instance.ForcePrecacheProj( Res_Skill.BulletResID, 1 );
		}

		EffectPool.instance.ForcePrecache( 1133, 1 );
	}

	public override float GetAttackSpeed( Unit ut )
	{
		return fAttackSpeedRate;
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() ) return false;

		Reason_CannotUse = Reason.NoTarget;
		TargetEnemy = Owner.TargetUnit;

		if( TargetEnemy == null ) return false;
		if( TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex() ) return false;

		Reason_CannotUse = Reason.FarTarget;
		return Owner.IsInAttackRange( TargetEnemy );
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;

		bool bAction = Math.IsInRandom( 500, 1000 );
		return bAction;
	}

	public override void Action()
	{
		if( TargetEnemy == null ) return;
		Owner.transform.LookAt( TargetEnemy.transform.localPosition );

		base.Action();
	}

	public override void Active()
	{
		base.Active();
		if( TargetEnemy == null ) return;

		if( Res_Skill.BulletResID > 0 )
		{
			Projectile proj = ProjectilePool.instance.GetProjectile( Res_Skill.BulletResID );
			proj.SetTargetAndPlay( TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0, false );
		}
		else
		{
			GC.Attack( Owner, TargetEnemy, this );
		}

		var eff = EffectPool.instance.GetEffect( 1133, TargetEnemy.gameObject );
		eff.PlayEffect( TargetEnemy.transform.localPosition );

		AddTarget( TargetEnemy, null );
	}

	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		fDamage = fDamage * fSkillDamageRate;
		return true;
	}

	protected override void Tick()
	{
		for( int i = 0; i < Targets.Count; )
		{
			if( Targets[i].StartTime + fForSeconds < UnityEngine.Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}
}
