/*
 * Creates a unit's attack and skill effect objects from effect IDs through ResouceManager resource
 * paths. Each object is parented to this object's parent with identity local rotation, zero local
 * position and unit scale, then left inactive. The number of attack slots comes from the unit's
 * AtkFrequency, and the number of skill slots equals the length of SkillEffectID.
 */
using UnityEngine;

public class EffectUnit : MonoBehaviour {
	
	public GameObject[] EffAttackTrail;
	public GameObject[] EffSkillTrail;

	public int[] SkillEffectID = new int[2] { 0, 0 };
	public int[] AttackEffectID = new int[2] { 0, 0 };

	public void InitUnitEffect(Unit ut)
	{
		// The cast truncates AtkFrequency. With a frequency of 3 and two attack IDs, there are
		// three slots and the last stays null.
		EffAttackTrail = new GameObject[(int)ut.Res_Creature.AtkFrequency];
		EffSkillTrail = new GameObject[SkillEffectID.Length];

		if( AttackEffectID.Length > 0 )
		{
			for( int i = 0; i < EffAttackTrail.Length; ++i )
			{
				// A slot stays null when there is no matching ID or the ID is zero or less.
				if( AttackEffectID.Length > i && AttackEffectID[i] > 0 )
				{
					string sAttackEffectPath = ResouceManager.instance.GetResEffect(AttackEffectID[i]).ResEffectPath;
					EffAttackTrail[i] = Instantiate(Resources.Load(sAttackEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
					EffAttackTrail[i].transform.parent = transform.parent;
					EffAttackTrail[i].transform.localRotation = Quaternion.identity;
					EffAttackTrail[i].transform.localPosition = Vector3.zero;
					EffAttackTrail[i].transform.localScale = Vector3.one;

					EffAttackTrail[i].SetActive(false);
				}
			}
		}

		if( SkillEffectID.Length > 0 )
		{
			for( int i = 0; i < SkillEffectID.Length; ++i )
			{
				// Skill IDs of zero or less leave their slot null.
				if( SkillEffectID[i] > 0 )
				{
					EffSkillTrail[i] = Instantiate(Resources.Load(ResouceManager.instance.GetResEffect(SkillEffectID[i]).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
					EffSkillTrail[i].transform.parent = transform.parent;
					EffSkillTrail[i].transform.localRotation = Quaternion.identity;
					EffSkillTrail[i].transform.localPosition = Vector3.zero;
					EffSkillTrail[i].transform.localScale = Vector3.one;
					
					EffSkillTrail[i].SetActive(false);
				}
			}
		}

	}
}
