/*
 * Skill subclasses that each read numeric parameters from a ResSkill in Init and store them in
 * CryptoFloat-backed properties. Active picks units from GC's unit list by team, death state and
 * range, then attacks or buffs them and records them with AddTarget. The Tick overrides drop those
 * records once their timers lapse. Stat hooks such as CalcSkillDamage, GetMoveSpeed,
 * GetAttackSpeed and GetAttackLevel return the stored rates. IsUsableAI turns counts of nearby
 * units into a per-1000 rate that it hands to Utility.Math.IsInRandom.
 */
using UnityEngine;
using System.Collections;

public class Skill_Atkandslowly : Skill {
	/// <summary>
	/// Holds the enemy picked by IsUsable or Action; Active uses it, and returns early while it is
	/// null.
	/// </summary>
	private Unit	TargetEnemy;
	private CryptoFloat encryptedfForSeconds    = new CryptoFloat("Skill_Atkandslowly_ForSeconds");
	private CryptoFloat encryptedfDamageRate    = new CryptoFloat("Skill_Atkandslowly_DamageRate");
	private CryptoFloat encrypted_fMoveSpeed    = new CryptoFloat("Skill_Atkandslowly_MoveSpeed");
	
	private float fForSeconds { 
		get { return encryptedfForSeconds.value;    } 
		set { encryptedfForSeconds.value = value;   } 
	}
	private float fDamageRate { 
		get { return encryptedfDamageRate.value;    } 
		set { encryptedfDamageRate.value = value;   } 
	}
	private float fMoveSpeed {
		get { return encrypted_fMoveSpeed.value;    }
		set { encrypted_fMoveSpeed.value = value;   }
	}
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		// Percent parameters become multipliers: Param_1 = 150 gives 1.5, so CalcSkillDamage
		// scales hit damage by 1.5.
		fDamageRate = (float)rs.Param_1 / 100f;
		fForSeconds = rs.Param_2;
		// Stored negative so GetMoveSpeed reports a slowdown: Param_3 = 30 gives -0.3.
		fMoveSpeed = -1f * rs.Param_3 / 100f;
		
