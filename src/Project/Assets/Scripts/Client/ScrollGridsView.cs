/*
 * Shows a long item list in a scroll view by splitting it into pages of m_iGridItemsCount items,
 * each page an instance of the grid prefab filled through InstantiateItemCallback. Init reads the
 * panel and prefab geometry, and Show creates the first page. LateUpdate then adds the neighbour
 * of any page whose edge comes within m_iGridCreateTreshold of the visible area. Pages
 * m_iGridDestroyRange away from a new page go into a reuse pool and are handed to later pages.
 * ClearGrid destroys every page and restores the panel's position and clip.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ScrollGridsView : MonoBehaviour {

    public InstantiateItem InstantiateItemCallback ;
	public GameObject		m_pGridPrefab;
			
	public int  m_iGridItemsCount = 12;
	protected int _itemsCount;
	
	
	private Dictionary<int, GridData> _grids = new Dictionary<int, GridData>();
	private Vector3 _startingPosition;
	
	public int 	m_iGridCreateTreshold = 100;
	
	public int 	m_iGridDestroyRange = 2;

	private float _clipRange;
	private UIGrid _grid;
	
	private UIPanel _panel;
	private Transform _transform;
	
	private int _gridItemsLen;
	private float _gridLen;
	
	private bool firstGridExists;
	private int _firstGridIndx;

	private Vector3 _vGridOffest;
	
	private List<GridData> OffGrid = new List<GridData>();
	
	[System.Serializable]
	private class GridData
	{
	    public Vector3 m_vPosition
		{
			get { return grid.gameObject.transform.localPosition;}
			set { grid.gameObject.transform.localPosition = value;}
		}
	    public UIGrid grid;
	}

	bool Horisontal = true;
	Vector3 PanelDefaultPos = Vector3.zero;
	Vector4 PanelDefaultClipPos = Vector4.zero;
	
	
	public void Init()
	{
		_transform = this.transform;

		UIScrollView uiScrollView = gameObject.GetComponent<UIScrollView>();

		// 가로 
		Horisontal = uiScrollView.movement == UIScrollView.Movement.Horizontal;

		_panel = this.gameObject.GetComponent<UIPanel> ();
		// This is the origin for scroll distance: the panel position plus the clip centre.
		_startingPosition = this.transform.localPosition + new Vector3(_panel.clipRange.x, _panel.clipRange.y, 0);
		_clipRange = Horisontal ? _panel.clipRange.z : _panel.clipRange.w;
		
		_grid = m_pGridPrefab.GetComponent<UIGrid>();
		
		if(_grid.maxPerLine != 0)
		{
			// Lines per page, rounded up: 12 items with maxPerLine 4 give 3 lines, and with
			// cellWidth 100 a horizontal page is 300 long.
			_gridItemsLen = (m_iGridItemsCount + _grid.maxPerLine - 1) / _grid.maxPerLine;
		}
		else
		{
			_gridItemsLen = m_iGridItemsCount;
		}
		
		_gridLen = _gridItemsLen * (Horisontal ? _grid.cellWidth : _grid.cellHeight);

		_vGridOffest = Horisontal ? new Vector3(_gridLen, 0, 0) : new Vector3(0, -_gridLen, 0);
		
		PanelDefaultPos = uiScrollView.transform.localPosition;
		PanelDefaultClipPos = _panel.clipRange;
	}
	
	void LateUpdate ()
	{
		if(!Application.isPlaying)
			return;
			
		// Distance scrolled from the start; it grows negative as the panel moves left or up.
		float Location = Horisontal ? (this._transform.localPosition.x - _startingPosition.x) : -(this._transform.localPosition.y - _startingPosition.y) ;


			
		// Requests are collected first because CreateGrid changes _grids, which cannot be modified
		// while its keys are being enumerated.
		List<int> indxToCreate = new List<int>();
		foreach(int indx in _grids.Keys)
		{
			// Page edges are in view coordinates, with the first page as origin. Example: with
			// Location 0, _gridLen 300, threshold 100 and clip 600, page 0 spans 0 to 300 and asks
			// for page 1, page 1 spans 300 to 600 and asks for page 2, and page 2 ends at 900 and
			// asks for nothing.
			float start = Location + (indx - _firstGridIndx) * _gridLen;
			float end = start + _gridLen;
				
			if(start > -m_iGridCreateTreshold)
			{
				indxToCreate.Add(indx - 1);
			}
			if(end < m_iGridCreateTreshold + _clipRange)
			{
				indxToCreate.Add(indx + 1);
			}
		}

		foreach(int indx in indxToCreate)
		{
			CreateGrid(indx);
		}
	}
	
	private void CreateGrid(int indx)
	{
		// A negative index means there is no page before the first.
		if(indx < 0 )
			return;
			
		if(!_grids.ContainsKey(indx))
		{
			// Creating page 5 with range 2 pools pages 3 and 7, so only nearby pages are kept.
			DestroyGrid(indx - m_iGridDestroyRange);
			DestroyGrid(indx + m_iGridDestroyRange);
				
			GridData newGrid = CreateGridGameObject( indx );

			if(newGrid == null)
				return;
			
			_grids.Add(indx, newGrid);
			
			// The new page is placed one page length after its predecessor or before its
			// successor; the else branch relies on indx + 1 being present.
			if(_grids.ContainsKey(indx - 1))
			{
				newGrid.m_vPosition = _grids[indx - 1].m_vPosition + _vGridOffest;
			}
			else
			{
				newGrid.m_vPosition = _grids[indx + 1].m_vPosition - _vGridOffest;
			}
		}
	}
	
	private void DestroyGrid(int indx)
	{
		if(_grids.ContainsKey(indx))
		{
			// Pooled pages are not deactivated; they stay where they are until
			// CreateGridGameObject reuses them.
			OffGrid.Add(_grids[indx]);
			_grids.Remove(indx);
		}
	}
	
	
	public void Show(int itemsCount)
	{
		_itemsCount = itemsCount;
		GridData newGrid = CreateGridGameObject( 0 );

		if(newGrid != null)
			_grids.Add(0, newGrid);

		
	}
	
	public void Show(int itemsCount, int indexToFocusOn)
	{
		// Example: focusing item 25 with 12 items per page opens page 2.
		int gridIndx = indexToFocusOn / m_iGridItemsCount;

		_itemsCount = itemsCount;
		GridData newGrid = CreateGridGameObject( gridIndx );
		
		if(newGrid != null)
			_grids.Add(gridIndx, newGrid);
	}
	
		
	
	private GridData CreateGridGameObject(int gridIndx)
	{
		// The item range is [start, end), clipped to _itemsCount. With 30 items and 12 per page,
		// page 2 covers 24 to 30 and page 3 returns null.
		int startItemIndex = gridIndx * m_iGridItemsCount;
		int endItemIndex = startItemIndex + m_iGridItemsCount;
		if(_itemsCount < endItemIndex)
			endItemIndex = _itemsCount;

		if(startItemIndex >= endItemIndex) 
			return null;

		bool IsCreatedNew = false;

        // cached object 가 없으면
		GridData gridData = null;
		// The pool is reused oldest first. IsCreatedNew tells the callback whether it gets a fresh
		// instance or a recycled one still holding old items.
		if(OffGrid.Count > 0)
		{
			gridData = OffGrid[0];
			OffGrid.RemoveAt(0);
		}
		else
		{
			gridData = new GridData();
			GameObject _grid =  Instantiate(m_pGridPrefab) as GameObject;
			gridData.grid = _grid.GetComponent<UIGrid>();
			IsCreatedNew = true;
		}
		
		
		gridData.grid.transform.parent = this.transform;
		gridData.grid.transform.localPosition = m_pGridPrefab.transform.localPosition;
		gridData.grid.transform.localScale = Vector3.one;
		gridData.grid.name = "Grid " + gridIndx;
	
	
		if (InstantiateItemCallback != null)
			InstantiateItemCallback(startItemIndex, endItemIndex, gridData.grid.gameObject, IsCreatedNew);

		gridData.grid.Reposition();
		
		// The first page made after a clear becomes the origin that LateUpdate measures other
		// pages from.
		if(!firstGridExists)
		{
			firstGridExists = true;
			_firstGridIndx = gridIndx;	
		}
		
			
		return gridData;
	}
	

	public void ClearGrid()
	{
        // 재생성 가능한 캐쉬 오브젝트를 모두 삭제함
		for (int i = 0; i < OffGrid.Count; ++i)
		{
			Destroy(OffGrid[i].grid.gameObject);
		}

		OffGrid.Clear();
		foreach( KeyValuePair<int, GridData> list in _grids)
		{
            list.Value.grid.gameObject.SetActive(false);
			Destroy( list.Value.grid.gameObject );
		}
        
		_grids.Clear ();
		// Lets the next Show set a new origin page.
		firstGridExists = false;

		this.transform.localPosition = PanelDefaultPos;
		_panel.clipRange = PanelDefaultClipPos;
	}
}
