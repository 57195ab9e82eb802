using UnityEngine;

/// <summary>
/// 로비 첫 화면(상단 메뉴, 파티 정보, 하단 메뉴). 다른 화면으로 가면 닫히고 돌아오면 열린다.
/// </summary>
public class LobbyUI : MainUIParent
{
	public void OpenUI()
	{
		if (gameObject.activeSelf == false)
			gameObject.SetActive(true);
	}
}
