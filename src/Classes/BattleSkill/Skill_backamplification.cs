/*
 * A Skill subclass with no members; all behaviour comes from Skill.
 */
using UnityEngine;

public class Skill_backamplification : Skill
{
}
