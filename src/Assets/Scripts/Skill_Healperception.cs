/*
 * Heal-over-time on one low-health ally. IsUsableAI picks the first living creature on the owner's
 * team, the owner included, whose HP fraction is below the threshold, and keeps it in LowHPUnit.
 * Active plays a cast effect and adds that unit as a target if it is still alive. Tick then heals
 * each target at a fixed interval and drops targets whose duration has run out.
 */
using UnityEngine;

public class Skill_Healperception : Skill
{
    Unit LowHPUnit = null;

    CryptoFloat encrypted_fActiveHealthRate = new CryptoFloat("Skill_Healperception_Health");
    CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Healperception_Amount");
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Healperception_For");
    CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Healperception_Tick");
    float fActiveHealthRate
    {
        get { return encrypted_fActiveHealthRate.value;}
        set { encrypted_fActiveHealthRate.value = value;}
    }
    float fHealAmountRate
    {
        get { return encrypted_fHealAmountRate.value;}
        set { encrypted_fHealAmountRate.value = value;}
    }
    float fForSeconds
    {
        get { return encrypted_fForSeconds.value;}
        set { encrypted_fForSeconds.value = value;}
    }
    float fTickSeconds
    {
        get { return encrypted_fTickSeconds.value;}
        set { encrypted_fTickSeconds.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 and Param_2 are percentages; Param_3 and Param_4 are seconds used as they are.
        fActiveHealthRate = rs.Param_1/100.0f;
        fHealAmountRate = rs.Param_2/100.0f;
        fForSeconds = rs.Param_3;
        fTickSeconds = rs.Param_4;

        EffectPool.instance.ForcePrecache(1013,1);
        EffectPool.instance.ForcePrecache(1066,1);
    }

    override public void    Active()
    {
        base.Active();

        Effect e = EffectPool.instance.GetEffect(1013,Owner.gameObject,true,0.0f,false,true);
        e.PlayEffect(Owner.transform.localPosition);

        if( LowHPUnit != null && LowHPUnit.bIsDied == false )
        {
            AddTarget(LowHPUnit,null);
        }
    }

    override public bool	IsUsableAI()
    {
        if( base.IsUsableAI() == false )
        {
            return false;
        }

        for( int i=0; i< GC.GetUnitNum(); ++i )
        {
            Unit u = GC.GetUnit(i);
            if( u.GetTeamIndex() != Owner.GetTeamIndex() )
            {
                continue;
            }

            if( u.bIsDied )
            {
                continue;
            }

            if( u.bCreature == false )
            {
                continue;
            }

            // Example: with a 0.4 threshold, an ally at 300 of 1000 HP gives 0.3, so it is picked,
            // and the scan stops at that first match.
            if( fActiveHealthRate > (u.fHP/u.GetMaxHP()) )
            {
                LowHPUnit = u;
                return true;
            }
        }
        return false;
    }

    override protected void  Tick()
    {
        for( int i=0; i<Targets.Count; ++i )
        {
            if( Targets[i].Target.bIsDied == false && (Targets[i].TickTime + fTickSeconds) <= Time.time )
            {
                Effect e = EffectPool.instance.GetEffect(1066,Targets[i].Target.gameObject,true,0.0f,false,true);
                e.PlayEffect(Targets[i].Target.transform.localPosition);

                // The heal per tick is the owner's fDefLevel times the rate, so a fDefLevel of 40
                // with Param_2 = 50 heals 20.
                Targets[i].Target.HealHP(Owner, ( Owner.fDefLevel * fHealAmountRate ), false, this);
                // TickTime moves forward by the interval rather than to the current time, so a
                // late frame does not shift the later ticks.
                Targets[i].TickTime += fTickSeconds;
            }
        }

        // After a successful RemoveTarget the same index is checked again instead of advancing, so
        // the entry that now sits there is not skipped.
        for( int i=0; i<Targets.Count; )
        {
            if( (Targets[i].StartTime + fForSeconds) < Time.time )
            {
                if( RemoveTarget(Targets[i].Target) )
                {
                    continue;
                }
            }
            i+=1;
        }
    }
}
