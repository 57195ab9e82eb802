/*
 * A plain helper, not a component, that holds the label and sprite references of one hero slot and
 * fills them from a HeroInfo. Init must receive the slot's GameObject first. SetHeroInfo stores
 * the info and redraws the slot through UpdateData, which looks up the hero's resource for its
 * name, icon and class.
 */
using UnityEngine;

public class HeroItemElement {
	public HeroInfo heroInfo;

	public UILabel 	LB_Level;
	public UILabel 	LB_Enchant;
	public UILabel 	LB_Name;
	public UISprite SP_Hero;
	public UISprite SP_Class;
	public UISprite SP_HeroItemGrade;

	public void Init(GameObject parent) {
		LB_Level = parent.transform.FindChild("LB_HeroLevel").GetComponent<UILabel>();
		LB_Enchant = parent.transform.FindChild("LB_HeroEnchant").GetComponent<UILabel>();
		LB_Name = parent.transform.FindChild("LB_HeroName").GetComponent<UILabel>();
		SP_Hero = parent.transform.FindChild("SP_HeroItem").GetComponent<UISprite>();
		SP_Class = parent.transform.FindChild("SP_HeroClass").GetComponent<UISprite>();
		SP_HeroItemGrade = parent.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();
	}

	public void SetHeroInfo(HeroInfo hi) {
		heroInfo = hi;
		UpdateData();
	}

	public void UpdateData() {
		// Level and enchant are cast to int before formatting.
		LB_Level.text 		= string.Format(Localization.Get("Level"), (int)heroInfo.Level);
		SetEnchant((int)heroInfo.Enchant);

		ResCreature res = ResouceManager.instance.GetRes(heroInfo.ResID);
		// A hero that has been reborn at least once gets its name prefixed with the NGUI colour
		// tag [FF0000], so it is drawn in red.
		if(heroInfo.RebirthCount > 0)
		{
			// The shown name depends on the hero's transcend value, not only on its resource.
			LB_Name.text 	= string.Format("[FF0000]{0}", res.GetHeroName(heroInfo.Transcend));
		}
		else
		{
			LB_Name.text 	= res.GetHeroName(heroInfo.Transcend);
		}

		SP_Hero.spriteName 	= res.IconName;
		SP_Class.spriteName = Utility.Game.GetClassIconName(res.Class);

		int grade = (int)heroInfo.Grade;
		// The grade frame sprite depends on the grade and on whether the hero has a second
		// transcend.
		SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(grade, heroInfo.Is2ndTranscend);
	}

	public void SetLevel(int Level) {
		LB_Level.text = string.Format(Localization.Get("Level"), Level);
	}

	public void SetEnchant(int Enchant) {
		LB_Enchant.text = string.Format(Localization.Get("Enchant"), Enchant);
	}
}
