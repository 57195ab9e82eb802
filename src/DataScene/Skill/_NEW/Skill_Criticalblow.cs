#define CRYPTO_ENABLE

using Utility;

public class Skill_Criticalblow : Skill
{
	private int iCount = 0;

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_iCriticalRate = new CryptoFloat("Skill_Criticalblow_Rate");
#endif
    private int iCriticalRate
    {
#if CRYPTO_ENABLE
        get { return (int)encrypted_iCriticalRate.value; }
        set { encrypted_iCriticalRate.value = value; }
#else
        get; set;
#endif
    }

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fIncreaseCriticalDamge = new CryptoFloat("Skill_Criticalblow_Damage");
#endif
    float fIncreaseCriticalDamge
    {
#if CRYPTO_ENABLE
        get { return encrypted_fIncreaseCriticalDamge.value; }
        set { encrypted_fIncreaseCriticalDamge.value = value; }
#else
        get; set;
#endif
    }

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_OwnerCriticalRate = new CryptoFloat("Skill_Criticalblow_OwnerRate");
#endif
    private int OwnerCriticalRate
    {
#if CRYPTO_ENABLE
        get { return (int)encrypted_OwnerCriticalRate.value; }
        set { encrypted_OwnerCriticalRate.value = value; }
#else
        get; set;
#endif
    }

	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		iCriticalRate = (int)(rs.Param_1*10);
		fIncreaseCriticalDamge = rs.Param_2 / 100.0f;

		OwnerCriticalRate = Owner.iCriticalRate;

		EffectPool.instance.ForcePrecache( 1071, 1 );
		EffectPool.instance.ForcePrecache( 1072, 1 );
	}

	public override void Active()
	{
		base.Active();

		var eff = EffectPool.instance.GetEffect( 1071, Owner.gameObject, false );
		eff.PlayEffect( Owner.transform.localPosition );

		var eff2 = EffectPool.instance.GetEffect( 1072, Owner.gameObject, false );
		eff2.PlayEffect( Owner.transform.localPosition );

		AddTarget( Owner, eff );
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() ) return false;

		return true;	
	}

	public override float GetCriticalDamageRate(Unit ut)
	{
		if( ut.bIsHidden )
			return fIncreaseCriticalDamge;

		return 0.0f;
	}

	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);

		iCount = 0;
		ut.iCriticalRate = iCriticalRate;
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		ut.iCriticalRate = OwnerCriticalRate;
	}

	public override void PostAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		if( Attacker == Owner )
		{
			iCount++;

			if( iCount >= (int)Attacker.Res_Creature.AtkFrequency )
				RemoveTarget( Owner );
		}
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;

		int actprob = 500;
		if(Owner.bIsHidden)
		{
			actprob = 900;
		}

		bool bAction = Math.IsInRandom( actprob, 1000 );
		return bAction;
	}

	
	protected override void Tick()
	{
		for( int i = 0; i < Targets.Count; )
		{
			if( Targets[i].Target.bIsDied )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}

	
}