		// Precaches one instance of effect 1088, the effect Active plays on the target.
		Singleton<EffectPool>.instance.ForcePrecache(1088, 1);
		if (Res_Skill.BulletResID > 0) {
			Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
		}
	}
	
	public override bool IsUsable() {
		if (!base.IsUsable()) return false;
	
		// Reason_CannotUse is set before each check, so when this returns false it names the check
		// that failed; a true result leaves FarTarget in place, but it carries no meaning then.
		Reason_CannotUse = Reason.NoTarget;
		TargetEnemy = Owner.TargetUnit;
		if (TargetEnemy == null) return false;
		
		// An allied unit held as TargetUnit is rejected with the NoTarget reason.
		if (TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex()) return false;
		
		Reason_CannotUse = Reason.FarTarget;
		return Owner.IsInAttackRange(TargetEnemy);
	}
	
	public override bool IsUsableAI() {
		if (!base.IsUsableAI()) return false;
		
		// Only the base AI checks gate this skill; after them it passes a fixed 500 out of 1000 to
		// IsInRandom, with no range check.
		return Utility.Math.IsInRandom(500, 1000);
	}
	
	public override void Action() {
		// Re-reads the target because Action can be reached without IsUsable having cached it.
		TargetEnemy = Owner.TargetUnit;
		if (TargetEnemy == null) return;
		
		// Turns the owner to face the target before base.Action runs.
		Owner.transform.LookAt(TargetEnemy.transform.localPosition);
		
		base.Action();
	}
	
	public override void Active() {
		if (TargetEnemy == null) return;
		
		base.Active();
		
		// With a bullet resource the damage is delivered by the projectile; without one GC.Attack
		// hits at once. In both cases the effect and target record below are created right away.
		if (Res_Skill.BulletResID > 0) {
			Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
			proj.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this);
		}
		else {
			GC.Attack(Owner, TargetEnemy, this);
		}
		
		Effect eff = Singleton<EffectPool>.instance.GetEffect(1088, TargetEnemy.gameObject, true);
		eff.PlayEffect(TargetEnemy.transform.localPosition);
		// The target record carries the effect along with the unit; Tick drops the record once
		// fForSeconds have passed since it started.
		AddTarget(TargetEnemy, eff);
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical) {
		fDamage = fDamage * fDamageRate;
		return true;
	}
	
	public override float GetMoveSpeed(Unit ut) {
		// Returns the same negative rate for any unit passed in.
		return fMoveSpeed;
	}
	
	protected override void Tick() {
		int i = 0;
		// i is not advanced after RemoveTarget returns true, so the entry that now sits at that
		// index is checked next. If RemoveTarget returns false, i advances, so the loop cannot
		// stall on one entry.
		while (i < Targets.Count) {
			if (Targets[i].StartTime + fForSeconds < Time.time) {
				if (RemoveTarget(Targets[i].Target)) continue;
			}
			++i;
		}
	}
}
public class Skill_Atkarounddot : Skill {
	/// <summary>
	/// Param_5; the value 1 makes the owner invincible for as long as it is a target of this skill.
	/// </summary>
	private int				iOption = 0;
	/// <summary>
	/// Enemy the owner is currently steering toward while the skill runs; reset to null when the
	/// skill expires.
	/// </summary>
	private Unit			MoveTargetUnit;
	private Vector3			MovePos;
	/// <summary>
	/// Effect started in Active and turned off in Tick when the record expires.
	/// </summary>
	private Effect			eff;
	
	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Atkarounddot_ForSeconds");
	private CryptoFloat encrypted_fActiveRadius = new CryptoFloat("Skill_Atkarounddot_Radius");
	private CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Atkarounddot_TickSeconds");
	private CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_Atkarounddot_DamageRate");
	
	private float fForSeconds	{ get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
	private float fActiveRadius	{ get { return encrypted_fActiveRadius.value; } set { encrypted_fActiveRadius.value = value; } }
	private float fTickSeconds	{ get { return encrypted_fTickSeconds.value; } set { encrypted_fTickSeconds.value = value; } }
	private float fDamageRate	{ get { return encrypted_fDamageRate.value; } set { encrypted_fDamageRate.value = value; } }  
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		fForSeconds = rs.Param_1;
		// Param_2 is scaled by 10: Param_2 = 3 gives a radius of 30 world units.
		fActiveRadius = rs.Param_2 * 10f;
		fTickSeconds = rs.Param_3;
		fDamageRate = rs.Param_4 / 100f;
		iOption = (int) rs.Param_5;
		
		Singleton<EffectPool>.instance.ForcePrecache(1092, 1);
	}
	
	public override bool IsUsableAI() {
		if (!base.IsUsableAI()) return false;
		
		int Rate = 0;
		int EnemyCount = 0;
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			// Only living enemies strictly inside fActiveRadius of the owner count.
			if (Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius) {
				++EnemyCount;
			}
		}
		
		// Two or more enemies give 800 out of 1000, exactly one gives 200, and none leaves Rate at
		// 0.
		if (EnemyCount > 1) Rate = 800;
		else if (EnemyCount > 0) Rate = 200;
		
