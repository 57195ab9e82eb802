/*
 * An activated skill that plays an effect on the owner. It also tags every living enemy within the
 * owner's sight range with an effect and a negative move speed rate for fForSeconds. The AI
 * decides to cast it by a random roll whose odds grow with the number of such enemies. Tick
 * removes each target once its time has run out.
 */
using UnityEngine;

public class Skill_Slowmovingall : Skill
{
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Slowmovingall_For");
    private float fForSeconds {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }

    private CryptoFloat encrypted_fMoveSpeedRate = new CryptoFloat("Skill_Slowmovingall_Speed");
	private float fMoveSpeedRate{
		get { return encrypted_fMoveSpeedRate.value; }
		set { encrypted_fMoveSpeedRate.value = value; }
	}

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner,InGC);
		fForSeconds = rs.Param_1;
		fMoveSpeedRate = -1f*rs.Param_2/100f;

        // Precaches one effect for the caster and four for enemies hit.
        Singleton<EffectPool>.instance.ForcePrecache(1087, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1088, 4);
    }

	public override float GetMoveSpeed(Unit ut)
	{
		return fMoveSpeedRate;
	}

	public override void Active()
	{
        base.Active();
        Effect eff = Singleton<EffectPool>.instance.GetEffect(1087, Owner.gameObject, true, 0f, false, true);

        eff.PlayEffect(Owner.transform.localPosition);

        for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if( ut.GetTeamIndex()!=this.Owner.GetTeamIndex() && ut.bIsDied==false && this.Owner.IsInSiteRange(ut))
			{
                Effect Enemyeff = Singleton<EffectPool>.instance.GetEffect(1088, ut.gameObject, true, 0f, false, true);

                Enemyeff.PlayEffect(ut.transform.localPosition);

                AddTarget(ut,Enemyeff);
			}
		}
	}

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // Counts living enemies within the owner's sight range; the count sets the odds below.
        int usedcount = 0;
        int AIrandom = 200;
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut = GC.GetUnit(i);
            if (ut.GetTeamIndex() != this.Owner.GetTeamIndex() && ut.bIsDied == false && this.Owner.IsInSiteRange(ut))
            {
                usedcount += 1;
            }
        }

        // Odds out of 1000: four or more enemies give 80%, two or three give 60%, and zero or one
        // keep 20%.
        if (usedcount > 3)
        {
            AIrandom = 800;
        }
        else if (usedcount > 1)
        {
            AIrandom = 600;
        }

        bool bIsUse = Utility.Math.IsInRandom(AIrandom, 1000);

        return bIsUse;
    }

    protected override void Tick()
	{
		// The index moves on only when nothing was removed, since a successful RemoveTarget shifts
		// the next entry into slot i.
		for (int i = 0;i < Targets.Count; )
		{
			// Because of &&, RemoveTarget runs only for expired entries; if it returns false, the
			// else branch advances i so the loop cannot stall.
			if(( Targets[i].StartTime+fForSeconds<Time.time )&&RemoveTarget(Targets[i].Target))
			{

			}
			else
			{
				++i;
			}
		}
	}
}
