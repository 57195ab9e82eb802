/*
 * Flamestrike: a passive critical-rate bonus. StartSkill registers the owner as its only target,
 * and GetCriticalRate reports Param_1 as a fraction.
 */
using UnityEngine;

public class Skill_Flamestrike : Skill
{
	private  CryptoFloat	encrypted_fCriticalRate = new CryptoFloat("Skill_Flamestrike_Critical");
	private float fCriticalRate
	{
		get {
			return encrypted_fCriticalRate.value;
		}
		set {
			encrypted_fCriticalRate.value = value;
		}
	}
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);
		
		fCriticalRate = rs.Param_1 / 100.0f;
	}
	
	/// <summary>
	/// This empty override replaces base.Action, so nothing happens on action.
	/// </summary>
	public override void Action()
	{
	}
	
	protected override void StartSkill()
	{
		AddTarget(Owner);
	}
		
	public override float GetCriticalRate(Unit ut)
	{
		// Param_1 = 15 gives 0.15, returned for any unit.
		return fCriticalRate;
	}
}
