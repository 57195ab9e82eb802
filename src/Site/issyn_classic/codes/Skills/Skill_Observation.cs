/*
 * Marks hidden enemy units as detected for as long as the owner lives, and shows an effect above
 * each marked unit. StartSkill adds the owner as a target. Each Tick scans every unit in GC and
 * records each hidden, living enemy that is not yet marked in DetectedMark with a new effect. It
 * then sets bIsDetected on marked units and drops any whose unit has died or stopped hiding. When
 * the owner dies, every mark is reverted and the list is emptied.
 */
using UnityEngine;
using System.Collections.Generic;


public class Skill_Observation : Skill
{
	/// <summary>
	/// Pairs a marked enemy with the effect shown over it, so both can be undone together when the
	/// mark ends.
	/// </summary>
	struct SDetectInfo
	{
		public Effect eff;
		public Unit Owner;

		public SDetectInfo( Unit InOwner, Effect InEff )
		{
			Owner = InOwner;
			eff = InEff;
		}
	}

	private	List< SDetectInfo >		DetectedMark = new List< SDetectInfo >();

	public Skill_Observation()	{}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.DetectHidden, 1 );
		
		// Tops the pool up to at least four InDeception effects; for example, with 1 already
		// cached, 3 more are forced.
		int iEffect = Singleton<EffectPool>.instance.GetPrecachedNum( (int)ResEffect.eNormalEffectID.InDeception );
		if( iEffect < 4 )
			Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.InDeception, 4 - iEffect );

	}
	public override void Action()	{}

	protected override void StartSkill( )	{	AddTarget( Owner );	}
	protected override void Tick( )
	{
		if( Owner.bIsDied )
		{
			if( DetectedMark.Count > 0 )
			{
				for( int i=0; i<DetectedMark.Count; ++i )
				{
					DetectedMark[ i ].Owner.bIsDetected = false;
					DetectedMark[ i ].eff.TurnOffEffect();
				}
				DetectedMark.Clear();
			}

			return;
		}

		
		for( int i=0; i<GC.GetUnitNum(); ++i )
		{
			bool bCheck = false;
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && ut.bIsHidden && !ut.bIsDied )
			{
				bCheck = true;

				// Skips units already present in DetectedMark, so each hidden enemy carries at
				// most one effect.
				for( int k=0; k<DetectedMark.Count; ++k )
				{
					if( DetectedMark[ k ].Owner == ut )
					{
						bCheck = false;
						break;
					}
				}
				
				if( bCheck  )
				{
					Effect eff = Singleton<EffectPool>.instance.GetEffect( (int)ResEffect.eNormalEffectID.InDeception, ut.gameObject, true, ut.GetHeight()+1.0f );
					eff.PlayEffect( ut.transform.localPosition );
					
					SDetectInfo	di = new SDetectInfo( ut, eff );
					DetectedMark.Add( di );
				}
			}
		}
		
		// Removals are collected first and applied after the loop, so the indexed walk over
		// DetectedMark is not disturbed.
		List< SDetectInfo >		RemoveList = new List< SDetectInfo >();

		for( int j=0; j<DetectedMark.Count; ++j )
		{
			if( !DetectedMark[ j ].Owner.bIsHidden || DetectedMark[ j ].Owner.bIsDied )
			{
				DetectedMark[ j ].Owner.bIsDetected = false;
				DetectedMark[ j ].eff.TurnOffEffect();
				RemoveList.Add( DetectedMark[ j ] );
			}
			else
			{
				// The flag is set here rather than when the mark is added, so a unit marked
				// earlier in this Tick is flagged in the same Tick.
				DetectedMark[ j ].Owner.bIsDetected = true;
			}
		}

		foreach( SDetectInfo di in RemoveList )
			DetectedMark.Remove( di );
	}
}
