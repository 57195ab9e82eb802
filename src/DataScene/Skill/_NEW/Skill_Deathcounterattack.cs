#define CRYPTO_ENABLE


public class Skill_Deathcounterattack : Skill
{
#if CRYPTO_ENABLE
    private CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_Deathcounterattack_Damage");
#endif
    private float fDamageRate
    {
#if CRYPTO_ENABLE
        get { return encrypted_fDamageRate.value; }
        set { encrypted_fDamageRate.value = value; }
#else
        get; set;
#endif
    }


	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fDamageRate = rs.Param_1 / 100.0f;
	}

	public override void Action()
	{}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}


	public override void PostTakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( Victim.bIsDied )
		{
			GC.Attack( Victim, Attacker, this );
			RemoveTarget( Owner );
		}
	}

	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		if( Victim.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss ||
		    SceneController.Mode == SceneController.EBattleMode.GuildTowerDefence ||
		    SceneController.Mode == SceneController.EBattleMode.TowerDefence )
			fDamage = 0;
		else
			fDamage = (float)(Victim.GetMaxHP() * fDamageRate);
		
		return true;
	}
}
