/*
 * Single-target strike that the AI only uses when some enemy is below a health fraction.
 * IsUsableAI scans the units and stores the first qualifying enemy in TargetEnemy. Action and
 * Active then read that field, so IsUsableAI has to run before them, and Active clears it once the
 * hit is sent. The hit is a pooled projectile when the resource names a bullet, otherwise a direct
 * GameController attack, and CalcSkillDamage scales the damage.
 */
using UnityEngine;

public class Skill_Hardblow : Skill
{
    Unit TargetEnemy = null;

    CryptoFloat encrypted_fEnemyHealthRate = new CryptoFloat("Skill_Hardblow_Health");
    CryptoFloat encrypted_fSkillDamagerate = new CryptoFloat("Skill_Hardblow_Damage");
    float            fEnemyHealthRate
    {
        get { return encrypted_fEnemyHealthRate.value;}
        set { encrypted_fEnemyHealthRate.value = value;}
    }
    float            fSkillDamagerate
    {
        get { return encrypted_fSkillDamagerate.value;}
        set { encrypted_fSkillDamagerate.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Both params are percentages: Param_1 = 30 gives a 0.3 HP threshold, and Param_2 = 150
        // gives a 1.5 damage multiplier.
        fEnemyHealthRate = rs.Param_1/100.0f;
        fSkillDamagerate = rs.Param_2/100.0f;

        if( Res_Skill.BulletResID > 0 )
        {
            ProjectilePool.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
        }
    }

    override public void    Action()
    {
        // Without a target picked by IsUsableAI the cast is skipped, and base.Action is not
        // reached.
        if( TargetEnemy == null )
        {
            return;
        }

        Owner.transform.LookAt(TargetEnemy.transform.localPosition);
        base.Action();
    }

    override public void    Active()
    {
        base.Active();

        if( Res_Skill.BulletResID > 0 )
        {
            Projectile proj = ProjectilePool.instance.GetProjectile( Res_Skill.BulletResID );
            proj.SetTargetAndPlay( TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0, false, 1.0f);
        }
        else
        {
            GC.Attack( Owner, TargetEnemy, this, 1.0f );
        }

        TargetEnemy = null;
    }

    override public bool    IsUsableAI()
    {
        if( base.IsUsableAI() == false )
        {
            return false;
        }

        // Returns on the first match in unit order, not on the weakest enemy. Example: with a 0.3
        // threshold, an enemy at 250 of 1000 HP gives 0.25, so it is chosen.
        for( int i=0; i<GC.GetUnitNum(); ++i)
        {
            Unit unit = GC.GetUnit(i);

            if(unit.GetTeamIndex() == Owner.GetTeamIndex() )
            {
                continue;
            }

            if(unit.bIsDied == true)
            {
                continue;
            }

            // Hidden enemies are only considered once they are detected.
            if( unit.bIsDetected == false && unit.bIsHidden == true )
            {
                continue;
            }

            if((unit.fHP / unit.GetMaxHP()) < fEnemyHealthRate)
            {
                TargetEnemy = unit;
                return true;
            }
        }
        return false;
    }

    override public bool    CalcSkillDamage(Unit Attacker, Unit Victim,  ref float fDamage, ref bool IsCritical)
    {
        // Example: 200 base damage with a 1.5 rate becomes 300.
        fDamage = fDamage * fSkillDamagerate;

        return true;
    }

}
