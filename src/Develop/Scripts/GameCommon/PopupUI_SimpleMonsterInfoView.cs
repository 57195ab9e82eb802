/*
 * Shows one creature's details in a hero-book window inside a popup, and shows a master mark only
 * when the account's hero-book table has a true entry for that creature's index.
 */
using UnityEngine;

public class PopupUI_SimpleMonsterInfoView : Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView> {

    HeroBookWindow bWindow;
    GameObject SpMaster;

    public override void Init()
    {
        bWindow = transform.FindChild("Anchor_Center/Pn_Root/HeroBookWindow").GetComponent<HeroBookWindow>();
        SpMaster = bWindow.transform.FindChild("Panel/Panel_Center/SP_MasterMark").gameObject;
    }

    public override void PressBackKey()
    {
        OnCloseButton();
    }

    public void OpenWindow(ResCreature res, int Level, ResultDelegate InResultDelegate = null )
    {
        base.OpenWindow(InResultDelegate);

        bool bMaster = false;
        // A creature index with no hero-book entry keeps bMaster false, so the mark stays hidden;
        // otherwise the stored value decides.
        if (Singleton<AccountInfo>.instance.heroBooks.ContainsKey(res.Index))
            bMaster = Singleton<AccountInfo>.instance.heroBooks[res.Index];

        if(bMaster)
        {
            SpMaster.SetActive(true);
        }
        else
        {
            SpMaster.SetActive(false);
        }

        bWindow.SetUnitResInfo(res, Level);

    }

    public void OnCloseButton()
    {
        CloseWindow();
    }
}
