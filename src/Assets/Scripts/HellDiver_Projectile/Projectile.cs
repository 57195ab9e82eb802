/*
 * Homing projectile that flies toward one unit each physics step and attacks it on contact. The
 * pool calls Init once to load its ResProj and precache effects. SetTargetAndPlay then sets the
 * start point and runs UpdateDelayTime, which sets bStart after the delay so FixedUpdate begins
 * moving the projectile. On contact, DisableProj plays the hit effect and sound, deactivates the
 * object and clears bExistOwner so the pool can hand it out again.
 */
using UnityEngine;
using System.Collections;

public class Projectile : MonoBehaviour
{
	protected GameController GC;
	protected Skill OwnerSkill;
	protected Transform tr;
	
	protected Effect EffProjectile;
		
	protected Effect EffLight;
	
	protected ResProj Res_Proj;
	
	protected Vector3 TargetPoint;
	protected Vector3 TargetNormalVect;
	protected Vector3 StartPos;
	
	protected Unit Owner;
	protected Unit Target;
	
	protected float Speed = 1.0f;
	private Effect TailEffect;
	
	public	bool bStart = false;
	/// <summary>
	/// bExistOwner marks the projectile as in use. ProjectilePool only reuses projectiles where it
	/// is false.
	/// </summary>
	public	bool bExistOwner = false;
	
	protected Vector3 LightPos;
	
	protected bool bNoneAttack = false;
	
	protected Vector3 VictimPos;

	protected float fFrequency;

	public virtual void Init(int ProjInfoID)
	{
		Res_Proj = ResouceManager.instance.GetResProj(ProjInfoID);
		Speed = Res_Proj.fProjSpeed;
		
		if(Res_Proj.iResourceID > 0)
			Singleton<EffectPool>.instance.ForcePrecache(Res_Proj.iResourceID, 1);
		if(Res_Proj.iResLaunchID > 0)
			Singleton<EffectPool>.instance.ForcePrecache(Res_Proj.iResLaunchID, 1);
		if(Res_Proj.iResExpID > 0)
			Singleton<EffectPool>.instance.ForcePrecache(Res_Proj.iResExpID, 1);
		if(Res_Proj.iResLightID > 0)
			Singleton<EffectPool>.instance.ForcePrecache(Res_Proj.iResLightID, 1);
	}
	
	public virtual void SetTargetAndPlay(Unit InTarget, Unit InOwner, Vector3 InPos, GameController InGC, Skill InOwnerSkill, 
		int InRandDelayTime = 0, bool InNoneAttack = false, float InFrequency = 1.0f)
	{
		if(InTarget == null || this.gameObject == null)
			return;
		
		fFrequency = InFrequency;
		bStart = false;
		OwnerSkill = InOwnerSkill;
		Target = InTarget;
		Owner = InOwner;
		GC = InGC;
		
		tr = gameObject.transform;
		tr.localScale = Vector3.one * (Owner != null ? Owner.Res_Creature.Scale : 1.0f);
		
		bNoneAttack = InNoneAttack;
		TargetPoint = InTarget.GetFeetPosition();
		
		// With a fire bone, the shot starts at that bone. Otherwise it starts 10 units from InPos
		// toward the target and 8 units up.
		if(InOwner != null && Res_Proj.FireBoneName.Length > 0)
		{
			Transform knifeTrs = InOwner.Model.transform.FindChild(Res_Proj.FireBoneName);
			if(knifeTrs != null)
				StartPos = knifeTrs.transform.position;
			
			TargetNormalVect = TargetPoint - StartPos;
			TargetNormalVect.Normalize();
		}
		else
		{
			StartPos = InPos;
			
			TargetNormalVect = TargetPoint - StartPos;
			TargetNormalVect.Normalize();
			
			StartPos += TargetNormalVect*10.0f;
			StartPos.y += 8;
		}
		
		tr.position = StartPos;
		
		StartCoroutine(UpdateDelayTime(InRandDelayTime));
	}
	
