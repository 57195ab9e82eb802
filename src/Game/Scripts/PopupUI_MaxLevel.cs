/*
 * Shows a popup for heroes that reached maximum level in a story-mode result, one hero per page.
 * OpenWindow registers every hero in the story-mode end protocol as a master hero and fills the
 * first page. Each close then steps down through the remaining heroes. Only after the last one
 * does it clear the protocol's lists and really close.
 */
using System.Text;
using UnityEngine;
using Utility;

public class PopupUI_MaxLevel : Singleton_PrefabUI<PopupUI_MaxLevel>
{
	public static readonly int MasterCrystalCount = 35;

	private UILabel LbTitle;

	private UILabel LbHeroName;

	private UILabel LbGemCount;

	private UILabel LbIncCount;

	private GameObject MaxLevelInfo;

	private int HeroSkipCount;

	private StringBuilder sb = new StringBuilder();

	private WebProtocol_StoryMode_End ptc;

	public override void Init()
	{
		this.LbIncCount = base.transform.FindChild("Anchor_Center/PN_MaxLevel/SubBodyBG/LbIncCount").GetComponent<UILabel>();
		this.LbTitle = base.transform.FindChild("Anchor_Center/PN_MaxLevel/LB_Title").GetComponent<UILabel>();
		this.LbHeroName = base.transform.FindChild("Anchor_Center/PN_MaxLevel/LB_NameDesc").GetComponent<UILabel>();
		this.MaxLevelInfo = base.transform.FindChild("Anchor_Center/PN_MaxLevel/MainBody/MaxLevelInfo").gameObject;
		this.LbGemCount = this.MaxLevelInfo.transform.FindChild("LbGemCount").GetComponent<UILabel>();
	}

	public override void PressBackKey()
	{
		this.OnCloseButton();
	}

	public void OpenWindow(string InHeroName, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		this.HeroSkipCount = 0;
		this.ptc = (WebProtocol_StoryMode_End)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End));
		if (this.ptc != null)
		{
			// HeroSkipCount starts at the last index. For example, 3 heroes give 2: the first page
			// uses PreCrystalCount[2], and the next two closes show heroes 1 and 0.
			this.HeroSkipCount = this.ptc.MasterHeros.Count - 1;
			for (int i = 0; i < this.ptc.MasterHeros.Count; i++)
			{
				Singleton<AccountInfo>.instance.ChangeBookMasterHero(this.ptc.MasterHeros[i]);
			}
		}
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_achievement");
		this.LbTitle.text = Localization.Get("PopupMaxLevelTitle");
		this.sb.AppendFormat(Localization.Get("PopupMaxLevelMsg"), InHeroName);
		this.LbHeroName.text = this.sb.ToString();
		// sb is reused across labels, so it is emptied after each read.
		this.sb.Length = 0;
		this.sb.AppendFormat(Localization.Get("PopupMaxLevelJamCount"), PopupUI_MaxLevel.MasterCrystalCount);
		this.LbGemCount.text = this.sb.ToString();
		this.sb.Length = 0;
		int num = this.ptc.PreCrystalCount[this.HeroSkipCount];
		// The crystal line shows the count before and after adding MasterCrystalCount; for
		// example, 10 is shown alongside 45.
		this.sb.AppendFormat(Localization.Get("PopupMaxLeveIncCount"), num, num + PopupUI_MaxLevel.MasterCrystalCount);
		this.LbIncCount.text = this.sb.ToString();
		this.sb.Length = 0;
		Singleton<UIEffectManager>.instance.PlayLight();
	}

	public void OnCloseButton()
	{
		this.CloseWindow(true);
	}

	public override void CloseWindow(bool bConfirm = true)
	{
		// Each close while HeroSkipCount is above 0 steps down one index and shows that hero
		// instead of closing. The window closes only after index 0 has been shown.
		if (this.ptc != null && this.HeroSkipCount > 0)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_achievement");
			this.HeroSkipCount--;
			ResCreature res = ResouceManager.instance.GetRes(this.ptc.MasterHeros[this.HeroSkipCount]);
			// If the hero's resource is missing, the index still moves down but the labels keep
			// the previous hero's text.
			if (res != null)
			{
				this.sb.AppendFormat(Localization.Get("PopupMaxLevelMsg"), res.GetHeroName(0f));
				this.LbHeroName.text = this.sb.ToString();
				this.sb.Length = 0;
				int num = this.ptc.PreCrystalCount[this.HeroSkipCount];
				this.sb.AppendFormat(Localization.Get("PopupMaxLeveIncCount"), num, num + PopupUI_MaxLevel.MasterCrystalCount);
				this.LbIncCount.text = this.sb.ToString();
				this.sb.Length = 0;
				Singleton<UIEffectManager>.instance.PlayLight();
			}
		}
		else
		{
			// Clearing the lists keeps this result's heroes from being shown again by a later
			// open.
			this.ptc.MasterHeros.Clear();
			this.ptc.PreCrystalCount.Clear();
			base.CloseWindow(true);
		}
	}
}
