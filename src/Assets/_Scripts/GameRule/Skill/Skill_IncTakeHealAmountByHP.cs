/// <summary>
/// Boosts heal amounts passed to PreHeal in proportion to the owner's missing health fraction. Init
/// turns Param_1 from a percentage into a rate, StartSkill adds the owner as its target, and heals
/// where helper and target are the same unit are left unchanged.
/// </summary>
public class Skill_IncTakeHealAmountByHP : Skill
{
	private CryptoFloat	encrypted_fHealRate	= new CryptoFloat( "Skill_IncTakeHealAmountByHP_HP" );
	private float		fHealRate { get { return encrypted_fHealRate.value; } set { encrypted_fHealRate.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fHealRate	= rs.Param_1 / 100.0f;
	}
	public override void Action()
	{
	}
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	public override void PreHeal( Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk )
	{
		if( InHelper == InTarget )
			return;
		// 자신의 체력비율이 낮을수록 치유량 증가
		float	fRate	= UnityEngine.Mathf.Clamp( 1 - Owner.GetHPRate(), 0.0f, 1.0f );
		// Example: rate 0.5 with the owner at 40% HP gives fRate 0.6, so a heal of 100 becomes 100
		// + 100*0.5*0.6 = 130; at full HP fRate is 0 and the heal is unchanged.
		fHealAmount	+= fHealAmount * fHealRate * fRate;
	}
}
