/*
 * Shows a creature's detail window: grade, level-scaled stats, skill icons with tooltips, the
 * name, and its 3D model through Hero3DViewer. Awake caches every widget by child path, so
 * SetUnitResInfo can then fill the labels and swap the model in one call. Race and passive skill
 * slots only change visibility and keep the default icons set in InitUI, while active skill slots
 * take each skill's icon. Clicking a skill reparents the shared tooltip under that icon.
 */
using UnityEngine;

public class HeroBookWindow : MonoBehaviour 
{
	UISprite[]				uiActiveSkill = new UISprite[2];
	Transform				Panel_Transform;
	
	ResCreature				resUnit;

	GameObject				PassiveEffect;

	GameObject				LbGradeBoss;
	UISprite				SpGrade;
	UILabel					uiType;
	UILabel					uiAttack;
	UILabel					uiDefence;
	UILabel					uiHP;
	UILabel					uiCritical;
	UILabel					uiCriticalRate;
	UILabel					uiAttackSpeed;
	UISprite				uiRaceSkill;
	UISprite				uiPassiveSkill;

	UILabel					uiHeroName;
	UILabel					uiLevel;
	
	GameObject				SpMasterMark;

	/// <summary>
	/// Horizontal tooltip offset set by SetToolTipOffsetX; it starts at 0.
	/// </summary>
	float					TooltipOffsetX;
	TooltipWithTitle		ToolTip;

	/// <summary>
	/// Assigning through this property only stores the unit; labels and the model update only
	/// through SetUnitResInfo.
	/// </summary>
	public ResCreature		ResCreature
	{
		get { return resUnit; }
		set { resUnit = value; }
	}
	
	public void SetUnitResInfo( ResCreature InResUnit, int Level)
	{
		resUnit = InResUnit;
		
		// Stats are filled before the model is set, and both return early on a null unit.
		UpdateData( Level );
		UpdateModel();
	}
	
	void UpdateModel()
	{
		if( resUnit == null )
		{
			return;
		}
		
		Hero3DViewer.instance.SetModel( resUnit.Index );
	}
	
