/*
 * Skill with only base initialisation and a Tick that does nothing.
 */
using UnityEngine;

public class Skill_Heroup : Skill
{
    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);
    }

    override protected	void  Tick()
    {

    }
}
