#define CRYPTO_ENABLE

using Utility;

public class Skill_Curespell : Skill
{
#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Curespell_For");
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
    private CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Curespell_Tick");
#endif
    private float fTickSeconds
    {
#if CRYPTO_ENABLE
        get { return encrypted_fTickSeconds.value; }
        set { encrypted_fTickSeconds.value = value; }
#else
        get; set;
#endif
    }

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Curespell_Heal");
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

		fForSeconds = rs.Param_1;
		fTickSeconds = rs.Param_2;
		fHealAmountRate = rs.Param_3 / 100.0f;

		EffectPool.instance.ForcePrecache( 1013, 1 );
		EffectPool.instance.ForcePrecache( 1066, 1 );
	}

	public override void Active()
	{
		base.Active();

		var eff = EffectPool.instance.GetEffect( 1013, Owner.gameObject );
		eff.PlayEffect( Owner.transform.localPosition );

		AddTarget( Owner, null );
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;

		int actprob = 0;
		if( Owner.fHP / Owner.GetMaxHP() < 0.3f ) //30%
		     actprob = 800;
		else if( Owner.fHP / Owner.GetMaxHP() < 0.9f ) //90%	
			actprob = 500;// 50%

		bool bAction = Math.IsInRandom( actprob, 1000 );
		return bAction;
	}

	protected override void Tick()
	{
		for( int i = 0; i < Targets.Count; i++ )
		{
			if( Targets[i].TickTime + fTickSeconds <= UnityEngine.Time.time && !Targets[i].Target.bIsDied )
			{
				var eff2 = EffectPool.instance.GetEffect( 1066, Targets[i].Target.gameObject );
				eff2.PlayEffect( Targets[i].Target.transform.localPosition );

				Targets[i].Target.HealHP( Owner, Owner.GetMaxHP() * fHealAmountRate, false, this );
				Targets[i].TickTime += fTickSeconds;
			}
		}

		for( int i = 0; i < Targets.Count;)
		{
			if( Targets[i].StartTime + fForSeconds < UnityEngine.Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}
}
