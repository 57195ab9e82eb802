using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 없음
/// </summary>
public class Skill_Empty : Skill
{
    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        // Both intervals are fixed at 5 seconds. Action is empty, so this skill has no effect of
        // its own.
        TickInterval = 5.0f;
        TickTime_AutoAI = 5.0f;
    }

    // 실제 사용
    public override void Action()
    {
    }
    #endregion
}
