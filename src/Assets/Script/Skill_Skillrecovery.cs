/*
 * A passive that heals the owner a share of its max HP whenever one of the owner's active skills
 * starts running. MarkActive holds one flag per active skill so that each run heals only once. The
 * flag resets when that skill's remaining time is exactly zero.
 */
using UnityEngine;

public class Skill_Skillrecovery : Skill
{
	private CryptoFloat encrypted_fTakeHpRate = new CryptoFloat("Skill_Skillrecovery_HP");
	private float fTakeHpRate{
		get { return encrypted_fTakeHpRate.value; }
		set { encrypted_fTakeHpRate.value = value; }
	}
	bool[] MarkActive;

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		// Param_1 is a percentage: 20 becomes 0.2, healing 20% of max HP per trigger.
		fTakeHpRate = rs.Param_1/100f;
	}

	public override void Action()
	{
	
	}

	protected override void StartSkill ()
	{
		// Sized when the skill starts, so it matches the ActiveSkills count at that moment.
		MarkActive = new bool[Owner.ActiveSkills.Count];
	}

	protected override void Tick()
	{
		if( Owner.bIsDied )
			return;

		for (int i = 0; i < Owner.ActiveSkills.Count; i++)
		{
			if( MarkActive[i]==false&&Owner.ActiveSkills[i].GetSkillRemainTime()> 0f )
			{
				Owner.HealHP(Owner,Owner.GetMaxHP()*fTakeHpRate,false,this);
				MarkActive[i] = true;
			}
		}

		for (int i = 0; i < MarkActive.Length; i++)
		{
			if( MarkActive[i]==true&&Owner.ActiveSkills[i].GetSkillRemainTime()== 0f )
			{
				MarkActive[i] = false;
			}
		}
	}
}
