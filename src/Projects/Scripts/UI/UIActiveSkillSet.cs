/*
 * Drives the active-skill bar of one unit. Awake finds each slot's widgets by the naming pattern
 * "ActiveSkill{n}", with the slot count taken from the children of "Background". SetOwner picks
 * which skills fill the slots, boss-type skills for boss units or all active skills otherwise,
 * shows that many slots, hides the rest, and retargets every UIButtonMessage at the
 * GameController. Each frame Update turns the buttons on or off by whether the owner can be
 * controlled and draws each slot's cooldown as the longest of the skill, team-global and unit
 * cooldowns, lighting an effect when it reaches zero. Slot i always maps to SkillPtrList[i], which
 * GetActiveSkill returns.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public class UIActiveSkillSet : MonoBehaviour
{
	void Awake()
	{
		// Every per-slot array gets this same length, so one index addresses the same slot in all
		// of them.
		int UISlotCount = transform.FindChild("Background").GetChildCount();

		UI_ActiveSkills = new UISprite[UISlotCount];
		// The builder is shared through Utility.Game, so it is cleared before each loop and after
		// every lookup.
		Utility.Game.stringBuilder.Length = 0;
		for (int i = 0; i < UI_ActiveSkills.Length; ++i)
		{
			Utility.Game.stringBuilder.AppendFormat("ActiveSkill{0}", i + 1);
			UI_ActiveSkills[i] = transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UISprite>() as UISprite;
			Utility.Game.stringBuilder.Length = 0;
		}

		UI_Button_ActiveSkills = new UIButton[UISlotCount];
		Utility.Game.stringBuilder.Length = 0;
		for (int i = 0; i < UI_Button_ActiveSkills.Length; ++i)
		{
			Utility.Game.stringBuilder.AppendFormat("ActiveSkill{0}", i + 1);
			UI_Button_ActiveSkills[i] = transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UIButton>() as UIButton;
			// Buttons start disabled; Update enables them once the owner can be controlled.
			UI_Button_ActiveSkills[i].enabled = false;
			Utility.Game.stringBuilder.Length = 0;
		}

		UI_ActiveSkills_CoolTime = new UISprite[UISlotCount];
		Utility.Game.stringBuilder.Length = 0;
		for (int i = 0; i < UI_ActiveSkills_CoolTime.Length; ++i)
		{
			Utility.Game.stringBuilder.AppendFormat("ActiveSkill{0}_CoolTime", i + 1);
			UI_ActiveSkills_CoolTime[i] = transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UISprite>() as UISprite;
			Utility.Game.stringBuilder.Length = 0;
		}

		SkillActiveEffect = new GameObject[UISlotCount];
		Utility.Game.stringBuilder.Length = 0;
		for (int i = 0; i < SkillActiveEffect.Length; ++i)
		{
			Utility.Game.stringBuilder.AppendFormat("PanelAutoSkillEffect{0}", i+1);
			Transform Obj = transform.FindChild(Utility.Game.stringBuilder.ToString());
			// The effect object is optional per slot; missing ones stay null and are checked
			// before use.
			if (Obj != null)
			{
				SkillActiveEffect[i] = Obj.gameObject;
				SkillActiveEffect[i].SetActive(false);
			}
			Utility.Game.stringBuilder.Length = 0;
		}

		// Remaining cooldown of each slot from the last frame, used to catch the moment it drops
		// to zero.
		fOldRemainTime = new float[UISlotCount];

		UILabel_ActiveSkills_CoolTime = new UILabel[UISlotCount];
		Utility.Game.stringBuilder.Length = 0;
		for (int i = 0; i < UILabel_ActiveSkills_CoolTime.Length; ++i)
		{
			Utility.Game.stringBuilder.AppendFormat("ActiveSkill{0}_CoolTime_Label", i + 1);
			UILabel_ActiveSkills_CoolTime[i] = transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>() as UILabel;
			Utility.Game.stringBuilder.Length = 0;
		}

		Background_Skill = new GameObject[UISlotCount];
		Utility.Game.stringBuilder.Length = 0;
		for (int i = 0; i < Background_Skill.Length; ++i)
		{
			Utility.Game.stringBuilder.AppendFormat("Background/Background{0}", i + 1);
			Background_Skill[i] = transform.FindChild(Utility.Game.stringBuilder.ToString()).gameObject;
			Utility.Game.stringBuilder.Length = 0;
		}
	}

	private UISprite[] UI_ActiveSkills = null;
	private UIButton[] UI_Button_ActiveSkills = null;
	private UISprite[] UI_ActiveSkills_CoolTime = null;
    private GameObject[] SkillActiveEffect = null;
	private float[] fOldRemainTime = null;
    private UILabel[] UILabel_ActiveSkills_CoolTime = null;
	private GameObject[] Background_Skill = null;

	private GameController GC = null;
	private Unit Owner = null;
	
	/// <summary>
	/// Points every UIButtonMessage under this object at the controller's GameObject; a null
	/// controller is stored but no buttons are retargeted.
	/// </summary>
	void SetGC(GameController InGC)
	{
		UIButtonMessage[] ButtonComps = this.gameObject.GetComponentsInChildren<UIButtonMessage>();
		
		GC = InGC;
		
		if( GC != null )
		{
			foreach( UIButtonMessage ButtonComp in ButtonComps )
			{
				ButtonComp.target = ( ( Component )GC ).gameObject;
			}
		}
	}
	
	private List<Skill> SkillPtrList = new List<Skill>();
	public void SetOwner(Unit InOwner, GameController InGC)
	{
		Owner = InOwner;
		
		// Buttons are retargeted only when the controller actually changes.
		if (GC != InGC)
		{
			SetGC(InGC);
		}

		SkillPtrList.Clear();
		// Boss units show only skills of the Boss action type, auto skills first and then active
		// skills; any other unit shows all its active skills in order.
		if ((InOwner.Res_Creature.CharType == ResCreature.eCharacterType.Boss) ||
			(InOwner.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss))
		{
			for (int i = 0; i < InOwner.AutoSkills.Count; ++i )
			{
				if (InOwner.AutoSkills[i].Res_Skill.Type == ResSkill.eActionType.Boss)
				{
					SkillPtrList.Add( InOwner.AutoSkills[i] );
				}
			}
			for (int i = 0; i < InOwner.ActiveSkills.Count; ++i)
			{
				if (InOwner.ActiveSkills[i].Res_Skill.Type == ResSkill.eActionType.Boss)
				{
					SkillPtrList.Add( InOwner.ActiveSkills[i] );
				}
			}
		}
		else
		{
			SkillPtrList.AddRange(Owner.ActiveSkills);
		}

		// Extra skills beyond the slot count are not shown and unused slots are hidden: with 5
		// slots and 3 skills, slots 0 to 2 are set and 3 and 4 hidden.
		int NumActive = Mathf.Min(SkillPtrList.Count, UI_ActiveSkills.Length);
		int idx = 0;
		for (; idx < NumActive; ++idx)
		{
			SetActiveSkill(idx);
		}

		for (; idx < UI_ActiveSkills.Length; ++idx)
		{
			HideActiveSkill(idx);
		}
	}

	public void Update()
	{
		if (Owner == null)
			return;

		// Each loop stops at the first button already in the wanted state, which relies on the
		// buttons always being switched together.
		if (Owner.AICtrl.IsCanControl() == true)
		{
			for (int i = 0; i < UI_Button_ActiveSkills.Length; ++i)
			{
				if (UI_Button_ActiveSkills[i].enabled == false)
				{
					UI_Button_ActiveSkills[i].enabled = true;
				}
				else
				{
					break;
				}
			}
		}
		else
		{
			for (int i = 0; i < UI_Button_ActiveSkills.Length; ++i)
			{
				if (UI_Button_ActiveSkills[i].enabled == true)
				{
					UI_Button_ActiveSkills[i].enabled = false;
				}
				else
				{
					break;
				}
			}
		}

		// The longer of the team-global and unit cooldowns is used, with its own total: global
		// ending in 1.2 s and unit in 3 s gives 3 s remaining over the unit cool time.
		float GlobalCoolTimeRemain = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
		float GlobalCoolTime = GC.GetGlobalCoolTime(Owner.GetTeamIndex());

		float UnitCoolRemainTime = Owner.GetUnitCoolDownEndTime() - Time.time;
		if (GlobalCoolTimeRemain < UnitCoolRemainTime)
		{
			GlobalCoolTimeRemain = UnitCoolRemainTime;
			GlobalCoolTime = Owner.GetUnitCoolTime();
		}
		
		float RemainTime = 0;
		float CoolTime = 0;
		int NumShown = Mathf.Min(SkillPtrList.Count, fOldRemainTime.Length);
		for (int i = 0; i < NumShown; ++i)
		{
			GetSkill_CoolTime(i, ref RemainTime, ref CoolTime);

			// When the shared cooldown outlasts the skill's own, the slot shows the shared one,
			// with its total as the divisor for the fill.
			if (RemainTime < GlobalCoolTimeRemain)
			{
				RemainTime = GlobalCoolTimeRemain;
				CoolTime = GlobalCoolTime;
			}
			
			// The effect is switched on only on the frame the remaining time goes from nonzero to
			// zero; it is not switched off here.
			if (fOldRemainTime[i] != 0 && RemainTime == 0)
			{
                if(SkillActiveEffect[i] != null)
                {
				    SkillActiveEffect[i].SetActive(true);
                }
			}
			fOldRemainTime[i] = RemainTime;
			if( RemainTime > 0 )
			{
				// Fill is the share still to wait and the label rounds up: 2.5 s left of 10 gives
				// 0.25 and "3".
				UI_ActiveSkills_CoolTime[i].fillAmount = RemainTime / CoolTime;
			}
			else
			{
				UI_ActiveSkills_CoolTime[i].fillAmount = 0f;
			}
			string CoolTimeText;
			if( UI_ActiveSkills_CoolTime[i].fillAmount > 0 )
			{
				CoolTimeText = Mathf.CeilToInt( RemainTime ).ToString();
			}
			else
			{
				CoolTimeText = string.Empty;
			}
			UILabel_ActiveSkills_CoolTime[i].text = CoolTimeText;
		}
	}

	/// <summary>
	/// Remaining time is cool time minus the time since the skill's StartTime, or 0 once that
	/// interval exceeds it: cool time 8 started 5 s ago gives 3.
	/// </summary>
	void GetSkill_CoolTime(int iIndex, ref float fRemainTime, ref float fCoolTime)
	{
		fCoolTime = SkillPtrList[iIndex].Res_Skill.CoolTime;
		float IntervalTime = Time.time - SkillPtrList[iIndex].StartTime;
		if (IntervalTime > fCoolTime)
		{
			fRemainTime = 0;
		}
		else
		{
			fRemainTime = fCoolTime - IntervalTime;
		}
	}


	/// <summary>
	/// Applies the same cooldown rule as Update once, when the slot is assigned, and also sets the
	/// skill icon and shows the slot's background.
	/// </summary>
	private void SetActiveSkill( int InIndex )
	{
		if (Owner == null)
			return;

		if (Background_Skill[InIndex] != null)
		{
			Background_Skill[InIndex].SetActive(true);
		}

		UI_ActiveSkills[InIndex].gameObject.SetActive( true );
		float GlobalCoolTimeRemain = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
		float GlobalCoolTime = GC.GetGlobalCoolTime(Owner.GetTeamIndex());

		float RemainTime = 0;
		float CoolTime = 0;
		GetSkill_CoolTime(InIndex, ref RemainTime, ref CoolTime);
		if (RemainTime < GlobalCoolTimeRemain)
		{
			RemainTime = GlobalCoolTimeRemain;
			CoolTime = GlobalCoolTime;
		}

		ResSkill Skill = SkillPtrList[InIndex].Res_Skill;
		UI_ActiveSkills[InIndex].spriteName = Skill.IconName;

		float CoolTimeFill = 0;
		if( RemainTime > 0 )
		{
			CoolTimeFill = RemainTime / CoolTime;
		}

		UI_ActiveSkills_CoolTime[InIndex].fillAmount = CoolTimeFill;

		string CoolTimeText;
		if( CoolTimeFill > 0 )
		{
			CoolTimeText = Mathf.CeilToInt( RemainTime ).ToString();
		}
		else
		{
			CoolTimeText = string.Empty;
		}
		UILabel_ActiveSkills_CoolTime[InIndex].text = CoolTimeText;
	}
	
	/// <summary>
	/// Clears the icon, fill, text and background of a slot that has no skill, checking each widget
	/// for null.
	/// </summary>
	private void HideActiveSkill( int InIndex )
	{
		if( UI_ActiveSkills[InIndex] != null )
		{
			UI_ActiveSkills[InIndex].spriteName = string.Empty;
			UI_ActiveSkills[InIndex].gameObject.SetActive( false );
		}
		
		if( UI_ActiveSkills_CoolTime[InIndex] != null )
		{
			UI_ActiveSkills_CoolTime[InIndex].fillAmount = 0;
		}

		if( UILabel_ActiveSkills_CoolTime[InIndex] != null )
		{
			UILabel_ActiveSkills_CoolTime[InIndex].text = string.Empty;
		}

		if (Background_Skill[InIndex] != null)
		{
			Background_Skill[InIndex].SetActive(false);
		}
	}

	/// <summary>
	/// Returns null for an index past the skills assigned, such as a hidden slot.
	/// </summary>
	public Skill GetActiveSkill(int InIndex)
	{ 
		if (SkillPtrList.Count <= InIndex)
		{
			return null;
		}
		return SkillPtrList[InIndex];
	}
}
