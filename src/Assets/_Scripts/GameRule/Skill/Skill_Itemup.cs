/*
 * Skill with only base initialisation; Tick is overridden to do nothing.
 */
using UnityEngine;

public class Skill_Itemup : Skill
{
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
	}

	protected override void Tick(){}
}