		bool IsUsable = Utility.Math.IsInRandom(Rate, 1000);
		return IsUsable;
	}
	
	public override void Action() {
		// Both branches run Active immediately. With an animation name the owner also starts
		// SkillAction first. base.Action is not called, so StartTime and the global cooldown are
		// set here.
		if (AniName != string.Empty) {
			Owner.SkillAction(AniName, this, true, true);
			Active();
		}
		else {
			Active();
		}
		StartTime = Time.time;
		GC.SetGlobalCoolDownEndTime(Owner.GetTeamIndex(), Res_Skill.Global_CoolTime);
	}
	
	public override void Active() {
		base.Active();
		
		// The owner itself is the only record, added with no effect; the effect is kept in eff so
		// that Tick can turn it off.
		AddTarget(Owner, null);
		// The effect is attached to the owner at half its height and follows it.
		eff = Singleton<EffectPool>.instance.GetEffect(1092, Owner.gameObject, true, Owner.GetHeight() / 2f);
		eff.PlayEffect(Owner.transform.position);
	}
	
	public override void EnterUnit (Unit ut) {
		base.EnterUnit(ut);
		if (Owner != ut) return;
		// Invincibility is tied to the owner entering and leaving the target list, so it ends when
		// RemoveTarget or RemoveAllTargets drops the owner.
		if (iOption == 1) ut.bIsInvincible = true;
	}
	public override void LeaveUnit (Unit ut) {
		base.LeaveUnit(ut);
		if (Owner != ut) return;
		if (iOption == 1) ut.bIsInvincible = false;
	}
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical) {
		fDamage = fDamage * fDamageRate;
		return true;
	}
	protected override void Tick() {
		// If the owner dies, every record is dropped and no further attack or movement happens.
		if (Owner.bIsDied) {
			RemoveAllTargets();
			return;
		}
		
		for (int i = 0; i < Targets.Count; i ++) {
			// Adding fTickSeconds to TickTime, instead of setting it to Time.time, keeps a fixed
			// cadence. After a stall it fires once per frame until it catches up: with a 1 s
			// interval, TickTime = 10 and Time.time = 12.5, it attacks at 10→11, then 11→12 on the
			// next frame, then waits until 13.
			if (Targets[i].TickTime + fTickSeconds <= Time.time) {
				// The area attack is centred on the target record's unit, here the owner, using
				// fActiveRadius.
				GC.AttackRadius(Targets[i].Target, this, Targets[i].Target.transform.position, fActiveRadius);
				Targets[i].TickTime += fTickSeconds;
			}
			// Once the owner has arrived at its move point, a new enemy is chosen.
			if (Targets[i].Target.bIsTargetReached) {
				// 다른사람 찾아서 움직이자
				if (MoveTargetUnit == null) {
					// 옆에 사람 없으니까 가장가까운 사람찾아서 붙어버려  
					MoveTargetUnit = GC.FindBestTarget(Owner);
				}
				else {
					// Picks the closest living enemy other than the current one. If no other enemy
					// exists, NextTarget keeps the current MoveTargetUnit.
					float MinDist = 9999f;
					Unit NextTarget = MoveTargetUnit;
					for (int k = 0; k < GC.GetUnitNum(); k++) {
						Unit ut = GC.GetUnit(k);
						if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
						if (ut.bIsDied) continue;
						if (ut == MoveTargetUnit) continue;
						
						float dist = Vector3.Distance(ut.GetFeetPosition(), Owner.GetFeetPosition());
						if (dist < MinDist) {
							MinDist = dist;
							NextTarget = ut;
						}
					}
					MoveTargetUnit = NextTarget;
					// Stops 5 units short of the enemy along the line from the owner: owner at
					// (0,0,0) and enemy at (20,0,0) give v = (1,0,0) and MovePos = (15,0,0). If
					// both stand at the same spot, Unity's Normalize yields zero and MovePos is
					// the enemy's feet.
					Vector3 v = MoveTargetUnit.GetFeetPosition() - Owner.GetFeetPosition();
					v.Normalize();
					MovePos = MoveTargetUnit.GetFeetPosition() - v * 5f;
					Owner.MoveTo(MovePos);
				}
			}
		}
		int j = 0;
		while (j < Targets.Count) {
			// On expiry the owner's skill state is cleared and it returns to Idle before the
			// record is removed. The index rule is the same as in the other Tick loops.
			if (Targets[j].StartTime + fForSeconds < Time.time) {
				Targets[j].Target.bIsUsingSkill = false;
				Targets[j].Target.CurrentSkill = null;
				MoveTargetUnit = null;
				Targets[j].Target.ForcePlayAnimation("Idle");
				eff.TurnOffEffect();
				if (RemoveTarget(Targets[j].Target)) continue;
			}
			++j;
		}
	}
}
public class Skill_Atkaroundone : Skill {
	private CryptoFloat encrypted_fActiveRadius = new CryptoFloat("Skill_Atkaroundone_Radius");
	private CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_Atkaroundone_DamageRate");
	
