/*
 * Links the owner to nearby living allied creatures and moves damage dealt to those allies onto
 * the owner for fForSeconds. Active draws a ProtectLink line to each ally, adds them and the owner
 * as targets, refreshes the owner's buffers and heals it by a share of its max HP. GetHP returns
 * fMaxHPRate for the owner and 0 for others. TakeDamage recomputes the hit against the owner with
 * VirtualDamageCalc, caps it at the original amount, deals it to the owner and zeroes it for the
 * ally. Tick ends the line when the owner dies or a target expires.
 */
using UnityEngine;


public class Skill_Protectionlink : Skill
{
		CryptoFloat	encrypted_fForSeconds 	 	= new CryptoFloat ( "Skill_Protectionlink_For" );
		CryptoFloat	encrypted_fMaxHPRate 	 	= new CryptoFloat ( "Skill_Protectionlink_MaxHPRate" );
		CryptoFloat	encrypted_fHPAmount 	 	= new CryptoFloat ( "Skill_Protectionlink_HP" );

	float	fForSeconds {
		get{ return encrypted_fForSeconds.value; }
		set{ encrypted_fForSeconds.value = value; }
	}
	float	fMaxHPRate {
		get{ return encrypted_fMaxHPRate.value; }
		set{ encrypted_fMaxHPRate.value = value; }
	}
	float	fHPAmount {
		get{ return encrypted_fHPAmount.value; }
		set{ encrypted_fHPAmount.value = value; }
	}
	
	
	private	ProjLinkMaker	lm;
	
	public Skill_Protectionlink()	{}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		fForSeconds = rs.Param_1;
		fMaxHPRate = rs.Param_2 / 100.0f;
		fHPAmount = rs.Param_3 / 100.0f;
		
