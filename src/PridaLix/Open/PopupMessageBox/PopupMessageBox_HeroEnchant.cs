/*
 * Shows the outcome of a hero enchant attempt, with the hero's 3D model, name and grade sprite. On
 * success it lists the enchant level plus attack, defence and HP at both the hero's current and
 * previous enchant; each stat is computed by Utility.Math.GetCalcStat and rounded up. On failure
 * it shows the old and new enchant rates instead. Text is built in a builder owned by this popup
 * rather than the shared one.
 */
using System;
using UnityEngine;
//-------------------------------------------------------------------------------
public class PopupMessageBox_HeroEnchant : Singleton_PrefabUI<PopupMessageBox_HeroEnchant>
{
	private HeroInfo heroInfo;

	private UIPanel Panel_Root;
	
	private UILabel Label_Title;
	
	private UILabel Label_Current_Desc_Key;
	private UILabel Label_Current_Desc_Value;
	private UILabel Label_Prev_Desc_Key;
	private UILabel Label_Prev_Desc_Value;
	private UILabel Label_HeroName;
	private UILabel Label_Tip;
	
	private UISprite SP_HeroItemGrade;

	/// <summary>
	/// Private to this popup and reused for the tip and both stat columns; it is emptied before
	/// each use.
	/// </summary>
	private System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
	
	#region ____________ MB Event ____________
	public override void Init()
	{
		Panel_Root = transform.FindChild("Anchor_Center/Panel").gameObject.GetComponent<UIPanel>();		
		Label_Title = Panel_Root.transform.FindChild("Background_Title/Label_Title").gameObject.GetComponent<UILabel>();		
		Label_Current_Desc_Key = Panel_Root.transform.FindChild("EnchantDisplay/Current/Label_Key").gameObject.GetComponent<UILabel>();
		Label_Current_Desc_Value = Panel_Root.transform.FindChild("EnchantDisplay/Current/Label_Value").gameObject.GetComponent<UILabel>();
		Label_Prev_Desc_Key = Panel_Root.transform.FindChild("EnchantDisplay/Prev/Label_Key").gameObject.GetComponent<UILabel>();
		Label_Prev_Desc_Value = Panel_Root.transform.FindChild("EnchantDisplay/Prev/Label_Value").gameObject.GetComponent<UILabel>();
		Label_HeroName = Panel_Root.transform.FindChild("Panel_Center/Label_HeroName").gameObject.GetComponent<UILabel>();
		SP_HeroItemGrade = Panel_Root.transform.FindChild("Panel_Center/SP_HeroItemGrade").GetComponent<UISprite>();
		Label_Tip = Panel_Root.transform.FindChild("Foreground/Label_Desc").gameObject.GetComponent<UILabel>();

		// Every button in the prefab sends its messages to this object, so OnClick_Confirm and the
		// 3D view press and release handlers receive them.
		UIButtonMessage[] Btns = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for(int i = 0; i < Btns.Length; ++i){
			Btns[i].target = gameObject;
		}
	}	
	