	private float fActiveRadius { get { return encrypted_fActiveRadius.value; } set { encrypted_fActiveRadius.value = value; } }
	private float fDamageRate { get { return encrypted_fDamageRate.value; } set { encrypted_fDamageRate.value = value; } }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		// Param_1 is scaled by 10 like the radius in Skill_Atkarounddot; Param_2 percent becomes
		// the damage multiplier.
		fActiveRadius = rs.Param_1 * 10f;
		fDamageRate = rs.Param_2 / 100f;
	}

	public override bool IsUsable() {
		if (!base.IsUsable()) return false;
		
		Reason_CannotUse = Reason.FarTarget;
		// Returns true at the first living enemy strictly inside the radius; the FarTarget reason
		// is left in place when none is found.
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			if (Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius) {
				return true;
			}
		}
		
		return false;
	}
	
	public override bool IsUsableAI() {
		if (!base.IsUsableAI()) return false;
		
		int Rate = 0;
		int EnemyCount = 0;
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			if (Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius) {
				++EnemyCount;
			}
		}
		
		// Same rate rule as Skill_Atkarounddot: 800 for two or more enemies in the radius, 200 for
		// one, 0 for none.
		if (EnemyCount > 1) Rate = 800;
		else if (EnemyCount > 0) Rate = 200;
		
		bool IsUsable = Utility.Math.IsInRandom(Rate, 1000);
		return IsUsable;
	}
	
	public override void Active() {
		base.Active();
		// A single area attack around the owner; nothing is added to Targets, so this skill has no
		// duration.
		GC.AttackRadius(Owner, this, Owner.transform.position, fActiveRadius);
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical) {
		fDamage = fDamage * fDamageRate;
		return true;
	}
}

public class Skill_Atkspeeddownall : Skill {
 	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Atkspeeddownall_ForSeconds");
	private CryptoFloat encrypted_fAtkSpeed = new CryptoFloat("Skill_Atkspeeddownall_AtkSpeed");
	
	private float fForSeconds	{ get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
	private float fAtkSpeed		{ get { return encrypted_fAtkSpeed.value; } set { encrypted_fAtkSpeed.value = value; } }
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		fForSeconds = rs.Param_1;
		// Negative multiplier: Param_2 = 20 gives -0.2, returned by GetAttackSpeed for any unit
		// passed in.
		fAtkSpeed = -1f * rs.Param_2 / 100f;
		// Four instances are precached because Active can play effect 1133 on several enemies at
		// once.
		Singleton<EffectPool>.instance.ForcePrecache(1133, 4);
	}

	public override float GetAttackSpeed(Unit ut) {
		return fAtkSpeed;
	}
	
	public override void Active() {
		base.Active();
		
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			// Every living enemy inside the owner's sight range gets the effect and a target
			// record, which Tick expires after fForSeconds.
			if (Owner.IsInSiteRange(ut)) {
				Effect eff = Singleton<EffectPool>.instance.GetEffect(1133, ut.gameObject, true);
				eff.PlayEffect(ut.transform.localPosition);
				AddTarget(ut);
			}
		}
	}
	
	public override bool IsUsableAI() {
		if (!base.IsUsableAI()) return false;
		
		int EnemyCount = 0;
		// Starts at 200, so the roll can pass even with no enemies in sight: two or three enemies
		// give 600, four or more give 800.
		int Rate = 200;
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			if (Owner.IsInSiteRange(ut)) {
				++EnemyCount;
			}
		}
		
		if (EnemyCount > 3) Rate = 800;
		else if (EnemyCount > 1) Rate = 600;
		
		bool IsUsable = Utility.Math.IsInRandom(Rate, 1000);
		return IsUsable;
	}
	
	protected override void Tick() {
		int i = 0;
		while (i < Targets.Count) {
			if (Targets[i].StartTime + fForSeconds < Time.time) {
				if (RemoveTarget(Targets[i].Target)) continue;
			}
			++i;
		}
	}
}
public class Skill_Atkspeedupall : Skill {
 	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Atkspeedupall_ForSeconds");
	private CryptoFloat encrypted_fAtkSpeed = new CryptoFloat("Skill_Atkspeedupall_AtkSpeed");
	
