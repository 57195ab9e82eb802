/*
 * Shows the resurrect screen for one hero, set through SetTargetHeroInfo before the screen is
 * enabled. OnEnable puts that hero into two HeroItem views. Confirming disables all buttons and
 * plays a half-second spin-and-shrink, then a UI effect. The effect's callback sends the resurrect
 * request. A successful reply adds the returned hero to the take popup, and confirming that popup
 * returns to the lobby.
 */
using System.Collections;
using UnityEngine;

public class DeckResurrectionUI : MainUIParent {
    private bool bInitUI = false;
    /// <summary>
    /// Set while the confirm animation and request are running, so repeated confirms are ignored.
    /// </summary>
    private bool bIsEffecting = false;

    private HeroInfo TargetHero;
    private GameObject PopupResurrect;

    private void Start() {
        PopupResurrect = transform.FindChild("AnchorCenter/PnRoot/PopupResurrect").gameObject;

        // The popup starts hidden before the screen is first shown.
        OnClosePopup();
        bInitUI = true;
        // The first OnEnable ran before Start and was skipped, so it is called by hand once init
        // is done, if a target is already set.
        if (TargetHero != null)
            OnEnable();
    }

    private void OnEnable() {
        if (!bInitUI) {
            return;
        }

        transform.FindChild("AnchorCenter/PnRoot/PnLeft/HeroItem").GetComponent<global::HeroItem>().SetHeroInfo(TargetHero);

        Transform HeroItem = PopupResurrect.transform.FindChild("HeroItem");
        // Resets the popup hero's scale and rotation, which Effecting leaves at zero scale and
        // rotated.
        HeroItem.localScale = Vector3.one;
        HeroItem.localRotation = Quaternion.identity;
        HeroItem.GetComponent<global::HeroItem>().SetHeroInfo(TargetHero);
    }

    public override void OnCloseUI() {
        TargetHero = null;
        gameObject.SetActive(false);
    }

    public void SetTargetHeroInfo(HeroInfo hInfo) {
        TargetHero = hInfo;
    }

    public void OnClickOpenPopup() {
        if (!PopupResurrect.activeSelf) {
            PopupResurrect.SetActive(true);
        }
    }

    public void OnClosePopup() {
        if (PopupResurrect.activeSelf) {
            PopupResurrect.SetActive(false);
        }
    }

    public void OnConfirmResurrect() {
        if (bIsEffecting) {
            return;
        }

        // UIButton.DisableAll stays on for the whole animation and request.
        UIButton.DisableAll = true;
        bIsEffecting = true;
        StartCoroutine(Effecting());
    }

    IEnumerator Effecting() {
        float ScaleTime = 0.5f;
        Vector3 ScaleFrom = new Vector3(1f, 1f, 1f);
        Vector3 ScaleTo = Vector3.zero;
        float StartTime = Time.time;
        Transform Target = PopupResurrect.transform.FindChild("HeroItem");
        Transform EffectLocObj = PopupResurrect.transform.FindChild("EffectLoc");

        while (true) {
            // Elapsed time drives the scale; for example, t = 0.25 gives half of ScaleFrom under
            // the 0.5 second ScaleTime.
            float t = Time.time - StartTime;

            if (t > ScaleTime) {
                // Scale is set to zero exactly, since the last lerped step ends somewhat above
                // zero.
                Target.transform.localScale = ScaleTo;

                Singleton<UIEffectManager>.instance.PlayParentCallBack(7018, EffectLocObj, 2.0f, Callback_Effect);
                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_item_evolution");
                yield break;
            } else {
                Target.transform.RotateAround(transform.forward, 0.2f);
                Target.transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / ScaleTime);

                // Each step rotates the item and then waits 0.03 seconds, so about 16 steps fit in
                // the 0.5 seconds.
                yield return new WaitForSeconds(0.03f);
            }
        }
    }

    void Callback_Effect(bool bResult) {
        // The resurrect request is sent for TargetHero whatever bResult is, so TargetHero must
        // still be set.
        WebProtocol_HeroResurrect protocol = (WebProtocol_HeroResurrect)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroResurrect));
        if (protocol != null) {
            protocol.heroUID = TargetHero.UID;
            protocol.Request(AckResurrect, AckResurrect);
        }
    }

    void AckResurrect(int iErrorCode) {
        // The take popup gets the hero from the reply, and GetHero is cleared afterwards so it
        // isn't added again.
        if (iErrorCode == 0) {
            Singleton<UIEffectManager>.instance.PlayLight();

            WebProtocol_HeroResurrect protocol = (WebProtocol_HeroResurrect)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroResurrect));
            if (protocol != null) {
                Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add(protocol.GetHero);
                Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox(TakeHeroPopupConfirm);
                protocol.GetHero = null;
            }
        }

        // Runs on success and on failure, closing the popup and allowing another confirm.
        OnClosePopup();
        bIsEffecting = false;
    }

    void TakeHeroPopupConfirm(bool bResult) {
        // Asks the object named MainLobbyController to run ReturnLobby.
        GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
    }
}
