/*
 * Boss buff that grows while the owner lives. Every fTickSeconds, Tick adds fIncRate to attack
 * speed when SkillType is 0, or to attack level for any other type. GetAttackSpeed and
 * GetAttackLevel report the grown values. StartSkill zeroes both and starts the clock. While the
 * owner is dead, Tick holds both at zero and keeps the clock at the current time.
 */
using UnityEngine;
using System;

public class Skill_Bosscry : Skill
{
    private CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Bosscry_Tick");
    private float fTickSeconds
    {
        get
        {
            return encrypted_fTickSeconds.value;
        }
        set
        {
            encrypted_fTickSeconds.value = value;
        }
    }

    private CryptoFloat encrypted_fIncRate = new CryptoFloat("Skill_Bosscry_IncRate");
    private float fIncRate
    {
        get
        {
            return encrypted_fIncRate.value;
        }
        set
        {
            encrypted_fIncRate.value = value;
        }
    }

    private CryptoFloat encrypted_SkillType = new CryptoFloat("Skill_Bosscry_Type");
    private int SkillType 
    {
        get
        {
            return (int)encrypted_SkillType.value;
        }
        set
        {
            encrypted_SkillType.value = value;
        }
    }


    private float fIncAtkSpeedRate;
    private float fIncAtkRate;
    private float TickTime;

    override public void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fTickSeconds = rs.Param_1;
        fIncRate = rs.Param_2/100.0f;
        // The type is held in a CryptoFloat and cast back to int by the SkillType getter.
        SkillType = (int)rs.Param_3;
    }

    protected override void StartSkill()
    {
        fIncAtkSpeedRate = 0.0f;
        fIncAtkRate = 0.0f;
        TickTime = Time.time;
        AddTarget(Owner, null);
    }

    override public void Action()
    {
    }

    override public float GetAttackSpeed(Unit ut)
    {
        return fIncAtkSpeedRate;
    }

    override public float GetAttackLevel(Unit ut)
    {
        return fIncAtkRate;
    }

    override public void Revive(Unit ut)
    {
        if (ut == Owner)
        {
            fIncAtkSpeedRate = 0.0f;
            // Only attack speed is cleared here; Tick already zeroed both rates while the owner
            // was dead, so this mainly restarts the clock.
            TickTime = Time.time;
        }
    }

    protected override void Tick()
    {
        if (Owner.bIsDied)
        {
            fIncAtkSpeedRate = 0.0f;
            fIncAtkRate = 0.0f;
            TickTime = Time.time;
            return;
        }

        // At most one step per Tick. With fTickSeconds 5 and a start at time 0, steps land at 5,
        // 10, 15 and so on.
        if ((TickTime + fTickSeconds <= Time.time))
        {
            if (SkillType == 0)
            {
                // The cap is checked before adding, so the value can pass 999999 by at most one
                // step.
                if (fIncAtkSpeedRate < 999999.0f)
                    fIncAtkSpeedRate += fIncRate;
            }
            else
            {
                if (fIncAtkRate < 999999.0f)
                    fIncAtkRate += fIncRate;
            }
            // Advancing by the interval, rather than setting TickTime to now, keeps the step
            // schedule from drifting.
            TickTime += fTickSeconds;
        }
    }

}