	public virtual void SetRainFall(Vector3 InStartPos, Vector3 InDestPos, float InSpeed)
	{
		
	}
	
	protected virtual IEnumerator UpdateDelayTime(float RandT)
	{
		// The projectile effect appears at once, but flight, the launch effect and the light all
		// wait RandT seconds.
		if(Res_Proj.iResourceID > 0)
		{
			EffProjectile = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, this.gameObject, true);
			EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
			EffProjectile.PlayEffect(tr.position);
		}
		
		yield return new WaitForSeconds(RandT);
		
		bStart = true;
		
		if(Res_Proj.iResLaunchID > 0)
		{
			Effect EffLaunch = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResLaunchID);
			EffLaunch.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
			EffLaunch.PlayEffect(tr.position);
		}
		
		if(Res_Proj.iResLightID > 0)
		{
			EffLight = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResLightID);
			EffLight.transform.parent = tr;
			EffLight.transform.localPosition = Vector3.zero;
			EffLight.PlayEffect(Vector3.zero);
		}
	}
	
	void FixedUpdate()
	{
		if(bStart == false)
			return;
		
		UpdateNormalProj();
	}
	
	public void UpdateNormalProj()
	{
		if(Target == null)
			return;
			
		Vector3 TargetPos = Target.GetFeetPosition();
		TargetPos.y = TargetPos.y + Target.GetHeight() * 0.5f;
		// Counts as a hit when the projectile is within the target's radius plus the impact
		// radius. bNoneAttack skips the damage but still ends the shot.
		if(Vector3.Distance(tr.position, TargetPos) <= (Target.GetRadius() + Res_Proj.fImpactRadius) )
		{
			if(bNoneAttack == false) 
				GC.Attack(Owner, Target, OwnerSkill, fFrequency);
			DisableProj();
			
			return;
		}
			
		Vector3 DirVect = TargetPos - tr.position;
		if(EffProjectile != null)
			EffProjectile.transform.rotation = Quaternion.LookRotation(DirVect);
		// Moves Speed * fixedDeltaTime per step toward the target's current centre, so the
		// projectile homes. At a speed of 50 and a 0.02 s step, it moves 1 unit.
		tr.position = tr.position + DirVect.normalized * Speed * Time.fixedDeltaTime;
		
		if(EffLight != null)
		{
			LightPos.y = -10.0f;
			EffLight.transform.localPosition = LightPos;
		}
	}
	
	IEnumerator UpdateTail()
	{
		while(true)
		{
			// Spawns a new projectile effect at the current position every 0.1 s while it runs.
			TailEffect = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, this.gameObject);
			TailEffect.PlayEffect(tr.position);
			yield return new WaitForSeconds(0.1f);
		}
	}

	protected virtual void PlaySoundDestroyed()
	{
		if(Res_Proj.Sound_Destroyed != string.Empty)
		{
			Singleton<SoundManager>.instance.Active(this.gameObject, Res_Proj.Sound_Destroyed);
		}
	}
	
	protected virtual void DisableProj()
	{
		PlaySoundDestroyed();
		
		if(Res_Proj.iResExpID > 0)
		{
			// HitEffTime throttles the explosion per target: after one plays, other hits on the
			// same unit within 0.8 s show none.
			if(Target.HitEffTime < Time.time)
			{
				Effect ExpEff = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResExpID);
				VictimPos = Target.transform.position;
				VictimPos.y += Target.GetHeight() * 0.5f;
				ExpEff.PlayEffect(VictimPos);
				
				Target.HitEffTime = Time.time + 0.8f;
			}
		}

		if(EffProjectile != null)
			EffProjectile.TurnOffEffect();
				
		if(EffLight != null)
			EffLight.TurnOffEffect();
		
		// Deactivating the object stops FixedUpdate, and clearing bExistOwner makes the projectile
		// free in the pool.
		gameObject.SetActive(false);
		bStart = false;
		bExistOwner = false;
	}
}
