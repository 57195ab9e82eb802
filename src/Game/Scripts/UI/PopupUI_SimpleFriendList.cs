/*
 * Lists friends and guild members for a floor in a draggable panel. Callers queue UIDs with
 * AddFriendUID, then OpenWindow sets the floor label and rebuilds the list from the queue.
 * Choosing a visit goes through FriendVisitUI, and a successful visit closes the popup and empties
 * the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_SimpleFriendList : Singleton_PrefabUI<PopupUI_SimpleFriendList> 
{
    List<FriendInfo> fInfos = new List<FriendInfo>();

    UIGrid GridList;
    UIDraggablePanelEx PnDrag;
    UILabel LbFloor;
    FriendVisitUI VisitUI;

    public override void Init()
    {
        Transform UICamera = GameObject.Find("UICamera").transform;
        VisitUI = UICamera.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

        PnDrag = transform.FindChild("Anchor_Center/Panel/PnDragList").GetComponent<UIDraggablePanelEx>();
        GridList = PnDrag.transform.FindChild("GridList").GetComponent<UIGrid>();
        LbFloor = transform.FindChild("Anchor_Center/Panel/LbFloor").GetComponent<UILabel>();
    }

    public override void PressBackKey()
    {
        OnClose();
    }

    /// <summary>
    /// The friend list is checked before the guild list. Unknown UIDs are ignored, and a UID added
    /// twice appears twice.
    /// </summary>
    public void AddFriendUID(string UID)
    {
        if (Singleton<AccountInfo>.instance.friends.ContainsKey(UID))
        {
            fInfos.Add(Singleton<AccountInfo>.instance.friends[UID]);
            return;
        }
        if(Singleton<AccountInfo>.instance.Guild.userList.ContainsKey(UID))
        {
            fInfos.Add(Singleton<AccountInfo>.instance.Guild.userList[UID].fInfo);
            return;
        }
    }

    public void OpenWindow(int Floor, ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);
        LbFloor.text = string.Format(Localization.Get("LayerCount"), Floor);

        // Runs after the window opens so the panel is built with every UID queued so far.
        Reset();
    }

    public void OnClose()
    {
        fInfos.Clear();
        CloseWindow(false);
    }

    public void OnClickVisitFriend(FriendInfo fInfo)
    {
        VisitUI.ActiveFriendVisitUI(fInfo.UID, fInfo.NickName, CallbackVisit);
    }

    void CallbackVisit(bool bResult)
    {
        if(bResult)
        {
            OnClose();
        }
    }

    /// <summary>
    /// Re-initialises the panel with the queue's count and scrolls it back to the start.
    /// </summary>
    void Reset()
    {
        PnDrag.RestrictWithinBounds(false);
        PnDrag.Init(fInfos.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
        PnDrag.SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// The row index maps straight into fInfos, so the queue must not change while the list is
    /// shown.
    /// </summary>
    void NotifyUpdateFriend(UIListItem item, int index)
    {
        UISimpleFriendItem ele = item.Target.GetComponent<UISimpleFriendItem>();
        if (ele != null)
        {
            ele.SetData(fInfos[index]);
        }
    }

    void NotifyCreateFriend(UIListItem item)
    {
        UISimpleFriendItem ele = item.Target.GetComponent<UISimpleFriendItem>();
        if (ele != null)
        {
            ele.InitUI();
        }
    }
}
