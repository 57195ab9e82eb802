/*
 * Area heal-over-time. Active plays a cast effect and adds every living creature on the owner's
 * team inside the owner's site range as a target. Tick heals each target on a fixed interval until
 * its duration ends. IsUsableAI decides by a weighted random roll based on how hurt the allies in
 * range are.
 */
using UnityEngine;

public class Skill_Healspell : Skill
{
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Healspell_For");
    CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Healspell_Tick");
    CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Healspell_Heal");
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
    float            fHealAmountRate
    {
        get { return encrypted_fHealAmountRate.value;}
        set { encrypted_fHealAmountRate.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is the duration and Param_2 the tick interval, both in seconds; Param_3 is the
        // percentage of defence level healed per tick.
        fForSeconds = rs.Param_1;
        fTickSeconds = rs.Param_2;
        fHealAmountRate = rs.Param_3/100.0f;

        EffectPool.instance.ForcePrecache(1013,1);	// 자기자신 이펙트
        EffectPool.instance.ForcePrecache(1066,4);	// 사이트 안에 유닛들 이펙트
    }

    override public void    Active()
    {
        base.Active();

        Effect e = EffectPool.instance.GetEffect(1013,Owner.gameObject,true,0.0f,false,true);
        e.PlayEffect(Owner.transform.localPosition);

        // The allies in range are captured once here, and units that enter range later are not
        // added.
        for( int i=0 ; i<GC.GetUnitNum() ; ++i )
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

            if( Owner.IsInSiteRange(u) )
            {
                AddTarget(u,null);
            }
        }
    }

    override public bool    IsUsableAI()
    {
        if( base.IsUsableAI() == false )
        {
            return false;
        }

        int iLowCount = 0;
        // Roll weights are per 1000: 500 if any ally in range is below 90% HP, 800 once two or
        // more are below 50%, and 0 when no ally in range is below 90%.
        int useRate = 500;
        bool bnoTarget = true;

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

            float hpRate = u.GetHPRate();

            // Example: allies in range at 40%, 30% and 95% give iLowCount 2 and useRate 800, an
            // 80% chance, while a single ally at 40% leaves it at 500.
            if( Owner.IsInSiteRange(u) && hpRate < 0.9 )
            {
                //하나라도 있으면 지금 쓰는게 낫다.
                if( hpRate < 0.5f )
                {
                    ++iLowCount;
                    if ( iLowCount > 1 )
                        useRate = 800;
                }

                bnoTarget = false;

            }
        }

        // Overrides the 500 default, so the skill is never used when nobody in range needs
        // healing.
        if(bnoTarget)
            useRate = 0;

        bool Find =  Utility.Math.IsInRandom(useRate,1000);
        return Find;
    }

    override protected void  Tick()
    {
        for( int i=0 ; i<Targets.Count ; ++i )
        {
            if( Targets[i].Target.bIsDied == false && (Targets[i].TickTime + fTickSeconds) <= Time.time )
            {
                Effect e = EffectPool.instance.GetEffect(1066,Targets[i].Target.gameObject,true,0.0f,false,true);
                e.PlayEffect(Targets[i].Target.transform.localPosition);

                //회복량은 방어력의.....
                Targets[i].Target.HealHP(Owner, (Owner.GetDefLevel()*fHealAmountRate), false, this);
                // Advancing by the interval keeps each target's ticks on their original schedule
                // after a late frame.
                Targets[i].TickTime += fTickSeconds;
            }
        }

        for( int i=0; i<Targets.Count; )
        {
            // The duration is counted from each target's own StartTime.
            if( (Targets[i].StartTime + fForSeconds) < Time.time )
            {
                if( RemoveTarget(Targets[i].Target) )
                {
                    //지속 시간이 끝난 타겟을 삭제할 때는 인덱스를 증가시키지 않는다.
                    continue;
                }
            }
            ++i;
        }
    }
}
