/*
 * Keeps beams from the caster to each added unit for as long as the link lasts. PlayProjectile
 * starts Tick, which plays the cast effect and per-unit effects and then loops, refitting one
 * unit's beam every 0.03 s in turn. A unit that dies loses its beam and leaves the list. The link
 * ends when bStart is false, no units remain or the caster dies; EndLink then turns off the stored
 * effects and returns the link to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Protection : ProjLinkMaker
{
	private List<Effect> effList = new List<Effect>();
	public override void Init()
	{
		base.Init();
	}
	
	protected override void ReturnLink()
	{
		StopCoroutine("Tick");
		DataClear();
		if(gameObject.activeSelf == true){
			gameObject.SetActive(false);
		}
		
		Singleton< ProjectilePool >.instance.ReturnLineMaker(this, ProjectilePool.ELinkMakerType.ProtectLink);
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
	
	public override void PlayProjectile(GameController InGC, Unit InOwner, Skill InSkill)
	{
		if(this.gameObject == null)
		{
			if(effList != null)
				effList.Clear();
			if(Targets != null)
				Targets.Clear();
			return;
		}
		
		bStart = true;
		Owner = InOwner;
		GC = InGC;
		skill = InSkill;
		StartCoroutine("Tick");
	}
	
	/// <summary>
	/// Stops the loop and then runs the same teardown that the loop would run on its own.
	/// </summary>
	public override void ForceDeactiveLink()
	{
		StopCoroutine("Tick");
		EndLink();
	}
	
	IEnumerator Tick()
	{
		if(Owner == null || Targets.Count < 1)
			yield break;
		
		Effect Cast = Singleton<EffectPool>.instance.GetEffect(1079, Owner.gameObject, true);
		Cast.PlayEffect(Owner.transform.position);
		
		int i = 0;
		while(i < Targets.Count)
		{
			Effect EffObject = Singleton<EffectPool>.instance.GetEffect(1082, Targets[i].Target.gameObject, false, 0.0f, false, false);
			EffObject.gameObject.SetActive(true);
			Targets[i].eff = EffObject;
			
			MeshRenderer meshr = EffObject.GetComponentInChildren<MeshRenderer>();
			if(meshr != null){
				// The scale is captured here, and the loop always rescales from it, so repeated
				// refits don't keep multiplying the z scale.
				vOriginScale = meshr.transform.localScale;
			}
			
			Effect Tick = Singleton<EffectPool>.instance.GetEffect(1081, Targets[i].Target.gameObject, true);
			Tick.PlayEffect(Targets[i].Target.transform.position);
			// effList holds the tick effects for each unit and for the caster. The beam effects
			// stay on the target entries.
			effList.Add(Tick);
			
			++i;
		}
		
		Effect TickOwner = Singleton<EffectPool>.instance.GetEffect(1081, Owner.gameObject, true);
		TickOwner.PlayEffect(Owner.transform.position);
		effList.Add(TickOwner);
		
		int idx = 0;
		while(true)
		{
			if(bStart == false || Targets.Count < 1 || Owner.bIsDied == true)
			{
				EndLink();
				yield break;
			}
			
			// idx wraps around, so with three units each beam is refitted every third step, about
			// every 0.09 s.
			if(idx >= Targets.Count)
				idx = 0;
				
			Effect eff = Targets[idx].eff;
			Unit to = Targets[idx].Target;
			
			if(to.bIsDied == false)
			{
				MeshFilter mf = eff.GetComponentInChildren<MeshFilter>();
				if(mf != null && mf.mesh != null)
				{
					Bounds bounds = mf.mesh.bounds;
					MeshRenderer meshr = eff.GetComponentInChildren<MeshRenderer>();
					if(meshr != null)
					{
						float MeshSizeZ = bounds.size.z * vOriginScale.z;
						float Dist = Vector3.Distance(Owner.transform.position, to.transform.position);
						
						vScale = vOriginScale;
						vScale.z = Dist / MeshSizeZ * vScale.z;
						meshr.transform.localScale = vScale;
						
						
						// The beam ends are body middles: each position is raised by half that
						// unit's height.
						Vector3 FromPos = Owner.transform.position;
						FromPos.y += Owner.GetHeight() * 0.5f;
						
						Vector3 ToPos = to.transform.position;
						ToPos.y += to.GetHeight() * 0.5f;
						
						Vector3 vDir = ToPos - FromPos;
						Vector3 Center = FromPos + (vDir / 2);
						Center.y = 0.5f * FromPos.y + 0.5f * ToPos.y;
						
						eff.transform.position = Center;
						eff.transform.rotation = Quaternion.LookRotation(vDir);
					}
				}
			}
			else
			{
				Targets[idx].eff.TurnOffEffect();
				Targets.RemoveAt(idx);
			}
			
			++idx;
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	private void EndLink()
	{
		if(bStart == false)
			return;
		
		for(int a = 0; a < effList.Count; a++)
			effList[a].TurnOffEffect();
		effList.Clear();
		ReturnLink();
	}
}
