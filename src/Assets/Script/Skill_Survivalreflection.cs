/*
 * A passive with the owner as its only target. It cuts any single hit larger than fHpRate of the
 * owner's current HP down to fDownDamageRate of that hit. The cut is off while a
 * Skill_protectiontent buffer is present; bOffSkill tracks this through the add and remove buffer
 * callbacks.
 */
using UnityEngine;

public class Skill_Survivalreflection : Skill
{
	private CryptoFloat encrypted_fHpRate = new CryptoFloat("Skill_Survivalreflection_HP");
	private float fHpRate{
		get { return encrypted_fHpRate.value; }
		set { encrypted_fHpRate.value = value; }
	}

	private CryptoFloat encrypted_fDownDamageRate = new CryptoFloat("Skill_Survivalreflection_Damage");
	private float fDownDamageRate{
		get { return encrypted_fDownDamageRate.value; }
		set { encrypted_fDownDamageRate.value = value; }
	}

	bool bOffSkill;

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		fHpRate = rs.Param_1/100f;
		fDownDamageRate = rs.Param_2/100f;
		bOffSkill = false;
	}
	
	public override void Action()
	{
	}

	protected override void StartSkill ()
	{
		AddTarget(Owner,null);
	}

    public override void PostAddBuffer(Unit ut, Skill sk)
    {
        // Exact type match; subclasses of Skill_protectiontent do not count.
        if (((object)sk).GetType() == typeof(Skill_protectiontent))
        {
            bOffSkill = true;
        }
    }

    public override void PostRemoveBuffer(Unit ut, Skill sk)
    {
        if (((object)sk).GetType() == typeof(Skill_protectiontent))
        {
            bOffSkill = false;
        }
    }

    public override bool TakeDamage(Unit Attacker,Unit Victim,ref float fDamage,ref bool IsCritical,Skill sk)
	{
        // Compares against current HP: at 1000 HP with a Param_1 of 30, hits above 300 are scaled,
        // and a Param_2 of 50 halves them.
        if (bOffSkill == false && fDamage > Owner.fHP * fHpRate)
        {
			fDamage = fDamage*fDownDamageRate;
		}
		// Always returns true; only the damage passed by ref is changed.
		return true;
	}
}
