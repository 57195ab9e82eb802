using UnityEngine;


/// <summary>
/// 주간 던전 전투. 구역 전투는 일반 전투와 같고, 결과 창은 주간 던전 것(UIBattleMsg_WeeklyDungeon),
/// 끝나면 던전 종료(WebProtocol_WeeklyDungeon.ReqType.DungeonEnd)를 보내고 그 보상을 보여준다.
/// </summary>
public class GameController_WeeklyDungeon : GameController
{
    protected override void InitBattleMessage()
    {
        // 매세지 UI
        GameObject objCamera = GameObject.FindGameObjectWithTag("UIMsgCamera");
        Transform MsgParent = objCamera.transform.FindChild("BattleMsgNormalAnchor");
        UIBattleMessage = MsgParent.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
        UIBattleMessage.InitUI();
        UIBattleResult = UIBattleMessage.InitWeeklyDungeon();

        UISprite MapNameSP = GameObject.Find("SP_BattleMapNameBG").GetComponent<UISprite>();
        UILabel label = MapNameSP.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();
        label.text = SceneController.GetMapInfo().MapName;
    }

    // 보상은 던전 종료 응답으로 받는다.
    protected override void ClientClearArea()
    {
    }

    protected override void RequestStoryModeEnd()
    {
        WebProtocol_WeeklyDungeon protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
        if (protocol != null)
        {
            protocol.reqType = WebProtocol_WeeklyDungeon.ReqType.DungeonEnd;
            protocol.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
        }
        else
            NetworkCallback_EndStoryMode(0);
    }

    protected override void NetworkCallback_EndStoryMode(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            WebProtocol_WeeklyDungeon protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
            if (protocol != null)
                UIBattleMessage.SetGoldGain(protocol.iGainGold);

            UIBattleMessage.EndGame();
        }
    }
}
