/*
 * Builds and drives a monthly attendance-reward popup. Init parents the popup under a UI camera
 * and instantiates 24 day slots from the DailyCheck message category. It also fills a separate
 * 25th-day reward panel, then hides itself. OpenWindow fills the title and info text for the given
 * day count, shows check marks for earlier days, and picks one check (a slot or the 25th panel) as
 * CheckObject for WaitCheck to animate. OnClickConfirm clears CheckObject and closes, so the next
 * OpenWindow can pick a new target.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;


public class PopupUI_Daily : Singleton_PrefabUI<PopupUI_Daily>
{
    // 메시지(ResMessage) 분류: 출석 보상.
    private enum Message
    {
        MESSAGE_DAILY = ResMessage.ECategory.DailyCheck,
    }

    /// <summary>
    /// Cached widgets of one instantiated DailyItem prefab. The constructor looks up fixed child
    /// names, so the prefab must contain LB_Index, LB_Amount, SP_DailyItem and SP_DailyCheck.
    /// </summary>
    private struct SDailyItem
    {
        public GameObject Parent;
        public UILabel LB_Index;
        public UILabel LB_Amount;
        public UISprite SP_DailyItem;
        public GameObject DailyCheck;

        public SDailyItem(GameObject go)
        {
            Parent = go;
            LB_Index = go.transform.FindChild("LB_Index")
                                .GetComponent<UILabel>();
            LB_Amount = go.transform.FindChild("LB_Amount")
                                    .GetComponent<UILabel>();
            SP_DailyItem = go.transform.FindChild("SP_DailyItem")
                                       .GetComponent<UISprite>();
            DailyCheck = go.transform.FindChild("SP_DailyCheck")
                                     .gameObject;
        }
    }

    /// <summary>
    /// Days in a full cycle. Days 1 to 24 go into the table, and day 25 is shown on the right
    /// panel.
    /// </summary>
    private const int DAILY_TABLE_FULL_COUNT = 25;
    private List<SDailyItem> DailyList = new List<SDailyItem>();

    /// <summary>
    /// Check mark that OpenWindow chooses to animate. It is null between windows, and OpenWindow
    /// relies on that to pick the latest day's slot.
    /// </summary>
    private TweenScale CheckObject = null;
    private UILabel LB_Title = null;
    private UILabel LbDailyInfo = null;
    private GameObject SpCheck25 = null;

    //=========================================================================
    public override void Init()
    {
        // Anchors are collected before reparenting so they can all be pointed at the camera found
        // below.
        UIAnchor[] uiAnchor = base.gameObject.GetComponentsInChildren<UIAnchor>();

        GameObject go = null;
        // Find the UICamera.
        go = GameObject.FindGameObjectWithTag("UIMsgCamera");
        if (go == null)
            go = GameObject.FindGameObjectWithTag("UICamera");

        if (go != null)
        {
            // Make the object a child of the camera's parent
            // and move it to the camera's layer.
            base.gameObject.transform.parent = go.transform;
            NGUITools.SetLayer(base.gameObject, go.layer);
            base.gameObject.transform.localPosition = Vector3.zero;
            base.gameObject.transform.localRotation = Quaternion.identity;
            base.gameObject.transform.localScale = Vector3.one;

            for (int i = 0; i < uiAnchor.Length; i++)
                uiAnchor[i].uiCamera = go.GetComponent<Camera>();
        }

        Transform t = transform.FindChild("Anchor_Center/PN_DailyBox");

        UITable DalyTable
            = t.FindChild("DailyBodyLeft/PN_DailyList/DailyTable")
               .GetComponent<UITable>();

        // Runs DAILY_TABLE_FULL_COUNT - 1 times, creating slots for days 1 to 24. Because i is
        // zero-based, slot names and message keys use i + 1; for example, i = 0 gives DailyItem01
        // and day 1.
        for (int i = 0; i < DAILY_TABLE_FULL_COUNT - 1; i++)
        {
            GameObject itemGO = Instantiate(
                Resources.Load("Prefabs/UI/DailyItem"),
                Vector3.zero, Quaternion.identity) as GameObject;

            itemGO.name = string.Format("DailyItem{0:D2}", i + 1);

            Transform itemtrans = itemGO.transform;
            itemtrans.parent = DalyTable.transform;
            itemtrans.localPosition = Vector3.zero;
            itemtrans.localRotation = Quaternion.identity;
            itemtrans.localScale = Vector3.one;

            ResMessage message = ResouceManager.instance.GetResMessage(
                                                (int)Message.MESSAGE_DAILY,
                                                i + 1);

            // Without a message for that day, the slot object is still created under the table but
            // is left unfilled and is not added to DailyList.
            if (message == null)
                continue;

            ItemRes item = ResouceManager.instance.GetResItem(message.ItemIndex);
            SDailyItem dailyitem = new SDailyItem(itemGO);
            dailyitem.LB_Index.text = (i + 1).ToString();
            // A stack of more than one shows its count and a single item shows its name, e.g.
            // Amount 300 prints 300 while Amount 1 prints the item name.
            if (item.Amount > 1)
                dailyitem.LB_Amount.text = item.Amount.ToString();
            else
                dailyitem.LB_Amount.text = item.ItemName;

            dailyitem.SP_DailyItem.spriteName = item.ItemIconName;

            DailyList.Add(dailyitem);
        }

        // Asks the table to lay out the newly added children.
        DalyTable.repositionNow = true;


        LB_Title = t.FindChild("LB_Title")
                   .GetComponent<UILabel>();
        LbDailyInfo = t.FindChild("LbDailyInfo")
                       .GetComponent<UILabel>();


        // 누적 출석 25일차 보상.
        ResMessage message25 = ResouceManager.instance.GetResMessage(
                                                (int)Message.MESSAGE_DAILY,
                                                DAILY_TABLE_FULL_COUNT);
        // The 25th-day panel and SpCheck25 are set up only when that day has a message, and its
        // check starts hidden.
        if (message25 != null)
        {
            ItemRes item = ResouceManager.instance.GetResItem(message25.ItemIndex);

            Transform right = t.FindChild("DailyBodyRight");

            UILabel LB_LastItemName = right.FindChild("LB_LastItemName")
                                    .GetComponent<UILabel>();
            LB_LastItemName.text = item.ItemName;

            SpCheck25 = right.FindChild("SpCheck25").gameObject;
            SpCheck25.SetActive(false);
        }

        // Stays hidden until OpenWindow is called.
        gameObject.SetActive(false);
    }


    public override void PressBackKey()
    {
        OnClickConfirm();
    }


    /// <summary>
    /// DayCount is the number of attended days. bCheckAnim chooses between the delayed animation
    /// and showing the newest check at once.
    /// </summary>
    public void OpenWindow(int DayCount,
                           bool bCheckAnim = true,
                           ResultDelegate InResultDelegate = null)
    {
        UIButton.DisableAll = false;
        this.um = InResultDelegate;

        LB_Title.text = string.Format(
            Localization.Get("DailyBoxTitle"),
            Singleton<AccountInfo>.instance.serverTime.Month);

        ResMessage message = ResouceManager.instance.GetResMessage(
                                                (int)Message.MESSAGE_DAILY,
                                                DayCount);

        if (message != null)
        {
            ItemRes item = ResouceManager.instance.GetResItem(message.ItemIndex);

            if (item != null)
            {
                string itemName = item.ItemName;
                // Line breaks in the item name are removed so it fits on one line of the info
                // text.
                LbDailyInfo.text = string.Format(
                                            Localization.Get("DailyGiftInfo"),
                                            DayCount,
                                            itemName.Replace("\n", string.Empty));
            }
        }

        // From day 25 on, the right panel decides: exactly 25 makes SpCheck25 the animated check,
        // and more than 25 shows it directly. DayCount is then lowered by one so the loop below
        // covers only the 24 table slots.
        if (DayCount >= DAILY_TABLE_FULL_COUNT)
        {
            if (DayCount == DAILY_TABLE_FULL_COUNT)
            {
                CheckObject = SpCheck25.GetComponent<TweenScale>();
            }
            else
            {
                SpCheck25.SetActive(true);
            }

            DayCount--;
        }
        else
        {
            SpCheck25.SetActive(false);

        }


        // Earlier days get their check shown at once, and the last day is picked for animation
        // unless CheckObject is already set. Example: DayCount 3 shows checks 1 and 2 and picks
        // slot 3. DayCount 25 becomes 24 with CheckObject already on SpCheck25, so all 24 checks
        // show at once. DayCount 26 becomes 25, and with all 24 slots in DailyList the loop stops
        // at i = 24, so nothing animates.
        for (int i = 0; i < DayCount; i++)
        {
            if (DailyList.Count <= i)
                break;

            if (CheckObject == null && i == DayCount - 1)
            {
                CheckObject = DailyList[i].DailyCheck
                                          .GetComponent<TweenScale>();
            }
            else
            {
                DailyList[i].DailyCheck.SetActive(true);
            }
        }

        // The object must be active before StartCoroutine, because a coroutine cannot start on an
        // inactive object.
        if (gameObject.activeSelf == false)
            gameObject.SetActive(true);

        if (CheckObject != null)
        {
            if (bCheckAnim)
                StartCoroutine(WaitCheck());
            else
                CheckObject.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Waits half a second after opening, then shows the chosen check and replays its scale tween
    /// from the start. The sound plays 0.3 seconds after that.
    /// </summary>
    IEnumerator WaitCheck()
    {
        yield return new WaitForSeconds(0.5f);

        CheckObject.gameObject.SetActive(true);

        CheckObject.ResetToBeginning();
        CheckObject.Play();

        yield return new WaitForSeconds(0.3f);

        Singleton<SoundManager>.instance.Active(null, "Sound_CannonFire");
    }


    public void OnClickConfirm()
    {
        // Clearing CheckObject lets the next OpenWindow choose a new check; if the old one were
        // kept, the day loop would never pick a slot.
        CheckObject = null;
        base.CloseWindow(true);
    }
}