	private float fForSeconds	{ get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
	private float fAtkSpeed		{ get { return encrypted_fAtkSpeed.value; } set { encrypted_fAtkSpeed.value = value; } }
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		fForSeconds = rs.Param_1;
		// Positive multiplier: Param_2 = 25 gives 0.25, returned by GetAttackSpeed.
		fAtkSpeed = rs.Param_2 / 100f;
		Singleton<EffectPool>.instance.ForcePrecache(1032, 1);
		Singleton<EffectPool>.instance.ForcePrecache(1033, 4);
	}

	public override float GetAttackSpeed(Unit ut) {
		return fAtkSpeed;
	}
	
	public override void Active() {
		base.Active();
		
		// Effect 1032 plays once on the caster; each ally that receives the buff gets its own 1033
		// effect.
		Effect begin = Singleton<EffectPool>.instance.GetEffect(1032, Owner.gameObject, true);
		begin.PlayEffect(Owner.transform.localPosition);
		
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			// The filter keeps only the owner's team, the reverse of Skill_Atkspeeddownall.
			if (ut.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			if (Owner.IsInSiteRange(ut)) {
				Effect eff = Singleton<EffectPool>.instance.GetEffect(1033, ut.gameObject, true);
				eff.PlayEffect(ut.transform.localPosition);
				AddTarget(ut);
			}
		}
	}
	
	public override bool IsUsableAI() {
		if (!base.IsUsableAI()) return false;
		
		int AllyCount = 0;
		// Same rate rule as Skill_Atkspeeddownall, but applied to living allies in sight range.
		int Rate = 200;
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			if (Owner.IsInSiteRange(ut)) {
				++AllyCount;
			}
		}
		
		if (AllyCount > 3) Rate = 800;
		else if (AllyCount > 1) Rate = 600;
		
		bool IsUsable = Utility.Math.IsInRandom(Rate, 1000);
		return IsUsable;
	}
	
	protected override void Tick() {
		int i = 0;
		while (i < Targets.Count) {
			if (Targets[i].StartTime + fForSeconds < Time.time) {
				if (RemoveTarget(Targets[i].Target)) continue;
			}
			++i;
		}
	}
}
public class Skill_Atkupall : Skill {
 	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Atkupall_ForSeconds");
	private CryptoFloat encrypted_fAtkRate = new CryptoFloat("Skill_Atkupall_AtkRate");
	
	private float fForSeconds	{ get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
	private float fAtkRate		{ get { return encrypted_fAtkRate.value; } set { encrypted_fAtkRate.value = value; } }
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		fForSeconds = rs.Param_1;
		// Param_2 percent becomes the value GetAttackLevel returns: 30 gives 0.3.
		fAtkRate = rs.Param_2 / 100f;
		Singleton<EffectPool>.instance.ForcePrecache(1009, 1);
		Singleton<EffectPool>.instance.ForcePrecache(1010, 4);
	}

	public override float GetAttackLevel(Unit ut) {
		return fAtkRate;
	}

