/*
 * Attack bonus that grows over time. StartSkill sets the bonus to the starting rate and registers
 * the owner. Tick adds fIncRate every fTickSeconds while the owner lives, and GetAttackLevel
 * reports the current value. Revive on the owner restarts the growth from zero.
 */
using UnityEngine;

public class Skill_Herobattle_all : Skill
{
    CryptoFloat encrypted_fIncAtkRate = new CryptoFloat("Skill_Bosscry_IncAtkRate");
    CryptoFloat encrypted_fStartAtkRate = new CryptoFloat("Skill_Bosscry_StartAtkRate");
    CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Bosscry_Tick");
    CryptoFloat encrypted_fIncRate = new CryptoFloat("Skill_Bosscry_IncRate");

    bool	    bActiveSpeed;

    float    fIncAtkRate
    {
        get { return encrypted_fIncAtkRate.value;}
        set { encrypted_fIncAtkRate.value = value;}
    }
    float        fStartAtkRate
    {
        get { return encrypted_fStartAtkRate.value;}
        set { encrypted_fStartAtkRate.value = value;}
    }
    float            fTickSeconds
    {
        get { return encrypted_fTickSeconds.value;}
        set { encrypted_fTickSeconds.value = value;}
    }
    float            fIncRate
    {
        get { return encrypted_fIncRate.value;}
        set { encrypted_fIncRate.value = value;}
    }

    float TickTime;

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Example: Param_1 = 10, Param_2 = 3 and Param_3 = 5 give 0.10 at start, 0.15 after 3
        // seconds and 0.20 after 6 seconds.
        fStartAtkRate = rs.Param_1/100.0f;
        fTickSeconds = rs.Param_2;
        fIncRate = rs.Param_3/100.0f;
    }

    override protected    void    StartSkill()
    {
        fIncAtkRate = fStartAtkRate;
        TickTime = Time.time;
        AddTarget( Owner, null );
    }

    override public void	Action()
    {

    }

    override public    float   GetAttackLevel(Unit ut)
    {
        return fIncAtkRate;
    }

    public override void Revive(Unit ut)
    {
        if( ut == Owner )
        {
            // After a revival the bonus restarts at 0, not at the starting rate, and TickTime is
            // reset so no increments are owed for the time spent dead.
            fIncAtkRate = 0;
            TickTime = Time.time;
        }
    }

    override protected	void	Tick()
    {
        // The bonus does not grow while the owner is dead.
        if( Owner.bIsDied == true )
        {
            return;
        }

        if( (TickTime + fTickSeconds) <= Time.time )
        {
            fIncAtkRate += fIncRate;
            TickTime += fTickSeconds;
        }
    }
}
