/*
 * Giantendurance: a permanent max-HP bonus. The owner becomes a target on start, buffers are
 * refreshed, and current HP is raised by the same fraction of max HP.
 */
using UnityEngine;

public class Skill_Giantendurance : Skill
{
	private  CryptoFloat	encrypted_fHpRate = new CryptoFloat("Skill_Giantendurance_HP");
	private float fHpRate
	{
		get {
			return encrypted_fHpRate.value;
		}
		set {
			encrypted_fHpRate.value = value;
		}
	}
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);
		
		fHpRate = rs.Param_1 / 100.0f;
	}
	
	public override void Action()
	{
	}
	
	protected override void	StartSkill()
	{
		AddTarget(Owner);
		// UpdateBuffer runs after AddTarget and before GetMaxHP is read. For example, with max HP
		// 1000 and a rate of 0.2, 200 HP is added.
		Owner.UpdateBuffer();
		Owner.fHP += Owner.GetMaxHP() * fHpRate;
	}
	
	public override float GetHP(Unit ut)
	{
		return fHpRate;
	}
	/// <summary>
	/// The target is never removed, so the bonus lasts.
	/// </summary>
	protected override void Tick()
	{
		/* do nothing */
	}
}