	void UpdateData( float Level )
	{
		if( resUnit == null )
		{
			return;
		}
		
		// A fractional level is truncated for display, while the stat formulas below use the
		// unscaled value.
		uiLevel.text = string.Format("LV{0}", (int)Level);
	
		float	value = 0.0f;
		
		if (resUnit.CharType == global::ResCreature.eCharacterType.StageBoss
			|| resUnit.CharType == global::ResCreature.eCharacterType.TDBoss
			|| resUnit.CharType == global::ResCreature.eCharacterType.Boss
			)
		{
			// All three boss kinds hide HP as "??" and show the boss label instead of a grade
			// sprite.
			uiHP.text = "??";
			SpGrade.gameObject.SetActive( false );
			LbGradeBoss.SetActive( true );
		}
		else
		{
			value = Utility.Math.GetCalcStat(resUnit.HP, Level);
			// Scaled stats are rounded up, so 120.2 shows as 121.
			uiHP.text = Mathf.CeilToInt( value ).ToString();
			SpGrade.gameObject.SetActive( true );
			SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( resUnit.Grade, false);
			LbGradeBoss.SetActive( false );
		}
		
		uiType.text	= resUnit.ClassName;

		value = Utility.Math.GetCalcStat(resUnit.Atk, Level);
		uiAttack.text = Mathf.CeilToInt( value ).ToString();

		value = Utility.Math.GetCalcStat(resUnit.Def, Level);
		uiDefence.text = Mathf.CeilToInt( value ).ToString();
		
		// The critical multiplier is shown ×100 and rounded up, so 1.5 shows as 150.
		value = resUnit.CritcalMultiple*100;
		uiCritical.text = Mathf.CeilToInt( value ).ToString();
		
		value = resUnit.CriticalRate;
		// Percent format with one decimal, so a rate of 0.125 shows as 12.5 followed by a percent
		// sign placed by the current culture.
		uiCriticalRate.text = string.Format("{0:P1}", value);
		
		value = resUnit.AtkSpd;
		// One decimal place, so 2 shows as 2.0.
		uiAttackSpeed.text = string.Format("{0:0.0}", value);
		
		// 내가 이 종족이면 효과내용 보여줌.
		ResSkill resSkill = null;
		int		 iSkillIndex = resUnit.GetSkill( (int)ResSkill.eSlotTypes.Passive_Race );

		if( resUnit != null )
		{
			if( resUnit.CharType == global::ResCreature.eCharacterType.StageBoss
				|| resUnit.CharType == global::ResCreature.eCharacterType.TDBoss 
				)
			{
				iSkillIndex = resUnit.GetSkill( (int)ResSkill.eSlotTypes.Passive_Race );
			}
		}

		// A skill index of 0 or less means the slot is empty, and the icon is hidden.
		if ( iSkillIndex > 0 )
		{
			resSkill = ResouceManager.instance.GetResSkill( iSkillIndex );
		}
		
		if (resSkill != null)
		{
			// Only visibility changes here; the sprite keeps the default racial icon assigned in
			// InitUI.
			if( uiRaceSkill.gameObject.activeSelf == false )
			{
				uiRaceSkill.gameObject.SetActive( true );
			}
		}
		else
		{
			if (uiRaceSkill.gameObject.activeSelf == true)
			{
				uiRaceSkill.gameObject.SetActive( false );
			}
		}
		
		// 패시브 스킬
		resSkill	= null;
		iSkillIndex = resUnit.GetSkill( (int)ResSkill.eSlotTypes.Passive );

		if( resUnit != null )
		{
			if( resUnit.CharType == global::ResCreature.eCharacterType.StageBoss
				|| resUnit.CharType == global::ResCreature.eCharacterType.Boss
				|| resUnit.CharType == global::ResCreature.eCharacterType.TDBoss
				)
			{
				iSkillIndex = resUnit.GetSkill( (int)ResSkill.eSlotTypes.Passive );
			}
		}
		
		if( iSkillIndex > 0 )
		{
			resSkill = ResouceManager.instance.GetResSkill( iSkillIndex );
		}

		if( resSkill != null )
		{
			// Like the race slot, the passive icon keeps its default sprite.
			if( uiPassiveSkill.gameObject.activeSelf == false )
			{
				uiPassiveSkill.gameObject.SetActive( true );
			}
		}
		else
		{
			if( uiPassiveSkill.gameObject.activeSelf == true )
			{
				uiPassiveSkill.gameObject.SetActive( false );
			}
		}

		// 엑티브스킬 Update.
		for( int Index = 0 ; Index < 2 ; ++Index )
		{
			resSkill	= null;
			// Slot ids are counted up from Active01, so loop index 0 and 1 map to the first and
			// second active slot.
			iSkillIndex = resUnit.GetSkill( Index + (int)ResSkill.eSlotTypes.Active01 ); 

			if( iSkillIndex > 0 )
			{
				resSkill = ResouceManager.instance.GetResSkill( iSkillIndex );
			}

			if ( resSkill != null )
			{
				// Active slots, unlike the race and passive slots, take the skill's own icon.
				uiActiveSkill[ Index ].spriteName = resSkill.IconName;

				if ( uiActiveSkill[ Index ].gameObject.activeSelf == false )
				{
					uiActiveSkill[ Index ].gameObject.SetActive( true );
				}
			}
			else
			{
				if ( uiActiveSkill[Index].gameObject.activeSelf == true )
				{
					uiActiveSkill[Index].gameObject.SetActive( false );
				}
			}
		}
		uiHeroName.text = resUnit.GetHeroName();
	}
	
