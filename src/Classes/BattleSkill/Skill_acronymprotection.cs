/*
 * A taunt with a defence bonus. Active plays an effect on the owner, adds the owner as a target
 * and forces every living enemy creature in sight range to lock onto the owner. GetDefLevel
 * reports the configured rate. IsUsableAI fires when a living ranged ally drops below an HP ratio,
 * and Tick removes targets whose duration has run out.
 */
using UnityEngine;

public class Skill_acronymprotection : Skill
{
    CryptoFloat encryptedHPRate = new CryptoFloat("Skill_acronymprotection_HP"); 
	CryptoFloat encryptedForSeconds = new CryptoFloat("Skill_acronymprotection_For"); 
	CryptoFloat encryptedDefRate = new CryptoFloat("Skill_acronymprotection_Def");      // 방어력 증가율

    // 스킬 사용 조건; 아군 원거리 캐릭터의 체력이 이 체력 이하일 경우 스킬이 발동된다
    private float fHpRate
    {
        get
        {
            return encryptedHPRate.value;
        }
        set
        {
            encryptedHPRate.value = value;
        }
    }

    // 스킬 지속시간
    private float fForSeconds
    {
        get
        {
            return encryptedForSeconds.value;
        }
        set
        {
            encryptedForSeconds.value = value;
        }
    }

    private float fDefRate
    {
        get
        {
            return encryptedDefRate.value;
        }
        set
        {
            encryptedDefRate.value = value;
        }
    }

    #region 상속관계 함수들
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 = 40 gives an HP threshold of 0.4, Param_2 is seconds as given, and Param_3 = 20
        // gives a 0.2 defence rate.
        fHpRate = rs.Param_1/100.0f;
        fForSeconds = rs.Param_2;
        fDefRate = rs.Param_3/100.0f;

        Singleton<EffectPool>.instance.ForcePrecache(1136, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1137, 4);
    }
    
    public override void Active()
    {
        base.Active();

        Effect eft = Singleton<EffectPool>.instance.GetEffect(1136, Owner.gameObject, true, 0.0f, false, true);
        eft.PlayEffect(Owner.transform.localPosition);
        // Only the owner is added as a target; taunted enemies are not, so Tick's expiry covers
        // only the owner's entry.
        AddTarget(Owner, null);
        
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit un = GC.GetUnit(i);

            // 적팀의 죽지 않은 크리쳐 유닛만 도발한다
            if (un.GetTeamIndex() != Owner.GetTeamIndex() && un.bIsDied == false && un.bCreature == true && Owner.IsInSiteRange(un))
            {
                // 혹시 모를 버그(무한히 fOldTarget를 찾는 case)를 방지하기 위해서 fOldTarget을 초기화
                un.UnLockTarget();
                // Taunt 타겟을 지정	
                un.LockTarget(Owner.gameObject);

                // 사용중인 스킬 상태가 아니라면 <도도하게 강자를 찾아 떠나간다>			
                if (false == un.AICtrl.IsUsingSkillState())
                    un.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);

                // The taunt effect is requested with un.GetHeight() + 1.0f as its offset, unlike
                // the 0.0f used for the owner's effect.
                Effect eft2 = Singleton<EffectPool>.instance.GetEffect(1137, un.gameObject, true, un.GetHeight() + 1.0f, false, true); 
                eft2.PlayEffect(un.transform.localPosition);
            }
        }
    } 
    
    public override float GetDefLevel(Unit ut)
    {
        return fDefRate;
    }
        
    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit un = GC.GetUnit(i);

            if (un.GetTeamIndex() != Owner.GetTeamIndex())
                continue;

            if (un.bIsMeleeType == true)
                continue;

            if (un.bIsDied == true)
                continue;

            // Ratio of current to max HP, e.g. an ally at 300 of 1000 gives 0.3, which triggers
            // against a threshold of 0.4.
            if (un.fHP/un.GetMaxHP() < fHpRate)
                return true;
        }

        // With no living ranged ally under the threshold, or no ally at all, the AI does not use
        // the skill.
        return false;
    }
	
    protected override void Tick()
    {
        // The index advances only when RemoveTarget returns false, so a successful removal
        // re-checks the same index.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
                if (RemoveTarget(Targets[i].Target)) continue;

            ++i;
        }
    }
    #endregion

}
