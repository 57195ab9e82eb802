#define CRYPTO_ENABLE

using Utility;

public class Skill_Curespellall : Skill
{
#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Curespellall_Heal");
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

		fHealAmountRate = rs.Param_1 / 100.0f;

		EffectPool.instance.ForcePrecache( 1013, 1 );
		EffectPool.instance.ForcePrecache( 1014, 4 );
	}

	public override void Active()
	{
		base.Active();

		var eff = EffectPool.instance.GetEffect( 1013, Owner.gameObject );
		eff.PlayEffect( Owner.transform.localPosition );

		for( int i = 0; i < GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied && ut.bCreature && Owner.IsInSiteRange( ut ) )
			{
				if( ut.HealEffTime < UnityEngine.Time.time ) //boost effect time
				{
					var eff2 = EffectPool.instance.GetEffect( 1014, ut.gameObject );
					eff2.PlayEffect( ut.transform.localPosition );
					ut.HealEffTime = UnityEngine.Time.time + 1.3f;
				}
				ut.HealHP( Owner, Owner.fDefLevel * fHealAmountRate, false, this );
			}
		}
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;

		int LowHPAmount = 0;
		int actprob = 500;
		bool BFullHP = true;
		
		for( int i = 0; i < GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied && Owner.IsInSiteRange( ut ) )
			{
				float rate = ut.GetHPRate();

				if( rate < 0.9 )
				{
					if( rate < 0.5f )
					{
						LowHPAmount += 1;
					
						if( LowHPAmount > 1 )
						{
							actprob = 800;
						}
					}
					BFullHP = false;
				}
			}

		}

		if( BFullHP )
			actprob = 0;

		

		bool bAction = Math.IsInRandom( actprob, 1000 );
		return bAction;
	}
}
