/*
 * One row in a friend picker, showing a friend's shared hero, a select toggle and a cooldown
 * overlay. SetFriendInfo stores the friend and fills the labels, while SetRemainTime locks or
 * unlocks the row. Clicks are forwarded to ParentUI or, when it is unset, to the
 * PopupUI_SelectPartyAndFriend singleton. A locked row ignores both clicks and selection changes.
 */
using UnityEngine;
using System;

public class FriendElement_SelectPartyAndFriend : MonoBehaviour
{
    public string UID;
    public UIButton Button;

    UISprite SP_Button;
    UILabel Label_Button;

    UILabel Label_FriendNickName;
    UILabel Label_HeroInfo;
    UISprite Hero_Icon;

    GameObject DisableObject;
    UILabel Label_RemainTime;

    UISprite SP_HeroItemGrade;
    GameObject SP_Selected;

    public FriendInfo friendInfo;

    public GameObject ParentUI;

    void Awake()
    {
        Button = base.transform.FindChild("Button").GetComponent<UIButton>();
        SP_Button = base.transform.FindChild("Button/Background").GetComponent<UISprite>();
        Label_Button = base.transform.FindChild("Button/Label").GetComponent<UILabel>();
        Label_FriendNickName = base.transform.FindChild("Label_FriendNickName").GetComponent<UILabel>();
        Label_HeroInfo = base.transform.FindChild("Label_HeroInfo").GetComponent<UILabel>();
        Hero_Icon = base.gameObject.transform.FindChild("SharedHeroIcon").GetComponent<UISprite>();

        DisableObject = base.transform.FindChild("Disable").gameObject;
        Label_RemainTime = base.transform.FindChild("Disable/Label").GetComponent<UILabel>();

        SP_HeroItemGrade = base.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();

        SP_Selected = this.gameObject.transform.FindChild("SP_Selected").gameObject;
        SP_Selected.SetActive(false);

        // Points every UIButtonMessage under the row at this object, so their messages, such as
        // OnClick_Friend, reach this component.
        UIButtonMessage[] scripts = this.gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < scripts.Length; ++i)
        {
            scripts[i].target = this.gameObject;
        }
    }

    public void SetFriendInfo(FriendInfo fInfo)
    {
        UID = fInfo.UID;
        friendInfo = fInfo;
        UpdateData();
    }

    /// <summary>
    /// A negative time unlocks the row. Otherwise the row is locked, its selection look is cleared
    /// and the remaining time is shown in its largest unit, rounded up.
    /// </summary>
    public void SetRemainTime(TimeSpan ts)
    {
        if (ts.TotalSeconds < 0)
        {
            if (Button.enabled == false)
            {
                Button.enabled = true;
            }

            if (DisableObject.activeSelf == true)
            {
                DisableObject.SetActive(false);
            }

            return;
        }

        if (Button.enabled == true)
        {
            Button.enabled = false;
        }
        if (DisableObject.activeSelf == false)
        {
            DisableObject.SetActive(true);
        }

        SP_Button.spriteName = "HeroTabOff";
        if (SP_Selected.activeSelf == true)
        {
            SP_Selected.SetActive(false);
        }

        string remainTimeString = string.Empty;
        // Examples: 90 minutes gives 2 hours, 30.2 minutes gives 31 minutes and 45 seconds gives 1
        // minute. Exactly zero falls to the last branch, which unlocks the row and leaves the
        // label empty.
        if (ts.TotalHours >= 1)
        {
            remainTimeString = string.Format(Localization.Get("RemainHours"/*"{0} 시간"*/), Mathf.CeilToInt((float)ts.TotalHours));                 
        }
        else if (ts.TotalMinutes > 0)
        {
            remainTimeString = string.Format(Localization.Get("RemainMinutes"/*"{0} 분"*/), Mathf.CeilToInt((float)ts.TotalMinutes));
        }
        else if (ts.TotalSeconds > 0)
        {
            remainTimeString = string.Format(Localization.Get("RemainSeconds"/*"{0} 초"*/), Mathf.CeilToInt((float)ts.TotalSeconds));
        }
        else
        {
            if (Button.enabled == false)
            {
                Button.enabled = true;
            }
            
            if (DisableObject.activeSelf == true)
            {
                DisableObject.SetActive(false);
            }
        }

        Label_RemainTime.text = remainTimeString;
    }

    public void OnClick_Friend()
    {
        if (!Button.enabled)
        {
            return;
        }

        if (ParentUI != null)
        {
            // SendMessageUpwards calls OnClick_Friend on ParentUI and its ancestors, passing this
            // row's GameObject.
            ParentUI.SendMessageUpwards("OnClick_Friend", this.gameObject);
        }
        else
        {
            Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.OnClick_Friend(this.gameObject);
        }
    }

    /// <summary>
    /// Switches the button text, sprite and highlight between the selected and unselected looks;
    /// does nothing while the row is locked.
    /// </summary>
    public void SelectFriend(bool b)
    {
        if (!Button.enabled)
        {
            return;
        }

        if (b)
        {
            Label_Button.text = Localization.Get("UnSelect");
            SP_Button.spriteName = "HeroTabOn";
            
            if (SP_Selected.activeSelf == false)
            {
                SP_Selected.SetActive(true);
            }
        }
        else
        {
            Label_Button.text = Localization.Get("Select");
            SP_Button.spriteName = "HeroTabOff";

            if (SP_Selected.activeSelf == true)
            {
                SP_Selected.SetActive(false);
            }
        }
    }

    void SetHeroGrade(int grade, bool bIsTranscend2nd)
    {
        SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(grade, bIsTranscend2nd);
    }

    void UpdateData()
    {
        string kakao = string.Empty;
        // The Kakao nickname is looked up only for that friend type and only when KakaoHandler is
        // usable. Names longer than 7 characters become the first 7 plus "..", so a 10-character
        // name shows 7 characters and two dots.
        if (friendInfo.Type == FriendInfo.FriendType.KakaoOrBand && KakaoHandler.IsUsable)
        {                   
            kakao = Singleton<KakaoHandler>.instance.GetKakaoFriend(friendInfo.TypeUserID).nickname;

            if (kakao.Length > 7)
                kakao = string.Format("{0}..", kakao.Substring(0, 7));
        }
        
        if (string.IsNullOrEmpty(kakao))
        {
            Label_FriendNickName.text = friendInfo.NickName;
        }
        else
        {
            // With a Kakao name, the label shows the game nickname in white followed by the Kakao
            // name in yellow parentheses.
            Label_FriendNickName.text = string.Format("[FFFFFF]{0}[FFFF00]({1})", friendInfo.NickName, kakao);
        }

        ResCreature res = ResouceManager.instance.GetRes(friendInfo.HeroResIdx);
        
        // Without a creature resource, the hero label, icon and grade keep their previous values.
        if (res != null)
        {
            Label_HeroInfo.text = string.Format(Localization.Get("SharedHeroDisplay")
                                                 , friendInfo.HeroLevel
                                                 , res.GetHeroName(friendInfo.HeroTranscend));

            Hero_Icon.spriteName = res.IconName;
            SetHeroGrade(friendInfo.HeroGrade, friendInfo.Is2ndTranscend);
        }
    }

    /// <summary>
    /// Fills the row from one of the player's own heroes rather than a friend: the nickname is
    /// cleared, the hero label, icon and grade are set, and the lock overlay is hidden.
    /// </summary>
    void UpdateDataOfHero(HeroInfo hInfo)
    {
        Label_FriendNickName.text = string.Empty;
        
        ResCreature res = ResouceManager.instance.GetRes(hInfo.ResID);
        Label_HeroInfo.text = string.Format(Localization.Get("SharedHeroDisplay")
                                             , (int)hInfo.Level
                                             , res.GetHeroName(hInfo.Transcend));

        Hero_Icon.spriteName = res.IconName;
        SetHeroGrade((int)hInfo.Grade, hInfo.Is2ndTranscend);

        if (DisableObject.activeSelf == true)
        {
            DisableObject.SetActive(false);
        }
    }
}
