/*
 * Resets the cooldown clock of enemy skills within sight range, pushing back their next use.
 * IsUsableAI counts the ready skills (remaining time zero) of living enemies in sight and turns
 * that count into a chance out of 1000. Active plays a caster effect, then for each living enemy
 * in sight plays a target effect and sets StartTime to now on all of its active and auto skills.
 * Action, for an owner whose IsFriend is 0, also sets StartTime to now on this skill type held by
 * living creature teammates whose IsFriend is 0.
 */
using UnityEngine;

public class Skill_Interruptenemyskill : Skill
{
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		// Precaches the effect played once on the caster in Active and, with a count of 4, the
		// effect played on each affected enemy.
		Singleton<EffectPool>.instance.ForcePrecache( 1089, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1090, 4 );
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;

		int	ForceSkillCount	= 0;
		int	Chance			= 0;

		// Only living enemies within the owner's sight range count; each of their ready skills
		// adds one, summed over all such enemies.
		for( int i = 0; i < GC.GetUnitNum(); i++ )
		{
			Unit	ut	= GC.GetUnit( i );

			if( ut.GetTeamIndex() == Owner.GetTeamIndex() )
				continue;

			if( ut.bIsDied )
				continue;

			if( !Owner.IsInSiteRange(ut) )
				continue;

			for( int skill = 0; skill < ut.ActiveSkills.Count; skill++ )
			{
				if( ut.ActiveSkills[skill].GetSkillRemainTime() == 0 )
					ForceSkillCount++;
			}

			for( int skill = 0; skill < ut.AutoSkills.Count; skill++ )
			{
				if( ut.AutoSkills[skill].GetSkillRemainTime() == 0 )
					ForceSkillCount++;
			}
		}
	
		// More than 5 ready skills gives 800/1000, 4 or 5 gives 600, 1 to 3 gives 300; with none
		// ready Chance stays 0 for the roll.
		if ( ForceSkillCount > 5 )
		{
			Chance	= 800;
		}
		else if( ForceSkillCount > 3 )
		{
			Chance	= 600;
		}
		else if( ForceSkillCount > 0 )
		{
			Chance	= 300;
		}

		bool	bUse	= Utility.Math.IsInRandom( Chance, 1000 );

		return	bUse;
	}

	public override void Action()
	{
		// After base.Action, an owner with IsFriend 0 stamps the same StartTime on every copy of
		// this skill held by living creature teammates with IsFriend 0, so those copies restart
		// together.
		base.Action();

		// 휘하병사 처리
		if( Owner.IsFriend == 0 )
		{
			// 부하병사 일때
			for( int i = 0; i < GC.GetUnitNum(); i++ )
			{
				Unit	ut	= GC.GetUnit( i );

				if( ut.GetTeamIndex() != Owner.GetTeamIndex() )
				{
					continue;
				}

				if( ut.bIsDied )
				{
					continue;
				}

				if( ut.bCreature == false )
				{
					continue;
				}

				if( ut.IsFriend != 0 )
				{
					continue;
				}

				for( int skill = 0; skill < ut.ActiveSkills.Count; skill++ )
				{
					// Exact type comparison, so subclasses of this skill are not restarted.
					if( ut.ActiveSkills[skill].GetType() == typeof( Skill_Interruptenemyskill ) )
					{
						ut.ActiveSkills[skill].StartTime	= Time.time;
					}
				}

				for( int skill = 0; skill < ut.AutoSkills.Count; skill++ )
				{
					if( ut.AutoSkills[skill].GetType() == typeof( Skill_Interruptenemyskill ) )
					{
						ut.AutoSkills[skill].StartTime	= Time.time;
					}
				}
			}
		}
	}

	public override void Active()
	{
		base.Active();

		// 스킬사용자 Effect
		Effect	HealerEffect	= Singleton<EffectPool>.instance.GetEffect( 1089, Owner.gameObject, true );	//Effect_InstantInterrupt
		HealerEffect.PlayEffect( Owner.transform.localPosition );

		// 상대에게 적용
		for( int i = 0; i < GC.GetUnitNum(); i++ )
		{
			Unit	ut	= GC.GetUnit( i );

			// Same filter as IsUsableAI: living enemies within the owner's sight range.
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() )
			{
				continue;
			}

			if( ut.bIsDied )
			{
				continue;
			}

			if( !Owner.IsInSiteRange( ut ) )
				continue;

			// Effect
			Effect	TargetEffect	= Singleton<EffectPool>.instance.GetEffect( 1090, ut.gameObject, true );	//Effect_InstantInterrupt_Target
			TargetEffect.PlayEffect( ut.transform.localPosition );

			// Every active and auto skill of the enemy gets StartTime set to now, whether or not
			// it was ready.
			for( int skill = 0; skill < ut.ActiveSkills.Count; skill++ )
			{
				ut.ActiveSkills[skill].StartTime	= Time.time;
			}

			for( int skill = 0; skill < ut.AutoSkills.Count; skill++ )
			{
				ut.AutoSkills[skill].StartTime	= Time.time;
			}
		}
	}
}
