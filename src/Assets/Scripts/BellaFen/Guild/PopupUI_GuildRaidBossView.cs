/*
 * Shows the guild raid boss popup. OpenWindow sets a title chosen by the server day of week.
 * UpdateMosterInfo then finds the boss in the map's spawn list, fills the hero book window with it
 * and draws the guild boss HP bar. Init must run first, because it caches every label, sprite and
 * object those steps write to.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_GuildRaidBossView : Singleton_PrefabUI<PopupUI_GuildRaidBossView>
{
	private const int TOWER_MAP_IDX = 3000;

	// TowerDefence Only
	private HeroBookWindow bWindow;
	private UILabel LbTitle;
    private UISprite SpBossHP;
    private UILabel LbBossHP;
    private GameObject LbDiedMark;
    private GameObject LbDied;
    private GameObject BossHPBar;

	public override void Init ()
	{
		LbTitle		= transform.FindChild("Anchor_Center/Pn_Root/LB_Title").GetComponent<UILabel>();
		bWindow		= transform.FindChild("Anchor_Center/Pn_Root/HeroBookWindow").GetComponent<HeroBookWindow>();
        bWindow.SetToolTipOffsetX(-150);
	    BossHPBar = transform.FindChild("Anchor_Center/Pn_Root/PnBossHP/BossHPBar").gameObject;
	    SpBossHP = BossHPBar.transform.FindChild("SpHp").GetComponent<UISprite>();
	    LbBossHP = BossHPBar.transform.FindChild("LbHPAmount").GetComponent<UILabel>();

	    LbDiedMark = transform.FindChild("Anchor_Center/Pn_Root/HeroBookWindow/Panel/Panel_Center/LbDiedMark").gameObject;
	    LbDied = transform.FindChild("Anchor_Center/Pn_Root/PnBossHP/LbDied").gameObject;
	}

	public override void PressBackKey ()
	{
		OnCloseButton();
	}

	public void OpenWindow(int MapIdx, ResultDelegate InResultDelegate=null)
	{
		base.OpenWindow(InResultDelegate);

		string Title = string.Empty;
		// On Sunday by server time the first title key is used; every other day uses the second.
		if (System.DayOfWeek.Sunday == Singleton<AccountInfo>.instance.serverTime.DayOfWeek)
			Title = Localization.Get("GuildRaidBossTitle1");
		else
			Title = Localization.Get("GuildRaidBossTitle2");

		LbTitle.text = Title;

		UpdateMosterInfo(MapIdx);
	}

	private void UpdateMosterInfo(int MapIdx)
	{
		ResMap TowerResMap = ResouceManager.instance.GetResMap(MapIdx);
		if (null == TowerResMap)
		{
			// An unknown map index closes the popup before any boss or HP data is touched.
			OnCloseButton();			return;
		}

		// Boss Unit Res 찾기
		int BossLv = 0;
		ResCreature BossResCreature = null;
		List<int>	SpawnUnits = Singleton<SpawnManager>.instance.GetSpawnUnitList(TowerResMap.SpawnIndex);
		for (int i=0; i < SpawnUnits.Count; ++i)
		{
			// Each spawn entry packs a resource index and a level as index*1000+level, so 12345
			// gives resource 12 at level 345. The first entry whose creature type is TDBoss ends
			// the search.
			BossResCreature = ResouceManager.instance.GetRes(SpawnUnits[i]/1000);
			if ((null != BossResCreature) && (ResCreature.eCharacterType.TDBoss == BossResCreature.CharType))
			{
				BossLv = SpawnUnits[i] % 1000;
				break;
			}
		}
	
		if (null != BossResCreature)
		{
			bWindow.SetUnitResInfo(BossResCreature, BossLv);
		}

        // The remaining-to-max ratio drives both the fill and the label, so 0.25 shows a quarter
        // bar and "25.00%".
        float bossHp = (float)(Singleton<AccountInfo>.instance.Guild.GuildBossHP / Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP); 
        SpBossHP.fillAmount = bossHp;
	    LbBossHP.text = string.Format("{0:F2}%", bossHp * 100.0f);
        //다 깍인 경우 체크 표시
        if (bossHp <= 0)
        {
            // At zero or below, the bar is hidden and both died markers are shown. The else branch
            // undoes this because the popup is reused between opens.
            LbDiedMark.SetActive(true);
            LbDied.SetActive(true);
            BossHPBar.SetActive(false);
        }
        else
        {
            LbDiedMark.SetActive(false);
            LbDied.SetActive(false);
            BossHPBar.SetActive(true);
        }
	}

	public void OnCloseButton()
	{
		CloseWindow();
	}

}
