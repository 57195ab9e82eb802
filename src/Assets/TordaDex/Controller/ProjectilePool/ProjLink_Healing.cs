/*
 * Plays a chain heal. Targets are added one at a time, each with its own heal fraction.
 * PlayProjectile then puts the caster at the head of the chain and starts the Tick coroutine. Tick
 * walks the chain, stretching a beam between each consecutive pair and healing the second unit of
 * the pair. When the chain ends, ReturnLink stops the coroutine, clears all state and hands the
 * object back to the projectile pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;



public class ProjLink_Healing : ProjLinkMaker
{
	/// <summary>
	/// Heal fractions in AddTarget order. Once the caster is inserted at index 0, HealPer[i]
	/// applies to Targets[i + 1].
	/// </summary>
	List<float> HealPer = new List<float>();

	public override void Init()
	{
		base.Init();
	}

	protected override void ReturnLink()
	{
		StopCoroutine("Tick");
		DataClear();

		if (gameObject.activeSelf)
			gameObject.SetActive(false);

		Singleton<ProjectilePool>.instance.ReturnLineMaker(this, ProjectilePool.ELinkMakerType.ChainHealing);
	}

	/// <summary>
	/// Hides the base method rather than overriding it, so calls from this class, such as
	/// ReturnLink, reach this version, which also empties HealPer.
	/// </summary>
	public virtual void DataClear()
	{
		if (!bStart && Targets.Count <= 0 && HealPer.Count <= 0)
			return;

        HealPer.Clear();

		for (int i = 0; i < Targets.Count; i++)
		{
			
			if (Targets[i].eff != null)
			{
				MeshRenderer meshr = Targets[i].eff.GetComponentInChildren<MeshRenderer>();
				if (meshr != null)
					meshr.transform.localScale = vOriginScale;
				Targets[i].eff.TurnOffEffect();
			}
		}

		Targets.Clear();

		bStart = false;
	}

	public override bool AddTarget(Unit ut, float fArg = 0f)
	{
		// A unit already in the chain is rejected with false and its fraction is not recorded,
		// which keeps HealPer aligned with Targets.
		for (int i = 0; i < Targets.Count; i++)
		{
			if (Targets[i].Target == ut)
				return false;
		}

		STarget NewTarget = new STarget();
		NewTarget.Target = ut;
		NewTarget.vPoint = ut.GetFeetPosition();
		// The effect point sits at half the unit's height above its feet.
		NewTarget.vPoint.y += ut.GetHeight() / 2f;
		HealPer.Add(fArg);
		Targets.Add(NewTarget);
		return true;
	}

	public override void PlayProjectile(GameController InGC, Unit InOwner, Skill InSkill)
	{
		if (gameObject == null)
		{
			if (Targets != null)
				Targets.Clear();

			return;
		}

		bStart = true;
		Owner = InOwner;

        STarget NewTarget = new STarget();
        NewTarget.Target = InOwner;
        NewTarget.vPoint = InOwner.GetFeetPosition();
        NewTarget.vPoint.y += InOwner.GetHeight() / 2f;
        Targets.Insert(0, NewTarget);

        GC = InGC;
		skill = InSkill;
		StartCoroutine("Tick");
	}
	
	IEnumerator Tick()
	{
		int i = 0;
		ResProj	res = null;

		if(skill != null)
			res = ResouceManager.instance.GetResProj(skill.Res_Skill.BulletResID);

		if (Targets.Count < 1 || res == null)
			yield break;

		Effect launchEff = Singleton<EffectPool>.instance.GetEffect(res.iResLaunchID, Owner.gameObject);
		launchEff.PlayEffect(Targets[0].vPoint);

		while (i < Targets.Count -1)
		{
			// If there are fewer fractions than links, the chain ends early and the link is
			// returned.
			if (HealPer.Count <= i)
			{
				ReturnLink();
				yield break;
			}

			STarget ToTarget = Targets[i + 1];
			STarget FromTarget = Targets[i];

			//MakeEffect
			Effect EffObject = Singleton<EffectPool>.instance.GetEffect(res.iResourceID);

			EffObject.gameObject.SetActive(true);
			FromTarget.eff = EffObject;

			MeshFilter	mf = EffObject.GetComponentInChildren<MeshFilter>();
			
			if (mf != null && mf.mesh != null)
			{
				Bounds MeshBound = mf.mesh.bounds;

				MeshRenderer meshr = EffObject.GetComponentInChildren<MeshRenderer>();
				if (meshr != null)
				{
					//MeshFilter에 따로 Matrix계산할거 없이 최종 사이즈가 나오네요
					float MeshSizeZ = MeshBound.size.z * meshr.transform.localScale.z;
					float Dist = Vector3.Distance(FromTarget.vPoint, ToTarget.vPoint);
					vOriginScale = meshr.transform.localScale;
					vScale = meshr.transform.localScale;
					// Stretches the mesh along z so its length equals the gap. For example, bounds
					// z of 2 at scale 1 is 2 units long, so a 6-unit gap gives scale 3.
					vScale.z = (Dist / MeshSizeZ) * vScale.z;
					meshr.transform.localScale = vScale;

					Vector3 vDir = ToTarget.vPoint - FromTarget.vPoint;
					Vector3 Center = FromTarget.vPoint + (vDir / 2f);
					Center.y = (0.5f * FromTarget.vPoint.y + 0.5f * ToTarget.vPoint.y);
					EffObject.transform.position = Center;
					EffObject.transform.rotation = Quaternion.LookRotation(vDir);

					if (ToTarget.Target != null)
					{
						Effect ExpEffect = Singleton<EffectPool>.instance.GetEffect(res.iResExpID);
						ExpEffect.PlayEffect(ToTarget.vPoint);

						// Heals a fraction of the missing HP. For example, max 100, current 40 and
						// fraction 0.5 heals 30.
						float fHealAmount = ((float)(ToTarget.Target.GetMaxHP() - ToTarget.Target.fHP) * HealPer[i]);
						
						ToTarget.Target.HealHP(Owner, fHealAmount, false, skill);

						yield return new WaitForSeconds(0.05f);
					}
				}
			}

			i++;
			yield return new WaitForSeconds(0.03f);
		}

		// Waits briefly so the last beams stay visible before the link is cleared and returned.
		yield return new WaitForSeconds(0.3f);
		ReturnLink();
	}
}