		TickInterval = 0.2f;
		
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.StatueLight, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.RenewalTick, 4 );
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.RenewalTick2, 4 );

		Singleton<ProjectilePool>.instance.PrecachLineMaker( 1, ProjectilePool.ELinkMakerType.Lightning );
	}
	
	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );

	}

	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );
	}
	
	public override float GetHP( Unit ut )
	{
		if( ut == Owner )
		{
			return fMaxHPRate;
		}
		
		return 0.0f;
	}
	
	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill	sk )
	{
		// Hits on the owner or on units of other teams are left unchanged by returning false.
		if( Victim == Owner || Victim.GetTeamIndex() != Owner.GetTeamIndex() )
			return false;
		
		// Counts buffs of this exact type on the owner; with more than one, no redirection happens
		// and the ally keeps the damage.
		int	iCount = 0;
		for( int i = 0; i < Owner.Buffer.Count; ++i )
		{
			if( Owner.Buffer[ i ].GetType() == this.GetType() )
			{
				++iCount;
			}
		}
		
		if( iCount > 1 )
			return false;
		
		float	fTrueDamage = fDamage;
		
		// Only positive damage is recomputed, and the smaller value is kept. An ally hit for 50
		// passes 50 to the owner if the recomputed value is 80, but passes 30 if it is 30.
		if( fDamage > 0.0f )
		{
			fDamage = VirtualDamageCalc( Attacker, Owner, sk );
			
			if( fTrueDamage < fDamage )
				fDamage = fTrueDamage;
		}
		
		Owner.TakeDamage( Attacker, ref fDamage, ref IsCritical, this );
		
		// The ally takes nothing from this hit.
		fDamage = 0;
		
		return true;
	}

	private float VirtualDamageCalc( Unit A, Unit V, Skill sk )
	{
		float fDamage = 0.0f;
		bool IsCritical = false;
		
		// Defense is cut by the attacker's target-defense rate and floored at 1. Defense 10 with
		// rate 0.3 gives 7, and defense 0.5 gives 1.
		float fDefLevel = V.GetDefLevel();
		fDefLevel = Mathf.Max( 1.0f, fDefLevel - fDefLevel * A.GetTargetDefLevelRate() );
		
		fDamage = A.GetAttackLevel();
		// Above defense, damage is the excess plus a fixed share of defense. At or below it,
		// damage is that share raised to attack/defense, so weaker attacks still deal a small
		// amount.
		if( fDamage > fDefLevel )
		{
			fDamage = ( fDamage - fDefLevel ) + (fDefLevel / Utility.Math.fffffff);// 平均ダメージが攻撃レベルにかたよらないよう
		}
		else
		{
			float	fprobability = fDamage / fDefLevel;
			fDamage = Mathf.Pow( fDefLevel / Utility.Math.fffffff, fprobability );
		}
		
		// A random factor between two constants is applied, then one of two fixed factors chosen
		// by the attack and armor pairing.
		float	fgreek = UnityEngine.Random.Range( Utility.Math.fmmmmn, Utility.Math.fmmmma );
		fDamage = fDamage * fgreek; 
		// attacktypeとarmortypeでアドバンテージ発生
		if( A.AttackType == ResCreature.eAttackType.Melee && V.ArmorType == ResCreature.eArmorType.Light || 
		   (A.AttackType == ResCreature.eAttackType.Piercing && V.ArmorType == ResCreature.eArmorType.Medium || 
		A.AttackType == ResCreature.eAttackType.Magic && V.ArmorType == ResCreature.eArmorType.Heavy ) )
		{
			fDamage *= Utility.Math.fuu;
		}
		else if( A.AttackType == ResCreature.eAttackType.Melee && V.ArmorType == ResCreature.eArmorType.Medium || 
		        (A.AttackType == ResCreature.eAttackType.Piercing && V.ArmorType == ResCreature.eArmorType.Heavy || 
		A.AttackType == ResCreature.eAttackType.Magic && V.ArmorType == ResCreature.eArmorType.Light) )
		{
			fDamage *= Utility.Math.fdd;
		}
		
		if( sk != null )	sk.CalcSkillDamage( A, V, ref fDamage, ref IsCritical );	// サブにはスキルダメージ計算
		
		// The crit roll comes after the skill hook, so only this roll decides whether the critical
		// multiplier applies.
		IsCritical = Utility.Math.IsInRandom( A.GetCriticalRate(), Utility.Math.rrrrrr );
		
		if( IsCritical )
		{
			fDamage *= A.GetCriticalDamageRate();
		}
		
		// The result is divided by the attacker's AtkFrequency; a value of 2 halves it.
		fDamage /= A.Res_Creature.AtkFrequency;
		
		return fDamage;
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() )
			return false;
		
		// Refuses while any buff of this type is on the owner.
		for( int i = 0; i < Owner.Buffer.Count; ++i )
		{
			if( Owner.Buffer[ i ].GetType() == this.GetType() )
			{
				return false;
			}
		}
		
		return true;
	}
	
	public override void Active()
	{
		base.Active();
		
		lm = Singleton<ProjectilePool>.instance.GetLineMaker( ProjectilePool.ELinkMakerType.ProtectLink );
		
		for( int i=0; i<GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			// The owner passes these checks while alive, so it becomes a target but gets no line.
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied && ut.bCreature && Owner.IsInSiteRange( ut ) )
			{
				if( ut != Owner )	lm.AddTarget( ut );
				AddTarget( ut );
			}
		}
		
		lm.PlayProjectile( GC, Owner, this );
		
		// Max HP is read before the buffer refresh; with max HP 1000 and Param_3 = 20, the heal is
		// 200.
		double	fMaxHP = Owner.GetMaxHP();
		Owner.UpdateBuffer();
		Owner.HealHP( Owner, fMaxHP * fHPAmount, false );
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;
		
		int perIndex = 600;
		
		float	fRate = Owner.GetHPRate();
		
		// Below an HP rate of 0.3 the AI never uses it; below 0.6 the chance is 300 out of 1000,
		// otherwise 600.
		if( fRate < 0.3f )
		{
			return false;
		}
		else if( fRate < 0.6f )
		{
			perIndex = 300;
		}
		
		bool bUsable = Utility.Math.IsInRandom( perIndex, 1000 );
		
		return bUsable;
	}

	protected override void Tick( )
	{
		if( Owner.bIsDied )
		{
			// On the owner's death, the line and every target are dropped at once.
			if( lm != null )
			{
				lm.ForceDeactiveLink();
				lm = null;
			}
			RemoveAllTargets();
			return;
		}
		
		for( int i=0; i<Targets.Count; )
		{
			// The first expired target tears down the whole line maker. Other targets still expire
			// on their own times.
			if( Targets[ i ].StartTime + fForSeconds < Time.time )
			{
				if( lm != null )
				{
					lm.ForceDeactiveLink();
					lm = null;
				}
				if( RemoveTarget( Targets[ i ].Target ) )
					continue;
			}

			++i;
		}
	}
}
