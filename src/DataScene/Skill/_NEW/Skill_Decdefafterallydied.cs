#define CRYPTO_ENABLE


public class Skill_Decdefafterallydied : Skill
{
#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fDefRate = new CryptoFloat("Skill_Decdefafterallydied_DefRate");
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

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Decdefafterallydied_ForSeconds");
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

	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fDefRate = -1.0f * rs.Param_1 / 100.0f;
		fForSeconds = rs.Param_2;
	}

	public override void Action()
	{
	}

	protected override void StartSkill()
	{
		for( int i = 0; i < GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied && ut.bCreature && ut != Owner )
			{
				AddTarget( ut, null );
			}
		}
	}

	
	public override bool IsShowBuffIcon( Unit ut )
	{
		if( ut.GetTeamIndex() == Owner.GetTeamIndex() )
			return false;

		return true;
	}

	public override float GetDefLevel( Unit ut )
	{
		if( ut.GetTeamIndex() != Owner.GetTeamIndex() )
			return fDefRate;

		return 0.0f;
	}

	public override void PostTakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( Victim.bIsDied )
		{
			for( int i = 0; i < GC.GetUnitNum(); ++i )
			{
				Unit ut = GC.GetUnit( i );
				if( ut.GetTeamIndex() != Owner.GetTeamIndex() && !ut.bIsDied && ut.bCreature && Owner.IsInSiteRange( ut ) )
				{
					AddTarget( ut, null );
				}
			}
		}
	}

	protected override void Tick()
	{
		for( int i = 0; i < Targets.Count; )
		{
			if( Targets[i].Target.GetTeamIndex() != Owner.GetTeamIndex() && Targets[i].StartTime + fForSeconds < UnityEngine.Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) ) continue;
			}
			i++;
		}
	}

}
