/*
 * Passive stat bonus. Action does nothing, StartSkill registers the owner as a target and tops up
 * its current HP, and the Get overrides return the configured rates.
 */
using UnityEngine;

public class Skill_Herobattle_ai : Skill
{
    CryptoFloat encrypted_fAttackRate = new CryptoFloat("Skill_Herobattle_ai_Atk");
    CryptoFloat encrypted_fDefRate = new CryptoFloat("Skill_Herobattle_ai_Def");
    CryptoFloat encrypted_fHPRate = new CryptoFloat("Skill_Herobattle_ai_HP");
    float            fAtkRate
    {
        get { return encrypted_fAttackRate.value;}
        set { encrypted_fAttackRate.value = value;}
    }
    float            fDefRate
    {
        get { return encrypted_fDefRate.value;}
        set { encrypted_fDefRate.value = value;}
    }
    float            fHPRate
    {
        get { return encrypted_fHPRate.value;}
        set { encrypted_fHPRate.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // All three params are percentages, so 20 becomes 0.2.
        fAtkRate = rs.Param_1/100.0f;
        fDefRate = rs.Param_2/100.0f;
        fHPRate = rs.Param_3/100.0f;
    }

    override public void	Action()
    {

    }

    override protected	void	StartSkill()
    {
        AddTarget( Owner, null );

        // UpdateBuffer runs before GetMaxHP is read, and then the owner gains fHPRate of that max
        // HP; with a max of 1000 and a rate of 0.2 that is 200 HP.
        Owner.UpdateBuffer();
        Owner.fHP += Owner.GetMaxHP() * fHPRate;
    }

    /// <summary>
    /// The rate is returned no matter which unit is asked about.
    /// </summary>
    override public float   GetHP(Unit ut)
    {
        return fHPRate;
    }

    override public float   GetDefLevel(Unit ut)
    {
        return fDefRate;
    }

    override public float   GetAttackLevel(Unit ut)
    {
        return fAtkRate;
    }

    override protected	void  Tick()
    {

    }
}
