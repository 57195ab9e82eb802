/*
 * Drives the first tutorial battle, which has no drag indicator. Active shows the queued NPC line
 * and tooltip, can freeze time, spawns enemy group EnemyIndex and binds the player controller to
 * the first friendly unit. Each Tick asks the game controller whether that whole group is dead,
 * and once it is, the step calls the tutorial popup's ProcessStep.
 */
using UnityEngine;


public class TutorialStep_FirstBattle : TutorialStep
{
    GameController_Tutorial_BasicBattle GC_TB;
    PlayerController_Tutorial_BasicBattle PC_TB;

    /// <summary>
    /// Group number passed to SpawnEnemy and CheckAllDied; it must match in both calls for the step
    /// to finish.
    /// </summary>
    public int EnemyIndex = 0;

    float fDiedTime;

    public TutorialStep_FirstBattle(int InStepNum) : base(InStepNum)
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
            // A non-empty Argument is put into the localized text as a format argument.
            if (!string.IsNullOrEmpty(dm.Argument))
                Label_Guide.text = string.Format(Localization.Get(dm.LocalizeText), dm.Argument);
            else
                Label_Guide.text = Localization.Get(dm.LocalizeText);

            ResCreature res = ResouceManager.instance.GetRes(dm.NPC_ResIndex);
            // Name and portrait change only if the NPC resource exists.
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
            // Nothing in this step resets the time scale.
            Time.timeScale = 0.0f;
        }

        PC_TB = (PlayerController_Tutorial_BasicBattle)PC;

        GC_TB = (GameController_Tutorial_BasicBattle)GC;
        if (null != GC_TB)
        {
            GC_TB.SpawnEnemy(EnemyIndex);
        }

        if(null != PC_TB)
        {
            // The controller now acts for MyUnits[0], the unit the drag steps read through Owner.
            PC_TB.SetOwner(GC_TB.MyUnits[0]);
        }
    }

    public override void ShowIndicator(bool bShow)
    {
        // Only the base behaviour; there is no indicator to place.
        base.ShowIndicator(bShow);
    }

    public override void DeActive()
    {
        base.DeActive();

        if (null != PC_TB)
        {
            // Clears any tutorial mode from the controller when the step ends.
            PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.None;
        }
    }

    public override void Tick()
    {
        // Without the tutorial game controller the step never advances.
        if(null != GC_TB)
        {
            // ProcessStep is called on each Tick in which the whole group is dead.
            if(GC_TB.CheckAllDied(EnemyIndex))
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
    }
}