	public override void Active() {
		base.Active();
		
		Effect begin = Singleton<EffectPool>.instance.GetEffect(1009, Owner.gameObject, true);
		begin.PlayEffect(Owner.transform.localPosition);
		
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			if (Owner.IsInSiteRange(ut)) {
				Effect eff = Singleton<EffectPool>.instance.GetEffect(1010, ut.gameObject, true);
				eff.PlayEffect(ut.transform.localPosition);
				AddTarget(ut);
			}
		}
	}
	
	public override bool IsUsableAI() {
		if (!base.IsUsableAI()) return false;
		
		// This counter counts living allies in sight range, the same units Active buffs.
		int EnemyCount = 0;
		int Rate = 200;
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			if (Owner.IsInSiteRange(ut)) {
				++EnemyCount;
			}
		}
		
		if (EnemyCount > 3) Rate = 800;
		else if (EnemyCount > 1) Rate = 600;
		
		bool IsUsable = Utility.Math.IsInRandom(Rate, 1000);
		return IsUsable;
	}
	
	protected override void Tick() {
		int i = 0;
		while (i < Targets.Count) {
			if (Targets[i].StartTime + fForSeconds < Time.time) {
				if (RemoveTarget(Targets[i].Target)) continue;
			}
			++i;
		}
	}
}

public class Skill_Attackerbonus : Skill {
	private CryptoFloat encrypted_fDefRate = new CryptoFloat("Skill_Attackerbonus_DefRate");
	
	private float fDefRate { get { return encrypted_fDefRate.value; } set { encrypted_fDefRate.value = value; } }
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		// Param_1 percent becomes the value GetDefLevel returns.
		fDefRate = rs.Param_1 / 100f;
	}
	
	protected override void StartSkill() {
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			// Only living allies of the Defense or Melee_Deal class receive the defence bonus;
			// others are never added.
			if (ut.Res_Creature.Class == ResCreature.eClassType.Defense ||
				ut.Res_Creature.Class == ResCreature.eClassType.Melee_Deal) {
				AddTarget(ut);
			}
		}
	}
	
	public override float GetDefLevel (Unit ut) {
		return fDefRate;
	}
	/// <summary>
	/// Action does nothing, so the bonus comes only through StartSkill.
	/// </summary>
	public override void Action () { ; }
}

public class Skill_Autohealingall : Skill {
	private float		fTickTime = 0f;
	private bool		bTick = false;
	
	private CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Autohealingall_TickSeconds");
	private CryptoFloat encrypted_fHealRate = new CryptoFloat("Skill_Autohealingall_HealRate");
	
	private float fTickSeconds	{ get { return encrypted_fTickSeconds.value; } set { encrypted_fTickSeconds.value = value; } }
	private float fHealRate	{ get { return encrypted_fHealRate.value; } set { encrypted_fHealRate.value = value; } }
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		fTickSeconds = rs.Param_1;
		fHealRate = rs.Param_2 / 100f;
	}
	
	protected override void StartSkill() {
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			// Only units flagged bCreature receive the periodic heal.
			if (ut.bCreature == false) continue;
			
			AddTarget(ut);
		}
	}
	public override void Action () { ; }
	
	protected override void Tick() {
		for (int i = 0; i < Targets.Count; i++) {
			// While a target is dead its TickTime follows the clock, so after a revival it waits a
			// full interval before its first heal instead of catching up on missed ones.
			if (Targets[i].Target.bIsDied) {
				Targets[i].TickTime = Time.time;
				continue;
			}
			if (Targets[i].TickTime + fTickSeconds <= Time.time) {
				// Out-of-range targets keep their old TickTime, so they are healed on the first
				// tick after they come back within the owner's sight range.
				if (Owner.IsInSiteRange(Targets[i].Target)) {
					// Heals a fraction of the target's max HP: MaxHP 1000 and Param_2 = 5 give 50
					// HP per interval.
					Targets[i].Target.HealHP(Owner, Targets[i].Target.GetMaxHP() * fHealRate, false, this);
					Targets[i].TickTime += fTickSeconds;
				}
			}
		}
	}
}

public class Skill_Autorevival : Skill {
	/// <summary>
	/// Set from the result of Revive, so a revival that failed leaves the skill ready to try again
	/// on a later death.
	/// </summary>
	private bool		bRevived = false;
	