	/// <summary>
	/// hInfo must carry both Enchant and PrevEnchant. OldEnchant only feeds the tip text, while the
	/// previous stat column reads hInfo.PrevEnchant. Both rates are given in hundredths.
	/// </summary>
	public void OpenWindow(HeroInfo hInfo, bool bIsSuccess, int OldEnchant, int OldEnchantRate, int NewEnchantRate, ResultDelegate result = null)	
	{
		base.OpenWindow( result );
		heroInfo = hInfo;
		
		Hero3DViewer.instance.SetModel( heroInfo.ResID, 0, heroInfo.Is2ndTranscend );
		
		// A resource must exist for heroInfo.ResID, because its base Atk, Def and HP feed the stat
		// lines.
		ResCreature InfoData = ResouceManager.instance.GetRes(heroInfo.ResID);
		Label_HeroName.text = InfoData.GetHeroName(heroInfo.Transcend);
		SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( (int)heroInfo.Grade, heroInfo.Is2ndTranscend);
		
		if(bIsSuccess)
		{
			Singleton<UIEffectManager>.instance.PlayLight();
			
			// The slots hold enchant level, attack, defence and HP, in that order; the same array
			// is refilled for the previous column.
			int[] desc = new int[4];
			
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat(Localization.Get("EnchantSuccessDes"), OldEnchant, hInfo.Enchant);
			Label_Tip.text = stringBuilder.ToString();
			
			stringBuilder.Length = 0;			
			
			//--- Current Info
			Label_Current_Desc_Key.text = Localization.Get("HeroEnchantKey");
			
			desc[0] = (int)hInfo.Enchant;
			// Fractions round up, so a computed 120.2 shows as 121.
			desc[1] = Mathf.CeilToInt(Utility.Math.GetCalcStat(InfoData.Atk, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend));
			desc[2] = Mathf.CeilToInt(Utility.Math.GetCalcStat(InfoData.Def, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend));
			desc[3] = Mathf.CeilToInt(Utility.Math.GetCalcStat(InfoData.HP, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend));
			// Produces four lines, with only the first one prefixed: enchant 3 with stats 121, 80
			// and 950 gives "+3\n121\n80\n950", with no trailing newline.
			for(int i = 0; i < desc.Length; ++i)
			{
				if(i == 0)
				{
					stringBuilder.Append("+");
				}
				stringBuilder.Append(desc[i]);
				
				if(i+1 < desc.Length)
				{
					stringBuilder.Append("\n");
				}
			}
			Label_Current_Desc_Value.text = stringBuilder.ToString();
			
			//--- Prev Info
			Label_Prev_Desc_Key.text = Localization.Get("HeroEnchantKey");
			desc[0] = (int)hInfo.PrevEnchant;
			desc[1] = Mathf.CeilToInt(Utility.Math.GetCalcStat(InfoData.Atk, heroInfo.Level, heroInfo.PrevEnchant, heroInfo.Is2ndTranscend));
			desc[2] = Mathf.CeilToInt(Utility.Math.GetCalcStat(InfoData.Def, heroInfo.Level, heroInfo.PrevEnchant, heroInfo.Is2ndTranscend));
			desc[3] = Mathf.CeilToInt(Utility.Math.GetCalcStat(InfoData.HP, heroInfo.Level, heroInfo.PrevEnchant, heroInfo.Is2ndTranscend));
			
			stringBuilder.Length = 0;			
			for(int i = 0; i < desc.Length; ++i)
			{
				if(i == 0)
				{
					stringBuilder.Append("+");
				}
				stringBuilder.Append(desc[i]);
				
				if(i+1 < desc.Length)
				{
					stringBuilder.Append("\n");
				}
			}
			Label_Prev_Desc_Value.text = stringBuilder.ToString();
			
			Label_Title.text = Localization.Get("EnchantSuccess");
		}
		else	// 강화 실패
		{
			{
				Label_Tip.text = Localization.Get("EnchantFailDes");
				
				Label_Current_Desc_Key.text = Localization.Get("NewEnchantRate");
				// Rates arrive in hundredths and are shown with one decimal, so 1250 becomes
				// "+12.5".
				Label_Current_Desc_Value.text = string.Format("+{0:F1}", NewEnchantRate/100.0f);
				Label_Prev_Desc_Key.text = Localization.Get("PreEnchantRate");
				Label_Prev_Desc_Value.text = string.Format("+{0:F1}", OldEnchantRate/100.0f);
				
				Label_Title.text = Localization.Get("EnchantFail");
			}
		}
	}

	public void OnPress_Hero3DView()
	{
		Hero3DViewer.instance.Pressed();
	}
	public void OnRelease_Hero3DView()
	{
		Hero3DViewer.instance.Released();
	}
	public void OnClick_Confirm()
	{
		CloseWindow( true );
	}
	
	#endregion
	
}
