/*
 * An auto skill with a single use. Action activates it: the owner becomes a target and gets a
 * pooled effect. From then on Tick reveals hidden enemies within the owner's sight range by
 * attaching a marker effect and setting their bIsDetected flag. DetectedMark keeps each
 * owner/effect pair, and a pair is released, with the flag cleared and the effect turned off, once
 * that enemy stops hiding or dies. When the owner's target entry is older than fForSeconds, Tick
 * kills the owner. If the owner is dead, every marker is released.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_Shineward : Skill
{
	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Shineward_For");
	private float fForSeconds{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}

	/// <summary>
	/// Pairs a revealed enemy with the marker effect attached to it, so both can be undone
	/// together.
	/// </summary>
	struct SDetectInfo
	{
		public SDetectInfo( Unit InOwner,Effect InEff){
			Owner = InOwner;
			eff = InEff;
		}
		
		public Effect eff;
		public Unit Owner;
	}

	List<SDetectInfo> DetectedMark = new List<SDetectInfo>();
	/// <summary>
	/// Set by Action and not cleared in this class, so IsUsable and IsUsableAI return false after
	/// the first use.
	/// </summary>
	bool bIsUsed;
	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner,InGC);
		fForSeconds = rs.Param_1;
		bIsAutoSkill = true;

		Singleton<EffectPool>.instance.ForcePrecache(1095, 1);

		// Tops the pool of effect 6 up to at least four entries; with 1 already cached, 3 more are
		// precached.
		int hilightnum = Singleton<EffectPool>.instance.GetPrecachedNum(6);
		if(hilightnum<4)
		{
			Singleton<EffectPool>.instance.ForcePrecache(6, 4-hilightnum);
		}
	}

    public override void Active()
    {
        base.Active();
        // Clears leftover targets so that only the fresh owner entry added below exists.
        RemoveAllTargets();

        Effect eff = Singleton<EffectPool>.instance.GetEffect(1095, Owner.gameObject, false, 0f, false, true);

        eff.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner, eff);
    }

    public override bool IsUsable()
    {
        return !bIsUsed;
    }

    public override bool IsUsableAI()
    {
        return !bIsUsed;
    }

    public override void Action()
	{
		Active();
        StartTime = Time.time;
		bIsUsed = true;
	}

	protected override void Tick()
	{
		// A dead owner undoes every reveal and skips the timer check below.
		if(Owner.bIsDied)
		{
			RemoveAllTargets();
			if(DetectedMark.Count>0)
			{
				for(int i=0;i<DetectedMark.Count;++i)
				{
					DetectedMark[i].Owner.bIsDetected = false;
					DetectedMark[i].eff.TurnOffEffect();
				}
				DetectedMark.Clear();
			}
			return;
		}

		if( Targets.Count > 0 )
		{
			for( int i = 0 ; i < GC.GetUnitNum() ; i++ )
			{
				Unit enemy = GC.GetUnit(i);
				if( enemy.GetTeamIndex() != this.Owner.GetTeamIndex() && enemy.bIsHidden && !enemy.bIsDied && this.Owner.IsInSiteRange(enemy) )
				{
					// True here means the enemy has no marker yet; a match sets it false, so one
					// enemy never gets a second marker.
					bool foundDetected = true;
					for(int j = 0 ;j< DetectedMark.Count ;j++ )
					{
						if(DetectedMark[j].Owner== enemy)
						{
							foundDetected = false;
							break;
						}
					}
					if(foundDetected)
					{
						Effect eff = Singleton<EffectPool>.instance.GetEffect(6, enemy.gameObject, true, enemy.GetHeight()+1f, false, true);
						eff.PlayEffect(enemy.transform.localPosition);
						
						SDetectInfo info = new SDetectInfo(enemy,eff);
						DetectedMark.Add(info);
					}
				}
			}
		}

		// Entries to drop are collected first and removed after the scan, so indexing DetectedMark
		// is not disturbed while it is walked.
		List<SDetectInfo> RemovedList = new List<SDetectInfo>();

		for(int i = 0 ;i< DetectedMark.Count ;i++ )
		{
			if(!DetectedMark[i].Owner.bIsHidden||DetectedMark[i].Owner.bIsDied )
			{
				DetectedMark[i].Owner.bIsDetected = false;
				DetectedMark[i].eff.TurnOffEffect();
				RemovedList.Add(DetectedMark[i]);
			}
			else
			{
				// Set again on every tick while the enemy stays hidden.
				DetectedMark[i].Owner.bIsDetected = true;
			}
		}

		foreach( SDetectInfo target in RemovedList) {
			DetectedMark.Remove(target);
		}

		for( int i = 0 ; i < Targets.Count ; i++ )
		{
			// With StartTime 10 and fForSeconds 5, the owner dies on the first tick after time 15.
			if( Targets[i].StartTime + fForSeconds < Time.time )
			{
				this.Owner.Died();
				break;
			}
		}	
	 }
}
