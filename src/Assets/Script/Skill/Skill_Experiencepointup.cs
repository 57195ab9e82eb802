using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 경험치 획득량 +10%
/// </summary>
public class Skill_Experiencepointup : Skill
{
    #region Variables

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        // Only base setup runs here. Tick is empty, so this class applies no effect itself.
        base.Init( rs, strAnim, InOwner, InGC );
    }

    // 틱이벤트
    protected override void Tick()
    {
    }
    #endregion
}
