/*
 * Marks a single enemy. The hit is dealt by projectile or directly, and CalcSkillDamage scales the
 * damage, plays an effect on the victim and adds it as a target. PreHeal sets heal amounts to
 * zero, and Tick drops marked targets after fForSeconds. IsUsable fixes TargetEnemy, and
 * IsUsableAI grows more eager as the owner's target loses HP.
 */
using UnityEngine;

public class Skill_deathmark : Skill
{
    Unit TargetEnemy;
    
	CryptoFloat encrypted_fAttackLevel = new CryptoFloat("Skill_deathmark_Atk");       // 스킬 데미지의 기본 비율
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_deathmark_For");        // 스킬 지속시간

    #region private var
    private float fAttackLevel
    {
        get
        {
            return encrypted_fAttackLevel.value;
        }
        set
        {
            encrypted_fAttackLevel.value = value;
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
    #endregion

    #region override
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 = 200 gives a damage multiplier of 2.0; Param_2 is seconds as given.
        fAttackLevel = rs.Param_1/100.0f;
        fForSeconds = rs.Param_2;

		if (Res_Skill.BulletResID > 0) Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1151, 1);
    }

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
            return false;

        Reason_CannotUse = Reason.NoTarget;
        // Staged reasons: NoTarget for no target or an ally, FarTarget when the target is out of
        // attack range.
        TargetEnemy = Owner.TargetUnit;

        if (TargetEnemy == null)
            return false;

        if (TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex())
            return false;

        Reason_CannotUse = Reason.FarTarget;

        return Owner.IsInAttackRange(TargetEnemy);
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;
		
        // The HP rate picks a weight out of 1000: under 0.3 gives 1000, under 0.7 gives 800, and
        // anything else keeps the default 400. For example, 0.5 gives 800.
        int iUsableRate = 400;
        float fHPRate = Owner.TargetUnit.GetHPRate();

        if(fHPRate < 0.3f)
			iUsableRate = 1000;
		else if(fHPRate < 0.7f)
			iUsableRate = 800;

        bool bUse = Utility.Math.IsInRandom(iUsableRate, 1000);


        return bUse;
    }

    public override void Action()
    {
        TargetEnemy = Owner.TargetUnit;
        // With no target nothing happens, including base.Action.
        if (TargetEnemy == null) return;

        // 타겟을 바라보고 방향을 조절한다
        Owner.transform.LookAt(TargetEnemy.transform.localPosition);
	
		base.Action();
    }
	
	public override void Active()
	{
		base.Active();

		if (Res_Skill.BulletResID > 0)
		{
			Projectile ProjComp = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
			ProjComp.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0);
		}
		else
		{
			GC.Attack(Owner, TargetEnemy, this);
		}
	}

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
    {
        fDamage = fDamage * fAttackLevel;

        Effect eft = Singleton<EffectPool>.instance.GetEffect(1151, Victim.gameObject, true, 0.0f, false, true);
        eft.PlayEffect(Victim.transform.localPosition);

        // Each hit adds the victim with its effect, so marking happens wherever CalcSkillDamage
        // runs for this skill.
        AddTarget(Victim, eft);

        return true;
    }

    public override void PreHeal(Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk)
    {
        // Sets any heal passing through this hook to zero, without checking InTarget.
        fHealAmount = 0;
    }

    protected override void Tick()
    {
        // 타겟 시간을 확인하여 일정 시간이 지나면 타겟에서 제거
        for (int i = 0; i < Targets.Count; )
        {
            // The index advances only when RemoveTarget returns false, so a successful removal
            // re-checks the same index.
            if (Targets[i].StartTime + fForSeconds < Time.time)
                if (RemoveTarget(Targets[i].Target)) continue;

            ++i;
        }
    }
    #endregion
}
