/*
 * One-shot healing ward. Action fires Active directly, stamps StartTime and sets bIsUsed, after
 * which IsUsable and IsUsableAI report false. Active leaves the owner as the only target, carrying
 * the site effect. Tick uses that target's timers to heal nearby allies each interval and to kill
 * the owner unit when the duration is over.
 */
using UnityEngine;

public class Skill_Healward : Skill
{
    CryptoFloat encrypted_fHealAmountDef = new CryptoFloat("Skill_Healward_Heal");
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Healward_For");
    CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Healward_Tick");

    bool bIsUsed;
    float            fHealAmountDef
    {
        get { return encrypted_fHealAmountDef.value;}
        set { encrypted_fHealAmountDef.value = value;}
    }
    float            fForSeconds
    {
        get { return encrypted_fForSeconds.value;}
        set { encrypted_fForSeconds.value = value;}
    }
    float            fTickSeconds
    {
        get { return encrypted_fTickSeconds.value;}
        set { encrypted_fTickSeconds.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is the percentage of the owner's defence level healed per tick; Param_2 and
        // Param_3 are the duration and the interval in seconds.
        fHealAmountDef = rs.Param_1/100.0f;
        fForSeconds = rs.Param_2;
        fTickSeconds = rs.Param_3;

        bIsAutoSkill = true;

        EffectPool.instance.ForcePrecache(1040,1);	// 사이트 이펙트
        EffectPool.instance.ForcePrecache(1070,4);	// 회복 이펙트
    }

    override public void    Active()
    {
        base.Active();

        RemoveAllTargets();

        Effect e = EffectPool.instance.GetEffect(1040,Owner.gameObject,false,0.0f,false,true);
        e.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner,e);
    }

    override public bool IsUsable()
    {
        return !bIsUsed;
    }

    override public bool	IsUsableAI()
    {
        return !bIsUsed;
    }

    void HealMyTeamInSite()
    {
        for( int i=0 ; i<GC.GetUnitNum() ; ++i )
        {
            Unit u = GC.GetUnit(i);
            // The ward owner is excluded from its own heals.
            if( u.GetTeamIndex() != Owner.GetTeamIndex() || u == Owner)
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

            if( Owner.IsInSiteRange(u) )
            {
                // HealEffTime limits the heal effect to once per 1.3 seconds per unit, while the
                // heal itself still applies on every tick.
                if( u.HealEffTime < Time.time )
                {
                    Effect e = EffectPool.instance.GetEffect(1070,u.gameObject,true,0.0f,false,true);
                    e.PlayEffect(u.transform.localPosition);
                    u.HealEffTime = Time.time + 1.3f;
                }
                // Example: a defence level of 100 with Param_1 = 30 heals 30 per tick.
                float Heal = Owner.GetDefLevel() * fHealAmountDef;

                u.HealHP(Owner, Heal, false, this);
            }
        }
    }

    override public void Action()
    {
        Active();
        StartTime = Time.time;
        bIsUsed = true;
    }

    override protected void  Tick()
    {
        // If the ward unit dies early, its targets are cleared and nothing more is healed.
        if( Owner.bIsDied )
        {
            RemoveAllTargets();
            return;
        }

        for( int i=0 ; i<Targets.Count ; ++i )
        {
            if( (Targets[i].TickTime + fTickSeconds) <= Time.time )
            {
                HealMyTeamInSite();
                Targets[i].TickTime += fTickSeconds;
            }
        }

        for( int i=0 ; i<Targets.Count ; ++i )
        {
            if( (Targets[i].StartTime + fForSeconds) < Time.time )
            {
                // The ward ends by killing its own owner once its time runs out; one expired
                // target is enough, so the loop breaks after the first.
                Owner.Died();
                break;
            }
        }
    }
}
