/*
 * Flies a projectile along a ballistic arc built from the record's throw angle and speed. Init
 * derives the sine, cosine and GValue. SetTargetAndPlay, after the base setup, fixes Gravity so
 * the arc lands at the target distance and computes the total flight time. FixedUpdate then places
 * the projectile from the elapsed time on each physics step. MissileThrow records home in on the
 * moving target after the apex and hit on contact; other types follow the fixed arc and deal area
 * damage where it ends.
 */
using UnityEngine;

public class Projectile_Throw : Projectile {

	private float		CosTheta;
	private float		SinTheta;
	private float		Gravity;
	private float		GValue;
	private float		totalT;
	protected float		ProjStartTime;
	private Vector3		vProjPos;
	private Vector3		vOldProjPos;
	
	public override void Init(int ProjInfoID)
	{
		base.Init(ProjInfoID);
		float Angle = Res_Proj.fProjThrowAngle / 180.0f * Mathf.PI;
		CosTheta = Mathf.Cos(Angle);
		SinTheta = Mathf.Sin(Angle);
		// GValue is v²·sin2θ, the numerator of the range formula; dividing it by the distance
		// gives the gravity that makes the arc land there. E.g. 45° and speed 10 give GValue 100,
		// and a distance of 50 then gives Gravity 2 and totalT about 7.07.
		GValue = 2.0f * Speed * CosTheta * Speed * SinTheta;
	}
	public override void SetTargetAndPlay(Unit InTarget, Unit InOwner, Vector3 InPos, GameController InGC, Skill InOwnerSkill, int InRandDelayTime = 0, bool InNoneAttack = false, float InFrequency = 1.0f)
	{
		// InFrequency is not passed on; the base always receives 1.0f.
		base.SetTargetAndPlay(InTarget, InOwner, InPos, InGC, InOwnerSkill, InRandDelayTime, InNoneAttack, 1.0f);
		ProjStartTime = Time.time;
		Gravity = GValue / Vector3.Distance(StartPos, TargetPoint);

		totalT = 2.0f * (Speed * SinTheta / Gravity);

		vOldProjPos = TargetPoint;
	}

	void UpdateThrowTargetProj()
	{
		float UseT = Time.time - ProjStartTime;
		
		Vector3 TargetPos = Target.GetFeetPosition();
		// The aim height is set to half the target's height as an absolute y value, not added to
		// the feet height.
		TargetPos.y = Target.GetHeight() * 0.5f;
		if ( Vector3.Distance(tr.position, TargetPos) <= Target.GetRadius() + Res_Proj.fImpactRadius )
		{
			if (!bNoneAttack)
				GC.Attack(Owner, Target, OwnerSkill);
			
			DisableProj();
			return;
		}
		Gravity = GValue / Vector3.Distance(StartPos, TargetPos);
		
		Vector3 normalvect = TargetPos - tr.position;
		
		if ( null != EffProjectile )
			EffProjectile.transform.rotation = Quaternion.LookRotation(normalvect);
		
		// Past half of totalT (the apex), the projectile flies straight at the target's current
		// position instead of following the arc.
		if ( totalT * 0.5f < UseT )
		{
			tr.position += normalvect.normalized * Speed * Time.fixedDeltaTime;
		}
		else
		{
			vProjPos.x = Speed * CosTheta * UseT * TargetNormalVect.x;
			vProjPos.y = Speed * SinTheta * UseT - 0.5f * Gravity * UseT * UseT;
			vProjPos.z = Speed * CosTheta * UseT * TargetNormalVect.z;
		
			tr.position = StartPos + vProjPos;
		}
		vOldProjPos = tr.position;
	}
	
	void UpdateThrowProj()
	{
		float UseT = Time.time - ProjStartTime;

		// Ends one physics step early, so the blast happens before the arc would drop below the
		// start height.
		if ( totalT <= UseT + Time.fixedDeltaTime )
		{
			if (!bNoneAttack)
				GC.AttackRadius(Owner, OwnerSkill, TargetPoint, Res_Proj.fExplosionRadius);
			
			DisableProj();
			return;
		}
		
		// Offsets from StartPos at time t: horizontal speed v·cosθ along the x and z of the aim
		// direction, and height v·sinθ·t − ½·g·t².
		vProjPos.x = Speed * CosTheta * UseT * TargetNormalVect.x;
		vProjPos.y = Speed * SinTheta * UseT - 0.5f * Gravity * UseT * UseT;
		vProjPos.z = Speed * CosTheta * UseT * TargetNormalVect.z;
		
		if ( null != EffProjectile )
			EffProjectile.transform.rotation = Quaternion.LookRotation(vProjPos - vOldProjPos);
		
		tr.position = StartPos + vProjPos;
		
		// Stores the offset, not the world position, so the next facing is taken from two offsets.
		vOldProjPos = vProjPos;
	}
	
	void FixedUpdate()
	{
		if ( !bStart )
			return;
		
		if ( Res_Proj.ProjType == ResProj.eProjType.MissileThrow )
			UpdateThrowTargetProj();
		else
			UpdateThrowProj();
	}
	protected override void DisableProj()
	{
		PlaySoundDestroyed();
		if ( Res_Proj.iResExpID > 0 )
		{
			Effect EffExp = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResExpID, null, false, 0.0f, false, true);
			EffExp.PlayEffect(new Vector3(tr.position.x, TargetPoint.y, tr.position.z));
		}
		
		if ( null != EffProjectile )
		{
			EffProjectile.TurnOffEffect();
		}
		
		if(null != EffLight)
		{
			EffLight.TurnOffEffect();
		}
		
		this.gameObject.SetActive(false);
		
		bStart = false;
		bExistOwner = false;
	}
}
