/*
 * Defines an owner-bound minion unit with its own minion AI controller and no skills at start. Its
 * stats come from the creature resource and are scaled by the owner's level, enchant, transcend
 * flag and grade. InitStats applies them at creation, and RefreshStat reapplies them from the base
 * values. Revive needs an owner and a running battle. It refreshes stats, restores state, places
 * the minion near its owner or itself, and re-enables skill objects. Update deactivates the object
 * once DisableSecond has passed since death.
 */
using System.Collections;
using UnityEngine;

public class Minion : Unit
{
    public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0.0f)
    {
        base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime);

        bCreature = false;
    }

    protected override void InitAIController()
    {
        // Replaces the base controller so AI decisions come from AIController_Minion.
        AICtrl = gameObject.AddComponent(typeof(AIController_Minion)) as AIController;
    }

    protected override IEnumerator CheckDamagePoint()
    {
        yield return null;
    }

    protected override void StartSkills()
    {
        // Skill Start
    }

    protected override void InitStats()
    {
        fAttackSpeed = Res_Creature.AtkSpd;
        fHP = Res_Creature.HP;
        fAtkLevel = Res_Creature.Atk;
        fDefLevel = Res_Creature.Def;
        // The critical rate is stored in thousandths: 0.15 becomes 150.
        iCriticalRate = Mathf.RoundToInt(Res_Creature.CriticalRate * 1000.0f);
        fCriticalDamageRate = Res_Creature.CritcalMultiple;
        AttackType = Res_Creature.AtkType;
        ArmorType = Res_Creature.ArmorType;
        ClassType = Res_Creature.Class;

        // A positive projectile ID marks a ranged unit, and that projectile is precached in the
        // pool.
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
            // The minion is one grade below its owner. An owner at grade 3 gives Grade 2 and a
            // multiplier of 1.3^2 = 1.69. With no owner, Grade stays 0 and the multiplier is 1.
            Grade = Owner.Grade - 1.0f;
            transcend = Owner.Is2ndTranscend();
        }

        // These reuse the raw resource values loaded just above, so the level, enchant and grade
        // scaling is applied exactly once.
        fAtkLevel = Utility.Math.GetCalcStat(fAtkLevel, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fDefLevel = Utility.Math.GetCalcStat(fDefLevel, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fHP = Utility.Math.GetCalcStat((float)fHP, Level, Enchant, transcend) * Mathf.Pow(1.3f, Grade);
        fMaxHP = fHP;
    }

    /// <summary>
    /// Same formula as InitStats, but read straight from Res_Creature so calling it again does not
    /// stack the multipliers. Without an owner it does nothing.
    /// </summary>
    public void RefreshStat()
    {
        if(Owner == null)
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

    /// <summary>
    /// Fails, returning false, unless the battle has begun and an owner exists.
    /// </summary>
    public override bool Revive(double InHp = 0.0f, Unit NearTarget = null, bool bForceRevive = false)
    {
        if (GC.battleState != GameController.BattleState.BattleBegin || Owner == null)
        {
            return false;
        }

        // Runs first so GetMaxHP below reflects the owner's current level, enchant and grade.
        RefreshStat();

        bIsSpawned = true;
        gameObject.SetActive(true);
        bIsDied = false;
        ClearUnitValue();

        GC.AddUnitCurrentArea(this);

        AICtrl.nextState = AIController.State.FindTarget;

        // An InHp of 0 revives at full health; any other value sets HP directly.
        if (InHp == 0)
            fHP = GetMaxHP();
        else
            fHP = InHp;

        AreaIndex = Owner.AreaIndex;
        Wave = Owner.Wave;

        CharacterCtrl.enabled = true;

        DiedTime = 0.0f;

        CurrentSkill = null;

        Model.animation.CrossFade("Idle");
        CurrentAnimState = Model.animation["Idle"];
        MoveStop();

        // Clears the pending state before forcing FindTarget.
        AICtrl.nextState = AIController.State.None;
        AICtrl.ChangeState(AIController.State.FindTarget, false);

        Singleton<UnitInfoHUDManager>.instance.Active(this);

        Vector3 vec;
        vec = new Vector3();
        // With a NearTarget, the minion is first snapped to the owner's feet. It then moves to the
        // nearest valid point within 50, raised by 5, or failing that within 100.
        if(NearTarget != null)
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
            // Without a NearTarget, it searches around its own feet within 100 and is raised by 3.
            GetNearestPositionTarget(GetFeetPosition(), ref vec, 100.0f);
            vec.y += 3.0f;
            SetPosition(vec);
        }

        // Skill objects are switched back on so they run again after revival.
        for (int j = 0; j < ActiveSkills.Count; j ++)
        {
            if (ActiveSkills[j].gameObject.activeSelf == false) ActiveSkills[j].gameObject.SetActive(true);
        }

        for(int i = 0; i < AutoSkills.Count; i++)
        {
            if(AutoSkills[i].gameObject.activeSelf == false) AutoSkills[i].gameObject.SetActive(true);
        }
        return true;
    }

    protected override void Update()
    {
        if (bIsFreeze == false)
        {
            UpdateAnimation();
        }

        UpdateUnitColor();

        // A DiedTime of 0 means alive. Once set, the object turns off after more than
        // DisableSecond seconds.
        if (DiedTime != 0.0f)
        {
            if ((Time.time - DiedTime) > DisableSecond)
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The fade and weight arguments are not used here; only the name and the loop flag choose the
    /// behaviour.
    /// </summary>
    public override void PlayAnimation(string szAnim, float fTargetWeight, float fFadeLength, bool bIsLoop)
    {
        if (Model == null)
            return;

        if (szAnim != "Die")
        {
            // Non-death animations are blocked while a skill runs or the unit is frozen.
            if (CurrentSkill != null || bIsFreeze == true) return;
        }

        // Once Die is playing, no other animation can replace it.
        if (CurrentAnimState != null && CurrentAnimState.name == "Die") return;

        if (Model.animation.wrapMode == WrapMode.Loop)
        {
            if (bIsLoop == true)
            {
                // A looping clip that is already playing is not restarted.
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

        // Attack and Heal start at once through Play; everything else blends in with CrossFade.
        if (szAnim == "Attack" || szAnim == "Heal")
        {
            Model.animation.Play(szAnim);
        }
        else
        {
            Model.animation.CrossFade(szAnim);
        }
        CurrentAnimState = Model.animation[szAnim];
    }
}
