/*
 * Pools projectiles, rain makers and link makers so that shots reuse objects instead of creating
 * them each time. Projectiles are kept per resource ID and count as free when bExistOwner is
 * false. Rain makers and link makers sit on stacks of inactive objects, with one stack per link
 * type. Init must run before any link maker call or Clear, because it creates those stacks. When a
 * pool runs out, new objects are made on demand and parented under the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileDataStorage : MonoBehaviour
{
	public ResProj[] data = null;
	public void SetData(List<ResProj> inData)
	{
		data = null;
		// Copies the list into a new array, replacing any earlier data.
		data = new ResProj[inData.Count];
		for(int a = 0; a < inData.Count; ++a)
			data[a] = inData[a];
	}
	
	public int GetNum()
	{
		return data.Length;
	}
}

public class ProjectilePool : Singleton< ProjectilePool >
{
	private Dictionary<int,List<Projectile>> ProjectList = new Dictionary<int,List<Projectile>>();
	
	List<ProjRainMaker> OffRainMakers = new List<ProjRainMaker>();
	
	public enum ELinkMakerType
	{
		Lightning = 0,
		ProtectLink,
		ChainHealing,
		MAX,
	}
	/// <summary>
	/// One stack per link type, sized by MAX, so ELinkMakerType values index it directly.
	/// </summary>
	List<ProjLinkMaker>[] OffLineMakers = new List<ProjLinkMaker>[(int)ELinkMakerType.MAX];
	
	public void Clear()
	{
		ProjectList.Clear();
		OffRainMakers.Clear();
		for(int a = 0; a < OffLineMakers.Length; ++a)
			OffLineMakers[a].Clear();
	}
	
	public override void Init()
	{
		for(int a = 0; a < OffLineMakers.Length; ++a)
			OffLineMakers[a] = new List<ProjLinkMaker>();
	}
	
	void OnApplicationQuit()
	{
		Clear();
		// Nulls the static instance after clearing, so the singleton no longer refers to this
		// pool.
		s_Instance = null;
	}
	
	public Projectile GetProjectile(int mIndex)
	{
		// IDs of 0 or less return null. An unknown ID gets an empty list, so the first request for
		// it creates its first projectile.
		if(mIndex <= 0)
			return null;
		
		if(ProjectList.ContainsKey(mIndex) == false)
			ProjectList[mIndex] = new List<Projectile>();
		
		int i = 0;
		for(i = 0; i < ProjectList[mIndex].Count; ++i)
		{
			if(ProjectList[mIndex][i].bExistOwner == false)
			{
				ProjectList[mIndex][i].bExistOwner = true;
				ProjectList[mIndex][i].gameObject.SetActive(true);
				
				return ProjectList[mIndex][i];
			}
		}

		// After a full scan, i equals the list count, so the new projectile lands at index i and
		// is marked in use before it is returned. The count is not capped here.
		if(i >= ProjectList[mIndex].Count)
		{
			GameObject obj = new GameObject("Projectile");
			Projectile proj;
			ResProj res = ResouceManager.instance.GetResProj(mIndex);
						
			// Skyfall, Gun, Grenade and MissileThrow types get their own subclass; every other
			// type uses the base Projectile.
			switch(res.ProjType)
			{
				case ResProj.eProjType.Skyfall:
				    proj = obj.AddComponent<Projectile_Skyfall>();
					break;
				case ResProj.eProjType.Gun:
				    proj = obj.AddComponent<Projectile_Bullet>();
					break;
				case ResProj.eProjType.Grenade:
				case ResProj.eProjType.MissileThrow:
					proj = obj.AddComponent<Projectile_Throw>();
					break;
				default:
					proj = obj.AddComponent<Projectile>();
					break;
			}
			
			proj.Init(mIndex);
			proj.transform.parent = this.transform;
			
			ProjectList[mIndex].Add(proj);
			ProjectList[mIndex][i].bExistOwner = true;
			return ProjectList[mIndex][i];
		}
		
		return null;
	}
	
	public int GetPrecachedNum(int mIndex)
	{
		if(ProjectList.ContainsKey(mIndex))
			return ProjectList[mIndex].Count;

		return 0;
	}
	
	public void ForcePrecacheProj(int mIndex, int Count = 1)
	{
		if(mIndex <= 0)
			return;
		
		if(ProjectList.ContainsKey(mIndex) == false)
			ProjectList[mIndex] = new List<Projectile>();
		
		// Precaching stops at 8 per ID. With 6 stored and Count 5, only 2 are made; with 8 or more
		// stored, Count is 0 or negative and nothing is made.
		if(ProjectList[mIndex].Count + Count > 8)
			Count = 8 - ProjectList[mIndex].Count;
		
		for(int a = 0; a < Count; ++a)
		{
			GameObject obj = new GameObject("Projectile");
			Projectile proj;
			ResProj res = ResouceManager.instance.GetResProj(mIndex);
			
			switch(res.ProjType)
			{
				case ResProj.eProjType.Skyfall:
				    proj = obj.AddComponent<Projectile_Skyfall>();
					break;
				case ResProj.eProjType.Gun:
				    proj = obj.AddComponent<Projectile_Bullet>();
					break;
				case ResProj.eProjType.Grenade:
				case ResProj.eProjType.MissileThrow:
					proj = obj.AddComponent<Projectile_Throw>();
					break;
				default:
					proj = obj.AddComponent<Projectile>();
					break;
			}
			
			proj.Init(mIndex);
			proj.transform.parent = this.transform;
			// Precached projectiles start inactive with bExistOwner left false, so GetProjectile
			// treats them as free.
			proj.gameObject.SetActive(false);
			
			ProjectList[mIndex].Add(proj);
		}
	}
	
	public void PrecachRainMaker(int Count)
	{
		for(int a = 0; a < Count; ++a)
		{
			GameObject EmptyObject = new GameObject("RainMaker");
			ProjRainMaker proj = EmptyObject.AddComponent<ProjRainMaker>();
			
			EmptyObject.transform.parent = this.transform;
			EmptyObject.SetActive(false);
			
			OffRainMakers.Add(proj);
		}
	}
	
	public ProjRainMaker GetRainMaker()
	{
		if(OffRainMakers.Count > 0)
		{
			// Takes from the end of the stack. A rain maker made below is left active, since it is
			// about to be used.
			ProjRainMaker proj = OffRainMakers[OffRainMakers.Count-1];
			proj.gameObject.SetActive(true);
			OffRainMakers.RemoveAt(OffRainMakers.Count-1);
			return proj;
		}
		GameObject EmptyObject = new GameObject("RainMaker");
		ProjRainMaker proj2 = EmptyObject.AddComponent<ProjRainMaker>();
		EmptyObject.transform.parent = this.transform;
		return proj2;
	}
	
	public void ReturnRainMaker(ProjRainMaker rm)
	{
		// Only records the maker; ProjRainMaker deactivates itself before calling this.
		OffRainMakers.Add(rm);
	}
	
	public void PrecachLineMaker(int Count, ELinkMakerType type)
	{
		for(int a = 0; a < Count; ++a)
		{
			GameObject EmptyObject = new GameObject("LineMaker");
			ProjLinkMaker proj = null;
			switch(type)
			{
				case ELinkMakerType.Lightning:
					proj = EmptyObject.AddComponent<ProjLink_Lightning>();
					break;
				case ELinkMakerType.ChainHealing:
					proj = EmptyObject.AddComponent<ProjLink_Healing>();
					break;
				case ELinkMakerType.ProtectLink:
					proj = EmptyObject.AddComponent<ProjLink_Protection>();
					break;
			}
			
			EmptyObject.transform.parent = this.transform;
			EmptyObject.SetActive(false);
			proj.Init();
			OffLineMakers[(int)type].Add(proj);
		}
	}
	
	public ProjLinkMaker GetLineMaker(ELinkMakerType type)
	{
		int idx = (int)type;
		
		if(OffLineMakers[idx].Count > 0)
		{
			ProjLinkMaker proj = OffLineMakers[idx][OffLineMakers[idx].Count-1];
			proj.gameObject.SetActive(true);
			// A reused maker gets DataClear before it is handed out, so the caller adds targets to
			// an empty link.
			proj.DataClear();
			OffLineMakers[idx].RemoveAt(OffLineMakers[idx].Count-1);
			return proj;
		}

		GameObject EmptyObject = new GameObject("LineMaker");
		ProjLinkMaker proj2 = null;

		switch(type)
		{
			case ELinkMakerType.Lightning:
				proj2 = EmptyObject.AddComponent<ProjLink_Lightning>();
				break;
			case ELinkMakerType.ChainHealing:
				proj2 = EmptyObject.AddComponent<ProjLink_Healing>();
				break;
			case ELinkMakerType.ProtectLink:
				proj2 = EmptyObject.AddComponent<ProjLink_Protection>();
				break;
		}

		EmptyObject.transform.parent = this.transform;
		proj2.Init();
		return proj2;
	}
	
	public void ReturnLineMaker(ProjLinkMaker lm, ELinkMakerType type)
	{
		// Only stores the maker. Link makers clear their data and deactivate themselves in
		// ReturnLink before calling this.
		OffLineMakers[(int)type].Add(lm);
	}
}
