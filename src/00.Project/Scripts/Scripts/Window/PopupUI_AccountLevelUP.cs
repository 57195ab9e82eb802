/*
 * Shows the account level-up popup with the previous and current values of the level, the heart
 * maximum and the key maximum side by side. Init binds the old and new label columns by child
 * names in enum order and then hides the popup. OpenWindow fills in the title and the stats, sends
 * events for levels 5 and 10, and passes the level to AdFrescaHandler. Confirm and the back key
 * close with a true result.
 */
using UnityEngine;
using System.Text;

public class PopupUI_AccountLevelUP : Singleton_PrefabUI<PopupUI_AccountLevelUP>
{
    /// <summary>
    /// The enum order fixes the label mapping: AccountLevel uses LB_Value1, Key uses LB_Value2 and
    /// Heart uses LB_Value3, and Max is the count, 3.
    /// </summary>
    private enum EAccountState
    {
        AccountLevel,
        Key,
        Heart,
        Max
    }

    private UILabel LbTitle;
    private UILabel LB_NameDesc;
    private GameObject AccountLevel;
    private GameObject OldStatParent;
    private GameObject NewStatParent;

    private UILabel[] AccountNewStat;
    private UILabel[] AccountOldStat;
    /// <summary>
    /// A single builder is reused, and it is emptied with Length = 0 after each use so text never
    /// carries over into the next string.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Sizes both arrays to EAccountState.Max before the lookups fill them.
    /// </summary>
    public override void Init()
    {
        AccountNewStat = new UILabel[(int)EAccountState.Max];
        AccountOldStat = new UILabel[(int)EAccountState.Max];

        LbTitle = transform.FindChild("Anchor_Center/PN_MaxLevel/LB_Title").GetComponent<UILabel>();
        LB_NameDesc = transform.FindChild("Anchor_Center/PN_MaxLevel/LB_NameDesc").GetComponent<UILabel>();
        AccountLevel = transform.FindChild("Anchor_Center/PN_MaxLevel/MainBody/AccountLevel").gameObject;
        OldStatParent = AccountLevel.transform.FindChild("AccountLevelOldValue").gameObject;
        NewStatParent = AccountLevel.transform.FindChild("AccountLevelNewValue").gameObject;

        for (int i = 0; i < (int)EAccountState.Max; ++i)
        {
            // For example, i = 0 builds "LB_Value1", which is looked up under both the old and the
            // new column.
            sb.AppendFormat("LB_Value{0}", i + 1);
            AccountOldStat[i] = OldStatParent.transform.FindChild(sb.ToString()).GetComponent<UILabel>();
            AccountNewStat[i] = NewStatParent.transform.FindChild(sb.ToString()).GetComponent<UILabel>();
            sb.Length = 0;
        }

        // Starts hidden, and OpenWindow shows it.
        gameObject.SetActive(false);
    }
    
    public override void PressBackKey()
    {
        OnClickConfirm();
    }

    /// <summary>
    /// 안내창은 최대 레벨에 도달하면 뜬다.
    /// </summary>
    public void OpenWindow(ResultDelegate InResultDelegate = null)
    {
        // Shadows the base OpenWindow; the base call runs first, and this popup's content is
        // filled afterward.
        base.OpenWindow(InResultDelegate);

        sb.AppendFormat(Localization.Get("PopupAccountTitle"), Singleton<AccountInfo>.instance.Account.Level);
        LbTitle.text = sb.ToString();
        sb.Length = 0;

        UpdateAccountStat();


        // Level is a string, so the checks are exact text matches against "5" and "10".
        if (Singleton<AccountInfo>.instance.Account.Level == "5")
        {
            PartyTrackHandler.SetEvent_PartyTrack(40186);
            MATHandler.EventAttribute("Account_Level", 5);
        }
        else if (Singleton<AccountInfo>.instance.Account.Level == "10")
        {
            PartyTrackHandler.SetEvent_PartyTrack(40187);
            MATHandler.EventAttribute("Account_Level", 10);
        }

        Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();
        // int.Parse throws FormatException if Level isn't integer text.
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(
            1,
        (long)int.Parse(Singleton<AccountInfo>.instance.Account.Level));

    }

    /// <summary>
    /// 계정정보 갱신
    /// </summary>
    private void UpdateAccountStat()
    {
        // Both the current and the previous level are parsed to integers and looked up in the
        // account-level table.
        ResAccountInfo CurLevelInfo = ResouceManager.instance.GetAccountLevelInfo(int.Parse(Singleton<AccountInfo>.instance.Account.Level));
		ResAccountInfo BeforeLevelInfo = ResouceManager.instance.GetAccountLevelInfo(int.Parse(Singleton<AccountInfo>.instance.Account.PrevLevel));

        // If either lookup returns null, no label is updated and the sound and the light are
        // skipped, leaving the text from the previous showing.
        if (CurLevelInfo == null || BeforeLevelInfo == null)
            return;

        AccountOldStat[(int)EAccountState.AccountLevel].text = Singleton<AccountInfo>.instance.Account.PrevLevel;
        
        AccountOldStat[(int)EAccountState.Heart].text = BeforeLevelInfo.HeartMax.ToString();
        AccountOldStat[(int)EAccountState.Key].text = BeforeLevelInfo.KeyMax.ToString();

        LB_NameDesc.text = CurLevelInfo.StrGuide;

        AccountNewStat[(int)EAccountState.AccountLevel].text = Singleton<AccountInfo>.instance.Account.Level;
        
        AccountNewStat[(int)EAccountState.Heart].text = CurLevelInfo.HeartMax.ToString();
        AccountNewStat[(int)EAccountState.Key].text = CurLevelInfo.KeyMax.ToString();

        // The sound and the light play only after all labels are filled.
        Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_achievement");
        Singleton<UIEffectManager>.instance.PlayLight();
    }
    
    /// <summary>
    /// Closes with a true result.
    /// </summary>
    public void OnClickConfirm()
    {
        CloseWindow(true);
    }
}
