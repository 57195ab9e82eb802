#define CRYPTO_ENABLE

using Utility;

public class Skill_Curelight : Skill
{
	private Unit LowHelathUnit;
	private Unit LowHelathUnitAI;

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Curelight_HealAmountRate");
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

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		LowHelathUnit = null;
		LowHelathUnitAI = null;

		fHealAmountRate = rs.Param_1 / 100.0f;

		EffectPool.instance.ForcePrecache( 1013, 1 );
		EffectPool.instance.ForcePrecache( 1014, 1 );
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
			var eff = EffectPool.instance.GetEffect( 1013, Owner.gameObject );
			eff.PlayEffect( Owner.transform.localPosition );

		
			if( TargetUnit != null )
			{
				TargetUnit.HealHP( Owner, Owner.GetDefLevel() * fHealAmountRate, false, this );
				var eff2 = EffectPool.instance.GetEffect( 1014, TargetUnit.gameObject );
				eff2.PlayEffect( TargetUnit.transform.localPosition );
				TargetUnit = null;
			}
			
		}

		LowHelathUnit = null;
		LowHelathUnitAI = null;
	}
}
