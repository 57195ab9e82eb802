/*
 * A single-target strike that also lowers defence for a while. IsUsable and Action take
 * TargetEnemy from the owner's current target. Active fires a projectile or attacks directly,
 * plays an effect and adds the enemy as a target. CalcSkillDamage scales the hit, GetDefLevel
 * reports a negative defence rate, and Tick drops targets after fForSeconds.
 */
using UnityEngine;

public class Skill_bleedingknife : Skill
{
    Unit TargetEnemy;
    
    CryptoFloat encrypted_fSkillDamageRate = new CryptoFloat("Skill_bleedingknife_Damage");        // 스킬 데미지의 기본 비율
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_bleedingknife_Seconds");     // 스킬 지속시간
    CryptoFloat encrypted_fDecDefRate = new CryptoFloat("Skill_bleedingknife_DefRate");        // 방어력 감소율

    #region private var
    private float fSkillDamageRate
    {
        get
        {
            return encrypted_fSkillDamageRate.value;
        }
        set
        {
            encrypted_fSkillDamageRate.value = value;
        }
    }

    private float fForSeconds
    {
        get
        {
            return encrypted_fForSeconds.value;
        }
        set
        {
            encrypted_fForSeconds.value = value;
        }
    }

    private float fDecDefRate
    {
        get
        {
            return encrypted_fDecDefRate.value;
        }
        set
        {
            encrypted_fDecDefRate.value = value;
        }
    }

    #endregion

    #region interface
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fSkillDamageRate = rs.Param_1/100.0f;
        fForSeconds = rs.Param_2;
        // Negated fraction, e.g. Param_3 = 30 gives -0.3, a defence cut.
        fDecDefRate = rs.Param_3*(-1.0f)/100.0f;

        // A projectile is precached only when the resource has a positive bullet id.
        if (Res_Skill.BulletResID > 0) Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1004, 1);
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
            return false;

        TargetEnemy = Owner.TargetUnit;
        // The reason is set before each check so a false result names the stage that failed:
        // NoTarget for no target or an ally, FarTarget for a target out of attack range.
        Reason_CannotUse = Reason.NoTarget;

        if (TargetEnemy == null)
            return false;

        if (TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex())
            return false;

        Reason_CannotUse = Reason.FarTarget;

        return Owner.IsInAttackRange(Owner.TargetUnit);
    }

    public override void Action()
    {
        // Read again here because the owner's target may have changed since IsUsable. With no
        // target the skill does nothing and base.Action is not called.
        TargetEnemy = Owner.TargetUnit;
        if (TargetEnemy == null) return;

        // 타겟을 바라보고 방향을 조절한다 
        Owner.transform.LookAt(TargetEnemy.transform.localPosition);

        base.Action();
    }
    public override void Active()
    {
        base.Active();

        if (TargetEnemy == null) return;

        // A positive BulletResID sends a projectile; otherwise GC.Attack hits at once. In both
        // cases the enemy is added as a target here in Active.
        if (Res_Skill.BulletResID > 0)
        {
            Projectile ProjComp = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            if (ProjComp != null)
                ProjComp.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }
        
        Effect eft = Singleton<EffectPool>.instance.GetEffect(1004, TargetEnemy.gameObject, true, 0.0f, false, true);
        if (eft != null && TargetEnemy != null) eft.PlayEffect(TargetEnemy.transform.localPosition);
        AddTarget(TargetEnemy, null);
    }
    
    public override float GetDefLevel(Unit ut)
    {
        return fDecDefRate;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
    {
        // Param_1 = 150 gives 1.5, so a base 100 becomes 150.
        fDamage = fDamage * fSkillDamageRate;

        return true;
    }	
	
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
			return false;
		
		// There is no target condition here: once the base check passes, the AI uses the skill at
		// a weight of 500 out of 1000.
		bool bUse = Utility.Math.IsInRandom(500, 1000);

		return bUse;
	}
	#endregion

    #region override
    protected override void Tick()
    {
        // 타겟 시간을 확인하여 일정 시간이 지나면 타겟에서 제거
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
                if (RemoveTarget(Targets[i].Target)) continue;
            
            ++i;
        }
    }
    #endregion
}