	private CryptoFloat encrypted_fWaitSeconds = new CryptoFloat("Skill_Autorevival_WaitSeconds");
	private CryptoFloat encrypted_fReviveHPRate = new CryptoFloat("Skill_Autorevival_HPRate");
	
	private float fWaitSeconds		{ get { return encrypted_fWaitSeconds.value; } set { encrypted_fWaitSeconds.value = value; } }
	private float fReviveHPRate	{ get { return encrypted_fReviveHPRate.value; } set { encrypted_fReviveHPRate.value = value; } }
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		
		fWaitSeconds = rs.Param_1;
		fReviveHPRate = rs.Param_2 / 100f;
	}
	
	protected override void StartSkill() {
		AddTarget(Owner);
	}
	
	public override void Action () { ; }
	
	public override void PostTakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk) {
		// Runs after damage is applied; a death triggers the delayed revival only while none has
		// succeeded yet.
		if (Victim.bIsDied && !bRevived) {
			// Unity cannot start a coroutine on an inactive GameObject, so no revival is scheduled
			// while this object is inactive.
			if (gameObject.activeSelf == true)
				StartCoroutine(ReviveTimeCount(Victim));
		}
	}
	
	private IEnumerator ReviveTimeCount(Unit ut) {
		yield return new WaitForSeconds(fWaitSeconds);
		// Revives with a share of max HP after the wait: MaxHP 800 and Param_2 = 50 give 400 HP.
		bRevived = ut.Revive(ut.GetMaxHP() * fReviveHPRate, null);
	}
	
}

public class Skill_BattleRevive : Skill {
	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_AntiqueReviveBuff_For");
	private CryptoFloat encrypted_fAttackLevelRate = new CryptoFloat("Skill_AntiqueReviveBuff_Level");
	
	private float fForSeconds		{ get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
	private float fAttackLevelRate	{ get { return encrypted_fAttackLevelRate.value; } set { encrypted_fAttackLevelRate.value = value; } }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		// base.Init is not called; the fields it would fill are set here directly, with no
		// animation, no auto use and a 0.5 s tick.
		Index = rs.Index;
		Owner = InOwner;
		GC = InGC;
		Res_Skill = rs;
		AniName = string.Empty;
		bIsAutoSkill = false;
		TickInterval = 0.5f;
		TickTime_AutoAI = 0.5f;
		StartTime = -99999f;
		
		fForSeconds = rs.Param_1;
		fAttackLevelRate = rs.Param_2 / 100f;
	}
	
	/// <summary>
	/// The attack bonus applies without a buff icon being shown.
	/// </summary>
	public override bool IsShowBuffIcon(Unit ut) {
		return false;
	}
	
	public override float GetAttackLevel(Unit ut) {
		return fAttackLevelRate;
	}
	
	/// <summary>
	/// IsUsable, IsUsableAI and Action block every normal trigger path, so the effect begins only
	/// when Active is called directly.
	/// </summary>
	public override bool IsUsable() {
		return false;
	}
	public override bool IsUsableAI() {
		return false;
	}
	public override void Action() { }
	
	public override void Active() {
		// Invincibility and the attack-level bonus share fForSeconds: Tick removes the owner's
		// record after that same time.
		Owner.SetInvincible(fForSeconds);
		AddTarget(Owner);
	}
	
	protected override void Tick() {
		int i = 0;
		while (i < Targets.Count) {
			if (Targets[i].StartTime + fForSeconds < Time.time) {
				if (RemoveTarget(Targets[i].Target)) continue;
			}
			++i;
		}
	}
}
public class Skill_Blessblow : Skill {
	private CryptoFloat encrypted_fSkillDamage      = new CryptoFloat("Skill_Blessblow_Damage");
	private CryptoFloat encrypted_fStunRate         = new CryptoFloat("Skill_Blessblow_StunRate");
	private CryptoFloat encrypted_fStunSeconds      = new CryptoFloat("Skill_Blessblow_Seconds");
	
