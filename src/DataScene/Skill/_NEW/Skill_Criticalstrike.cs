#define CRYPTO_ENABLE

using Utility;

public class Skill_Criticalstrike : Skill
{

#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Criticalstrike_For");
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
    private CryptoFloat encrypted_fAttackLevelRate = new CryptoFloat("Skill_Criticalstrike_AtkLevelRate");
#endif
    private float fAttackLevelRate
    {
#if CRYPTO_ENABLE
        get { return encrypted_fAttackLevelRate.value; }
        set { encrypted_fAttackLevelRate.value = value; }
#else
        get; set;
#endif
    }

	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fForSeconds = rs.Param_1;
		fAttackLevelRate = rs.Param_2 / 100.0f;

		EffectPool.instance.ForcePrecache( 1009, 1 );
		EffectPool.instance.ForcePrecache( 1010, 1 );
	}

	public override float GetAttackLevel( Unit ut )
	{
		return fAttackLevelRate;
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;

		int actprob = 300;

		for( int i = 0; i < GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && !ut.bIsDied && ut.AICtrl.state == AIController.State.Freezing )
			{
				actprob = 800;
				break;
			}

			else if( Owner.IsInAttackRange( ut ) )
			{
				actprob = 500;
			}
		}

		bool bAction = Math.IsInRandom( actprob, 1000 );
		return bAction;
	}

	public override void Active()
	{
		base.Active();

		var eff = EffectPool.instance.GetEffect( 1009, Owner.gameObject );
		eff.PlayEffect( Owner.transform.localPosition );

		var eff2 = EffectPool.instance.GetEffect( 1010, Owner.gameObject );
		eff2.PlayEffect( Owner.transform.localPosition );

		AddTarget( Owner, null );

		Unit TargetUnit = null;

		for( int i = 0; i < GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && !ut.bIsDied && ut.AICtrl.state == AIController.State.Freezing )
			{
				TargetUnit = ut;
				break;
			}
		}

		if( TargetUnit != null )
		{
			Owner.UnLockTarget();
			Owner.SetTarget( TargetUnit.gameObject );
			Owner.AICtrl.ChangeState( AIController.State.ChaseAndAttackTarget, false );
		}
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
