/*
 * Drives the boss panel. InitSkillUI must run first to find the cry-step label and active skill
 * set under the given transform. AddBoss shows the skill set and binds it to a boss, and
 * RemoveBoss clears the boss and hides the label's parent. The cry-step display does nothing while
 * no boss is set.
 */
using UnityEngine;

public class BossActiveSkillDisplayComp
{
    // != null 은 dead 상태가 아닌 상태임.
    private Unit BossUnit = null;

    private UILabel LbBossCryStep = null;
    private UIActiveSkillSet ActiveSkillSet = null;

    public void InitSkillUI(Transform InTrBossStatus)
    {
        LbBossCryStep = InTrBossStatus.FindChild("BossHPBar/SpGuildTitle/LbCryStep").GetComponent<UILabel>();
        LbBossCryStep.cachedGameObject.SetActive(false);

        ActiveSkillSet = InTrBossStatus.FindChild("BossStatus/SkillSet").GetComponent<UIActiveSkillSet>();
    }

    public void AddBoss(Unit InBoss, GameController InGC)
    {
        ActiveSkillSet.transform.parent.gameObject.SetActive(true);
        ActiveSkillSet.SetOwner(InBoss, InGC);
        BossUnit = InBoss;
    }

    public void RemoveBoss()
    {
        BossUnit = null;
        LbBossCryStep.cachedTransform.parent.gameObject.SetActive(false);
    }

    public void Update_SkillUI()
    {
        ActiveSkillSet.Update();
    }

    public void Update_DisplayBossCryStep(float InCryStep)
    {
        if (BossUnit == null) return;

        // The float is truncated toward zero: 2.7 shows as a colored "2", while any value below 1,
        // such as 0.9, hides the label. Steps of 5 and above share the default color.
        int CrySetp = (int)InCryStep;

        if (CrySetp > 0)
        {
            if (LbBossCryStep.cachedGameObject.activeSelf == false)
            {
                LbBossCryStep.cachedGameObject.SetActive(true);
            }

            // The shared stringBuilder is emptied before and after use, so it is left empty for
            // the next caller.
            Utility.Game.stringBuilder.Length = 0;
            switch (CrySetp)
            {
                case 1: Utility.Game.stringBuilder.Append("[00F300]"); break; // 초록색
                case 2: Utility.Game.stringBuilder.Append("[FFFF00]"); break; // 노랑색
                case 3: Utility.Game.stringBuilder.Append("[00BFFF]"); break; // 하늘색
                case 4: Utility.Game.stringBuilder.Append("[FFA500]"); break; // 주황색
                default: Utility.Game.stringBuilder.Append("[FF0000]"); break; // 붉은색
            }
            Utility.Game.stringBuilder.AppendFormat("{0}", CrySetp);

            LbBossCryStep.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
        else
        {
            if (LbBossCryStep.cachedGameObject.activeSelf == true)
            {
                LbBossCryStep.cachedGameObject.SetActive(false);
            }
        }
    }


    public Skill GetActiveBossSkill(int InIndex)
    {
        return ActiveSkillSet.GetActiveSkill(InIndex);
    }
}
