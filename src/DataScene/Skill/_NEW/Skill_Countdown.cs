#define CRYPTO_ENABLE

using Utility;

public class Skill_Countdown : Skill
{
	private bool bActiveSpeed = false;

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Countdown_For");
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
    private CryptoFloat encrypted_fAtkRate = new CryptoFloat("Skill_Countdown_AtkRate");
#endif
    private float fAtkRate
    {
#if CRYPTO_ENABLE
        get { return encrypted_fAtkRate.value; }
        set { encrypted_fAtkRate.value = value; }
#else
        get; set;
#endif
    }

	private float fIncAtkRate;
	private float TickTime;

									
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fTickSeconds = rs.Param_1;
		fAtkRate = rs.Param_2 / 100.0f;

		EffectPool.instance.ForcePrecache( 1135, 1 );
	}

	public override bool IsUsableAI()
	{
		if( Targets.Count > 0 && Targets[0].Target == Owner )
			return false;

		if( !IsUsableAI_CheckExistEnemy() ) return false;

		return true;
	}

	protected override void StartSkill()
	{
		StartTime = UnityEngine.Time.time;
	}

	public override void Active()
	{
		base.Active();

		if( Targets.Count > 0 ) return;

		var eff = EffectPool.instance.GetEffect( 1135, Owner.gameObject );
		eff.PlayEffect( Owner.transform.localPosition );

		AddTarget( Owner, null );

		fIncAtkRate = 0.0f;
		TickTime = UnityEngine.Time.time;

	}

	public override float GetAttackLevel( Unit ut )
	{
		return fIncAtkRate;
	}

	public override void Revive(Unit ut)
	{
		if (ut == Owner)
		{
			this.fIncAtkRate = 0f;
			this.TickTime = UnityEngine.Time.time;
		}
	}

	protected override void Tick()
	{
		if( Targets.Count <= 0 ) return;

		if( TickTime + fTickSeconds <= UnityEngine.Time.time )
		{
			if( fIncAtkRate < 9999999.0f )
				fIncAtkRate += fAtkRate;

			TickTime += fTickSeconds;
		}

		if( Targets[0].Target.bIsDied )
			RemoveTarget( Targets[0].Target );
	}
}
