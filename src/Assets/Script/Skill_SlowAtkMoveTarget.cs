/*
 * Once a second, Tick rebuilds the target list so it holds only the owner's current target unit,
 * and only if that unit is a living enemy. The getters give that target negative attack and move
 * speed rates taken from Param_1 and Param_2.
 */
using UnityEngine;

public class Skill_SlowAtkMoveTarget : Skill
{
	private CryptoFloat encrypted_fAtkSpeedRate = new CryptoFloat("Skill_SlowAtkMoveTarget_AS");
	private float fAtkSpeedRate{
		get { return encrypted_fAtkSpeedRate.value; }
		set { encrypted_fAtkSpeedRate.value = value; }
	}

	private CryptoFloat encrypted_fMoveSpeedRate = new CryptoFloat("Skill_SlowAtkMoveTarget_MS");
	private float fMoveSpeedRate{
		get { return encrypted_fMoveSpeedRate.value; }
		set { encrypted_fMoveSpeedRate.value = value; }
	}

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner,InGC);
		// Negated percentage: a Param_1 of 30 gives -0.3, a slowdown.
		fAtkSpeedRate = -1f*rs.Param_1/100f;
		fMoveSpeedRate = -1f*rs.Param_2/100f;
		TickInterval = 1.0f;
	}

	public override void Action()
	{
	}
	protected override void StartSkill ()
	{
	}

	public override float GetAttackSpeed(Unit ut)
	{
		return fAtkSpeedRate;
	}

    public override float GetMoveSpeed(Unit ut)
    {
        return fMoveSpeedRate;
    }

    protected override void Tick()
	{
        // Cleared first so that a unit stops being slowed once the owner switches targets or dies.
        RemoveAllTargets();
        if (Owner.bIsDied)
            return;

        Unit mt = Owner.GetTargetUnit();
		
		for(int i=0;i<GC.GetUnitNum();++i)
		{
			Unit ut = GC.GetUnit(i);
			// mt==ut restricts the match to at most one unit per tick.
			if( ut.GetTeamIndex()!=Owner.GetTeamIndex()&&ut.bIsDied==false&&mt==ut)
			{
				AddTarget(ut,null);
			}
		}
	}
}
