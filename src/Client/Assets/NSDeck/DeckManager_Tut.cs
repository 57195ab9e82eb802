/*
 * Runs the tutorial version of the deck manager screen. Init reads the account's tutorial step
 * and, for the step after it, opens the hero window on a dummy hero from PopupUI_Tutorial2. When
 * no dummy step matches and the previous screen was the transcend manager, it shows the first
 * reward hero instead. The divide flow goes OnClick_Divide, then the confirmation box, then
 * ClickedMessageBox_Divide sending the tutorial update request, then Ack_HeroDivide listing the
 * reward heroes, then Callback_Confirm refreshing the lobby. PopupUI_Tutorial2.ProcessStep is
 * called at each of these points. Closing hands the screen back to the regular DeckManager on the
 * same GameObject and removes this component.
 */
using UnityEngine;
using LitJson;
using Nettention.Proud;

public class DeckManager_Tut : MainUIParent {
    public enum State {
        None,
        WaitForSelectFormation,
        OpenHeroWindow,
        WaitForSelectSharedHero,
    }

    private State state;

    public void OpenUI() {
        Init();
    }

    public void Init() {
        GameObject mainUI = gameObject.transform.FindChild("Anchor_Center/Panel_DeckMgrUI/Panel_HeroList").gameObject;
        GameObject panelFormation = gameObject.transform.FindChild("Anchor_Center/Panel_DeckMgrUI/Panel_PartyFormation").gameObject;

        UITable heroTable = mainUI.transform.FindChild("Panel_HeroTable/HeroTable").GetComponent<UITable>();
        UILabel lbHeroCount = mainUI.transform.FindChild("Label_HeroCount").gameObject.GetComponent<UILabel>();

        // The hero table is hidden on every Init, and nothing in this component shows it again.
        heroTable.gameObject.SetActive(false);

        // Only the default branch below reads this protocol, for the reward UIDs left by an
        // earlier request.
        WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
        int CurTutorialStep = (int)Singleton<AccountInfo>.instance.Account.tutorialStep;

        // The switch tests the step one past the stored tutorialStep. For example, if the stored
        // value is one below HeroDivide, the divide dummy is opened.
        switch ((PopupUI_Tutorial.eTutorialStep)((int)(Singleton<AccountInfo>.instance.Account.tutorialStep) + 1)) {
            case PopupUI_Tutorial.eTutorialStep.HeroEvolution: {
                HeroInfo heroInfo = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeEvolutionDummy();
                OpenHeroWindow(heroInfo);
            }
            break;
            case PopupUI_Tutorial.eTutorialStep.HeroChangeExp: {
                HeroInfo heroInfo = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeChangeExpDummy();
                OpenHeroWindow(heroInfo);
            }
            break;
            case PopupUI_Tutorial.eTutorialStep.HeroDivide: {
                HeroInfo heroInfo = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeDivideDummy();
                OpenHeroWindow(heroInfo);
            }
            break;
            case PopupUI_Tutorial.eTutorialStep.HeroTranscend: {
                HeroInfo heroInfo = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeTranscendDummy();
                OpenHeroWindow(heroInfo);
            }
            break;
            default: {
                // The reward hero is shown only on return from the transcend manager with at least
                // one reward UID pending. Clearing the list afterwards keeps a later Init from
                // opening the same hero again.
                if (ScreenChanger.OldUIState == ScreenChanger.ECurrentUIState.HeroTranscendMgr) {
                    if (protocol.GetRewardUID.Count > 0) {
                        OpenHeroWindow(Singleton<AccountInfo>.instance.GetHero(protocol.GetRewardUID[0]));
                        protocol.GetRewardUID.Clear();
                    }
                }
            }
            break;
        }

        // This runs after whichever branch was taken, including when no window was opened.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
    }

    void AckResurrectTut(int iErrorCode) {
        // An error code of 0 counts as success; on any other code nothing is opened.
        if (iErrorCode == 0) {
            HeroInfo heroInfo = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeResurrectDummy();
            OpenHeroWindow(heroInfo);
        }
    }

    public override void OnCloseUI() {
        // ProcessStep runs before teardown, while this component is still enabled.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
                
        // Expects a DeckManager on the same GameObject; re-enabling it gives the screen back to
        // the normal deck logic.
        DeckManager Deck = gameObject.GetComponent<DeckManager>();
        Deck.enabled = true;

        gameObject.SetActive(false);
        enabled = false;

        // Removing this component means the next time the GameObject opens, only the regular
        // DeckManager is left on it.
        Destroy(this);
    }

    private void OpenHeroWindow(HeroInfo hInfo) {
        // The first argument is passed as null; the window is given only the hero.
        Singleton_PrefabUI<HeroWindow>.instance.OpenWindow(null, hInfo);
        ChangeState(State.OpenHeroWindow);
    }

    private void ChangeState(State InState) {
        // Setting the state it already holds is a no-op.
        if (InState == state) {
            return;
        }

        state = InState;
    }

    public void OnClick_Divide() {
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        string msg = Localization.Get("NotifyReallyDivideHero");
        string title = Localization.Get("HeroDivide");
        string ConfirmBtnMsg = Localization.Get("DivideConfirm");

        // The box lists the hero currently shown in HeroWindow as its single entry.
        HeroInfo[] heroInfo = new HeroInfo[] { Singleton_PrefabUI<HeroWindow>.instance.HeroInfo };
        Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, msg, ClickedMessageBox_Divide, heroInfo, false, false,
            title, ConfirmBtnMsg, null, TextAlignment.Center, 7016, "Sound_Ui_lobby_button_click", "Sound_Ui_lobby_hero_disassemble");
    }

    private void ClickedMessageBox_Divide(bool bResult) {
        // The request is sent without checking bResult. The hero window then closes at once,
        // without waiting for the reply.
        WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
        if (protocol != null) {
            // The same method handles both the success and the failure callback; Ack_HeroDivide
            // checks the error code itself.
            protocol.Request(Ack_HeroDivide, Ack_HeroDivide);
        }

        CloseHeroWindow();
    }

    private void CloseHeroWindow() {
        Singleton_PrefabUI<HeroWindow>.instance.CloseWindow(true);
        ChangeState(DeckManager_Tut.State.None);
    }

    private void Ack_HeroDivide(int iErrorCode) {
        // On a non-zero error code nothing happens: no step is processed and no box is shown.
        if (iErrorCode == 0) {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

            WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
            if (protocol != null) {
                // Each reward UID becomes a HeroInfo in the same order. An empty UID list gives an
                // empty array.
                HeroInfo[] heroInfo = new HeroInfo[protocol.GetRewardUID.Count];
                for (int i = 0; i < heroInfo.Length; i++) {
                    heroInfo[i] = Singleton<AccountInfo>.instance.GetHero(protocol.GetRewardUID[i]);
                }
                // Cleared here so Init's default branch won't show these rewards again.
                protocol.GetRewardUID.Clear();
                string msg = Localization.Get("HeroDivideSuccessTip");
                string title = Localization.Get("HeroDivideSuccess");

                Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, Callback_Confirm, heroInfo, false, false,
                    title, null, null, TextAlignment.Left, 0, "Sound_Ui_lobby_button_click", string.Empty);
            }
        }
    }

    private void Callback_Confirm(bool bResult) {
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        // Asks the object named MainLobbyController to run RefreshCurrentUI, so that object must
        // exist in the scene.
        GameObject.Find("MainLobbyController").SendMessage("RefreshCurrentUI");
    }
}
