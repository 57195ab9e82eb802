/*
 * Serializable record of localized text: one string array per resource table field, named as the
 * table then the field.
 */
using System;

[Serializable]
public class ResLangpack
{
	public string[] ResMapTip_Description;

	public string[] ResMap_MapName;

	public string[] ResSkill_Name;
	public string[] ResSkill_Desc;

	public string[] ResCreature_Name;
	public string[] ResCreature_SecondsName;
	public string[] ResCreature_ClassName;

	public string[] ResChapter_Title;
	public string[] ResChapter_Desc;

	public string[] ItemRes_ItemName;

	public string[] ResQuest_Desc;

	public string[] ResMessage_Body;

	public string[] ResShop_Name;
	public string[] ResShop_ItemDesc;

	public string[] ResGlobalBuff_BuffName;
	public string[] ResGlobalBuff_BuffDesc;

	public string[] ResInfinite_ItemName;

	public string[] ResAccountInfo_StrGuide;

	public string[] ResVipReward_vipBenefit;
}
