/*
 * Resolves a bullet-type projectile at once instead of flying it. Init loads the projectile record
 * and precaches its effects. SetTargetAndPlay then places the projectile, plays the projectile,
 * launch and explosion effects, and applies the attack, all inside one call. FixedUpdate is empty,
 * so there is no per-frame motion, and bStart is true only for the stretch between positioning and
 * the end of SetTargetAndPlay.
 */
using UnityEngine;

public class Projectile_Bullet : Projectile {
	public override void Init(int ProjInfoID)
	{
		Res_Proj = ResouceManager.instance.GetResProj(ProjInfoID);
		
		// A resource ID of zero or less means no effect; each effect that is present gets one
		// instance precached, so the first shot doesn't have to create it.
		if ( Res_Proj.iResourceID > 0 )
			Singleton<EffectPool>.instance.ForcePrecache(Res_Proj.iResourceID, 1);

		if ( Res_Proj.iResLaunchID > 0 )
			Singleton<EffectPool>.instance.ForcePrecache(Res_Proj.iResLaunchID, 1);
		
		if ( Res_Proj.iResExpID > 0 )
			Singleton<EffectPool>.instance.ForcePrecache(Res_Proj.iResExpID, 1);

		Speed = Res_Proj.fProjSpeed;
	}
	public override void SetTargetAndPlay(Unit InTarget, Unit InOwner, Vector3 InPos, GameController InGC, Skill InOwnerSkill, int InRandDelayTime = 0, bool InNoneAttack = false, float InFrequency = 1.0f)
	{
		// Nothing happens without a target, since the target's feet position is the aim point.
		if ( InTarget == null || this.gameObject == null)
			return;
		
		fFrequency = InFrequency;
		
		bStart = false;
		OwnerSkill = InOwnerSkill;
		Target = InTarget;
		Owner = InOwner;
		GC = InGC;
		tr = this.gameObject.transform;
		bNoneAttack = InNoneAttack;

		TargetPoint = InTarget.GetFeetPosition();
		
		if ( null != InOwner && Res_Proj.FireBoneName.Length > 0 )
		{
			// With a fire bone, the shot starts at that bone; if the bone isn't found, StartPos
			// keeps the value it already had.
			Transform FireBone = InOwner.Model.transform.FindChild(Res_Proj.FireBoneName);
			if ( null != FireBone )
				StartPos = FireBone.transform.position;
			
			TargetNormalVect = TargetPoint - StartPos;
			TargetNormalVect.Normalize();
		}
		else
		{
			StartPos = InPos;
			TargetNormalVect = TargetPoint - StartPos;
			TargetNormalVect.Normalize();
			// Without an owner or fire bone, the start moves 10 units from InPos toward the target
			// and 8 units up, e.g. InPos (0,0,0) and target (20,0,0) give a start of (10,8,0).
			StartPos += TargetNormalVect * 10.0f;
			StartPos.y += 8.0f;
		}
		
		tr.position = StartPos;
		
		bStart = true;
		
		if ( Res_Proj.iResourceID > 0 )
		{
			EffProjectile = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, this.gameObject, true, 0.0f, false, true);
			EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
			EffProjectile.PlayEffect(tr.position);
		}
		
		if ( Res_Proj.iResLaunchID > 0 )
		{
			Effect EffLaunch = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResLaunchID, null, false, 0.0f, false, true);
			EffLaunch.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
			EffLaunch.PlayEffect(tr.position);
		}
		
		// Damage is applied immediately, before the explosion effect plays, unless bNoneAttack is
		// set.
		if (!bNoneAttack)
			GC.Attack(Owner, Target, OwnerSkill, fFrequency);
		
		if ( Res_Proj.iResExpID > 0 )
		{
			Effect EffExp = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResExpID, null, false, 0.0f, false, true);
			// The explosion plays at the target's mid-height: its transform position raised by
			// half of GetHeight().
			VictimPos = Target.transform.position;
			VictimPos.y += Target.GetHeight()/2;
			EffExp.PlayEffect(VictimPos);
		}
		
		bStart = false;
		bExistOwner = false;
	}
	void FixedUpdate()
	{
	}
}
