/*
 * Fills the main-menu profile panel from AccountInfo: level, nickname, experience bar and percent,
 * arena rank icon, shared-hero portrait and guild name. Awake caches the child widgets by name, so
 * UpdateProfile depends on Awake having run, and it returns without changes while the web client
 * is not usable.
 */
using UnityEngine;

public class AccountProfile : MonoBehaviour
{
	private UILabel Label_Level;
	private UILabel Label_NickName;

	private UILabel			LbPercent;	
	private UISprite		Exp_Gauge;	
	private UISprite		SpRankMark;
	private UISprite		Photo_Profile;
	private UILabel			LbGuild;

	void Awake()
	{
		Label_Level = transform.FindChild("Label_Level").GetComponent<UILabel>();
		Label_NickName = transform.FindChild("Label_Name").GetComponent<UILabel>();
		
		LbPercent			= transform.FindChild("LB_Percent").GetComponent<UILabel>();		
		Exp_Gauge			= transform.FindChild("EXP_Bar").GetComponent<UISprite>();
		SpRankMark 		= transform.FindChild("SpRankMark").GetComponent<UISprite>();
		Photo_Profile	    = transform.FindChild("Photo").GetComponent<UISprite>();
		LbGuild			= transform.FindChild("Label_Guild").GetComponent<UILabel>();
	}
	
	public void UpdateProfile()
	{
		if(WebClientController.instance.IsUsable == false)
			return;


		this.Label_Level.text = string.Format(Localization.Get("Level"), AccountInfo.instance.Account.Level);
		this.Label_NickName.text = AccountInfo.instance.Account.NickName;
		
		int iLevel = int.Parse (AccountInfo.instance.Account.Level);
		float fCurExp = ResouceManager.instance.GetAccountExp (iLevel);
		float fNextExp = ResouceManager.instance.GetAccountExp (iLevel+1);
		float fMyExp = float.Parse (AccountInfo.instance.Account.Exp);
		
		// Progress within the current level. With level-start exp 100, next-level exp 300 and own
		// exp 250, the bar gets (250-100)/(300-100) = 0.75 and the label shows 75%; clamping keeps
		// exp outside that range inside the bar.
		fMyExp = (fMyExp - fCurExp) / (fNextExp - fCurExp);
		fMyExp = Mathf.Clamp (fMyExp, 0f, 1f);
		
		Exp_Gauge.fillAmount = fMyExp;
		
		LbPercent.text = string.Format ("{0}%", Mathf.FloorToInt (fMyExp * 100f));
		
		// D2 pads the grade to two digits, so grade 3 becomes Icon_03_class.
		SpRankMark.spriteName = (string.Format("Icon_{0:D2}_class", AccountInfo.instance.Account.ArenaRankGrade));
		
		// A shared hero with no matching creature resource leaves the portrait sprite blank.
		ResCreature resCreature = ResouceManager.instance.GetRes(AccountInfo.instance.Account.SharedHeroResIndex);
		if (resCreature != null)
		{
			Photo_Profile.spriteName = resCreature.IconName;
		}
		else
		{
			Photo_Profile.spriteName = string.Empty;
		}
		
		if( AccountInfo.instance.Account.HasGuild() == true )
		{
			LbGuild.text = string.Format(Localization.Get("ProfileGuild"), AccountInfo.instance.Guild.Name);
		}
		else
		{
			LbGuild.text = string.Format(Localization.Get("ProfileGuild"), Localization.Get("NoneText"));
		}
	}
}
