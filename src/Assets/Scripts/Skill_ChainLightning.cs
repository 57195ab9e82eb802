/*
 * Chain lightning. Active adds each living enemy in sight range to a Lightning link maker with
 * amount 0 and plays it from the owner. CalcSkillDamage scales the incoming damage by
 * fSkillDamage. IsUsable needs at least one such enemy. IsUsableAI picks a use chance from the
 * number of living enemies anywhere on the field. Init precaches six of each projectile effect and
 * one link maker.
 */
using UnityEngine;

public class Skill_ChainLightning : Skill
{
    private CryptoFloat encrypted_fSkillDamage = new CryptoFloat("Skill_ChainLightning_Damage");
    private float fSkillDamage
    {
        get
        {
            return encrypted_fSkillDamage.value;
        }
        set
        {
            encrypted_fSkillDamage.value = value;
        }
    }

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is a percentage of damage; 150 becomes a 1.5 multiplier.
        fSkillDamage = rs.Param_1 / 100.0f;

        ResProj resProj = ResouceManager.instance.GetResProj(rs.BulletResID);
        // Each id is precached only when it is positive.
        if (resProj.iResourceID > 0)
            Singleton<EffectPool>.instance.ForcePrecache(resProj.iResourceID, 6);

        if (resProj.iResLaunchID > 0)
            Singleton<EffectPool>.instance.ForcePrecache(resProj.iResLaunchID, 6);

        if (resProj.iResExpID > 0)
            Singleton<EffectPool>.instance.ForcePrecache(resProj.iResExpID, 6);

        Singleton<ProjectilePool>.instance.PrecachLineMaker(1, ProjectilePool.ELinkMakerType.Lightning);
    }

    override public void Active()
    {
        base.Active();

        ProjLinkMaker LinkMaker = Singleton<ProjectilePool>.instance.GetLineMaker(ProjectilePool.ELinkMakerType.Lightning);
        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit EnemyUnit = GC.GetUnit(i);
            if (EnemyUnit.GetTeamIndex() == Owner.GetTeamIndex() || EnemyUnit.bIsDied ||
                                        !Owner.IsInSiteRange(EnemyUnit))
            {
                continue;
            }
            // No cap is applied here on how many enemies join the chain.
            LinkMaker.AddTarget(EnemyUnit, 0.0f);
        }

        LinkMaker.PlayProjectile(GC, Owner, this);
    }

    override public bool CalcSkillDamage(Unit Attacker, Unit Victim,
                                    ref float fDamage, ref bool IsCritical)
    {
        // For example, 100 damage at 1.5 becomes 150.
        fDamage = fDamage * fSkillDamage;
        return true;
    }

    override public bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        // Set before the scan so that a false result reports NoTarget; a failure in the base check
        // keeps the reason the base set.
        Reason_CannotUse = Reason.NoTarget;

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit EnemyUnit = GC.GetUnit(i);

            if (EnemyUnit.bIsDied || EnemyUnit.TeamIndex == Owner.TeamIndex || (!Owner.IsInSiteRange(EnemyUnit)))
                continue;

            return true;
        }

        return false;
    }

    override public bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // Unlike IsUsable, this count ignores sight range.
        int enemy_cnt = 0;
        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit TargetUnit = GC.GetUnit(i);
            if (TargetUnit.GetTeamIndex() != Owner.GetTeamIndex() && TargetUnit.bIsDied == false)
                enemy_cnt++;
        }

        // Chance out of 1000: 80% for more than 3 enemies, 60% for 2 or 3, 20% for 1, and 0 for
        // none.
        int fProbability = 0;
        if (enemy_cnt > 3)
        {
            fProbability = 800;
        }
        else if (enemy_cnt > 1)
        {
            fProbability = 600;
        }
        else if (enemy_cnt > 0)
        {
            fProbability = 200;
        }

        bool bUse = Utility.Math.IsInRandom(fProbability, 1000);
        return bUse;
    }
}
