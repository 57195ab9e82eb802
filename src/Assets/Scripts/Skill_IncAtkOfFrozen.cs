/*
 * Passive damage bonus against units whose AI state is Frozen, applied in PreAttack; the owner is
 * registered as a target at start.
 */
using UnityEngine;

public class Skill_IncAtkOfFrozen : Skill
{
    CryptoFloat encryptedfDamageRate = new CryptoFloat("Skill_IncAtkOfFrozen_DamageRate");
    float fDamageRate
    {
        get{ return encryptedfDamageRate.value;}
        set{ encryptedfDamageRate.value = value;}
    }

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fDamageRate = rs.Param_1/100.0f;
    }

    override protected	void	StartSkill()
    {
        AddTarget( Owner, null );
    }

    override public void    Action()
    {

    }

    override public void	PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        if( Victim.AICtrl.state == AIController.State.Frozen )
        {
            // Example: 100 damage with Param_1 = 50 becomes 150.
            fDamage += fDamage * fDamageRate;
        }
    }


    override protected	void	Tick()
    {

    }
}
