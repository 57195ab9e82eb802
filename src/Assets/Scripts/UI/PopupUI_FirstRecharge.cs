/*
 * Shows a notice popup with a "do not show today" toggle and a buy button. Init parents it under
 * the UI camera and caches the toggle sprite, and OpenPopup only activates it. OnClickDenyToday
 * flips bDenyToday and swaps the sprite between checked and unchecked. OnClickClose writes 9999 to
 * the Notice12 preference only when the toggle is on. OnBuyPackageItem closes the popup and then
 * opens the recharge shop.
 */
using UnityEngine;


public class PopupUI_FirstRecharge : Singleton_PrefabUI<PopupUI_FirstRecharge>
{
    private UISprite SpTurnDenyToday = null;

    private bool bDenyToday = false;


    //=========================================================================
    public override void Init()
    {
        UIAnchor[] uiAnchor
            = base.gameObject.GetComponentsInChildren<UIAnchor>();

        GameObject go = null;
        // Find the UICamera.
        go = GameObject.FindGameObjectWithTag("UICamera");
        if (go != null)
        {
            // Make the object a child of the camera's parent
            // and move it to the camera's layer.
            base.gameObject.transform.parent = go.transform;
            NGUITools.SetLayer(base.gameObject, go.layer);
            base.gameObject.transform.localPosition = Vector3.zero;
            base.gameObject.transform.localRotation = Quaternion.identity;
            base.gameObject.transform.localScale = Vector3.one;

            for (int i = 0; i < uiAnchor.Length; i++)
                uiAnchor[i].uiCamera = go.GetComponent<Camera>();
        }

        Transform t = base.transform.FindChild("Anchor_Center/PnNoticeShop");

        SpTurnDenyToday = t.FindChild("Bt_TurnOff/Background")
                           .GetComponent<UISprite>();
    }


    public override void PressBackKey()
    {
        OnClickClose();
    }


    public void OpenPopup()
    {
        if (gameObject.activeSelf == false)
            gameObject.SetActive(true);

    }


    public void OnClickDenyToday()
    {
        bDenyToday = !bDenyToday;

        if (bDenyToday)
            SpTurnDenyToday.spriteName = "check";
        else
            SpTurnDenyToday.spriteName = "checkpanel";
    }


    public void OnClickClose()
    {
        if (bDenyToday)
        {
            // Nothing is written when the toggle is off, so any earlier stored value stays as it
            // was.
            PlayerPrefs.SetInt("Notice12", 9999);
        }

        base.CloseWindow(true);
    }

    public void OnBuyPackageItem()
    {
        OnClickClose();

        // The argument is true only when the top of the screen stack is the Shop state.
        Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(
            ScreenChanger.StackFunc.Peek().state
                == ScreenChanger.ECurrentUIState.Shop
            );
    }
}
