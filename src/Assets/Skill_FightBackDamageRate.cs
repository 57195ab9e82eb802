/*
 * Skill_FightBackDamageRate declares no members of its own; all of its behaviour comes from Skill.
 */
using UnityEngine;

public class Skill_FightBackDamageRate : Skill
{	
}
