/*
 * Damage over time triggered by the owner's critical hits. The owner stays registered as a
 * permanent target, and PostAttack adds each victim of an owner critical. Tick deals periodic
 * damage to those victims and drops them after fForSeconds, and CalcSkillDamage scales skill
 * damage by the same rate.
 */
using UnityEngine;

public class Skill_IncDamAfterCritical : Skill
{
    CryptoFloat encryptedfForSeconds = new CryptoFloat("Skill_IncDamAfterCritical_ForSeconds");
    CryptoFloat encryptedfDamageRate = new CryptoFloat("Skill_IncDamAfterCritical_DamageRate");
    float fForSeconds
    {
        get{ return encryptedfForSeconds.value;}
        set{ encryptedfForSeconds.value = value;}
    }
    float fDamageRate
    {
        get{ return encryptedfDamageRate.value;}
        set{ encryptedfDamageRate.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is the duration in seconds, and Param_2 is a percentage.
        fForSeconds = rs.Param_1;
        fDamageRate = rs.Param_2/100.0f;
    }

    override protected	void	StartSkill()
    {
        AddTarget( Owner, null );
    }

    override public void    Action()
    {

    }

    override public void    PostAttack(Unit Attacker, Unit Victim,  ref float fDamage, ref bool IsCritical, Skill sk)
    {
        if( Attacker == Owner )
        {
            if( IsCritical )
            {
                AddTarget(Victim, null );
            }
        }
    }

    override public bool    CalcSkillDamage(Unit Attacker, Unit Victim,  ref float fDamage, ref bool IsCritical)
    {
        fDamage = (fDamage * fDamageRate);
        return true;
    }

    override protected	void  Tick()
    {
        for( int i=0; i<Targets.Count; ++i )
        {
            // The owner's own entry is skipped in both loops, so it is never damaged or removed
            // here.
            if( Targets[i].Target != Owner )
            {
                if( (Targets[i].TickTime + 1.0f) <= Time.time )
                {
                    // Example: a basic damage of 80 with Param_2 = 25 deals 20 per second.
                    float fdamage = ( Utility.Game.GetBasicD(Owner, Targets[i].Target) * fDamageRate );
                    bool isCri = false;
                    Targets[i].Target.TakeDamage(Owner, ref fdamage, ref isCri , this, false);

                    // Advances by one second, matching the 1.0 interval checked above.
                    Targets[i].TickTime++;
                }
            }
        }
        for( int i=0; i<Targets.Count; )
        {
            if( Targets[i].Target != Owner )
            {
                if( (Targets[i].StartTime + fForSeconds) < Time.time )
                {
                    if( RemoveTarget(Targets[i].Target) )
                    {
                        continue;
                    }
                }
            }

            i+=1;
        }
    }
}
