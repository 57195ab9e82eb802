/*
 * Runs one infinite-tower stage on top of GameController. Init reads the stage from the enter
 * protocol. The stage-specific start, clear and fail messages use it. At game end the cleared area
 * and stage go out through the end protocol. The server reply then decides which single reward the
 * result panel shows before EndGame closes the battle. CurrentStage is set once in Init and shared
 * by the messages, the end request and the tower-point title, so Init has to run before any of
 * them.
 */
using UnityEngine;


public class GameController_InfiniteTower : GameController
{
    //===============
    private WebProtocol_InfiniteTowerEnd EndPtc = null;
    private WebProtocol_InfiniteTowerEnter StartPtc = null;

    private string CurrentStage;

    //==============
    protected override void Init()
    {
        base.Init();

        StartPtc = (WebProtocol_InfiniteTowerEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InfiniteTowerEnter));
        // The stage comes from the enter protocol's mapIndex and is kept as a string.
        // ClientClearMap and ClientFailedArea later parse it with double.Parse, so it has to be
        // numeric text.
        CurrentStage = StartPtc.mapIndex;

        EndPtc = (WebProtocol_InfiniteTowerEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InfiniteTowerEnd));
    }

    protected override void InitBattleMessage()
    {
        // 매세지 UI
        GameObject objCamera = GameObject.FindGameObjectWithTag("UIMsgCamera");
        Transform MsgParent = objCamera.transform.transform.FindChild("BattleMsgNormalAnchor");
        UIBattleMessage = MsgParent.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
        UIBattleMessage.InitUI();
        UIBattleResult = UIBattleMessage.InitInfiniteTowerMode();

        UISprite MapNameSP = GameObject.Find("SP_BattleMapNameBG").GetComponent<UISprite>();

        var label = MapNameSP.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();
        ResMap kMap =  SceneController.GetMapInfo();
        label.text = kMap.MapName;

        // Sizes the banner to the label: t is the scaled label width plus 12, and 230 + k + 35
        // reduces to t + 35. For a 200-wide label at scale 1, t is 212, k is -18 and the width
        // becomes 247.
        float t = label.width * label.gameObject.transform.localScale.x + 12;
        float k = t - 230;
        MapNameSP.width = (int)Mathf.CeilToInt(230 + k + 35);
    }

    protected override void RequestStoryModeEnd()
    {
        // Without an end protocol the callback runs directly with code 0, but its own EndPtc check
        // then skips the reward display and EndGame.
        if (EndPtc != null)
        {
            EndPtc.clearArea = ClearArea.ToString();
            EndPtc.currentStage = CurrentStage;
            EndPtc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
        }
        else
            NetworkCallback_EndStoryMode(0);
    }

    protected override void NetworkCallback_EndStoryMode(int iErrorCode)
    {
        // A non-zero error code does nothing here. Only the first reward found is shown, in the
        // order hero, equipment, gold, crystal; gold and crystal are also added to the take-item
        // popup.
        if (iErrorCode == 0 && EndPtc != null)
        {
            if (string.IsNullOrEmpty(EndPtc.gainedHeroes) == false)
            {
                HeroInfo kInfo = Singleton<AccountInfo>.instance.GetHero(EndPtc.gainedHeroes);
                UIBattleResult.SetTakeHero(kInfo);
            }
            else if (string.IsNullOrEmpty(EndPtc.gainedEquipments) == false)
            {
                EquipmentInfo kInfo = Singleton<AccountInfo>.instance.GetEquipment(EndPtc.gainedEquipments);
                UIBattleResult.SetTakeItem(kInfo);
            }
            else if (EndPtc.IncGold > 0)
            {
                UIBattleResult.SetTakeETC("MenuGold", EndPtc.IncGold);
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(Localization.Get("Gold"), EndPtc.IncGold.ToString(), "MenuGold");
            }
            else if (EndPtc.IncCrystal > 0)
            {
                UIBattleResult.SetTakeETC("MenuJewel", EndPtc.IncCrystal);
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(Localization.Get("Crystal"), EndPtc.IncCrystal.ToString(), "MenuJewel");
            }

            UIBattleMessage.EndGame();
        }
    }

    protected override float StartBattleMessage()
    {
        // 처음 시작 한번만 알림.
        if (CurrentArea < 2)
            UIBattleMessage.WinMesssage(string.Format(Localization.Get("InfiniteBattleStart"), CurrentStage));
        return 0.2f;
    }

    protected override BattleState BattleEndMsg()
    {
        // Area clear and map win both return BattleEnd and only Failed returns BattleExit. Any
        // other message falls through to BattleEnd with no text shown.
        BattleState battleState = BattleState.BattleEnd;
        switch (BattleMsg)
        {
            case EBattleMsgState.AreaClear:
                {
                    ClientClearArea();
                    // 승리 메세지 출력
                    UIBattleMessage.WinMesssage(string.Format(Localization.Get("InfiniteBattleClearArea"), CurrentStage, CurrentArea));
                    battleState = BattleState.BattleEnd;
                }
                break;
            case EBattleMsgState.WinMap:
                {
                    // 다음 맵으로 처리 : 맵 클리어 정보를 서버로 보냄
                    ClientClearArea();
                    ClientClearMap();
                    UIBattleMessage.LastWinMesssage(string.Format(Localization.Get("InfiniteBattleEnd"), CurrentStage));
                    battleState = BattleState.BattleEnd;
                }
                break;
            case EBattleMsgState.Failed:
                {
                    // 실패 메세지 출력
                    ClientFailedArea();
                    UIBattleMessage.FailMesssage(string.Format(Localization.Get("InfiniteBattleFail"), CurrentStage));
                    battleState = BattleState.BattleExit;
                }
                break;
        }
        // BattleMsg is reset so the handled message is not processed again on a later call.
        BattleMsg = GameController.EBattleMsgState.None;
        return battleState;
    }

    protected override void ClientClearMap()
    {
        // Both the map-clear and the fail path show the stage number as the tower point title.
        UIBattleResult.SetTowerPointTitle(double.Parse(CurrentStage));
    }

    protected override void ClientFailedArea() // 실패
    {
        UIBattleResult.SetTowerPointTitle(double.Parse(CurrentStage));
    }

    protected override void ClientClearArea()  // 에어리어 클리어
    {
    }
}
