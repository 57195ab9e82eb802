using UnityEngine;

/// <summary>
/// 타이틀의 서버 선택 창. 계정 확인(WebProtocol_ExistID)이 알려 준 서버를 보여주고,
/// 그 서버로 들어가면 그 서버에 이 계정이 있는지(있으면 true: 기존 유저, 없으면 false: 새 유저)를 결과로 닫는다.
/// </summary>
public class PopupUI_ServerSelect : Singleton_PrefabUI<PopupUI_ServerSelect>
{
    private UILabel LbServerName;

    public override void Init()
    {
        LbServerName = transform.FindChild("Anchor_Center/Panel/BtServer/LbServerName").GetComponent<UILabel>();

        UIButtonMessage[] buttons = gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].target = gameObject;
        }

        gameObject.SetActive(false);
    }

    public override void OpenWindow(ResultDelegate resultDele = null)
    {
        base.OpenWindow(resultDele);

        LbServerName.text = WebProtocol.ServerName;
    }

    // 서버를 고르지 않고는 타이틀로 돌아갈 수 없으니, 뒤로가기도 보여준 서버로 들어간다.
    public override void PressBackKey()
    {
        OnClick_Server();
    }

    public void OnClick_Server()
    {
        WebProtocol_ExistID protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ExistID)) as WebProtocol_ExistID;

        CloseWindow(protocol != null && protocol.bIsCreated);
    }
}
