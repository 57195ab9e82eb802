/*
 * Runs the friend management screen, a tab bar that switches among five panels indexed by
 * EFrindUI. Start caches and hides every panel, then sets up the tabs starting from the static
 * iTabFriend. It sets the recommend tab from Utility.Game.UseMentee and calls BlockTab with false
 * for the Kakao and invite tabs. OnEnable re-clicks the remembered tab. DelegatedOnClickTab swaps
 * which panel is visible and calls OpenUI on the new panel's script.
 */
using UnityEngine;

public class FriendMngUI : MainUIParent
{
    /// <summary>
    /// Being static, this tab index outlives deactivation and is shared by all instances. OnCloseUI
    /// resets it to GameFriend.
    /// </summary>
    public static int iTabFriend = (int)EFrindUI.GameFriend;

    private bool bInitUI = false;

    private Transform AnchorCenter;
    private GameObject[] Panels;
    private UIButton_Tab Tabs;

    /// <summary>
    /// The values are indices into Panels and into the tab bar, and Max (5) sizes the array, so the
    /// order must match the tab layout.
    /// </summary>
    enum EFrindUI
    {
        GameFriend,         //=0,
        GameFriendFind,     //=1
        RecomendFriend,     //=2
        KakaoFrined,        //=3
        InviteFriend,       //=4
        Max,                //=5
    };

    void Start()
    {
        Panels = new GameObject[(int)EFrindUI.Max];
        AnchorCenter = transform.FindChild("FriendUI_AnchorCenter");

        //(int)EFrindUI.GameFriend
        Panels[(int)EFrindUI.GameFriend] = AnchorCenter.FindChild("PN_FriendMngBody").gameObject;
        Panels[(int)EFrindUI.GameFriend].SetActive(false);

        //(int)EFrindUI.GameFriendFind 	
        Panels[(int)EFrindUI.GameFriendFind] = AnchorCenter.FindChild("PN_FindGameFriend").gameObject;
        Panels[(int)EFrindUI.GameFriendFind].SetActive(false);

        //(int)EFrindUI.KakaoFrined
        Panels[(int)EFrindUI.KakaoFrined] = AnchorCenter.FindChild("PN_FriendMngBody_Kakao").gameObject;
        Panels[(int)EFrindUI.KakaoFrined].SetActive(false);

        //(int)EFrindUI.InviteFriend
        Panels[(int)EFrindUI.InviteFriend] = AnchorCenter.FindChild("PN_InviteFriend").gameObject;
        Panels[(int)EFrindUI.InviteFriend].SetActive(false);

        //(int)EFrindUI.RecomendFriend
        Panels[(int)EFrindUI.RecomendFriend] = AnchorCenter.FindChild("PN_RecomendFriend").gameObject;
        Panels[(int)EFrindUI.RecomendFriend].SetActive(false);

        Tabs = AnchorCenter.FindChild("PN_FriendMngMain/FriendTabs").GetComponent<UIButton_Tab>();
        // Init gets the remembered tab, so a re-created screen starts on it.
        Tabs.Init(iTabFriend);

        Tabs.ActiveTab((int)EFrindUI.RecomendFriend, Utility.Game.UseMentee);
        Tabs.BlockTab((int)EFrindUI.KakaoFrined, false);
        Tabs.BlockTab((int)EFrindUI.InviteFriend, false);

        bInitUI = true;
    }

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so bInitUI is still false here and
    /// Start's Tabs.Init sets the opening tab.
    /// </summary>
    void OnEnable() 
    {
        if(!bInitUI)
            return;

        Tabs.ForceClickTab(iTabFriend);
    }
        
    public override void OnCloseUI()
    {
        iTabFriend = (int)EFrindUI.GameFriend;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Both indices must lie in 0–4. If they are equal, the panel is hidden and then shown again,
    /// so it stays visible.
    /// </summary>
    public void DelegatedOnClickTab(int TabIdx, int OldTabIdx)
    {
        if(!bInitUI)
            return;

        Panels[OldTabIdx].gameObject.SetActive(false);
        Panels[TabIdx].gameObject.SetActive(true);
                
        // The GameFriendFind panel is only made visible; no OpenUI is called for it.
        switch((EFrindUI)TabIdx)
        {
            case EFrindUI.GameFriend:
                Panels[TabIdx].GetComponent<FriendMng_GameUI>().OpenUI();
                break;
            case EFrindUI.GameFriendFind:
                
                break;
            case EFrindUI.KakaoFrined:
                Panels[TabIdx].GetComponent<FriendMng_KakaoUI>().OpenUI();
                break;
            case EFrindUI.InviteFriend:
                Panels[TabIdx].GetComponent<FriendMng_InviteUI>().OpenUI();
                break;
            case EFrindUI.RecomendFriend:
                Panels[TabIdx].GetComponent<FriendMng_RecomendUI>().OpenUI();
                break;
        }
    }
}
