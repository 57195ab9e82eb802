/*
 * Drives a periodic area attack. Active picks every visible, living enemy creature in the owner's
 * sight range, plays an effect on each and starts TickDamage. TickDamage attacks all remaining
 * targets every fTickSeconds until each has outlived fForSeconds or died. CalcSkillDamage scales
 * each hit, and PostTakeDamage may freeze a victim this skill hit critically. IsUsable and
 * IsUsableAI repeat the target filter, and the AI variant turns the target count into a random
 * chance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_WindOfShaman : Skill
{
    CryptoFloat encryptedfForSeconds = new CryptoFloat("Skill_WindOfShaman_ForSeconds");
    CryptoFloat encryptedfTickSeconds = new CryptoFloat("Skill_WindOfShaman_TickSeconds");
    CryptoFloat encryptedDamageRate = new CryptoFloat("Skill_WindOfShaman_DamageRate");
    CryptoFloat encryptedFreezingSeconds = new CryptoFloat("Skill_WindOfShaman_FreezingSeconds");
    CryptoFloat encryptedFreezingRate = new CryptoFloat("Skill_WindOfShaman_FreezingRate");

    private float fForSeconds
    {
        get
        {
            return encryptedfForSeconds.value;
        }
        set
        {
            encryptedfForSeconds.value = value;
        }
    }

    private float fTickSeconds
    {
        get
        {
            return encryptedfTickSeconds.value;
        }
        set
        {
            encryptedfTickSeconds.value = value;
        }
    }
    
    private float fDamageRate
    {
        get
        {
            return encryptedDamageRate.value;
        }
        set
        {
            encryptedDamageRate.value = value;
        }
    }

    private float fFreezingSeconds
    {
        get
        {
            return encryptedFreezingSeconds.value;
        }
        set
        {
            encryptedFreezingSeconds.value = value;
        }
    }

    private float fFreezingRate
    {
        get
        {
            return encryptedFreezingRate.value;
        }
        set
        {
            encryptedFreezingRate.value = value;
        }
    }

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {                
        base.Init(rs, strAnim, InOwner, InGC);

        // Duration is tick length times tick count, e.g. Param_1 = 2 and Param_2 = 5 give
        // fForSeconds 10.
        fTickSeconds = rs.Param_1;
        fForSeconds = fTickSeconds * rs.Param_2;        
        fDamageRate = rs.Param_3/100.0f;
        // Param_4 is multiplied by 10 and later rolled against Utility.Math.rrrrrr in
        // PostTakeDamage.
        fFreezingRate = rs.Param_4 * 10.0f;
        fFreezingSeconds = rs.Param_5;

        Singleton<EffectPool>.instance.ForcePrecache(1235, 4);
    }
    
    public override void Active()
    {
        base.Active();

        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            // Hidden units count only once detected; IsUsable and IsUsableAI apply the same rule.
            Unit un = GC.GetUnit(i);

            // 유닛이 숨김유닛이면 탐지여부를 체크
            if (un.bIsHidden == true && un.bIsDetected == false)
                continue;

            // 시전자의 범위안에 없으면 타겟이 아니다
            if (Owner.IsInSiteRange(un) == false) 
                continue;

            // 크리쳐가 아니면 타겟이 아니다
            if (un.bCreature == false)
                continue;

            // NOTE : 적만 타겟으로 한다
            if (un.GetTeamIndex() != Owner.GetTeamIndex() && un.bIsDied == false)
            {
                Effect eft = Singleton<EffectPool>.instance.GetEffect(1235, un.gameObject, true, 0.0f, false, true);  
                // The effect may be null, but the unit is added as a target either way.
                if (eft != null) eft.PlayEffect(un.transform.localPosition);

                AddTarget(un, eft);
            }
        }

        // Each activation starts one coroutine, which ends by itself once Targets is empty.
        StartCoroutine(TickDamage());
    }    

    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
            return false;

        // Set before scanning so that a false return reports NoTarget.
        Reason_CannotUse = Reason.NoTarget;

        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit un = GC.GetUnit(i);

            // 유닛이 숨김유닛이면 탐지여부를 체크
            if (un.bIsHidden == true && un.bIsDetected == false)
                continue;

            if (un.bIsDied == true || un.GetTeamIndex() == Owner.GetTeamIndex() || Owner.IsInSiteRange(un) == false || un.bCreature == false)
                continue;
            
            return true;
        }

        return false;

    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        int iUsableRate = 0;
        int iNum = 0;

        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit un = GC.GetUnit(i);

            if (un == null)
                continue;


            if (un.GetTeamIndex() == Owner.GetTeamIndex())
                continue;

            // 유닛이 숨김유닛이면 탐지 여부를 체크
            if (un.bIsHidden == true && un.bIsDetected == false)
                continue;

            // 시전자의 범위안에 없으면 타겟이 아니다
            if (Owner.IsInSiteRange(un) == false)
                continue;


            // NOTE : 적만 타겟으로 한다
            if (un.bIsDied == false && un.bCreature == true)
                iNum ++;            
        }
		
		// Target counts map to weights out of 1000: three or more give 800, two give 500, one
		// gives 200, and none stays at 0.
		if(iNum >= 3)
			iUsableRate = 800;
		else if(iNum >= 2)
			iUsableRate = 500;
		else if(iNum >= 1)
			iUsableRate = 200;
		
		bool bUse = Utility.Math.IsInRandom(iUsableRate, 1000);


		return bUse;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
    {
        fDamage = fDamage * fDamageRate;

        return true;
    }
    
    public override void PostTakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {   
        // Only hits dealt by this skill instance can freeze.
        if (this == sk)
        {
			
			// Needs both a critical hit and a passing roll of fFreezingRate against
			// Utility.Math.rrrrrr. The freeze ends at the current time plus fFreezingSeconds.
			if (IsCritical == true
				&& Utility.Math.IsInRandom((int)fFreezingRate, Utility.Math.rrrrrr) == true)
			{
                Victim.AICtrl.ChangeState(AIController.State.Freezing, true);
                Victim.EndTime_Freezing = Time.time + fFreezingSeconds;
            }
        };
    }


    IEnumerator TickDamage()
    {
		while(true)
		{
			// 타겟 시간을 확인하여 일정 시간이 지났거나 타겟이 죽으면 타겟에서 제거
			for (int i = 0; i < Targets.Count; )
			{
				// The index advances only when RemoveTarget returns false, so after a successful
				// removal the same index is checked again.
				if (Targets[i].StartTime + fForSeconds < Time.time || Targets[i].Target.bIsDied == true)
					if (RemoveTarget(Targets[i].Target)) continue;

				++i;
			}

			// The first attack lands at once on activation and later ones follow each wait. With
			// tick 2 and duration 10, a target is hit about every 2 seconds until its StartTime
			// plus 10 has passed.
			for (int j=0 ; j < Targets.Count ; j++)
				GC.Attack(Owner, Targets[j].Target, this, 1.0f); 

			// Stops the coroutine once every target has been dropped; otherwise it waits one tick
			// and repeats.
			if (Targets.Count <= 0) yield break;

			yield return new WaitForSeconds(fTickSeconds);
		}
    }
}
