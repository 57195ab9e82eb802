/*
 * Adds the living allies present at start, the owner included, as targets and grants them a move
 * speed rate of Param_1 percent. The bonus reads 0 once the owner has died.
 */
using UnityEngine;

public class Skill_Speedupaura : Skill
{
	private CryptoFloat encrypted_fMoveSpeedRate = new CryptoFloat("Skill_Speedupaura_Speed");
	private float fMoveSpeedRate{
		get { return encrypted_fMoveSpeedRate.value; }
		set { encrypted_fMoveSpeedRate.value = value; }
	}

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fMoveSpeedRate = rs.Param_1/100f;
	}

	protected override void StartSkill ()
	{
		// Allies that appear or revive later are not added by this method.
		for(int i=0;i<GC.GetUnitNum();++i)
		{
			Unit ut = GC.GetUnit(i);
			if( ut.GetTeamIndex()==Owner.GetTeamIndex() && ut.bIsDied==false)
			{
				AddTarget(ut,null);
			}
		}
	}
	
	public override void Action()
	{}
	
	public override float GetMoveSpeed(Unit ut)
	{
		if(Owner.bIsDied)
		{
			return 0f;
		}
		return fMoveSpeedRate;
	}

}
