/*
 * A passive with the owner as its only target. When the battle begins, it sets the global cooldown
 * end time of the opposing team to fForSeconds plus 0.1 seconds.
 */
using UnityEngine;

public class Skill_Silence : Skill
{
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_forceshowing_For");

    private float fForSeconds{
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }
	
	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner,InGC);
		fForSeconds = rs.Param_1;
	}

	protected override void StartSkill ()
	{
		AddTarget(Owner,null);
	}

    public override void Action()
    {

    }

    public override void StartBattleState(GameController.BattleState State)
    {
        if (State == GameController.BattleState.BattleBegin)
        {
            // 1 minus the team index picks the other team when indices are 0 and 1: owner team 0
            // gives team 1.
            GC.SetGlobalCoolDownEndTime((1 - Owner.GetTeamIndex()), fForSeconds + 0.1f);
        }
    }
}
