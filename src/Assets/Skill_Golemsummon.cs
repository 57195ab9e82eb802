/*
 * Golemsummon: manages a single summoned servant. StartSkill spawns it far above the field and
 * kills it at once, so a unit exists for Active to revive. Active places the revived unit near a
 * unit chosen by iPriority and adds it as a target. EnterUnit and LeaveUnit play effects and
 * notify the owner. Tick kills the servant after fForSeconds, clears every target when the owner
 * dies, and removes dead targets.
 */
using UnityEngine;

public class Skill_Golemsummon : Skill
{
	private int iResIndex;
	private int iPriority;

	private  CryptoFloat	encrypted_fForSeconds = new CryptoFloat("Skill_Golemsummon_For");
	private float fForSeconds
	{
		get {
			return encrypted_fForSeconds.value;
		}
		set {
			encrypted_fForSeconds.value = value;
		}
	}
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);
		
		// Param_1 is the spawn resource index, and Param_3 selects placement: 1 for the
		// highest-defence enemy, 2 for the lowest-HP enemy, and anything else for the owner.
		iResIndex = (int)rs.Param_1;
		fForSeconds = rs.Param_2;
		iPriority = (int)rs.Param_3;
		
		Singleton<EffectPool>.instance.ForcePrecache( 1060, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1067, 1 );
	}
	
	public override bool IsUsableAI() 
	{
		if(!base.IsUsableAI()) return false;
		
		return Utility.Math.IsInRandom(500);
	}
	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);
		
		{
			Effect ef = Singleton<EffectPool>.instance.GetEffect(1060, Owner.gameObject);
			ef.PlayEffect(ut.transform.position);
		}
		
		Owner.NotifyCalledServant(ut, this);
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);

		if(ut.bIsDied == false)
		{		
			// The servant is killed on leaving if it is not already dead, and the effect plays at
			// its last position.
			ut.Died();
		}
		Effect ef = Singleton<EffectPool>.instance.GetEffect(1067, Owner.gameObject);
		ef.PlayEffect(ut.transform.position);

		Owner.NotifyDiedServant(ut, this);
	}
	
	/// <summary>
	/// Among living enemy creatures in sight range, returns the one with the highest GetDefLevel.
	/// Distance is not compared. The strict test keeps the earlier unit on ties, and the null check
	/// catches a first candidate at or below -9999. With no candidate, the owner is returned.
	/// </summary>
	private Unit GetNearestTarget_EnemyHighestDef()
	{
		float fDef = -9999;
		Unit ClosestTarget = null;
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if(ut.bIsDied) continue;
			if(ut.bCreature == false) continue;

			if(Owner.IsInSiteRange(ut))
			{
				float fCurDef = ut.GetDefLevel();
				if(fDef < fCurDef)
				{
					fDef = fCurDef;
					ClosestTarget = ut;
				}
				if(ClosestTarget == null)
				{
					fDef = fCurDef;
					ClosestTarget = ut;
				}
			}			
		}
		
		if(ClosestTarget==null)
		{
			return Owner;
		}
		else
		{
			return ClosestTarget;
		}
	}
	
	/// <summary>
	/// Same scan, but keeps the lowest fHP, starting from 999999. With no candidate, the owner is
	/// returned.
	/// </summary>
	private Unit GetNearestTarget_EnemyLowestHP()
	{
		double fDef = 999999;
		Unit ClosestTarget = null;
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if(ut.bIsDied) continue;
			if(ut.bCreature == false) continue;

			if(Owner.IsInSiteRange(ut))
			{
				double fCurDef = ut.fHP;
				if(fDef > fCurDef)
				{
					fDef = fCurDef;
					ClosestTarget = ut;
				}
				if(ClosestTarget == null)
				{
					fDef = fCurDef;
					ClosestTarget = ut;
				}
			}			
		}
		
		if(ClosestTarget==null)
		{
			return Owner;
		}
		else
		{
			return ClosestTarget;
		}
	}

	
	protected override void StartSkill()
	{
		// Spawns at y = 10000 and calls Died with DisableSecond 0, so the unit exists but is dead
		// until Active revives it.
		Vector3 v = new Vector3(0, 10000, 0);
		minion = GC.Spawn(iResIndex, Owner.GetTeamIndex(), v, Quaternion.identity, Owner);
		
		minion.DisableSecond = 0;
		minion.Died();
	}
	
	Unit minion;
	public override void Active()
	{
		base.Active();
		
		// A servant still alive from an earlier cast is cleared from the targets before it is
		// revived again.
		if(minion.bIsDied == false)
		{
			RemoveAllTargets();
		}

		minion.DisableSecond = 2;
		minion.Revive(0, Owner);

		Unit FinalTarget = Owner;
		switch(iPriority)
		{
			case 1:
			FinalTarget = GetNearestTarget_EnemyHighestDef();
			break;
			
			case 2:
			FinalTarget = GetNearestTarget_EnemyLowestHP();
			break;
		}

		Vector3 NewPosition = new Vector3();
		// The servant is first placed at the chosen unit's feet. It then tries the nearest
		// position within 5 units, lifted by 5 in y, and then within 10 units. If both fail, it
		// stays at the feet.
		Vector3 OriginPosition = FinalTarget.GetFeetPosition();
		minion.SetPosition(OriginPosition);
		
		if(minion.GetNearestPositionTarget(OriginPosition, ref NewPosition, GameController.UNIT_TO_POS* 5))
		{
			NewPosition.y += 5;
			minion.SetPosition(NewPosition);
		}
		else if(minion.GetNearestPositionTarget(OriginPosition, ref NewPosition, GameController.UNIT_TO_POS* 10))
		{
			minion.SetPosition(NewPosition);
		}

		AddTarget(minion);
	}
	
	
	protected override void Tick()
	{
		// Expired servants are only killed here. The third loop then removes them as dead in the
		// same Tick.
		for(int i=0; i<Targets.Count; i++)
		{
			if(Targets[i].StartTime + fForSeconds < Time.time)
			{
				Targets[i].Target.Died();
			}
		}

		// When the owner is dead, every target is removed and the dead-target pass is skipped.
		if(Owner.bIsDied == true)
		{
			RemoveAllTargets();
			return;
		}

		for(int i=0; i<Targets.Count;)
		{
			if(Targets[i].Target.bIsDied == true)
			{
				if(RemoveTarget(Targets[i].Target))
				{
					continue;
				}
			}
			i++;
		}
	}
}
