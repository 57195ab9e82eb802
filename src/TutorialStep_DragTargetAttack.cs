/*
 * Drives the tutorial step that teaches dragging from the player's unit to an enemy to attack it.
 * Active spawns the enemy group EnemyIndex and then leaves the rest to Tick, which steps a small
 * state machine forward: when the group enters the battle area, time freezes and the indicator is
 * placed to slide from the player unit to the enemy. On the next Tick the controller switches to
 * DragTarget. A ShowIndicator call in Targeting resumes time and starts the battle stage, and the
 * step calls the tutorial popup's ProcessStep once all enemies of the group are dead.
 */
using UnityEngine;


public class TutorialStep_DragTargetAttack : TutorialStep
{
    /// <summary>
    /// Stages of the step in order; Tick and ShowIndicator each advance the stage by at most one.
    /// </summary>
    enum EnemyState
    {
        None,
        Enter,
        Targeting,
        Battle,
        Died
    };

    GameController_Tutorial_BasicBattle GC_TB;
    PlayerController_Tutorial_BasicBattle PC_TB;
    GameObject Indicator;

    public int EnemyIndex = 1;

    Vector3 InitPos;
    Vector3 DestPos;
    float LoopTime;
    /// <summary>
    /// Starts at None, so nothing is shown until the enemy reaches the battle area.
    /// </summary>
    EnemyState State = EnemyState.None;

    public TutorialStep_DragTargetAttack(int InStepNum) : base(InStepNum)
    {

    }

    public override void Active()
    {
        for (int i = 0; i < ActiveGameObject.Count; ++i)
        {
            if (ActiveGameObject[i].activeSelf == false)
                ActiveGameObject[i].SetActive(true);
        }

        if (NpcMessages.Count > 0)
        {
            var dm = NpcMessages.Dequeue();
            if (!string.IsNullOrEmpty(dm.Argument))
                Label_Guide.text = string.Format(Localization.Get(dm.LocalizeText), dm.Argument);
            else
                Label_Guide.text = Localization.Get(dm.LocalizeText);

            ResCreature res = ResouceManager.instance.GetRes(dm.NPC_ResIndex);
            if (null != res)
            {
                LbNPCName.text = res.Name;
                if (dm.IconSide == SNPCMessage.EIconSide.LEFT)
                {
                    if (SpRightIcon.gameObject.activeSelf)
                        SpRightIcon.gameObject.SetActive(false);

                    if (!SpLeftIcon.gameObject.activeSelf)
                        SpLeftIcon.gameObject.SetActive(true);
                    SpLeftIcon.spriteName = res.IconName;
                }
                else
                {
                    if (SpLeftIcon.gameObject.activeSelf)
                        SpLeftIcon.gameObject.SetActive(false);

                    if (!SpRightIcon.gameObject.activeSelf)
                        SpRightIcon.gameObject.SetActive(true);
                    SpRightIcon.spriteName = res.IconName;
                }
            }
        }

        if (null != LocalizeText_Tooltip)
        {
            Tooltip_Text.text = Localization.Get(LocalizeText_Tooltip);
            FitBackground_Tooltip();

        }

        if (NeedStopTime)
        {
            Time.timeScale = 0.0f;
        }

        PC_TB = (PlayerController_Tutorial_BasicBattle)PC;

        GC_TB = (GameController_Tutorial_BasicBattle)GC;
        if (null != GC_TB)
        {
            // Unlike the heal steps, no indicator is shown here; it is placed later, when Tick
            // sees the enemy arrive.
            GC_TB.SpawnEnemy(EnemyIndex);
        }
    }

