using UnityEngine;

/// <summary>
/// 목록 칸 GameObject 에 붙어 그 칸(UIListItem)을 가리킨다. 칸의 버튼이 보낸 GameObject 로 데이터 번호를 찾는다.
/// </summary>
public class UIScrollListItem : MonoBehaviour
{
	public UIListItem ListItem;
}
