/*
 * Adds the owner as its only target at start and gives an attack speed rate of Param_1 percent as
 * a fraction; 15 gives 0.15.
 */
using UnityEngine;

public class Skill_Speedseal : Skill
{
    private CryptoFloat encryptedAtkSpeedRate = new CryptoFloat("Skill_Speedseal_Rate");
    private float fAtkSpeedRate
    {
        get { return encryptedAtkSpeedRate.value; }
        set { encryptedAtkSpeedRate.value = value; }
    }

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fAtkSpeedRate = rs.Param_1/100f;
	}

	public override void Action()
	{}

	protected override void StartSkill ()
	{
		AddTarget(Owner,null);
	}
	
	public override float GetAttackSpeed(Unit ut)
	{
		return fAtkSpeedRate;
	}
}
