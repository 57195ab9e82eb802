/*
 * Passive lifesteal. StartSkill registers the owner as a target, and PostAttack heals the owner by
 * a fixed fraction of the damage each of its own attacks deals.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: HP Suck
/// </summary>
public class Skill_Eternalbloodsucking : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fHealHPDamage = new CryptoFloat( "Skill_Eternalbloodsucking_Damage" );

    private float fHealHPDamage { get { return encrypted_fHealHPDamage.value; } set { encrypted_fHealHPDamage.value = value; } }

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        // Converts percent to a fraction: a Param_1 of 20 gives 0.2.
        fHealHPDamage = rs.Param_1 / 100f;
    }

    // 실제 사용
    public override void Action()
    {
    }

    // 시스템 액션
    protected override void StartSkill()
    {
        AddTarget( Owner );             // 본인 시작
    }

    // 공격후 실행
    public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
    {
        // Hits made by other units are ignored.
        if ( Attacker == Owner )
        {
            // A 150-damage hit at 0.2 heals 30 HP.
            float fHealHP = fDamage * fHealHPDamage;
            Attacker.HealHP( Attacker, fHealHP, false, this );
        }
    }
    #endregion
}
