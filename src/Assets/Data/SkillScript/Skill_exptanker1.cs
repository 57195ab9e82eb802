/*
 * Acts as a self-buff: Active heals the owner by a share of its max HP, plays three effects and
 * adds the owner to Targets. While the owner is tracked, GetAttackLevel reports fAtkRate, and Tick
 * removes the owner after fForSeconds. The AI is more likely to cast at lower HP.
 */
using UnityEngine;

public class Skill_exptanker1 : Skill 
{
    private float fHealAmountRate { get { return encrypted_fHealAmountRate.value; } set { encrypted_fHealAmountRate.value = value; } }
    CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_exptanker1_Heal");

    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_exptanker1_For");

    private float fAtkRate { get { return encrypted_fAttackRate.value; } set { encrypted_fAttackRate.value = value; } }
    CryptoFloat encrypted_fAttackRate = new CryptoFloat("Skill_exptanker1_Atk");

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 and Param_3 are percents and Param_2 is seconds; for example 25 gives a quarter
        // of max HP.
        fHealAmountRate = rs.Param_1 / 100f;
        fForSeconds = rs.Param_2;
        fAtkRate = rs.Param_3 / 100f;

        Singleton<EffectPool>.instance.ForcePrecache(1013, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1014, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1010, 1);
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        int iPercent = 0;
        float iPercentHpRate = Owner.GetHPRate();

        // Chances out of 1000 are: below 0.2 HP gives 900, below 0.5 gives 700, below 0.7 gives
        // 300, and 0.7 or more keeps 0. An HP rate of 0.4 therefore uses 700.
        if (iPercentHpRate < 0.2f)
            iPercent = 900;
        else if (iPercentHpRate < 0.5f)
            iPercent = 700;
        else if (iPercentHpRate < 0.7f)
            iPercent = 300;

        bool bResult = Utility.Math.IsInRandom(iPercent, 1000);
        return bResult;
    }

    public override void Active()
    {
        base.Active();

        Effect eff = Singleton<EffectPool>.instance.GetEffect(1013, Owner.gameObject, true);
        eff.PlayEffect(Owner.transform.localPosition);

        // With max HP 2000 and rate 0.25, the heal is 500.
        Owner.HealHP(Owner, Owner.GetMaxHP() * fHealAmountRate, false, this);

        Effect eff2 = Singleton<EffectPool>.instance.GetEffect(1014, Owner.gameObject, true);
        eff2.PlayEffect(Owner.transform.localPosition);

        Effect eff3 = Singleton<EffectPool>.instance.GetEffect(1010, Owner.gameObject, true);
        eff3.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner, null);
    }

    /// <summary>
    /// The same rate is returned whatever unit is passed.
    /// </summary>
    public override float GetAttackLevel(Unit ut)
    {
        return fAtkRate;
    }
    protected override void Tick()
    {
        int i = 0;
        while (i < Targets.Count)
        {
            // A removed entry shifts the list, so i is not advanced after a removal.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }
}
