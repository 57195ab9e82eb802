/*
 * Drives one party-slot widget for a linked unit, refreshing its HP fill and level label on every
 * Update and reacting when the unit dies. Init must run first, since it looks up the child widgets
 * and spawns a revive mark that Update and the revive methods rely on. A non-friend slot is simply
 * disabled while its unit is dead. A friend slot runs a two-step cycle that bFirstDied switches
 * between: the first call after death starts a countdown, and the call after it expires revives
 * the unit.
 */
using UnityEngine;

public class UIPartyElement_Antique : UIPartyElement 
{
    private const float StartReviveTime = 10;
    /// <summary>
    /// Extra seconds added to each countdown; it grows by 5 after every revive, so countdowns run
    /// 10, 15, 20 seconds until ClearFriendReviveInfo resets it.
    /// </summary>
    private float IncReviveTime = 0;
    private bool bFriend = false;
    private bool bFirstDied;
    private GameObject ReviveMark;
    private UILabel LbReviveCount;
    private float fReviveTime;

    public UIPartyElement_Antique(GameController InGC, GameObject InParent, UIButton InButton, bool bInFriend) : 
    base(InGC, InParent, InButton)
    {
        bFirstDied = true;
        bFriend = bInFriend;
    }

    public override void Init()
    {
        Icon_Unit = Parent.transform.Find("Icon_Unit").GetComponent<UISprite>();
        Icon_Key = Parent.transform.Find("SpKey");

        UnitIconLoc = Icon_Unit.transform.localPosition;
        KeyIconLoc = Icon_Key.transform.localPosition;

        Icon_Class = Parent.transform.Find("Icon_Class").GetComponent<UISprite>();
        Label_Level = Parent.transform.Find("Label_Level").GetComponent<UILabel>();
        Label_Enchant = Parent.transform.Find("Label_Enchant").GetComponent<UILabel>();
        HPBar = Parent.transform.Find("HPBar").GetComponent<UISprite>();
        Icon_Grade = Parent.transform.Find("Icon_Grade").GetComponent<UISprite>();
        ButtonBG[0] = MainButton.transform.FindChild("NormalBG");
        ButtonBG[1] = MainButton.transform.FindChild("SelectBG");
        SpDeathIcon = Parent.transform.Find("SpDeathIcon").gameObject;
        SpGradation = SpDeathIcon.transform.FindChild("SpGradation").GetComponent<UISprite>();
        SpDeathIcon.SetActive(false);

        // Each slot gets its own revive mark, parented at a fixed local offset and kept hidden
        // until a countdown starts.
        ReviveMark = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/ReviveMark"), Vector3.zero, Quaternion.identity) as GameObject;
        ReviveMark.transform.parent = Parent.transform;
        ReviveMark.transform.localPosition = new Vector3(35.0f, -42.0f, 0);
        ReviveMark.transform.localScale = Vector3.one;
        LbReviveCount = ReviveMark.transform.FindChild("LbReviveCount").GetComponent<UILabel>();
        fReviveTime = 0;

        ReviveMark.SetActive(false);
    }

    void SetReviveTime()
    {
        // While the deadline is still ahead, the remaining time is truncated to whole seconds, so
        // 7.8 seconds left shows "7"; fReviveTime starts at 0, so the first death goes straight to
        // the else branch.
        if(fReviveTime - Time.time > 0)
        {
            LbReviveCount.text = ((int)(fReviveTime - Time.time)).ToString();
        }
        else
        {
            if (bFirstDied)
            {
                ReviveMark.SetActive(true);

                // A countdown never starts without the mark being shown, and the next call through
                // this branch revives the unit.
                fReviveTime = Time.time + StartReviveTime + IncReviveTime;

                bFirstDied = false;
            }
            else
            {    
                LinkUnit.Revive(0, GC.MyUnits[0], false);
                // The increase only takes effect on the next death, because the deadline is
                // computed when a countdown starts.
                IncReviveTime += 5;
                ReviveMark.SetActive(false);
                bFirstDied = true;

            }
        }
    }

    public override void ClearFriendReviveInfo()
    {
        IncReviveTime = 0;
        // Moving the deadline to now means the next death starts a fresh countdown instead of
        // reviving the unit at once.
        fReviveTime = Time.time;
        ReviveMark.SetActive(false);
        bFirstDied = true;
    }

    //죽어있는건 아닌데, 부활카운터중이면 초기화 시켜주는 함수
    void InitReviveTime()
    {
        if (bFirstDied)
        {
            return;
        }
        else
        {
            // A unit that is alive again with a countdown still running has its countdown
            // cancelled here.
            fReviveTime = Time.time;
            ReviveMark.SetActive(false);
            bFirstDied = true;
        }
    }

    public override void Update()
    {
        if (GC.battleState == GameController.BattleState.BattleExit)
            return;

        if (bHidden || LinkUnit == null)
            return;

        if (LinkUnit.fHP > 0)
        {
            HPBar.fillAmount = LinkUnit.GetHPRate();
        }
        else
        {
            HPBar.fillAmount = 0;
        }

        // The label is rewritten only when the level changes, not on every frame.
        if (iCurrentLevel != LinkUnit.Level)
        {
            iCurrentLevel = (int)LinkUnit.Level;
            Label_Level.text = "LV" + (int)LinkUnit.Level;
        }

        if (LinkUnit.bIsDied)
        {
            if (bFriend)
            {
                SetReviveTime();
            }
            else
            {
                SetDisble(true);
            }
        }
        else
        {
            if (bFriend)
            {
                InitReviveTime();
            }
            else
            {
                SetDisble(false);
            }
        }
    }
}
