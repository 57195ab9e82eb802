/*
 * Boss modifiers for tower-defence play. StartSkill registers the owner as a target only in
 * GuildTowerDefence or TowerDefence mode. PreAttack raises damage dealt, TakeDamage lowers damage
 * taken, and GetAttackSpeed reports an attack-speed rate.
 */
using UnityEngine;

public class Skill_bossspecialize : Skill
{
    CryptoFloat encrypted_fDmgDecRate = new CryptoFloat("Skill_bossspecialize_DmgDecRate");   // 본인이 받는 데미지 감소율
    CryptoFloat encrypted_fDmgRate = new CryptoFloat("Skill_bossspecialize_DmgRate");         // 본인이 입히는 데미지 증가율
    CryptoFloat encrypted_fAtkSpeed = new CryptoFloat("Skill_bossspecialize_AtkSpeed");             // 본인의 공격 속도

    private float fDmgDecRate
    {
        get
        {
            return encrypted_fDmgDecRate.value;
        }
        set
        {
            encrypted_fDmgDecRate.value = value;
        }
    }

    private float fDmgRate
    {
        get
        {
            return encrypted_fDmgRate.value;
        }
        set
        {
            encrypted_fDmgRate.value = value;
        }
    }

    private float fAtkSpeed
    {
        get
        {
            return encrypted_fAtkSpeed.value;
        }
        set
        {
            encrypted_fAtkSpeed.value = value;
        }
    }

    #region 상속관계 함수들
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is negated while Param_2 and Param_3 are used as given, so 20, 10 and 25 give
        // -0.2, 0.1 and 0.25.
        fDmgDecRate = rs.Param_1*(-1.0f)/100.0f;
        fDmgRate = rs.Param_2/100.0f;
        fAtkSpeed = rs.Param_3/100.0f;
    }

    public override void Action()
    {
    }

    protected override void StartSkill()
    {
        // In any other mode no target is added.
        if (SceneController.Mode != SceneController.EBattleMode.GuildTowerDefence
            && SceneController.Mode != SceneController.EBattleMode.TowerDefence)
            return;

        AddTarget(Owner, null);
    }

    public override void PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // With fDmgRate 0.1, a 100 hit becomes 110.
        fDamage = fDamage + fDamage * fDmgRate;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // fDmgDecRate is negative, so with -0.2 an incoming 100 becomes 80.
        fDamage = fDamage + fDamage * fDmgDecRate;

        return true;
    }

    /// <summary>
    /// Returns the rate for whichever unit is asked about.
    /// </summary>
    public override float GetAttackSpeed(Unit ut)
    {
        return fAtkSpeed;
    }
    #endregion
}
