/*
 * Boss buff that grows while the owner lives. Every fTickSeconds, Tick raises attack level by
 * fIncRate and distemperature resistance by fIncRate2, and the resistance is reported capped at
 * fMaxIncResistRate. When the owner has a PlayerController, each step also advances fCryStep,
 * sends it to the boss-cry UI, and swaps the looping effect through five consecutive effect ids,
 * staying on the last. A dead owner zeroes both rates and holds the clock at the current time.
 */
using UnityEngine;
using System;

public class Skill_Bosscry2 : Skill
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

    private CryptoFloat encrypted_fIncResistRate = new CryptoFloat("Skill_Bosscry_IncResistRate");
    private float fIncRate2
    {
        get
        {
            return encrypted_fIncResistRate.value;
        }
        set
        {
            encrypted_fIncResistRate.value = value;
        }
    }

    private CryptoFloat encrypted_fCryStep = new CryptoFloat("Skill_Bosscry_FuryStep");
    private float fCryStep
    {
        get
        {
            return encrypted_fCryStep.value;
        }
        set
        {
            encrypted_fCryStep.value = value;
        }
    }

    private bool bActiveSpeed = false;
    private float fIncAtkRate;
    private float TickTime;
    private float fStartResistRate;
    private float fIncResistRate;
    private float fMaxIncResistRate;

    private PlayerController PC = null;
    private Effect TickEffect = null;
    /// <summary>
    /// Base effect id; Init precaches this id and the four after it.
    /// </summary>
    readonly int EffectStrtIndex = 1177;

    /// <summary>
    /// Starts at -1 so that the first step selects offset 0.
    /// </summary>
    int CurEffectOffset = -1;


    override public void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fTickSeconds = rs.Param_1;
        fIncRate = rs.Param_2 / 100.0f;
        fStartResistRate = rs.Param_3 / 100.0f;
        fIncRate2 = rs.Param_4 / 100.0f;
        fMaxIncResistRate = rs.Param_5 / 100.0f;
        PC = Owner.PC;

        for (int index = 0; index < 5; index++)
        {
            Singleton<EffectPool>.instance.ForcePrecache(EffectStrtIndex + index, 1);
        }
    }

    protected override void StartSkill()
    {
        fIncAtkRate = 0.0f;
        TickTime = Time.time;
        AddTarget(Owner, null);
        // The UI step counter restarts at zero with each start of the skill.
        fCryStep = 0.0f;
    }

    override public void Action()
    {
    }

    override public float GetAttackLevel(Unit ut)
    {
        return fIncAtkRate;
    }

    override public float GetResistDistemperatureRate(Unit ut)
    {
        // For example, a grown rate of 0.4 with a maximum of 0.3 returns 0.3.
        return Mathf.Min(fMaxIncResistRate, fIncResistRate);
    }

    override public void Revive(Unit ut)
    {
        if (ut == Owner)
        {
            // The rates were already zeroed by Tick while the owner was dead, so only the clock
            // needs restarting.
            TickTime = Time.time;
        }
    }

    protected override void Tick()
    {
        if (Owner.bIsDied)
        {
            fIncAtkRate = 0.0f;
            fIncResistRate = 0.0f;
            TickTime = Time.time;
            return;
        }

        // One step per Tick, with TickTime advanced by the interval so that the schedule does not
        // drift.
        if ((TickTime + fTickSeconds <= Time.time))
        {
            if (fIncAtkRate < 999999.0f)
                fIncAtkRate += fIncRate;

            if (fIncResistRate < 999999.0f)
                fIncResistRate += fIncRate2;

            TickTime += fTickSeconds;

            if (PC != null)
            {
                fCryStep++;
                PC.Callback_BossCryUI(fCryStep);

                // The previous effect is turned off first so that only one stage effect plays at a
                // time.
                if (TickEffect != null)
                    TickEffect.TurnOffEffect();

                // Steps 1 through 5 use offsets 0 through 4; later steps stay on offset 4.
                CurEffectOffset = Mathf.Min(CurEffectOffset + 1, 4);
                TickEffect = Singleton<EffectPool>.instance.GetEffect(EffectStrtIndex + CurEffectOffset, Owner.gameObject, true, 0, false, true);
                TickEffect.PlayEffect(Owner.transform.position);
            }
        }
    }

}
