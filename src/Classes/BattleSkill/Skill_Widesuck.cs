/*
 * Turns attack damage into healing for the owner's team. At start, every living same-team creature
 * becomes a target. After each attack, the unit returned by GC.FindLowHealthUnit for the owner's
 * team is healed by a share of that attack's damage. Tick picks that unit again, so the heal
 * follows whoever it currently returns.
 */
using UnityEngine;

public class Skill_Widesuck : Skill
{
    CryptoFloat encrypted_fHealRate = new CryptoFloat("Skill_Meleepowerheal_HealRate");        // 스킬 기본 힐율

    private float fHealRate
    {
        get
        {
            return encrypted_fHealRate.value;
        }
        set
        {
            encrypted_fHealRate.value = value;
        }
    }
    
    Unit LowHealthUnit;
    
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is a percentage, e.g. 30 becomes 0.3, so a 100-damage hit heals 30.
        fHealRate = rs.Param_1/100.0f;

        LowHealthUnit = null;
    }
    
    public override void Action()
    {
    }
    
    protected override void StartSkill()
    {
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit un = GC.GetUnit(i);

            // 같은 팀이고 죽지 않은 유닛들중 노말 유닛들만 타겟으로 한다
            if (un.GetTeamIndex() != Owner.GetTeamIndex())
                continue;

            if (un.bIsDied == true)
                continue;

            if (false == un.bCreature)
                continue;

            AddTarget(un, null);
        }
        
        // Stays null when no unit is returned, and PostAttack then skips healing.
        LowHealthUnit = GC.FindLowHealthUnit(Owner.GetTeamIndex());
    }

    public override void PostAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        if (LowHealthUnit != null)
        {
            LowHealthUnit.HealHP(Attacker, fDamage * fHealRate, false, this);
        }
    }
    
    protected override void Tick()
    {
        LowHealthUnit = GC.FindLowHealthUnit(Owner.GetTeamIndex());
    }
}
