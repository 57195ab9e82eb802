/*
 * Godprotection: a periodic heal. The owner is added as a target on start and never removed. Each
 * Tick heals the target every fTickSeconds while the battle is in the BattleReady or BattleBegin
 * state.
 */
using UnityEngine;

public class Skill_Godprotection : Skill
{
	private  CryptoFloat	encrypted_fTickSeconds = new CryptoFloat("Skill_Godprotection_Tick");
	private float fTickSeconds
	{
		get {
			return encrypted_fTickSeconds.value;
		}
		set {
			encrypted_fTickSeconds.value = value;
		}
	}
	
	private  CryptoFloat	encrypted_fHealRate = new CryptoFloat("Skill_Godprotection_Heal");
	private float fHealRate
	{
		get {
			return encrypted_fHealRate.value;
		}
		set {
			encrypted_fHealRate.value = value;
		}
	}
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);
		
		fTickSeconds = rs.Param_1;
		fHealRate = rs.Param_2 / 100.0f;
		
		Singleton<EffectPool>.instance.ForcePrecache( 1070, 1 );
	}
	
	public override void Action()
	{
	}
	
	protected override void	StartSkill()
	{
		AddTarget(Owner);
	}
	
	protected override void Tick()
	{
		for(int i=0; i<Targets.Count; i++)
		{
			// Outside those battle states, or while the target is dead, TickTime is reset to now,
			// so the full interval restarts when healing resumes.
			if((GC.battleState != GameController.BattleState.BattleReady && GC.battleState != GameController.BattleState.BattleBegin) ||
			   Targets[i].Target.bIsDied)
			{
				Targets[i].TickTime = Time.time;
				continue;
			}
			
			if(Targets[i].TickTime + fTickSeconds <= Time.time)
			{
				Effect ef = Singleton<EffectPool>.instance.GetEffect( 1070, Targets[i].Target.gameObject, true, 0 );
				ef.PlayEffect( Targets[i].Target.transform.localPosition );
				
				// TickTime advances by the interval rather than being set to now, which keeps the
				// cadence. For example, with an interval of 2, TickTime 10 and a time of 12.1, the
				// heal happens and TickTime becomes 12.
				Targets[i].TickTime += fTickSeconds;

				// The heal amount is based on the owner's max HP, not the target's.
				Targets[i].Target.HealHP(Owner, Owner.GetMaxHP() * fHealRate, false, this);				
			}
		}
	}
}