    void RepositionIndicator()
    {
        PC_TB.destination = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Destination").gameObject;
        PC_TB.destination.transform.localPosition = new Vector3(1000.0f, 1000.0f, 0.0f);

        Indicator = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Indicator").gameObject;

        UIRoot UR = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
        // Pixel-to-UI scale, e.g. manualHeight 720 on a 1080-pixel screen gives 0.667.
        float DesWith = (float)UR.manualHeight / (float)Screen.height;

        // Init Position by player screen position
        Vector3 InitVec = PC_TB.Owner.GetFeetPosition();
        Vector3 HeadVec = InitVec;
        HeadVec.y += PC_TB.Owner.GetHeight() * 0.5f;
        InitVec = Camera.main.WorldToScreenPoint(InitVec);
        InitVec.z = 0.0f;
        HeadVec = Camera.main.WorldToScreenPoint(HeadVec);
        // x is the midpoint of the feet and mid-body screen x, and y the mid-body screen y.
        InitVec.x += HeadVec.x;
        InitVec.x = InitVec.x * 0.5f;
        InitVec.y = HeadVec.y;

        // Shifts the origin to the screen center to match the centered anchor of the panel.
        InitVec.x -= (Screen.width * 0.5f);
        InitVec.y -= (Screen.height * 0.5f);

        // ratio width (Because of Screen resolution)
        InitVec.x = InitVec.x * DesWith;
        InitVec.y = InitVec.y * DesWith;
        InitPos = InitVec;

        // Set Dest position
        var enemyUnit = GC_TB.GetEnemyTutorial(EnemyIndex);
        Vector3 DestVec = enemyUnit.GetFeetPosition();
        HeadVec = DestVec;
        HeadVec.y += enemyUnit.GetHeight() * 0.5f;

        DestVec = Camera.main.WorldToScreenPoint(DestVec);
        DestVec.z = 0.0f;
        HeadVec = Camera.main.WorldToScreenPoint(HeadVec);
        DestVec.x += HeadVec.x;
        DestVec.x = DestVec.x * 0.5f;
        // Same feet and mid-body midpoint as the start point, now taken from the enemy.
        DestVec.y = HeadVec.y;

        DestVec.x -= (Screen.width * 0.5f);
        DestVec.y -= (Screen.height * 0.5f);

        // ratio width (Because of Screen resolution)
        DestVec.x = DestVec.x * DesWith;
        DestVec.y = DestVec.y * DesWith;
        DestPos = DestVec;

        // Restarts the slide at the player unit.
        LoopTime = Time.realtimeSinceStartup;
    }

    public override void ShowIndicator(bool bShow)
    {
        base.ShowIndicator(bShow);

        // The indicator is repositioned only when it is shown in the Enter stage, which is how
        // Tick calls it.
        if (State == EnemyState.Enter && bShow)
        {
            RepositionIndicator();
        }
        else if (State == EnemyState.Targeting)
        {
            Time.timeScale = 1.0f;
            State = EnemyState.Battle;
        }
    }

    public override void DeActive()
    {
        base.DeActive();
        if (null != PC_TB)
        {
            // DragTarget mode is cleared when the step ends.
            PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.None;
        }
    }

    void AnimationDragIndicator()
    {
        if (false == Indicator_Root.activeSelf)
            return;

        float lerp = 0.0f;
        float range = 2.0f;
        // The slide runs one way: 2 s from player to enemy, then 2 s held at the enemy before
        // jumping back.
        float stopTime = 2.0f;

        // Example: with LoopTime 10, time 11 gives lerp 0.5, times 12 to 14 hold at 1, and after
        // 14 the cycle restarts at 0.
        if (Time.realtimeSinceStartup > (LoopTime + range + stopTime))
        {
            LoopTime = Time.realtimeSinceStartup;
        }

        // Uses real time, so the slide plays while timeScale is 0.
        lerp = (Time.realtimeSinceStartup - LoopTime) / range;
        lerp = Mathf.Clamp(lerp, 0.0f, 1.0f);

        Indicator.transform.localPosition = Vector3.Lerp(InitPos, DestPos, lerp);
    }

    public override void Tick()
    {
        AnimationDragIndicator();

        if (State == EnemyState.None)
        {
            // Polled on each Tick until the spawned group reaches the battle area.
            if (GC_TB.IsEnterBattleArea(EnemyIndex))
            {
                // Freezes time before ShowIndicator so the scene holds still while the drag is
                // shown.
                Time.timeScale = 0.0f;
                State = EnemyState.Enter;
                ShowIndicator(true);
            }
        }
        else if (State == EnemyState.Enter)
        {
            // Enter lasts a single Tick, so the controller accepts the drag only after the
            // indicator has been placed.
            PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.DragTarget;
            State = EnemyState.Targeting;
        }
        else if (State == EnemyState.Battle)
        {
            if (GC_TB.CheckAllDied(EnemyIndex))
            {
                // Moving to Died stops the check, so ProcessStep is called once.
                State = EnemyState.Died;
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
    }
}
