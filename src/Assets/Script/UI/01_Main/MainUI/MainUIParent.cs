using UnityEngine;

/// <summary>
/// 로비의 메인 화면들(모드, 덱, 아이템/영웅 관리, 상점, 길드 …)의 부모.
/// MainLobbyController 가 화면을 바꿀 때 떠나는 화면의 OnCloseUI 를 부른다.
/// </summary>
public class MainUIParent : MonoBehaviour
{
    // 화면을 닫는다. 화면마다 정리할 것을 정리한 뒤 스스로를 끈다.
    public virtual void OnCloseUI()
    {
        gameObject.SetActive(false);
    }
}