	// Use this for initialization
	void InitUI () 
	{		
		Panel_Transform = gameObject.transform.FindChild("Panel"); 

		LbGradeBoss	= Panel_Transform.FindChild( "Left/HeroStat_Value/LbGradeBoss" ).gameObject;

		SpGrade		= Panel_Transform.FindChild( "Left/HeroStat_Value/SP_HeroItemGrade" ).GetComponent<UISprite>();
		uiType = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_3").GetComponent<UILabel>();
		uiAttack = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_4").GetComponent<UILabel>();
		uiDefence = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_5").GetComponent<UILabel>();
		uiHP = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_6").GetComponent<UILabel>();
		uiCritical = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_7").GetComponent<UILabel>();
		uiCriticalRate = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_8").GetComponent<UILabel>();
		uiAttackSpeed = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_9").GetComponent<UILabel>();

		// Each lookup expects this exact hierarchy under Panel; a missing child fails here, during
		// Awake.
		uiRaceSkill = Panel_Transform.FindChild("Left/Skill/RaceSkill").GetComponent<UISprite>();
		// 기본값으로 물음표를 넣어준다.
		uiRaceSkill.spriteName = Utility.Game.DefaultRacialSkillIconName;
		
		uiPassiveSkill = Panel_Transform.FindChild("Left/Skill/PassiveSkill").GetComponent<UISprite>();
		// 기본값으로 물음표를 넣어준다.
		uiPassiveSkill.spriteName = Utility.Game.DefaultHeroSkillIconName;

		uiActiveSkill[0] = Panel_Transform.FindChild("Left/Skill/ActiveSkill1").GetComponent<UISprite>();
		uiActiveSkill[1] = Panel_Transform.FindChild("Left/Skill/ActiveSkill2").GetComponent<UISprite>();

		uiLevel		= Panel_Transform.FindChild("Panel_Center/Label_Level").gameObject.GetComponent<UILabel>();
		uiHeroName	= Panel_Transform.FindChild("Panel_Center/Label_HeroName").GetComponent<UILabel>();

		// The master mark is optional; when it is present it starts hidden.
		Transform TF_SP_MasterMark = Panel_Transform.FindChild("Panel_Center/SP_MasterMark");

		if( TF_SP_MasterMark != null )
		{
			SpMasterMark = TF_SP_MasterMark.gameObject;
			SpMasterMark.SetActive(false );
		}
		
		ToolTip = Panel_Transform.FindChild("Panel_ToolTip").gameObject.GetComponent<TooltipWithTitle>();
	}

	void Awake()
	{
		InitUI();
	}
	
	void ShowSkillTooltip( int SkillSlot )
	{
		if( resUnit == null )
		{
			return;
		}
		
		// A missing unit or an empty slot shows no tooltip.
		int SkillIndex = resUnit.GetSkill(SkillSlot);
		
		if (SkillIndex <= 0)
		{
			return;
		}
		
		ResSkill resSkill = ResouceManager.instance.GetResSkill(SkillIndex);
		
		// The localized format receives the skill name and cooldown as its two arguments.
		string title = string.Format( Localization.Get( "TooltipTitleSkill" ), resSkill.Name, resSkill.CoolTime);        
        string content = resSkill.Desc;

        Vector3 offset = Vector3.zero;
        UISprite SkillSprite = null;


		switch((ResSkill.eSlotTypes)SkillSlot)
		{
		    case ResSkill.eSlotTypes.Passive:		SkillSprite = uiPassiveSkill;	    break;
		    case ResSkill.eSlotTypes.Passive_Race:	SkillSprite = uiRaceSkill;		    break;
			case ResSkill.eSlotTypes.Active01:		SkillSprite = uiActiveSkill[0];	    break;
			case ResSkill.eSlotTypes.Active02:		SkillSprite = uiActiveSkill[1];	    break;
		}

		// A slot id outside the four mapped ones has no sprite, so no tooltip is shown.
		if( SkillSprite == null )
		{
			return;
		}

        // Places the tooltip half the icon's height above the icon's origin, shifted sideways by
        // TooltipOffsetX.
        offset.y = SkillSprite.height / 2;
        offset.x += this.TooltipOffsetX;

        // The one tooltip object is moved under whichever icon was clicked, and its local
        // transform is reset so it keeps no pose from the last parent.
        this.ToolTip.gameObject.transform.parent = SkillSprite.gameObject.transform;
        this.ToolTip.gameObject.transform.localPosition = offset;
        this.ToolTip.gameObject.transform.localRotation = Quaternion.identity;
        this.ToolTip.gameObject.transform.localScale = Vector3.one;

        this.ToolTip.ShowTooltip( title, content, 3f, 4f );
	}
	
	public void OnClick_RaceSkill()
	{
		ShowSkillTooltip( (int)ResSkill.eSlotTypes.Passive_Race );
	}
	
	public void OnClick_PassiveSkill()
	{
		ShowSkillTooltip( (int)ResSkill.eSlotTypes.Passive );
	}
	
	public void OnClick_ActiveSkill1()
	{
		ShowSkillTooltip( (int)ResSkill.eSlotTypes.Active01 );
	}
	
	public void OnClick_ActiveSkill2()
	{
		ShowSkillTooltip( (int)ResSkill.eSlotTypes.Active02 );
	}

	public void OnPress_Hero3DView()
	{
		Hero3DViewer.instance.Pressed();
	}

	public void OnRelease_Hero3DView()
	{
		Hero3DViewer.instance.Released();
	}

	public void SetToolTipOffsetX( float X )
	{
		TooltipOffsetX = X;
	}
}
