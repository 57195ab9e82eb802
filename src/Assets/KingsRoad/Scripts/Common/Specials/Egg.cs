/*
 * Egg is a non-creature unit tied to an Owner unit: it takes its level, enchant and grade from the
 * Owner and scales attack, defense and HP by 1.3 per grade step. Movement, attacks, healing and
 * most animation are turned off, and AIController_Ward drives it. When Revive is called during
 * battle, it recomputes its stats through RefreshStat, puts itself at the Owner's feet and fires
 * every auto skill through ActionSkill. After it dies, Update deactivates its GameObject once
 * DisableSecond has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using System.Runtime.ConstrainedExecution;

public class Egg : Unit
{
    public override void Init( int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0 )
    {
        base.Init( idx, iResIndex, InLevel, InGrade, InEnchant, iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime);
        bCreature = false;
	}
	
	/// <summary>
	/// Yields one frame and ends, so the base damage-point check never runs for an egg.
	/// </summary>
	protected override IEnumerator CheckDamagePoint()
    {
        yield return null;

    }
	
    protected override void InitStats()
    {
        // 고정 값
        fAttackSpeed = Res_Creature.AtkSpd;
        // The resource rate is stored in thousandths, for example 0.15 becomes 150.
        iCriticalRate = Mathf.RoundToInt(Res_Creature.CriticalRate * 1000f);
        fCriticalDamageRate = Res_Creature.CritcalMultiple;

        AttackType = Res_Creature.AtkType;
        ArmorType = Res_Creature.ArmorType;
        ClassType = Res_Creature.Class;

        // A positive projectile id marks a ranged unit, so one projectile is cached ahead of time.
        if( Res_Creature.ProjectileID > 0 )
        {
            Singleton<ProjectilePool>.instance.ForcePrecacheProj( Res_Creature.ProjectileID, 1 );
            bIsMeleeType = false;
        }
        else
        {
            bIsMeleeType = true;
        }

        // 속도
        MoveSpeed = Res_Creature.BattleMoveSpd;
        AreaMoveSpeed = Res_Creature.MoveSpd;

        MaxSpeed = MoveSpeed;
        speed = MoveSpeed;
		
		// With no Owner, Grade stays 0, the 1.3 power gives a factor of 1, and Level and Enchant
		// keep their current values.
		Grade = 0f;
		bool bIs2ndTranscended = false;
		
		if( Owner != null )
		{
			Level = Owner.Level;
			Enchant = Owner.Enchant;
			// The egg sits one grade below its Owner: an Owner at grade 3 gives Grade 2, so stats
			// are multiplied by 1.3^2 = 1.69, and a base attack of 100 becomes 169.
			Grade = Owner.Grade - 1;
			bIs2ndTranscended = Owner.Is2ndTranscend();
		}

        // 변화 값
        fAtkLevel = ( Utility.Math.GetCalcStat( Res_Creature.Atk, Level, Enchant, bIs2ndTranscended ) ) * Mathf.Pow( 1.3f, Grade );
        fDefLevel = ( Utility.Math.GetCalcStat( Res_Creature.Def, Level, Enchant, bIs2ndTranscended ) ) * Mathf.Pow( 1.3f, Grade );
        fHP         = (float)( Utility.Math.GetCalcStat( Res_Creature.HP, Level, Enchant, bIs2ndTranscended ) ) * Mathf.Pow( 1.3f, Grade );
        fMaxHP = fHP;
    }
	
	/// <summary>
	/// Repeats the scaling in InitStats using the Owner's current values, and refills HP to the new
	/// maximum; it does nothing without an Owner.
	/// </summary>
	public void RefreshStat()
	{
		if( Owner == null )
			return;
		
		Level = Owner.Level;
		Enchant = Owner.Enchant;
		Grade = Owner.Grade - 1;
		
		bool bIs2ndTranscended = Owner.Is2ndTranscend();

        // 변화 값
        fAtkLevel = (Utility.Math.GetCalcStat(Res_Creature.Atk, Level, Enchant ,bIs2ndTranscended)) * Mathf.Pow(1.3f, Grade);
        fDefLevel = (Utility.Math.GetCalcStat(Res_Creature.Def, Level, Enchant,bIs2ndTranscended)) * Mathf.Pow(1.3f, Grade);
        fHP = (float)(Utility.Math.GetCalcStat(Res_Creature.HP, Level, Enchant, bIs2ndTranscended)) * Mathf.Pow(1.3f, Grade);
        fMaxHP = fHP;
	}

    protected override void StartSkills()
    {
    }

    protected override void InitAIController()
    {
        AICtrl = gameObject.AddComponent( typeof( AIController_Ward ) ) as AIController;
    }

    public override void PlayAnimation( string szAnim, float fTargetWeight, float fFadeLength, bool bIsLoop )
	{
		// Only "Die" and "Idle" reach the base; any other animation request is dropped.
		if( szAnim != "Die" && szAnim != "Idle" )
		{
			return;
		}
		
		base.PlayAnimation( szAnim, fTargetWeight, fFadeLength, bIsLoop ); 		
	}
	
	/// <summary>
	/// Returns false outside BattleBegin, without an Owner, or when the scan finds no living unit
	/// on the egg's team, the egg itself included.
	/// </summary>
	public override bool Revive(double InHp = 0, Unit NearTarget = null, bool bForceRevive = false)
    {
        if (GC.battleState != GameController.BattleState.BattleBegin || Owner == null )
            return false;

        bool bIsTeamLive = true;

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit unit = GC.GetUnit(i);

            if ((GetTeamIndex() == unit.GetTeamIndex()) && (!unit.bIsDied))
            {
                bIsTeamLive = false;
                break;
            }
        }

        if (bIsTeamLive)
        {
            return false;
        }
		
		RefreshStat();

        bIsSpawned = true;

        gameObject.SetActive( true );

        bIsDied = false;

        GC.AddUnitCurrentArea(this);

        // 데이터 초기화 및 재배치
        AICtrl.nextState = AIController.State.None;

        bIsDied = false;

        ClearUnitValue();

        // An InHp of 0 means full HP.
        if( InHp == 0 )
        {
            fHP = GetMaxHP();
        }
        else
        {
            fHP = InHp;
        }
		
		// Area, wave and spawn height are copied from the Owner so the egg counts as part of the
		// Owner's current area.
		FirstSpawnYPos = Owner.transform.position.y;
		AreaIndex = Owner.AreaIndex;
		Wave = Owner.Wave;
		
        DiedTime = 0f;
        CurrentSkill = null;

        Model.animation.CrossFade( "Idle" );
        CurrentAnimState = Model.animation[ "Idle" ];

        MoveStop();
        AICtrl.ChangeState( AIController.State.Wait, false );

        Singleton<UnitInfoHUDManager>.instance.Active( this );

		
        SetPosition(Owner.GetFeetPosition());
        SetRotation(Owner.GetRotation());
		
        // Runs last, after the egg has been placed, so each skill starts from the final position.
        ActionSkill();

        return true;
    }

    private void ActionSkill()
    {
        for (int i = 0; i < AutoSkills.Count; ++i)
        {
            if( !AutoSkills[i].gameObject.activeSelf )
            {
                AutoSkills[i].gameObject.SetActive( true );
            }
            AutoSkills[i].Action();
        }
    }
	
	public override void UpdateAnimation()
	{
	}
	
	public override void UpdateMove()
	{
	}

    public override void Died()
    {
        base.Died();

        AICtrl.bActiveState = false;
	}
	
    public override void HealHP( Unit Helper, double fAmount, bool bIsCritical, Skill sk )
    {
    }
	
	protected override void FixedUpdate()
    {
	}

    public override void Attack()
    {
    }
	
	protected override void Update()
    {
        if( !bIsFreeze )
        {
            UpdateAnimation();
        }

        UpdateUnitColor();

        // A DiedTime of 0 means the egg is alive; otherwise the object is hidden DisableSecond
        // seconds after death.
        if (DiedTime != 0 && Time.time - DiedTime > DisableSecond)
            gameObject.SetActive(false);
    }
}
