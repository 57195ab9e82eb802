/*
 * Adds the owner as its only target at start and gives a defense level rate of Param_1 percent as
 * a fraction; 25 gives 0.25.
 */
using UnityEngine;

public class Skill_Steelarmor : Skill
{
	private CryptoFloat encrypted_fDefLevelRate = new CryptoFloat("Skill_Steelarmor_Def");
	private float fDefLevelRate{
		get { return encrypted_fDefLevelRate.value; }
		set { encrypted_fDefLevelRate.value = value; }
	}

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fDefLevelRate = rs.Param_1/100f;
	}

	public override void Action()
	{}

	protected override void StartSkill ()
	{
		AddTarget(Owner,null);
	}
	
    public override float GetDefLevel(Unit ut)
	{
		return fDefLevelRate;
	}
}
