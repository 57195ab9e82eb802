/*
 * Fills the friend search panel with a recommended list and a waiting-acceptance list, each in a
 * virtual scroll panel. On enable it clears both data lists and requests recommendations. That ack
 * then requests the waiting list, so the two requests run in order. The protocols get the same
 * List instances held here and write results into them, and the acks read those lists. A name
 * search refills the recommended list. The row removal callbacks remove by the row's index from
 * both the data list and the panel, keeping them aligned.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using LitJson;
using Nettention.Proud;

public class FriendMng_FindUI : MonoBehaviour
{
    UILabel LBFriendNotFound;
    FriendVisitUI VisitUI;
    private bool bInitUI = false;
	private UILabel LbWaitFriendCount;
	private UIGrid GridRecFriendList;
	private UIDraggablePanelEx RecDragPanel;
	private UIDraggablePanelEx WaitDragPanel;
	private UIGrid GridWaitFriendList;
    private UILabel LbFindInput;

    /// <summary>
    /// These lists are filled by the web protocols and read by index in the scroll callbacks.
    /// </summary>
    List<FriendInfo> RecFrDateList = new List<FriendInfo>();
    List<FriendInfo> WaitFrDataList = new List<FriendInfo>();
    StringBuilder sb = new StringBuilder();

    List<UIFriendInfo> RecFriendList = new List<UIFriendInfo>();
    List<UIFriendInfo> WaitFriendList = new List<UIFriendInfo>();

	/// <summary>
	/// Awake runs before the first OnEnable, so the first enable already goes past the init check
	/// and sends requests.
	/// </summary>
	void Awake()
    {
        InitUI();
    }

    void Start()
    {
      
    }

    void InitUI()
    {
        if(bInitUI)
            return;

        // VisitUI is looked up under the scene's UICamera object, not under this panel, so that
        // object must exist.
        Transform AnchorCenter = GameObject.Find("UICamera").transform;
		
        VisitUI = AnchorCenter.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

		LbWaitFriendCount = transform.FindChild("LB_WaitAcceptFriendCount").GetComponent<UILabel>();
		RecDragPanel = transform.FindChild("PN_RecomendFrList").GetComponent<UIDraggablePanelEx>();
		GridRecFriendList = RecDragPanel.transform.FindChild("RecomendFrGrid").GetComponent<UIGrid>();

		WaitDragPanel = transform.FindChild("PN_WaitAcceptFrList").GetComponent<UIDraggablePanelEx>();
		GridWaitFriendList = WaitDragPanel.transform.FindChild("WaitAcceptFrGrid").GetComponent<UIGrid>();

        LbFindInput = transform.FindChild("FindFriend/InputFindFriend/Label").GetComponent<UILabel>();
        
        LBFriendNotFound = transform.FindChild("PN_RecomendFriend/LBFriendNotFound").GetComponent<UILabel>();
        LBFriendNotFound.gameObject.SetActive(false);

        bInitUI = true;
    }

    void OnEnable()
    {
        if(!bInitUI)
        {
            InitUI();
            return;
        }
        // Both lists are cleared first because the protocols add into these same instances.
        RecFrDateList.Clear();
        WaitFrDataList.Clear();
        LBFriendNotFound.gameObject.SetActive(false);

        WebProtocol_FriendRecomend recProtocol = (WebProtocol_FriendRecomend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendRecomend));
        if (recProtocol != null)
        {
            recProtocol.FindList = RecFrDateList;
            // The same method is given as both the success and the failure callback; AckFriendRec
            // checks the code.
            recProtocol.Request(AckFriendRec, AckFriendRec);
        }
    }
    
    /// <summary>
    /// Despite its name, this is the per-index data callback, passed as the second argument to
    /// WaitDragPanel.Init.
    /// </summary>
    void NotifyCreateWaitFriend(UIListItem item, int index)
    {
        UIFriendInfo FInfo = item.Target.GetComponent<UIFriendInfo>();
        if (FInfo != null)
        {
            FInfo.SetData(WaitFrDataList[index]);
        }
    }

    /// <summary>
    /// Called with only the item; it sets up the row as a waiting-list entry that reports back to
    /// this GameObject.
    /// </summary>
    void NotifyUpdateWaitFriend(UIListItem item)
    {
        UIFriendInfo FInfo = item.Target.GetComponent<UIFriendInfo>();

		if (FInfo != null)
        {
            FInfo.InitUI(UIFriendInfo.UIType.WaitList, gameObject);
		}
    }

    public void OnClickFindFriend()
    {
        // An empty search box sends no request and leaves the current list as it is.
        if(string.IsNullOrEmpty(LbFindInput.text))
        {
            return;
        }

        // Cleared before the search because the find protocol writes into this list.
        RecFrDateList.Clear();
        Webprotocol_FriendFind find = (Webprotocol_FriendFind)Singleton<WebClientController>.instance.GetProtocol(typeof(Webprotocol_FriendFind));
        if( find != null)
        {
            find.FindList = RecFrDateList;
            find.SearchName = LbFindInput.text;
            find.Request(AckFriendFind, AckFriendFind);
        }
    }


    void AckFriendRec(int iErrorCode)
    {
        if( iErrorCode == 0)
        {
            if(RecFrDateList.Count > 0)
            {
                RecDragPanel.Init(RecFrDateList.Count, NotifyUpdateRecFriend, NotifyCreateRecFriend);
            }
            else
            {
                RecDragPanel.RemoveAllItem();
            }
        }

        // The waiting list is requested even when the recommend request failed.
        WebProtocol_FriendWaitList protocol = (WebProtocol_FriendWaitList)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendWaitList));
        if( protocol != null)
        {
            protocol.WaitList = WaitFrDataList;
            protocol.Request(AckWaitFriendList, AckWaitFriendList);
        }
    }

    void AckWaitFriendList(int iErrorCode)
    {
        if(iErrorCode == 0)
        {
			// Shows the count against a fixed 30, for example "4 / 30". Setting Length to 0
			// empties the shared builder for its next use.
			sb.AppendFormat("{0} / 30", WaitFrDataList.Count);
            LbWaitFriendCount.text = sb.ToString();
			sb.Length = 0;
			WaitDragPanel.Init(WaitFrDataList.Count, NotifyCreateWaitFriend, NotifyUpdateWaitFriend);
        }
    }

    void NotifyUpdateRecFriend(UIListItem item, int index)
    {
        UIFriendInfo FInfo = item.Target.GetComponent<UIFriendInfo>();
        if (FInfo != null)
            FInfo.SetData(RecFrDateList[index]);
    }

    void NotifyCreateRecFriend(UIListItem item)
    {
        UIFriendInfo FInfo = item.Target.GetComponent<UIFriendInfo>();

		if (FInfo != null)
            FInfo.InitUI(UIFriendInfo.UIType.RecomendList, gameObject);
    }

	/// <summary>
	/// On success the list is emptied first. With no results the label reads FriendNotFound. If the
	/// first result's UID is already among the account's friends, the label reads
	/// FriendErrorMyFriend and the list stays empty. Only the first result is checked. On an error
	/// code the label is shown with whatever text it last had.
	/// </summary>
	void AckFriendFind(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			RecDragPanel.RemoveAllItem();
			
            if(RecFrDateList.Count > 0)
            {
                if(Singleton<AccountInfo>.instance.friends.ContainsKey(RecFrDateList[0].UID))
                {
                    LBFriendNotFound.text = Localization.Get("FriendErrorMyFriend");
                }
                else
                {
                    LBFriendNotFound.gameObject.SetActive(false);
				    RecDragPanel.Init(RecFrDateList.Count, NotifyUpdateRecFriend, NotifyCreateRecFriend);
                    // Returning early skips the line below that shows the not-found label.
                    return;
                }
			}
            else
            {
                LBFriendNotFound.text = Localization.Get("FriendNotFound");
            }
		}

        LBFriendNotFound.gameObject.SetActive(true);
	}

	public void RemovedFriend(GameObject gm)
	{
        UIScrollListItem Setter = gm.GetComponent<UIScrollListItem>();
        if (Setter != null)
        {
            // The row's nIndex is used for both the data list and the panel row, which only works
            // while the two stay in the same order.
            WaitFrDataList.RemoveAt(Setter.ListItem.nIndex);
			WaitDragPanel.RemoveItem(Setter.ListItem.nIndex);

			sb.AppendFormat("{0} / 30", WaitFrDataList.Count);
            LbWaitFriendCount.text = sb.ToString();
			sb.Length = 0;
		}
	}

    public void RepositionRecList(GameObject gm)
    {
        UIScrollListItem Setter = gm.GetComponent<UIScrollListItem>();
        if (Setter != null)
        {
            // Removes the row from the recommended list by the same index, in step with the panel.
            RecFrDateList.RemoveAt(Setter.ListItem.nIndex);
            RecDragPanel.RemoveItem(Setter.ListItem.nIndex);
        }
    }
    public void OnClickVisitFriend(FriendInfo fInfo)
    {
        // Passes null as the third argument to the visit UI.
        VisitUI.ActiveFriendVisitUI(fInfo.UID, fInfo.NickName, null);
    }
}
