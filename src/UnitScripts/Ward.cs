using UnityEngine;
using System.Collections;

// 와드: 소환자 (Owner) 곁에 서서 자기 스킬만 쓰는 구조물. 움직이지 않고 공격하지 않으며,
// 대기하거나 다음 구역으로 가라는 명령을 받으면 사라진다 (AIController_Ward).
public class Ward : Unit
{
    public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0.0f)
    {
        base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime);

        if(CharacterCtrl)
            CharacterCtrl.enabled = false;

        canMove = false;
        bCreature = false;
    }

    protected override void InitAIController()
    {
        AICtrl = gameObject.AddComponent(typeof(AIController_Ward)) as AIController;
    }

    protected override IEnumerator CheckDamagePoint()
    {
        yield return null;
    }

    public override void UpdateMove()
    {
    }

    public override void Attack()
    {
    }

    // 소환 스킬이 와드를 다시 세운다: 소환자 곁에 나타난다.
    public override bool Revive(double InHp = 0.0f, Unit NearTarget = null, bool bForceRevive = false)
    {
        if(GC.battleState != GameController.BattleState.BattleBegin || Owner == null || Owner.bIsDied)
            return false;

        // 와드의 AI 는 대기 상태가 되면 와드를 없애므로, 켜지기 전에 다음 상태를 정해 둔다.
        AICtrl.nextState = AIController.State.FindTarget;

        bIsSpawned = true;
        bIsDied = false;
        ClearUnitValue();
        gameObject.SetActive(true);

        GC.AddUnitCurrentArea(this);
        AreaIndex = Owner.AreaIndex;
        Wave = Owner.Wave;

        if(InHp == 0)
            fHP = GetMaxHP();
        else
            fHP = InHp;

        DiedTime = 0.0f;
        CurrentSkill = null;

        Model.animation.CrossFade("Idle");
        CurrentAnimState = Model.animation["Idle"];
        MoveStop();

        Vector3 vOwnerPos = Owner.GetFeetPosition();
        Vector3 vPos = vOwnerPos;
        if(GetNearestPositionTarget(vOwnerPos, ref vPos, 50.0f) == false)
            vPos = vOwnerPos;
        SetPosition(vPos);
        FirstSpawnYPos = vPos.y;

        Singleton<UnitInfoHUDManager>.instance.Active(this);

        for(int i=0; i<ActiveSkills.Count; i++)
        {
            if(ActiveSkills[i].gameObject.activeSelf == false)
                ActiveSkills[i].gameObject.SetActive(true);
        }

        for(int i=0; i<AutoSkills.Count; i++)
        {
            if(AutoSkills[i].gameObject.activeSelf == false)
                AutoSkills[i].gameObject.SetActive(true);
        }

        return true;
    }
}
