/*
 * Passive chance to ignore part of the target's defence. The owner is registered as a target, and
 * each GetTargetDefLevelRate call rolls on its own.
 */
using UnityEngine;

public class Skill_IgnoreTargetDef : Skill
{
    CryptoFloat encrypted_fIgnoreDefRate = new CryptoFloat("Skill_IgnoreTargetDef_Def");
    CryptoFloat encrypted_fProbability = new CryptoFloat("Skill_IgnoreTargetDef_Pro");
    float    fIgnoreDefRate
    {
        get { return encrypted_fIgnoreDefRate.value;}
        set { encrypted_fIgnoreDefRate.value = value;}
    }
    float    fProbability
    {
        get { return encrypted_fProbability.value;}
        set { encrypted_fProbability.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is a percentage turned into a per-1000 chance: 25 gives 250, so about one roll
        // in four returns fIgnoreDefRate and the rest return 0.
        fProbability = rs.Param_1 * 10;
        fIgnoreDefRate = rs.Param_2/100.0f;
    }

    override public void	Action()
    {
    }

    override protected	void	StartSkill()
    {
        AddTarget( Owner, null );
    }

    override public float	GetTargetDefLevelRate(Unit ut)
    {
        if( Utility.Math.IsInRandom((int)fProbability,1000) )
        {
            return fIgnoreDefRate;
        }
        else
        {
            return 0.0f;
        }
    }
}
