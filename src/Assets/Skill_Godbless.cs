/*
 * Godbless: an instant self-heal of a fraction of max HP, with an AI use chance that rises as
 * health falls.
 */
using UnityEngine;

public class Skill_Godbless : Skill
{
	private  CryptoFloat	encrypted_fHealAmountRate = new CryptoFloat("Skill_Godbless_Heal");
	private float fHealAmountRate
	{
		get {
			return encrypted_fHealAmountRate.value;
		}
		set {
			encrypted_fHealAmountRate.value = value;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);

		fHealAmountRate = rs.Param_1 / 100.0f;

		Singleton<EffectPool>.instance.ForcePrecache( 1013, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1014, 1 );
	}

	// AI에서 스킬을 사용할 수 있는지(1vs1)
	public override bool IsUsableAI() 
	{
		if(!base.IsUsableAI()) return false;
		
		// Below 30% HP the roll argument is 800, below 90% it is 500, and otherwise it stays 0.
		int	iRand = 0;
		
		if(Owner.fHP / Owner.GetMaxHP() < 0.3f)
		{
			iRand = 800;
		}
		else if(Owner.fHP / Owner.GetMaxHP() < 0.9f)
		{
			iRand = 500;
		}
		bool	bUse = Utility.Math.IsInRandom(iRand);
		return bUse;
	}
	
	public override void Active()
	{
		base.Active();
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1013, Owner.gameObject, true, 0 );
		ef.PlayEffect( Owner.transform.localPosition );
			
		Effect ef2 = Singleton<EffectPool>.instance.GetEffect( 1014, Owner.gameObject, true, 0 );
		ef2.PlayEffect( Owner.transform.localPosition );
		
		// Param_1 = 25 with max HP 800 heals 200.
		Owner.HealHP(Owner, Owner.GetMaxHP() * fHealAmountRate, false, this);
	}
}
