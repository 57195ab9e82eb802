/*
 * Timed immunity to skill damage. Active plays two effects on the owner and registers it as a
 * target, and TakeDamage zeroes any damage that comes with a skill. Tick removes the owner once
 * the duration has passed.
 */
using UnityEngine;

public class Skill_Immunity : Skill
{
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Immunity_For");
    float            fForSeconds
    {
        get { return encrypted_fForSeconds.value;}
        set { encrypted_fForSeconds.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is the duration in seconds.
        fForSeconds = rs.Param_1;

        EffectPool.instance.GetEffect(1028,null,false,0.0f,false,true);
        EffectPool.instance.GetEffect(1029,null,false,0.0f,false,true);
    }

    override public void	Active()
    {
        base.Active();

        Effect e = EffectPool.instance.GetEffect(1028,Owner.gameObject,true,0.0f,false,true);
        e.PlayEffect(Owner.transform.localPosition);
        Effect r = EffectPool.instance.GetEffect(1029,Owner.gameObject,true,0.0f,false,true);
        r.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner,null);
    }

    override public bool    TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // Damage delivered without a skill (sk is null) still goes through unchanged.
        if( sk != null )
        {
            fDamage = 0;
        }

        return true;
    }

    override public bool	IsUsableAI()
    {
        if( base.IsUsableAI() == false )
        {
            return false;
        }

        // Counts the living enemies whose current target is the owner.
        int iTargetCount = 0;
        int useRate      = 0;

        for( int i=0; i< GC.GetUnitNum(); ++i )
        {
            Unit u = GC.GetUnit(i);

            if( u.GetTeamIndex() != Owner.GetTeamIndex() &&
                u.bIsDied == false &&
               u.GetTargetUnit() == Owner )
            {
                ++iTargetCount;
            }
        }

        // Roll weights are per 1000: 800 for two or more such enemies, 500 for one and 0 for none,
        // so the skill is never used when nothing is targeting the owner.
        if( iTargetCount > 1 )
        {
            useRate = 800;
        }
        else if( iTargetCount > 0 )
        {
            useRate = 500;
        }

        bool Find =  Utility.Math.IsInRandom(useRate,1000);
        return Find;
    }

    override protected	void	Tick()
    {
        for( int i=0; i<Targets.Count; )
        {
            // After a successful RemoveTarget the index stays in place, so the next entry is not
            // skipped.
            if( (Targets[i].StartTime + fForSeconds) < Time.time )
            {
                if( RemoveTarget(Targets[i].Target) )
                {
                    continue;
                }
            }
            i+= 1;
        }
    }
}
