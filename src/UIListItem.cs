using UnityEngine;

/// <summary>
/// UIDraggablePanelEx 가 재사용하는 목록 칸 하나.
/// Target 은 칸의 GameObject, nIndex 는 지금 보여주는 데이터 번호, nCreateIndex 는 풀에서 만들어진 순서,
/// Prev/Next 는 화면에 이어진 이웃 칸.
/// </summary>
public class UIListItem
{
	GameObject mTarget;

	public int nIndex;
	public int nCreateIndex;
	public Transform trTrans;

	public UIListItem Prev;
	public UIListItem Next;

	// 칸의 GameObject. 붙일 때 UIScrollListItem 으로 이 칸을 알려 버튼이 자기 칸 번호를 찾게 한다.
	public GameObject Target
	{
		get { return mTarget; }
		set
		{
			mTarget = value;
			trTrans = (mTarget != null) ? mTarget.transform : null;
			if (mTarget != null)
			{
				UIScrollListItem link = mTarget.GetComponent<UIScrollListItem>();
				if (link == null)
					link = mTarget.AddComponent<UIScrollListItem>();
				link.ListItem = this;
			}
		}
	}

	// 풀에서 만들 때: 만들어진 순서가 처음 보여주는 데이터 번호다.
	public void SetIndex(int index)
	{
		nCreateIndex = index;
		nIndex = index;
	}

	// 목록에서 빠진다: 앞뒤 이웃을 서로 잇는다. 자기 Prev/Next 는 남겨 두어 뒤따르는 칸을 찾게 한다.
	public void CleanLink()
	{
		if (Prev != null)
			Prev.Next = Next;
		if (Next != null)
			Next.Prev = Prev;
	}
}
