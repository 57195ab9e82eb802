/*
 * Sets up an illusion unit, which copies a creature's resource data but has no skills and no
 * damage-point checks. On init, a team-0 illusion swaps its skin to a translucent blue hidden
 * shader. An owner can later rescale its stats with IllusionStats. Revive and Died switch the
 * GameObject on and off directly. Update only advances animation and tint, with no timed disable.
 */
using UnityEngine;
using System.Collections;

public class Illusion : Unit
{
    /// <summary>
    /// Looked up once in Init from the resource manager, by the current skin shader's name.
    /// </summary>
    private Shader HiddenShader;

    /// <summary>
    /// Set in Init to (0, 0, 1, 0.4), a blue tint at 40% alpha.
    /// </summary>
    private Color TintColor;
    public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0.0f)
    {
        base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime);

        IsFriend = 2;

        // Must run before the skin shader is replaced, because the lookup is keyed on the skin's
        // current shader name.
        HiddenShader = Shader.Find(ResouceManager.instance.GetHiddenShaderName(GetSkin().shader.name));
        TintColor = Color.white;
        TintColor.r = TintColor.g = 0.0f;
        TintColor.b = 1.0f;
        TintColor.a = 0.4f;

        // Only team 0 gets the hidden shader; other teams keep the skin's normal shader.
        if(TeamIndex == 0)
        {
            GetSkin().shader = HiddenShader;
            GetSkin().SetColor("_TintColor", TintColor);
        }

        DisableSecond = 0.0f;
        bCreature = false;
    }
    
    protected override IEnumerator CheckDamagePoint()
    {
        yield return null;
    }

    protected override void InitSkills()
    {
        //몸빵기 없앰.
    }
    protected override void StartSkills()
    {

    }

    /// <summary>
    /// Recomputes stats from the creature's base resource values, not the current fields, so
    /// repeated calls do not compound. With a calculated HP of 1000 and HPrate 0.5, fHP and fMaxHP
    /// both become 500.
    /// </summary>
    public void IllusionStats(float OwnerLevel, float AtkRate, float DefRate, float HPrate)
    {
        Level = OwnerLevel;
        bool transcend = false;
        if(Owner != null)
        {
            // Without an owner the stats are calculated with transcend set to false.
            transcend = Owner.Is2ndTranscend();
        }
        fAtkLevel = Utility.Math.GetCalcStat(Res_Creature.Atk, Level, Enchant, transcend);
        fDefLevel = Utility.Math.GetCalcStat(Res_Creature.Def, Level, Enchant, transcend);
        fHP = Utility.Math.GetCalcStat(Res_Creature.HP, Level, Enchant, transcend);
        fMaxHP = fHP;

        fAtkLevel *= AtkRate;
        fDefLevel *= DefRate;
        fHP *= HPrate;
        fMaxHP *= HPrate;
    }

    public override bool Revive(double InHp = 0.0f, Unit NearTarget = null, bool bForceRevive = false)
    {
        // Refused outside BattleBegin, leaving the unit dead and inactive.
        if (GC.battleState != GameController.BattleState.BattleBegin)
            return false;
        bIsSpawned = true;
        gameObject.SetActive(true);
        bIsDied = false;
        ClearUnitValue();

        GC.AddUnitCurrentArea(this);

        AICtrl.nextState = AIController.State.FindTarget;

        // An InHp of 0 means full health from GetMaxHP.
        if (InHp == 0)
            fHP = GetMaxHP();
        else
            fHP = InHp;
        // Takes its area and wave from the owner if there is one, otherwise from the controller's
        // current area and wave.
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

        CharacterCtrl.enabled = true;

        
        DiedTime = 0.0f;

        CurrentSkill = null;

        Model.animation.CrossFade("Idle");
        CurrentAnimState = Model.animation["Idle"];

        MoveStop();
        AICtrl.ChangeState(AIController.State.FindTarget, false);

        Singleton<UnitInfoHUDManager>.instance.Active(this);
        return true;
    }

    public override void Died()
    {
        if (GC.EffInterface != null) GC.EffInterface.StopEnemySelect();

        bIsDied = true;
        fHP = 0;
        canMove = false;
        CharacterCtrl.enabled = false;

        SetTarget(null);

        AICtrl.ChangeState(AIController.State.Died, true);
        DiedTime = Time.time;

        // Deactivates at once, unlike units that wait DisableSecond after DiedTime.
        gameObject.SetActive(false);
    }

    protected override void Update()
    {
        if (bIsFreeze == false)
        {
            UpdateAnimation();
        }

        UpdateUnitColor();
    }

    protected override void CheckMH()
    {
    }
}
