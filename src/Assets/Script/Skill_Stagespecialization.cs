/*
 * Grants the owner an attack level rate of Param_2 percent, but only when the loaded scene name
 * contains the map name chosen from MapNames by Param_1. In any other scene no target is added at
 * start.
 */
using UnityEngine;

public class Skill_Stagespecialization : Skill
{
	string[] MapNames=new string[]{"Alpheim","Muspelheim","Jotunnheim","cemetery","Jotunnheim"};
	private CryptoFloat encrypted_fAttackLevelRate = new CryptoFloat("Skill_Stagespecialization_Level");
	private float fAttackLevelRate{
		get { return encrypted_fAttackLevelRate.value; }
		set { encrypted_fAttackLevelRate.value = value; }
	}
	int MapIndex;
	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		// Used as an index into MapNames, so it must lie between 0 and 4.
		MapIndex = (int)rs.Param_1;
		fAttackLevelRate = rs.Param_2/100f;
	}
	
	public override void Action()
	{}

	protected override void StartSkill ()
	{
		// Application.loadedLevelName is the older Unity call for the active scene name.
		string curmapname = Application.loadedLevelName;
		if(curmapname.Contains(MapNames[MapIndex]) )
		{
			AddTarget(Owner,null);
		}
	}

	public override float GetAttackLevel(Unit ut)
	{
		return fAttackLevelRate;
	}
}
