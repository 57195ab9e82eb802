/*
 * Holds skill, skill tree and antique skill tables; each setter copies its list into a new array
 * of the same length, replacing the old one.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillDataStorage : MonoBehaviour
{
	public ResSkill[] data;
    public ResSkillTree[] treeData;
    public ResAntiqueSkill[] antiqueSkillData;

	public void SetData( List<ResSkill> inData )
	{
		data = null;
		data = new ResSkill[inData.Count];

		for (int i = 0; i < inData.Count; ++i)
		{
			data[i] = inData[i];
		}
	}

	/// <summary>
	/// Counts only the skill table, not tree or antique entries.
	/// </summary>
	public int GetNum()
	{
		return data.Length;
	}

    public void SetSkillTreeData( List<ResSkillTree> inData )
    {
        treeData = null;
        treeData = new ResSkillTree[inData.Count];

        for (int i = 0; i < inData.Count; ++i)
        {
            treeData[i] = inData[i];
        }
    }

	public void SetAntiqueSkillData( List<ResAntiqueSkill> inData )
	{
		antiqueSkillData = null;
		antiqueSkillData = new ResAntiqueSkill[inData.Count];

		for (int i = 0; i < inData.Count; ++i)
		{
			antiqueSkillData[i] = inData[i];
		}
	}
}
