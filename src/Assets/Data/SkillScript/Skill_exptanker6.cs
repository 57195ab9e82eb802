/*
 * Slows enemies the owner hits. Active adds the owner to Targets for fForSeconds, and during that
 * time each owner attack on a surviving victim adds the victim to Targets. GetMoveSpeed and
 * GetAttackSpeed return negative rates for any unit except the owner. Tick removes victims after
 * fDebufTimes and the owner after fForSeconds.
 */
using UnityEngine;

public class Skill_exptanker6 : Skill 
{
    private float fOnMagic { get { return encrypted_fOnMagic.value; } set { encrypted_fOnMagic.value = value; } }
    CryptoFloat encrypted_fOnMagic = new CryptoFloat("Skill_exptanker6_OnMagic");

    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_exptanker6_For");

    private float fDebufTimes { get { return encrypted_fDebufTime.value; } set { encrypted_fDebufTime.value = value; } }
    CryptoFloat encrypted_fDebufTime = new CryptoFloat("Skill_exptanker6_Debuf");

    private float fMoveSpeedRate { get { return encrypted_fMoveSpeedRate.value; } set { encrypted_fMoveSpeedRate.value = value; } }
    CryptoFloat encrypted_fMoveSpeedRate = new CryptoFloat("Skill_exptanker6_Move");

    private float fAtkSpeed { get { return encrypted_fAtkSpeed.value; } set { encrypted_fAtkSpeed.value = value; } }
    CryptoFloat encrypted_fAtkSpeed = new CryptoFloat("Skill_Atkspeedupall_AtkSpeed");

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fOnMagic = 0f;
        fForSeconds = rs.Param_1;
        fDebufTimes = rs.Param_2;
        // The percents are negated, so a Param_3 of 30 gives -0.3 movement and a Param_4 of 20
        // gives -0.2 attack speed.
        fMoveSpeedRate = -1f * rs.Param_3 / 100f;
        fAtkSpeed = -1f * rs.Param_4 / 100f;
    }

    public override float GetMoveSpeed(Unit ut)
    {
        // Every unit except the owner gets the slow; the owner gets 0.
        if (ut != Owner)
        {
            return fMoveSpeedRate;
        }

        return 0f;
    }

    public override float GetAttackSpeed(Unit ut)
    {
        if (ut != Owner)
        {
            return fAtkSpeed;
        }

        return 0f;
    }

    public override void Active()
    {
        base.Active();

        AddTarget(Owner, null);
    }

    public override void PostAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        if (Attacker == Owner)
        {
            // Only victims still alive after the hit get the debuff.
            if (!Victim.bIsDied)
            {
                AddTarget(Victim, null);
            }
        }
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        return Utility.Math.IsInRandom(500, 1000);
    }

    protected override void Tick()
    {
        int i = 0;
        while (i < Targets.Count)
        {
            if (Targets[i].Target != Owner)
            {
                // Debuffed victims expire on their own timer, and i stays put after a removal
                // because the list shifted.
                if (Targets[i].StartTime + fDebufTimes < Time.time && RemoveTarget(Targets[i].Target))
                {
                    continue;
                }
            }
            else
            {
                // When the owner entry expires it is removed and the loop stops; entries after it
                // are checked on the next Tick.
                if (Targets[i].StartTime + fForSeconds < Time.time)
                {
                    RemoveTarget(Targets[i].Target);
                    break;
                }
            }

            i++;
        }
    }
}
