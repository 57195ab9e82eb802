/*
 * Drops a projectile from the sky onto a ground point. SetTargetAndPlay picks the point (the
 * target's feet, or a raycast from the camera centre), jitters it, and places the start 50 units
 * back on x and z and 70 units above. It then starts a coroutine that waits a random delay before
 * enabling movement. SetRainFall instead takes an explicit start, end and speed and starts at
 * once. FixedUpdate moves along the fixed direction until the projectile sinks below the target
 * height, and then DisableProj plays the explosion and deactivates the object; nothing in this
 * class calls GC.Attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Projectile_Skyfall : Projectile {
	
	public override void SetTargetAndPlay(Unit InTarget, Unit InOwner, Vector3 InPos, GameController InGC, Skill InOwnerSkill, int InRandDelayTime = 0, bool InNoneAttack = false, float InFrequency = 1.0f)
	{
		if ( null == this.gameObject ) return;
		
		GC = InGC;
		OwnerSkill = InOwnerSkill;
		Owner = InOwner;
		bNoneAttack = InNoneAttack;
		tr = this.gameObject.transform;
		
		if ( InTarget != null)
		{
			TargetPoint = InTarget.GetFeetPosition();
		}
		else
		{
			Ray ray = Camera.main.ViewportPointToRay( new Vector3( 0.5f, 0.5f, 1.0f ) );
		
			// 512 is a bitmask that selects only layer 9 (1 << 9); if the ray hits nothing,
			// TargetPoint keeps its previous value.
			int layerMask = 512;
			
			RaycastHit rayhit;
			if (Physics.Raycast(ray, out rayhit, float.PositiveInfinity, layerMask))
			{
				TargetPoint = rayhit.point;
			}
		}
		
		// Integer division truncates the jitter to whole units, so the x offset is -20..19 and the
		// z offset is -10..9; e.g. 157 gives 15 and -199 gives -19.
		int nRandOffsetX = Random.Range(-200, 200);
		int nRandOffsetZ = Random.Range(-100, 100);
		TargetPoint = new Vector3(TargetPoint.x + nRandOffsetX / 10, TargetPoint.y, TargetPoint.z + nRandOffsetZ / 10);
		
		StartPos = new Vector3(TargetPoint.x - 50.0f, TargetPoint.y + 70.0f, TargetPoint.z - 50.0f);
		tr.position = StartPos;
		
		TargetNormalVect = TargetPoint - StartPos;
		TargetNormalVect.Normalize();
		
		// Adds a whole-number speed jitter of -20..29 to the record's speed, again through integer
		// division.
		Speed = Res_Proj.fProjSpeed + Random.Range(-200, 300) / 10;;
		StartCoroutine(UpdateDelayTime(InRandDelayTime));
	}
	protected override IEnumerator UpdateDelayTime(float RandT)
	{
		// Waits up to a tenth of RandT seconds, e.g. RandT 20 gives 0 to 2 seconds; bStart stays
		// false until then, so FixedUpdate leaves the projectile at its start.
		float t = Random.Range(0.0f, RandT) / 10.0f;
		yield return new WaitForSeconds(t);
		bStart = true;
		
		if ( Res_Proj.iResourceID > 0 )
		{
			EffProjectile = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, this.gameObject, true, 0.0f, false, true);
			EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
			EffProjectile.PlayEffect(tr.position);
		}
	}
	public override void SetRainFall(Vector3 InStartPos, Vector3 InDestPos, float InSpeed)
	{
		GC = null;
		OwnerSkill = null;
		Owner = null;
		bNoneAttack = false;
		tr = this.gameObject.transform;
		
		TargetPoint = InDestPos;
		
		StartPos = InStartPos;
		tr.position = StartPos;
		
		Speed = InSpeed;
		
		TargetNormalVect = TargetPoint - StartPos;
		TargetNormalVect.Normalize();
		
		// Unlike SetTargetAndPlay, this activates the object itself and clears the owner,
		// controller and skill.
		this.gameObject.SetActive(true);
		
		bStart = true;
		
		if ( Res_Proj.iResourceID > 0 )
		{
			EffProjectile = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, this.gameObject, true, 0.0f, false, true);
			EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
			EffProjectile.PlayEffect(tr.position);
		}
	}
	void FixedUpdate()
	{
		if ( !bStart )
			return;
		
		// Landing is tested on height only: once y drops below the target's y the projectile is
		// finished, wherever it is on x and z.
		if ( tr.position.y < TargetPoint.y )
		{
			DisableProj();
			return;
		}
		
		if ( null != EffProjectile )
			EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
		
		tr.position += TargetNormalVect * Speed * Time.fixedDeltaTime;
	}
	
	protected override void DisableProj()
	{
		PlaySoundDestroyed();
		if ( Res_Proj.iResExpID > 0 )
		{
			Effect EffExp = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResExpID, null, false, 0.0f, false, true);
			// The explosion uses the projectile's x and z but the target's height, so it sits at
			// ground level.
			EffExp.PlayEffect(new Vector3(tr.position.x, TargetPoint.y, tr.position.z));
		}
		
		if ( null != EffProjectile )
		{
			EffProjectile.TurnOffEffect();
		}
		
		this.gameObject.SetActive(false);
		
		bStart = false;
		bExistOwner = false;
	}
}
