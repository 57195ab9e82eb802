/*
 * A one-shot aura that costs the owner its life. Action activates it, and Active targets every
 * living enemy in the owner's sight range plus the owner. GetAttackLevel hands those enemies a
 * negative attack rate. Tick replays an effect on each target every three seconds and kills the
 * owner once any target's duration has run out.
 */
using UnityEngine;

public class Skill_Willward : Skill
{
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Willward_For");
    CryptoFloat encrypted_fAttackRate = new CryptoFloat("Skill_Willward_Atk");       // 공격력 증가율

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

    private float fAttackRate
    {
        get
        {
            return encrypted_fAttackRate.value;
        }
        set
        {
            encrypted_fAttackRate.value = value;
        }
    }
    
    float fTickSeconds;
    bool bIsUsed;

    #region override
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fForSeconds = rs.Param_1;
        // Param_2 is negated and turned into a fraction, e.g. 20 becomes -0.2, a cut rather than a
        // bonus.
        fAttackRate = rs.Param_2*(-1.0f)/100.0f;
        fTickSeconds = 3.0f;

        bIsAutoSkill = true;

        Singleton<EffectPool>.instance.ForcePrecache(1103, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1104, 4);
    }

    public override float GetAttackLevel(Unit ut)
    {
        // The owner is a target too, so it is exempted here and only the enemies get the negative
        // rate.
        if (Owner == ut)
            return 0.0f;

        return fAttackRate;
    }

	public override void Active () 
	{
		base.Active();
		
		// Clears earlier targets first so the list holds only the units in range at this
		// activation.
		RemoveAllTargets();
		
		for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit un = GC.GetUnit(i);

            if (un.GetTeamIndex() == Owner.GetTeamIndex())
                continue;

            if (un.bIsDied == true)
                continue;

           if (false == Owner.IsInSiteRange(un))
                continue;

            AddTarget(un, null);
        }
		Effect eft = Singleton<EffectPool>.instance.GetEffect(1103, Owner.gameObject, false, 0.0f, false, true);
		eft.PlayEffect(Owner.transform.localPosition);
		AddTarget(Owner, eft);
	}
    
    public override bool IsUsable()
    {
        // bIsUsed is set in Action and never reset in this class, so each instance can be used
        // once.
        return !bIsUsed;
    }
	
	public override bool IsUsableAI()
	{
		return !bIsUsed;
	}
    
    public override void Action()
    {
		Active();

        StartTime = Time.time;
		
		bIsUsed = true;
    }

    protected override void Tick()
    {
        // 캐릭터가 죽으면 바로 타겟 초기화
        if (Owner.bIsDied == true)
        {
            RemoveAllTargets();
            return;
        }

        // Effect 발생
        for (int i = 0; i < Targets.Count; i++)
        {
            // TickTime advances by fTickSeconds rather than jumping to now, which keeps a fixed
            // 3-second cadence. For example, TickTime 10 at time 13.2 fires once and moves
            // TickTime to 13.
            if (Targets[i].TickTime + fTickSeconds <= Time.time && Targets[i].Target.bIsDied == false)
            {
                Effect eft = Singleton<EffectPool>.instance.GetEffect(1104, Targets[i].Target.gameObject, true, 0.0f, false, true);
                eft.PlayEffect(Targets[i].Target.transform.localPosition);
                
                Targets[i].TickTime += fTickSeconds;
            }            
        }

        // 타겟 시간을 확인하여 일정 시간이 지나면 사망 처리
        for (int i = 0; i < Targets.Count; i++)
        {
            // The first expired target, the owner included, triggers Died. The break prevents a
            // second call, and the next Tick sees bIsDied and clears all targets.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                Owner.Died();

                break;
            }
        }
    }
    #endregion

}
