/*
 * Passive that boosts incoming heals in PreHeal; the owner is registered as a target at start.
 */
using UnityEngine;

public class Skill_IncTakeHealAmount : Skill
{
    CryptoFloat encrypted_fHealRate = new CryptoFloat("Skill_IncTakeHealAmount_HP");
    float fHealRate
    {
        get{ return encrypted_fHealRate.value;}
        set{ encrypted_fHealRate.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fHealRate = rs.Param_1/100.0f;
    }

    override public void    Action()
    {

    }

    override protected	void	StartSkill()
    {
        AddTarget( Owner, null );
    }

    override public void    PreHeal(Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk)
    {
        // Self-heals, where the helper and the target are the same unit, get no boost.
        if( InHelper == InTarget )
        {
            return;
        }
        // Example: a 200 heal with Param_1 = 30 becomes 260.
        fHealAmount += (fHealAmount * fHealRate);
    }
}
