/*
 * Grants the owner attack, defence and HP bonuses while a living unit on the owner's team matches
 * either of two resource indices. StartSkill adds the owner as a target. Tick rescans and toggles
 * bTurnOnSkill. The getters return the bonuses only while that flag is on.
 */
using UnityEngine;

public class Skill_unionpower2 : Skill
{
    /// <summary>
    /// True while the condition holds. Tick applies the HP top-up only when this flips from false
    /// to true.
    /// </summary>
    bool bTurnOnSkill = false;
    int UnitResIndex01;
    int UnitResIndex02;
    private CryptoFloat encrypted_fAttackRate = new CryptoFloat("Skill_unionpower2_Atk");
    float fAtkRate
    {
		get { return encrypted_fAttackRate.value;} 
		set {encrypted_fAttackRate.value = value;}
    }
    private CryptoFloat encrypted_fDefRate = new CryptoFloat("Skill_unionpower2_Def");
    float fDefRate
    {
		get { return encrypted_fDefRate.value;} 
		set {encrypted_fDefRate.value = value;}
    }
    private CryptoFloat encrypted_fHPRate = new CryptoFloat("Skill_unionpower2_HP");
    float fHPRate
    {
		get { return encrypted_fHPRate.value;} 
		set {encrypted_fHPRate.value = value;}
    }

    
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);
        
        bTurnOnSkill = false;
        // Param_1 and Param_2 are truncated to ints. Param_3 to Param_5 are percentages, so 20
        // becomes 0.2.
        UnitResIndex01 = (int)rs.Param_1;
        UnitResIndex02 = (int)rs.Param_2;
        fAtkRate = rs.Param_3 / 100.0f; 
        fDefRate = rs.Param_4 / 100.0f; 
        fHPRate = rs.Param_5 / 100.0f; 
		
		// Of the two union skills, only this one sets TickInterval, here to 1.
		TickInterval = 1f;
    }
	public override void Action()
	{
	}
    protected override void StartSkill()
    {
        bTurnOnSkill = false;
        AddTarget(Owner);
    }
	public override float GetHP(Unit ut)
	{
        if (bTurnOnSkill == true)
        {
            return fHPRate;
        }
        return 0;
	}
	public override float GetDefLevel(Unit ut)
	{
        if (bTurnOnSkill == true)
        {
            return fDefRate;
        }
        return 0;
	}
	
	public override float GetAttackLevel(Unit ut)
	{
		{
            if (bTurnOnSkill == true)
            {
                return fAtkRate;
            }
		}
		return 0f;
	}


	protected override void Tick()
	{
        bool bAktiveSkill = false;
        for( int i = 0; i < GC.GetUnitNum(); ++ i )
        {
            Unit ut = GC.GetUnit(i);
            if( ut.bIsDied == false
                && ut.GetTeamIndex() == Owner.GetTeamIndex()
              && (ut.ResIndex == UnitResIndex01 || ut.ResIndex == UnitResIndex02) )
            {
                bAktiveSkill = true;
                break;
            }
        }
        
        if( bAktiveSkill == true )
        {
            if (bTurnOnSkill == false)
            {
                // Current HP rises by fHPRate of max HP each time the condition turns on; for
                // example, 0.2 of 1500 adds 300. Losing the condition does not remove it, so it
                // can be granted again later.
                Owner.fHP = Owner.fHP + (Owner.GetMaxHP() * fHPRate);
                bTurnOnSkill = true;
            }
        }
        else
        {
            // With the flag off, GetHP, GetDefLevel and GetAttackLevel all return 0.
            bTurnOnSkill = false;
        }
	}

    
    
}