	private float fSkillDamage { get { return encrypted_fSkillDamage.value; } set { encrypted_fSkillDamage.value = value; } }
	/// <summary>
	/// The stun chance is stored in a CryptoFloat but read back as an int out of 1000.
	/// </summary>
	private int fStunRate { get { return (int)encrypted_fStunRate.value; } set { encrypted_fStunRate.value = (float)value; } }
	private float fStunSeconds { get { return encrypted_fStunSeconds.value; } set { encrypted_fStunSeconds.value = value; } }
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC) {
		base.Init(rs, strAnim, InOwner, InGC);
		fSkillDamage = (float)rs.Param_1 / 100f;
		// Param_2 = 25 gives a stun rate of 250, passed to IsInRandom as 250 out of 1000.
		fStunRate = (int)(rs.Param_2 * 10f);
		fStunSeconds = rs.Param_3;
		
		if (Res_Skill.BulletResID > 0) {
			// BulletResID is precached in the effect pool, because Active plays it as an effect on
			// each enemy hit.
			Singleton<EffectPool>.instance.ForcePrecache(Res_Skill.BulletResID, 4);
		}
	}

	public override void Active() {
		base.Active();

		// One roll covers the whole cast, so either every enemy hit is stunned or none is.
		bool IsStunned = Utility.Math.IsInRandom(fStunRate, 1000);
		
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if (ut.bIsDied) continue;
			
			if (Owner.IsInSiteRange(ut)) {
				Effect eff = Singleton<EffectPool>.instance.GetEffect(Res_Skill.BulletResID, ut.gameObject, true);
				eff.PlayEffect(ut.transform.position);
				// Every living enemy in sight range is hit; CalcSkillDamage scales that damage by
				// fSkillDamage.
				GC.Attack(Owner, ut, this);
				if (IsStunned) {
					AddTarget(ut);
				}
			}
		}
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical) {
		fDamage = fDamage * fSkillDamage;
		return true;
	}

	public override void EnterUnit (Unit ut) {
		base.EnterUnit (ut);
	
		float PretreatmentTime = 0f;
		// If the freeze cannot be applied, the unit's record is removed at once.
		if (ut.SetDistemperature(AIController.State.Freezing, Time.time, fStunSeconds, out PretreatmentTime) == false) {
			RemoveTarget(ut);
		}
		else {
			Skill.TargetElement te = FindTarget(ut);
			// Moving StartTime back by fStunSeconds - PretreatmentTime makes Tick's StartTime +
			// fStunSeconds check fire PretreatmentTime seconds after the original start. With a 3
			// s stun and PretreatmentTime 1, StartTime moves back 2 s and the record expires 1 s
			// after entry.
			if (te != null) te.StartTime-= fStunSeconds - PretreatmentTime;
		}
	}
	public override void LeaveUnit (Unit ut) {
		base.LeaveUnit (ut);
	}
	
	public override bool IsUsableAI() {
		if (!base.IsUsableAI()) return false;
		
		int EnemyCount = 0;
		int Rate = 0;
		for (int i = 0; i < GC.GetUnitNum(); i++) {
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if (Owner.IsInSiteRange(ut) == false) continue;
			if (ut.bIsDied) continue;
			
			++EnemyCount;
		}
		
		// Four or more enemies in sight range give 800, two or three give 600, one gives 200, and
		// none gives 0.
		if (EnemyCount > 3) Rate = 800;
		else if (EnemyCount > 1) Rate = 600;
		else if (EnemyCount > 0) Rate = 200;
		
		bool IsUsable = Utility.Math.IsInRandom(Rate, 1000);
		return IsUsable;
	}
	
	protected override void Tick() {
		int i = 0;
		while (i < Targets.Count) {
			// Expiry uses fStunSeconds against the StartTime adjusted in EnterUnit.
			if (Targets[i].StartTime + fStunSeconds < Time.time) {
				if (RemoveTarget(Targets[i].Target)) continue;
			}
			++i;
		}
	}
}
