/*
 * Draws a chain-lightning beam that hops from the caster through each added unit in order and
 * strikes each one. Callers add units with AddTarget, and then PlayProjectile puts the caster
 * first, inserts a jittered point after each live hop and starts Tick. Tick lays one stretched
 * beam per segment and attacks each real unit. When the chain ends, the link turns itself off and
 * goes back to the ProjectilePool as a Lightning link maker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Lightning : ProjLinkMaker
{	
	public override void Init()
	{
		base.Init();
	}
	
	protected override void ReturnLink()
	{
		// The beam coroutine stops before the data is cleared, so Tick can't keep reading Targets
		// once the link is back in the pool.
		StopCoroutine("Tick");
		DataClear();
		if(gameObject.activeSelf == true){
			gameObject.SetActive(false);
		}
		Singleton< ProjectilePool >.instance.ReturnLineMaker(this, ProjectilePool.ELinkMakerType.Lightning);
	}
	
	public override bool AddTarget(Unit ut, float fArg = 0)
	{
		for(int a = 0; a < Targets.Count; a++)
		{
			if(Targets[a].Target == ut)
				return false;
		}
		
		STarget target = new STarget();
		target.Target = ut;
		target.vPoint = ut.GetFeetPosition();
		target.vPoint.y += ut.GetHeight() * 0.5f;
		Targets.Add(target);
		return true;
	}
	
	void CalcDestPoint()
	{
		// Rebuilds Targets as unit, jitter point, unit, and so on. The last entry is added after
		// the loop, so it stays even if that unit has died. An earlier dead unit is dropped
		// together with its jitter point.
		List<STarget> origTargets = new List<STarget>(Targets);
		Targets.Clear();
		
		for(int a = 0; a < origTargets.Count - 1; a++)
		{
			if(origTargets[a].Target.bIsDied == true)
				continue;
			
			Targets.Add(origTargets[a]);
			Vector3 diff = origTargets[a+1].vPoint - origTargets[a].vPoint;
			
			for(int b = 0; b < 1; b++)
			{
				Vector3 v = origTargets[a].vPoint + (diff/3.0f)*b;
				// Each axis moves to a random spot within 10 units either way, so every segment
				// gets one kink.
				v.x = Random.Range(v.x + 10.0f, v.x - 10.0f);
				v.y = Random.Range(v.y + 10.0f, v.y - 10.0f);
				v.z = Random.Range(v.z + 10.0f, v.z - 10.0f);
				
				STarget target = new STarget();
				target.Target = null;
				target.vPoint = v;
				
				Targets.Add(target);
			}
		}

		Targets.Add(origTargets[origTargets.Count-1]);
		origTargets.Clear();
	}
	
	public override void PlayProjectile(GameController InGC, Unit InOwner, Skill InSkill)
	{
		if(this.gameObject == null)
		{
			if(Targets != null)
				Targets.Clear();
			return;
		}
		
		bStart = true;
		Owner = InOwner;
		
		STarget target = new STarget();
		target.Target = InOwner;
		target.vPoint = InOwner.GetFeetPosition();
		target.vPoint.y += InOwner.GetHeight() * 0.5f;
		Targets.Insert(0, target);
		
		GC = InGC;
		skill = InSkill;
		CalcDestPoint();
		StartCoroutine("Tick");
	}
	
	IEnumerator Tick()
	{
		int i = 0;
		ResProj res = null;
		if(skill != null)
			res = ResouceManager.instance.GetResProj(skill.Res_Skill.BulletResID);
		
		if(Targets.Count < 1 || res == null)
			yield break;
		
		Effect launchEff = Singleton<EffectPool>.instance.GetEffect(res.iResLaunchID, Owner.gameObject, false);
		launchEff.PlayEffect(Targets[0].vPoint);
		
		while(i < Targets.Count-1)
		{
			STarget ToTarget = Targets[i+1];
			STarget FromTarget = Targets[i];
			
			Effect EffObject = Singleton<EffectPool>.instance.GetEffect(res.iResourceID);
			EffObject.gameObject.SetActive(true);
			FromTarget.eff = EffObject;
			
			MeshFilter mf = EffObject.GetComponentInChildren<MeshFilter>();
			if(mf != null && mf.mesh != null)
			{
				Bounds bounds = mf.mesh.bounds;
				MeshRenderer meshr = EffObject.GetComponentInChildren<MeshRenderer>();
				if(meshr != null)
				{
					// Stretches the beam so its length matches the hop. With a mesh depth of 2, a
					// z scale of 1 and a 10 unit gap, z becomes 10 / 2 * 1 = 5.
					float MeshSizeZ = bounds.size.z * meshr.transform.localScale.z;
					float Dist = Vector3.Distance(FromTarget.vPoint, ToTarget.vPoint);
					vOriginScale = meshr.transform.localScale;
					
					vScale = meshr.transform.localScale;
					vScale.z = Dist / MeshSizeZ * vScale.z;
					meshr.transform.localScale = vScale;
					
					Vector3 vDir = ToTarget.vPoint - FromTarget.vPoint;
					Vector3 Center = FromTarget.vPoint + (vDir / 2);
					Center.y = 0.5f * FromTarget.vPoint.y + 0.5f * ToTarget.vPoint.y;
					
					EffObject.transform.position = Center;
					EffObject.transform.rotation = Quaternion.LookRotation(vDir);
					
					// Jitter points have no unit, so only hops that end on a real unit play the
					// hit effect, call GC.Attack and wait the extra 0.03 s.
					if(ToTarget.Target != null)
					{
						Effect expEff = Singleton<EffectPool>.instance.GetEffect(res.iResExpID);
						expEff.PlayEffect(ToTarget.vPoint);
					
						GC.Attack(Owner, ToTarget.Target, skill);
					
						yield return new WaitForSeconds(0.03f);
					}
				}
			}
				
			++i;
			yield return new WaitForSeconds(0.02f);
		}
			
		ReturnLink();
	}
}
