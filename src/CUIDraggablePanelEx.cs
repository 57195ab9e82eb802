/*
 * Scroll view that shows a long list through a small pool of reused item objects laid out along
 * one UIGrid axis. Init must run first: it stores the callbacks, sizes the pool and binds items to
 * data indices from 0. Bound items sit in UIItemList in index order, mirrored by each item's own
 * Prev/Next links, and spare ones wait hidden on a stack. Every scroll step runs
 * UpdateCurPosition, which moves an end item to the other end or renumbers all items, and
 * NotifyChangeIndex lets the caller fill an item for its new index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class UIDraggablePanelEx : UIScrollView
{
    /// <summary>
    /// Called whenever an item is bound to a data index, including re-binds on refresh; the caller
    /// fills the item's content here. Refresh, RefreshItem and the scroll code call it without a
    /// null check, so it must be set through Init.
    /// </summary>
    public delegate void deleNotifyChangeIndex(UIListItem item, int index);
    /// <summary>
    /// Called once for each pooled object as CreateItemPool builds it.
    /// </summary>
    public delegate void deleNotifyCreateItem(UIListItem item);
    /// <summary>
    /// Optional; CalculateBound calls it each time the last template is repositioned, just before
    /// mBounds is recomputed.
    /// </summary>
    public delegate void deleNotifyChangeBound();

    /// <summary>
    /// Items currently bound to data indices, in ascending nIndex order from head to tail. Every
    /// change here is matched by a change to the items' own Prev and Next links, which the index
    /// shift in RemoveItem follows.
    /// </summary>
    LinkedList<UIListItem> UIItemList = new LinkedList<UIListItem>();
    /// <summary>
    /// Head and Tail are null when no item is bound.
    /// </summary>
    UIListItem Head { get { return (UIItemList.Count > 0) ? UIItemList.First.Value : null; } }
    UIListItem Tail { get { return (UIItemList.Count > 0) ? UIItemList.Last.Value : null; } }

    public LinkedList<UIListItem> ActiveItemList
    {
        get { return UIItemList; }
    }

    /// <summary>
    /// Linear search of the bound items; returns null for an index not currently bound, such as one
    /// scrolled out of the pool's window.
    /// </summary>
    public UIListItem FindListItem(int index)
    {
        UIListItem SearchItem = null;
        LinkedListNode<UIListItem> CurNode = UIItemList.First;

        while (CurNode != null)
        {
            if (CurNode.Value.nIndex == index)
            {
                SearchItem = CurNode.Value;
                break;
            }
            CurNode = CurNode.Next;
        }

        return SearchItem;
    }

    UIGrid GridComp;
    /// <summary>
    /// Total number of data entries; it can exceed the number of pooled objects, which cover only
    /// the visible window.
    /// </summary>
    int nItemCount;
    public GameObject ItemTemplatePrefab;
    [HideInInspector]
    public Transform tmFirstItemTemplate;
    [HideInInspector]
    public Transform tmLastItemTemplate;
    /// <summary>
    /// Pool size: the cells that fit the clip region plus two, fixed when CreateItemPool first
    /// runs.
    /// </summary>
    int nMinCreatedCount;

    /// <summary>
    /// Panel local position recorded in CacheUI; the scroll offset is measured from it.
    /// </summary>
    Vector3 startItemTemplatePos = Vector3.zero;
    Vector3 firstItemTemplatePos = Vector3.zero;
    /// <summary>
    /// Holds the previous scroll offset from UpdateCurPosition, used only to tell which way the
    /// list moved.
    /// </summary>
    Vector3 prevItemTemplatePos = Vector3.zero;

    /// <summary>
    /// Lets the bounds getter skip recomputing once CalculateBound has set mBounds.
    /// </summary>
    bool bCalculatedBounds = false;
    
    /// <summary>
    /// Spare pooled items, hidden; Init and AddItem pop from it, and removals push items back.
    /// </summary>
    Stack<UIListItem> cacheItemList = new Stack<UIListItem>();

    /// <summary>
    /// Once set, later Init calls reuse the existing pool instead of instantiating again.
    /// </summary>
    bool bCreatedItemPool = false;

    public GameObject cachedGameObject = null;

    deleNotifyChangeIndex NotifyChangeIndex;
    deleNotifyCreateItem NotifyCreateItem;
    deleNotifyChangeBound NotifyChangeBound;

	protected override void CacheUI()
    {
        base.CacheUI();

        cachedGameObject = gameObject;

        // The first UIGrid among the children; its arrangement, cell sizes and GameObject decide
        // layout, pool size and where objects are created.
        GridComp = gameObject.GetComponentInChildren<UIGrid>();

        // Cache Template Pos
        startItemTemplatePos = mTrans.localPosition;

        // Expand clipRegion
        if (mPanel.clipping == UIDrawCall.Clipping.None || mPanel.clipping == UIDrawCall.Clipping.AlphaClip)
        {
            // Panels with no clipping or alpha clipping switch to soft clipping with zero
            // softness, giving a hard-edged clip region whose clipRange sizes the pool.
            mPanel.clipSoftness = new Vector2(0, 0);
            mPanel.clipping = UIDrawCall.Clipping.SoftClip;
        }
    }

    /// <summary>
    /// Changes the count one entry at a time through AddItem or RemoveItem. It then re-notifies
    /// every bound item with its current index so changed data shows, and SetItemCount recomputes
    /// the bounds.
    /// </summary>
    public void Refresh(int itemCount)
    {
        // Data Setting
        if (nItemCount < itemCount)
        {
            int nAddCount = itemCount - nItemCount;
            for (int i = 0; i < nAddCount; i++)
            {
                AddItem();
            }
        }
        else if (nItemCount > itemCount)
        {
            int nRemoveCount = nItemCount - itemCount;
            for (int i = 0; i < nRemoveCount; i++)
            {
                RemoveItem(nItemCount - i - 1);
            }
        }

        LinkedListNode<UIListItem> CurNode = UIItemList.First;
        while (CurNode != null)
        {
            NotifyChangeIndex(CurNode.Value, CurNode.Value.nIndex);

            CurNode = CurNode.Next;
        }

        SetItemCount(itemCount);
    }

    public void RefreshAll()
    {
        // Same count, so nothing is added or removed; only the re-notify and bounds pass run.
        Refresh(nItemCount);
    }

    public void RefreshItem(int index)
    {
        // Returns early when the index lies outside the Head to Tail range, because no object
        // shows it; with items 4 to 9 bound, RefreshItem(2) does nothing.
        if (Head != null)
        {
            if (Head.nIndex > index)
            {
                return;
            }
        }

        if (Tail != null)
        {
            if (Tail.nIndex < index)
            {
                return;
            }
        }

        LinkedListNode<UIListItem> CurNode = UIItemList.First;

        while (CurNode != null)
        {
            if (CurNode.Value.nIndex == index)
            {
                NotifyChangeIndex(CurNode.Value, CurNode.Value.nIndex);
                break;
            }
            CurNode = CurNode.Next;
        }
    }

    /// <summary>
    /// Can be called again to rebind from index 0; all bound items go back to the pool first.
    /// </summary>
    public void Init(int itemCount, deleNotifyChangeIndex changeIndexCallback, deleNotifyCreateItem createItemCallback, deleNotifyChangeBound changeBoundCallback = null)
    {
        if (bInit == false)
        {
            // CacheUI runs only if the base class has not initialised yet.
            CacheUI();
        }

        // Callback Setting
        NotifyChangeIndex = changeIndexCallback;
        NotifyCreateItem = createItemCallback;
        NotifyChangeBound = changeBoundCallback;

        // Data Setting
        firstItemTemplatePos = startItemTemplatePos;
        prevItemTemplatePos = startItemTemplatePos;
        // RemoveAllItem runs before SetItemCount, so every bound item is back on the stack before
        // rebinding.
        RemoveAllItem();

        SetItemCount(itemCount);

        // Create Pool
        if (bCreatedItemPool == false)
        {
            // The first Init builds the pool, which reads nItemCount already set by SetItemCount
            // to decide how many objects stay bound.
            CreateItemPool();
        }
        else
        {
            UIListItem Prev = null;
            UIListItem Cur = null;

            // Pops the first min(pool size, itemCount) items for indices 0 upward; UpdatePosition
            // below activates and places them.
            for (int i = 0; i < nMinCreatedCount; i++)
            {
                if (i < itemCount)
                {
                    Cur = cacheItemList.Pop();
                    Cur.nIndex = i;
                    UIItemList.AddLast(Cur);
                    Cur.Prev = Prev;
                    Cur.Next = null;
                    if (Prev != null)
                    {
                        Prev.Next = Cur;
                    }
                    Prev = Cur;

                    NotifyChangeIndex(Cur, i);
                }
            }
        }

        // Update Pos
        UpdatePosition();
    }

    public void AddItem()
    {
        // Bounds grow for every added entry, but an object is bound only while the count still
        // fits in the pool. With a pool of 6 and 6 entries, a seventh only extends the bounds and
        // is reached by scrolling.
        nItemCount++;

        CalculateBound();

        if (nItemCount <= nMinCreatedCount)
        {
            UIListItem AddedItem = cacheItemList.Pop();
            if (AddedItem != null)
            {
                if (Tail == null)
                {
                    // Empty list: the popped item becomes both head and tail at index 0.
                    UIItemList.AddLast(AddedItem);
                    Tail.Next = null;
                    Tail.Prev = null;
                    Tail.nIndex = 0;
                    if (Tail.Target.activeSelf == false)
                    {
                        Tail.Target.SetActive(true);
                    }
                    NotifyChangeIndex(Tail, Tail.nIndex);
                }
                else
                {
                    // Otherwise it is linked after the tail with the next index.
                    Tail.Next = AddedItem;
                    AddedItem.Prev = Tail;
                    AddedItem.Next = null;
                    AddedItem.nIndex = Tail.nIndex + 1;
                    UIItemList.AddLast(AddedItem);
                    if (AddedItem.Target.activeSelf == false)
                    {
                        AddedItem.Target.SetActive(true);
                    }
                    NotifyChangeIndex(AddedItem, AddedItem.nIndex);
                }
                UpdatePosition();
            }
        }
    }

    public void RemoveItem(int index)
    {
        if (nItemCount <= 0)
        {
            return;
        }

        UIListItem RemovedItem = null;
        {
            // Looks for the bound item showing the index; none is found if that index is scrolled
            // out of the window.
            LinkedListNode<UIListItem> CurNode = UIItemList.First;

            while (CurNode != null)
            {
                if (CurNode.Value.nIndex == index)
                {
                    RemovedItem = CurNode.Value;
                    break;
                }
                CurNode = CurNode.Next;
            }
        }

        nItemCount--;
        CalculateBound();

        // Removed entry not on screen: an object is freed only when the count drops below the pool
        // size, and the tail is the one freed.
        if (RemovedItem == null)
        {
            if (nItemCount < nMinCreatedCount)
            {
                if (Tail != null)
                {
                    RemovedItem = Tail;

                    if (RemovedItem.Prev != null)
                    {
                        RemovedItem.Prev.Next = null;
                    }

                    UIItemList.Remove(RemovedItem);
                    if (RemovedItem.Target.activeSelf == true)
                    {
                        RemovedItem.Target.SetActive(false);
                    }
                    cacheItemList.Push(RemovedItem);

                    ResetPosition();
                }
            }
        }
        else
        {
            RemovedItem.CleanLink();

            UIListItem Next = RemovedItem.Next as UIListItem;
            int PrevIndex = RemovedItem.nIndex;
            int CurIndex = 0;
            // Each item after the removed one takes its predecessor's index and is re-notified.
            // With items 0 to 5 bound, removing index 2 renumbers 3, 4, 5 to 2, 3, 4.
            while (Next != null)
            {
                CurIndex = Next.nIndex;
                Next.nIndex = PrevIndex;
                NotifyChangeIndex(Next, Next.nIndex);
                Next = Next.Next as UIListItem;
                PrevIndex = CurIndex;
            }

            // With fewer entries than pool objects, the removed object goes back to the stack,
            // hidden.
            if (nItemCount < nMinCreatedCount)
            {
                UIItemList.Remove(RemovedItem);
                if (RemovedItem.Target.activeSelf == true)
                {
                    RemovedItem.Target.SetActive(false);
                }
                cacheItemList.Push(RemovedItem);

                ResetPosition();
            }
            else if (RemovedItem == Tail || (Tail.nIndex + 1 >= nItemCount))
            {
                // The window already reaches the last entry, so the freed object is reused in
                // front of the head as Head.nIndex - 1, unless the head is already index 0.
                if (Head.nIndex > 0)
                {
                    UIItemList.Remove(RemovedItem);
                    Head.Prev = RemovedItem;
                    RemovedItem.Next = Head;
                    RemovedItem.Prev = null;
                    RemovedItem.nIndex = Head.nIndex - 1;
                    UIItemList.AddFirst(RemovedItem);
                    NotifyChangeIndex(RemovedItem, RemovedItem.nIndex);
                }
            }
            else if (Tail.nIndex < nItemCount - 1)
            {
                // Entries remain past the tail, so the freed object is appended after it.
                // Continuing the example with 9 entries left, the tail is 4 and the object becomes
                // index 5.
                UIItemList.Remove(RemovedItem);
                Tail.Next = RemovedItem;
                RemovedItem.Prev = Tail;
                RemovedItem.Next = null;
                RemovedItem.nIndex = Tail.nIndex + 1;
                UIItemList.AddLast(RemovedItem);
                NotifyChangeIndex(RemovedItem, RemovedItem.nIndex);
            }

            UpdatePosition();
        }

        // Pulls the panel back inside the smaller bounds after any removal.
        RestrictWithinBounds(false, false, true);
    }

    public void RemoveAllItem()
    {
        // Unbinds everything: the count becomes zero, the bounds collapse to the origin and each
        // item is hidden, unlinked and pushed onto the stack.
        nItemCount = 0;
        CalculateBound();

        LinkedListNode<UIListItem> CurNode = UIItemList.First;

        while (CurNode != null)
        {
            if (CurNode.Value.Target != null)
            {
                CurNode.Value.Target.SetActive(false);
            }
            CurNode.Value.Next = null;
            CurNode.Value.Prev = null;
            cacheItemList.Push(CurNode.Value);
            CurNode = CurNode.Next;
        }

        // The list is cleared after the walk, so the walk over its nodes stays valid.
        UIItemList.Clear();
        
        ResetPosition();
    }

    /// <summary>
    /// Stores the count, creates the two hidden templates under the grid on first use, then
    /// recomputes the bounds; CalculateBound does nothing until both templates exist.
    /// </summary>
    private void SetItemCount(int itemCount)
    {
        nItemCount = itemCount;
        
        if (tmFirstItemTemplate == null)
        {
            GameObject firstItemTemplateGo = NGUITools.AddChild(GridComp.gameObject, ItemTemplatePrefab);
            if (firstItemTemplateGo != null)
            {
                firstItemTemplateGo.SetActive(false);
                tmFirstItemTemplate = firstItemTemplateGo.transform;
            }
        }

        if (tmLastItemTemplate == null)
        {
            GameObject lastItemTemplateGo = NGUITools.AddChild(GridComp.gameObject, ItemTemplatePrefab);
            if (lastItemTemplateGo != null)
            {
                lastItemTemplateGo.SetActive(false);
                tmLastItemTemplate = lastItemTemplateGo.transform;
            }
        }
        
        CalculateBound();
    }

    private void CreateItemPool()
    {
        GameObject goTemp;
        UIListItem curItem = null;
        UIListItem preItem = null;

        if (GridComp.arrangement == UIGrid.Arrangement.Horizontal)
        {
            // A 400-wide clip region with 100-wide cells gives 4 here, so the pool holds 6.
            nMinCreatedCount = (int)(panel.clipRange.z / GridComp.cellWidth);
        }
        else
        {
            nMinCreatedCount = (int)(panel.clipRange.w / GridComp.cellHeight);
        }
        nMinCreatedCount += 2;  // 화면에 나오진 않지만 미리 만들어두기 위해서 하나씩 추가

        for (int i = 0; i < nMinCreatedCount; i++)
        {
            goTemp = NGUITools.AddChild(GridComp.gameObject, ItemTemplatePrefab);
            // Each pooled object gets a UIDragScrollView pointing at this panel, so dragging on an
            // item scrolls this list.
            if (goTemp.GetComponent<UIDragScrollView>() == null)
            {
                UIDragScrollView DraggableComp = goTemp.AddComponent<UIDragScrollView>();
                DraggableComp.draggablePanel = this;
            }
            else
            {
                goTemp.GetComponent<UIDragScrollView>().draggablePanel = this;
            }

            curItem = new UIListItem();
            curItem.Target = goTemp;
            curItem.SetIndex(i);
            NotifyCreateItem(curItem);
            
            // Objects beyond the initial count start hidden on the stack.
            if (i < nItemCount)
            {
                UIItemList.AddLast(curItem);
                curItem.Prev = preItem;
                curItem.Next = null;

                if (preItem != null)
                {
                    preItem.Next = curItem;
                }
                preItem = curItem;

                NotifyChangeIndex(curItem, i);
            }
            else
            {
                if (curItem.Target.activeSelf == true)
                {
                    curItem.Target.SetActive(false);
                }
                cacheItemList.Push(curItem);
            }
        }

        bCreatedItemPool = true;
    }

    private void CalculateBound()
    {
        // Places the first template at cell 0 and the last at the final entry's cell, then
        // computes mBounds from them. A vertical list with cellHeight 80 and 10 entries puts the
        // last template at y = -720, and with zero entries both stay at the origin.
        if (tmFirstItemTemplate != null && tmLastItemTemplate != null)
            {
            tmFirstItemTemplate.localPosition = Vector3.zero;

            if (nItemCount <= 0)
            {
                tmLastItemTemplate.localPosition = Vector3.zero;
            }
            else
            {
                if (GridComp.arrangement == UIGrid.Arrangement.Horizontal)
                {
                    tmLastItemTemplate.localPosition = new Vector3(GridComp.cellWidth * (nItemCount-1), 0, 0);
                }
                else
                {
                    tmLastItemTemplate.localPosition = new Vector3(0, -GridComp.cellHeight * (nItemCount-1), 0);
                }
            }

            // Callback
            if (NotifyChangeBound != null)
            {
                NotifyChangeBound();
            }

            // Reset Bounds
            bCalculatedBounds = true;
            mBounds = NGUIMath.CalculateRelativeWidgetBoundEx(mTrans, tmFirstItemTemplate, tmLastItemTemplate);
        }
    }

    private void UpdateCurPosition()
    {
        // Update
        Vector3 virtualPos = firstItemTemplatePos - mTrans.localPosition;
        // virtualPos is how far the content has scrolled from its start. The panel moving left 250
        // units gives virtualPos.x = 250, and moving up gives a negative virtualPos.y, which the
        // vertical code negates.
        if (GridComp.arrangement == UIGrid.Arrangement.Horizontal)
        {
            // Moving back toward index 0 checks the head, otherwise the tail. The first visible
            // index is the offset divided by the cell size.
            if (virtualPos.x < prevItemTemplatePos.x)
            {
                int checkIndex = (int)(virtualPos.x / GridComp.cellWidth);
                checkIndex = Mathf.Clamp(checkIndex, 0, nItemCount - 1);
                // Acts only when the first visible index is before the head and a full window
                // starting there still fits the data, that is checkIndex + UIItemList.Count <=
                // nItemCount.
                if (Head != null && Head.nIndex > checkIndex && checkIndex <= (nItemCount - UIItemList.Count))
                {
                    // A jump of more than one cell, as in a fast drag, renumbers every item from
                    // checkIndex upward; a one-cell step moves only the tail object to the front.
                    if (Head.nIndex - checkIndex > 1)
                    {
                        int i = 0;
                        LinkedListNode<UIListItem> Cur = UIItemList.First;
                        while (Cur != null)
                        {
                            Cur.Value.nIndex = checkIndex + i;
                            NotifyChangeIndex(Cur.Value, Cur.Value.nIndex);
                            Cur = Cur.Next;
                            i++;
                        }
                        UpdatePosition();
                    }
                    else
                    {
                        SwitchItemT2H(checkIndex);
                        UpdatePosition();
                    }
                }
            }
            else
            {
                // The last visible index uses the clip region's far edge: with cellWidth 100, clip
                // width 400 and offset 250 it is (250 + 400) / 100 = 6.
                int checkIndex = (int)((virtualPos.x + panel.clipRange.z) / GridComp.cellWidth);
                checkIndex = Mathf.Clamp(checkIndex, 0, nItemCount - 1);
                // Acts only when that index is past the tail and a window ending there does not
                // start below 0. With Tail.nIndex 5 the head object moves to the end as 6, while a
                // tail of 3 renumbers the items 6, 5, 4 and so on from the last.
                if (Tail != null && Tail.nIndex < checkIndex && checkIndex >= (UIItemList.Count - 1))
                {
                    if (checkIndex - Tail.nIndex > 1)
                    {
                        int i = 0;
                        LinkedListNode<UIListItem> Cur = UIItemList.Last;
                        while (Cur != null)
                        {
                            Cur.Value.nIndex = checkIndex - i;
                            NotifyChangeIndex(Cur.Value, Cur.Value.nIndex);
                            Cur = Cur.Previous;
                            i++;
                        }
                        UpdatePosition();
                    }
                    else
                    {
                        SwitchItemH2T(checkIndex);
                        UpdatePosition();
                    }
                }
            }
        }
        else
        {
            // Mirrors the horizontal case on y, with cells stacked downward at -cellHeight *
            // index, so a rising virtualPos.y means scrolling back toward index 0.
            if (virtualPos.y > prevItemTemplatePos.y)
            {
                int checkIndex = (int)(-virtualPos.y / GridComp.cellHeight);
                checkIndex = Mathf.Clamp(checkIndex, 0, nItemCount - 1);
                if (Head != null && Head.nIndex > checkIndex && checkIndex <= (nItemCount - UIItemList.Count))
                {
                    if (Head.nIndex - checkIndex > 1)
                    {
                        int i = 0;
                        LinkedListNode<UIListItem> Cur = UIItemList.First;
                        while (Cur != null)
                        {
                            Cur.Value.nIndex = checkIndex + i;
                            NotifyChangeIndex(Cur.Value, Cur.Value.nIndex);
                            Cur = Cur.Next;
                            i++;
                        }
                        UpdatePosition();
                    }
                    else
                    {
                        SwitchItemT2H(checkIndex);
                        UpdatePosition();
                    }
                }
            }
            else
            {
                int checkIndex = (int)((-virtualPos.y + panel.clipRange.w) / GridComp.cellHeight);
                checkIndex = Mathf.Clamp(checkIndex, 0, nItemCount - 1);
                if (Tail != null && Tail.nIndex < checkIndex && checkIndex >= (UIItemList.Count - 1))
                {
                    if (checkIndex - Tail.nIndex > 1)
                    {
                        int i = 0;
                        LinkedListNode<UIListItem> Cur = UIItemList.Last;
                        while (Cur != null)
                        {
                            Cur.Value.nIndex = checkIndex - i;
                            NotifyChangeIndex(Cur.Value, Cur.Value.nIndex);
                            Cur = Cur.Previous;
                            i++;
                        }
                        UpdatePosition();
                    }
                    else
                    {
                        SwitchItemH2T(checkIndex);
                        UpdatePosition();
                    }
                }
            }
        }

        // Kept for the direction test on the next scroll step.
        prevItemTemplatePos = virtualPos;
    }
    /// <summary>
    /// Reuses the tail object as the new head with the given index, relinking both the item links
    /// and the LinkedList; does nothing with fewer than two items.
    /// </summary>
    private void SwitchItemT2H(int headIndex)
    {
        UIListItem realItem = Tail;
        if (realItem == null || realItem == Head)
        {
            return;
        }
        if (realItem.Prev != null)
        {
            realItem.Prev.Next = null;
        }
        realItem.Prev = null;
        realItem.nIndex = headIndex;

        Head.Prev = realItem;
        realItem.Next = Head;
        
        UIItemList.RemoveLast();
        UIItemList.AddFirst(realItem);

        NotifyChangeIndex(realItem, realItem.nIndex);
    }

    /// <summary>
    /// Mirror of SwitchItemT2H: the head object becomes the new tail.
    /// </summary>
    private void SwitchItemH2T(int tailIndex)
    {
        UIListItem realItem = Head;
        if (realItem == null || realItem == Tail)
        {
            return;
        }
        if (realItem.Next != null)
        {
            realItem.Next.Prev = null;
        }
        realItem.Next = null;
        realItem.nIndex = tailIndex;

        Tail.Next = realItem;
        realItem.Prev = Tail;

        UIItemList.RemoveFirst();
        UIItemList.AddLast(realItem);

        NotifyChangeIndex(realItem, realItem.nIndex);
    }

    /// <summary>
    /// Activates every bound item and moves it to its cell from nIndex, keeping its own z; items on
    /// the stack are untouched.
    /// </summary>
    private void UpdatePosition()
    {
        LinkedListNode<UIListItem> CurNode = UIItemList.First;

        while (CurNode != null)
        {
            Transform trTemp = CurNode.Value.trTrans;
            if (CurNode.Value.Target.activeSelf == false)
            {
                CurNode.Value.Target.SetActive(true);
            }
            
            float fTempZ = trTemp.localPosition.z;
            if (GridComp.arrangement == UIGrid.Arrangement.Horizontal)
            {
                trTemp.localPosition = new Vector3(GridComp.cellWidth * (CurNode.Value.nIndex), 0, fTempZ);
            }
            else
            {
                trTemp.localPosition = new Vector3(0, -GridComp.cellHeight * (CurNode.Value.nIndex), fTempZ);
            }
            
            CurNode = CurNode.Next;
        }
    }

    // Move

    public override Bounds bounds
    {
        get
        {
            // Computes the bounds from the templates on first access if CalculateBound has not set
            // them yet.
            if (bCalculatedBounds == false)
            {
                bCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBoundEx(mTrans, tmFirstItemTemplate, tmLastItemTemplate);
            }
            return mBounds;
        }
    }

    /// <summary>
    /// Move the panel by the specified amount.
    /// </summary>

    public override void MoveRelative(Vector3 relative)
    {
        // Every scroll step, through this override or SetDragAmount, re-checks which indices are
        // visible after the base class moves the panel.
        base.MoveRelative(relative);
		UpdateCurPosition();
    }

    /// <summary>
	/// Convenience function -- drag panel's contents using the specified input values.
	/// </summary>

	public override void SetDragAmount (float x, float y, bool updateScrollbars)
    {
        base.SetDragAmount(x, y, updateScrollbars);
        UpdateCurPosition();

    }
}
