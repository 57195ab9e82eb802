/*
 * A passive with the owner as its only target that raises damage against frozen victims by Param_1
 * percent.
 */
using UnityEngine;

public class Skill_Stundamageup : Skill
{
	private CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_Stundamageup_Damage");
	private float fDamageRate{
		get { return encrypted_fDamageRate.value; }
		set { encrypted_fDamageRate.value = value; }
	}

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner,InGC);
		fDamageRate = rs.Param_1/100f;
	}

	public override void Action()
	{
	}
	
	protected override void StartSkill ()
	{
		AddTarget(Owner,null);
	}

    public override void PreAttack(Unit Attacker,Unit Victim,ref float fDamage,ref bool IsCritical,Skill sk)
    {
        if (Victim.AICtrl.state == AIController.State.Freezing)
        {
            // Scales by one plus the rate: 80 damage with a Param_1 of 25 becomes 100.
            fDamage = fDamage + fDamage * fDamageRate;
        }
    }
}
