#define CRYPTO_ENABLE

using Utility;

public class Skill_Cureshield : Skill
{
	private Unit LowHelathUnit;
	private Unit LowHelathUnitAI;

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Cureshield_Heal");
#endif
    private float fHealAmountRate
    {
#if CRYPTO_ENABLE
        get { return encrypted_fHealAmountRate.value; }
        set { encrypted_fHealAmountRate.value = value; }
#else
        get; set;
#endif
    }

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Cureshield_For");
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
    private CryptoFloat encrypted_fDefRate = new CryptoFloat("Skill_Cureshield_Def");
#endif
    private float fDefRate
    {
#if CRYPTO_ENABLE
        get { return encrypted_fDefRate.value; }
        set { encrypted_fDefRate.value = value; }
#else
        get; set;
#endif
    }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		LowHelathUnit = null;
		LowHelathUnitAI = null;

		fHealAmountRate = rs.Param_1 / 100.0f;
		fForSeconds = rs.Param_2;
		fDefRate = rs.Param_3 / 100.0f;

		EffectPool.instance.ForcePrecache( 1013, 1 );
		EffectPool.instance.ForcePrecache( 1014, 1 );

		EffectPool.instance.ForcePrecache( 1002, 1 );
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() ) return false;

		Reason_CannotUse = Reason.NoTarget;
		LowHelathUnit = GC.FindLowHealthUnit( Owner.GetTeamIndex() );
		if( LowHelathUnit == null ) return false;

		return true;	
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;

		LowHelathUnitAI = GC.FindLowHealthUnit( Owner.GetTeamIndex() );
		if( LowHelathUnitAI == null ) return false;

		int actprob = 0;
		if( LowHelathUnitAI.fHP < Owner.fHP * 0.2f )
		{
			actprob = 900; //90%
		}
		else if( LowHelathUnitAI.fHP < Owner.fHP * 0.5f )
		{
			actprob = 700; //70%
		}
		else if( LowHelathUnitAI.fHP < Owner.fHP * 0.9f )
		{
			actprob = 300; //30%
		}

		bool bAction = Math.IsInRandom( actprob, 1000 );
		return bAction;

	}

	public override void Active()
	{
		base.Active();

		var eff = EffectPool.instance.GetEffect( 1013, Owner.gameObject );
		eff.PlayEffect( Owner.transform.localPosition );

		Unit TargetUnit = null;
		if( LowHelathUnit != null )
		{
			TargetUnit = LowHelathUnit;
		}
		else if( LowHelathUnitAI != null )
		{
			TargetUnit = LowHelathUnitAI;
		}

		if( TargetUnit != null )
		{
			if( TargetUnit.HealEffTime < UnityEngine.Time.time ) //boost effect time
			{
				var eff2 = EffectPool.instance.GetEffect( 1014, TargetUnit.gameObject );
				eff2.PlayEffect( TargetUnit.transform.localPosition );

				var eff3 = EffectPool.instance.GetEffect( 1002, TargetUnit.gameObject );
				eff3.PlayEffect( TargetUnit.transform.localPosition );
				TargetUnit.HealEffTime = UnityEngine.Time.time + 1.3f;
			}

			TargetUnit.HealHP( Owner, Owner.fDefLevel * fHealAmountRate, false, this );
			AddTarget( TargetUnit, null );
			TargetUnit = null;
		}

		LowHelathUnit = null;
		LowHelathUnitAI = null;
	}

	public override float GetDefLevel( Unit ut )
	{
		return fDefRate;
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
