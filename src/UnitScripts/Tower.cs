/*
 * Defines a stationary tower unit. Its character controller is disabled, movement, fixed-update,
 * damage-point and healing overrides do nothing, and it uses a tower-specific AI controller. Stats
 * are scaled from the creature resource by the owner's level, enchant, transcend flag and grade,
 * as for minions. Attack either deals melee damage through the controller or fires a pooled
 * projectile. Revive refreshes stats, restores state, places the tower, and then fires its auto
 * skills through ActionSkill. Animation skips Run, always cross-fades, and ends one-shot clips
 * through AnimEnd when they stop playing.
 */
using UnityEngine;
using System.Collections;

public class Tower : Unit
{
    public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0.0f)
    {
        base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime);

        // The controller is turned off so the tower cannot be moved by it, and canMove blocks
        // movement logic.
        if (CharacterCtrl)
        {
            CharacterCtrl.enabled = false;
        }

        canMove = false;
        bCreature = false;
    }

    protected override void StartSkills()
    {
        // Skill Start
    }

    /// <summary>
    /// Identical to the minion stat setup: raw resource values, then level, enchant and transcend
    /// scaling times 1.3^(owner grade − 1) when owned.
    /// </summary>
    protected override void InitStats()
    {
        fAttackSpeed = Res_Creature.AtkSpd;
        fHP = Res_Creature.HP;
        fAtkLevel = Res_Creature.Atk;
        fDefLevel = Res_Creature.Def;
        iCriticalRate = Mathf.RoundToInt(Res_Creature.CriticalRate * 1000.0f);
        fCriticalDamageRate = Res_Creature.CritcalMultiple;
        AttackType = Res_Creature.AtkType;
        ArmorType = Res_Creature.ArmorType;
        ClassType = Res_Creature.Class;

        if (Res_Creature.ProjectileID > 0)
        {
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Creature.ProjectileID);
            bIsMeleeType = false;
        }
        else
        {
            bIsMeleeType = true;
        }

        MoveSpeed = Res_Creature.BattleMoveSpd;
        AreaMoveSpeed = Res_Creature.MoveSpd;

        MaxSpeed = MoveSpeed;
        speed = MoveSpeed;
        Grade = 0.0f;
        bool transcend = false;
        if (Owner != null)
        {
            Level = Owner.Level;
            Enchant = Owner.Enchant;
            Grade = Owner.Grade - 1.0f;
            transcend = Owner.Is2ndTranscend();
        }

        fAtkLevel = Utility.Math.GetCalcStat(fAtkLevel, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fDefLevel = Utility.Math.GetCalcStat(fDefLevel, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fHP = Utility.Math.GetCalcStat((float)fHP, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fMaxHP = fHP;
    }

    /// <summary>
    /// Recomputes from Res_Creature, so repeated calls give the same result. Without an owner it
    /// leaves the stats unchanged.
    /// </summary>
    public void RefreshStat()
    {
        if (Owner == null)
        {
            return;
        }

        Level = Owner.Level;
        Enchant = Owner.Enchant;
        Grade = Owner.Grade - 1.0f;

        bool transcend = Owner.Is2ndTranscend();
        fAtkLevel = Utility.Math.GetCalcStat(Res_Creature.Atk, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fDefLevel = Utility.Math.GetCalcStat(Res_Creature.Def, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fHP = Utility.Math.GetCalcStat(Res_Creature.HP, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fMaxHP = fHP;
    }

    protected override void InitAIController()
    {
        AICtrl = gameObject.AddComponent(typeof(AIController_Tower)) as AIController;
    }

    /// <summary>
    /// With no target the attack is skipped.
    /// </summary>
    public override void Attack()
    {
        if (TargetUnit == null) return;

        if (bIsMeleeType == true)
        { // Melee Attack
            GC.Attack(this, TargetUnit, null, 1.0f);
        }
        else
        { // Ranged attack
            // Projectiles launch from half the tower's height: with a height of 4, they start 2
            // units above its position.
            Vector3 v = tr.position;
            v.y += (GetHeight() * 0.5f);

            // A ranged tower without a projectile ID fires nothing.
            if (Res_Creature.ProjectileID > 0)
            {
                Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Creature.ProjectileID);
                proj.SetTargetAndPlay(TargetUnit, this, v, GC, null, 0, false, 1.0f);
            }
        }
    }

    /// <summary>
    /// Unlike the minion version, this works without an owner. Area and wave then come from the
    /// controller.
    /// </summary>
    public override bool Revive(double InHp = 0.0f, Unit NearTarget = null, bool bForceRevive = false)
    {
        if (GC.battleState != GameController.BattleState.BattleBegin)
            return false;
        
        // Refreshed before HP is set, so GetMaxHP uses the owner's current stats.
        RefreshStat();

        bIsSpawned = true;
        gameObject.SetActive(true);
        bIsDied = false;
        GC.AddUnitCurrentArea(this);

        AICtrl.nextState = AIController.State.FindTarget;
        bIsDied = false;
        ClearUnitValue();

        // An InHp of 0 means full health.
        if (InHp == 0)
            fHP = GetMaxHP();
        else
            fHP = InHp;

        if (Owner != null)
        {
            FirstSpawnYPos = Owner.transform.position.y;
            AreaIndex = Owner.AreaIndex;
            Wave = Owner.Wave;
        }
        else
        {
            AreaIndex = GC.CurrentArea;
            Wave = GC.CurrentWave;
        }


        DiedTime = 0.0f;

        CurrentSkill = null;

        Model.animation.CrossFade("Idle");
        CurrentAnimState = Model.animation["Idle"];

        MoveStop();
        AICtrl.ChangeState(AIController.State.FindTarget, false);

        Singleton<UnitInfoHUDManager>.instance.Active(this);

        Vector3 vec;
        vec = new Vector3();
        // Placement near the owner needs both a NearTarget and an owner. Otherwise the tower
        // searches around its own feet within 100 and is raised by 3.
        if (NearTarget != null && Owner != null)
        {
            Vector3 OwnerPos = Owner.GetFeetPosition();
            SetPosition(OwnerPos); // NO NavMesh Move!
            if (GetNearestPositionTarget(OwnerPos, ref vec, 50.0f))
            {              
                vec.y += 5.0f; // prevet collapse navmesh surface
                SetPosition(vec);
            }
            else if (GetNearestPositionTarget(OwnerPos, ref vec, 100.0f))
            {
                SetPosition(vec);
            }
        }
        else
        {
            GetNearestPositionTarget(GetFeetPosition(), ref vec, 100.0f);
            vec.y += 3.0f;
            SetPosition(vec);
        }

        // Tower type object do not call Service_Unit_Action RPC, so this work should be done here.
        ActionSkill();
        return true;
    }

    //스킬 액션 함수화. revive 에서 불려지는데 Service_Unit_Action 에서 Action 처리가 동일하다 함께 처리 되도록 함 
    private void ActionSkill()
    {
        // Called at the end of Revive after placement, so auto skills start from the tower's final
        // position.
        for (int j = 0; j < ActiveSkills.Count; j++)
        {
            if (ActiveSkills[j].gameObject.activeSelf == false) ActiveSkills[j].gameObject.SetActive(true);
        }

        for (int i = 0; i < AutoSkills.Count; i++)
        {
            if (AutoSkills[i].gameObject.activeSelf == false) AutoSkills[i].gameObject.SetActive(true);
            // Unlike the minion, each auto skill is also triggered right away, not just
            // re-enabled.
            AutoSkills[i].Action();
        }
    }

    /// <summary>
    /// The fade and weight arguments are not used. The frozen state is not checked here, unlike the
    /// minion version.
    /// </summary>
    public override void PlayAnimation(string szAnim, float fTargetWeight, float fFadeLength, bool bIsLoop)
    {
        if (Model == null)
            return;

        // Towers never play the run animation, because they do not move.
        if (szAnim == "Run")
            return;

        if (szAnim != "Die")
        {
            if (CurrentSkill != null)
            {
                return;
            }
        }

        if (CurrentAnimState != null && CurrentAnimState.name == "Die")
        {
            return;
        }

        if (Model.animation.wrapMode == WrapMode.Loop)
        {
            if (bIsLoop == true)
            {
                if (CurrentAnimState != null && CurrentAnimState.name == szAnim) return;
            }
        }

        SetAnimationCullType(szAnim);

        if (bIsLoop == true)
        {
            Model.animation.wrapMode = WrapMode.Loop;
        }
        else
        {
            Model.animation.wrapMode = WrapMode.Once;
        }

        // Every clip, including Attack, blends in with CrossFade.
        Model.animation.CrossFade(szAnim);
        CurrentAnimState = Model.animation[szAnim];
    }

    /// <summary>
    /// Looping clips never end on their own. A one-shot clip calls AnimEnd on each update after it
    /// stops playing.
    /// </summary>
    public override void UpdateAnimation()
    {
        if (CurrentAnimState == null)
            return;

        if (Model.animation.wrapMode == WrapMode.Loop)
        {
            return;
        }
        else if (Model.animation.wrapMode == WrapMode.Once)
        {
            if (!Model.animation.isPlaying)
            {
                AnimEnd();
            }
        }
    }

    #region Tower Pass!!
    /// <summary>
    /// Movement updates are ignored, so the tower stays where Revive placed it.
    /// </summary>
    public override void UpdateMove()
    {
        return;
    }

    public override void Died()
    {
        base.Died();
        // After the base death handling, the AI state is made inactive so the tower stops acting.
        AICtrl.bActiveState = false;
    }

    /// <summary>
    /// Heals are ignored, so tower HP never goes up from skills.
    /// </summary>
    public override void HealHP(Unit Helper, double fAmount, bool bIsCritical, Skill sk)
    {
        return;
    }

    protected override IEnumerator CheckDamagePoint()
    {
        yield return null;
    }

    protected override void FixedUpdate()
    {
        return;
    }

    /// <summary>
    /// Same as the minion: the animation and tint update each frame, and the object turns off once
    /// more than DisableSecond has passed since a non-zero DiedTime.
    /// </summary>
    protected override void Update()
    {
        if (bIsFreeze == false)
        {
            UpdateAnimation();
        }

        UpdateUnitColor();

        if (DiedTime != 0.0f)
        {
            if ((Time.time - DiedTime) > DisableSecond)
            {
                gameObject.SetActive(false);
            }
        }
    }

    #endregion
}
