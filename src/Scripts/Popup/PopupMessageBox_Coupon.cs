/*
 * Coupon entry popup. Init caches the input widgets and the coupon web protocol. OnConfirm keeps
 * only ASCII letters and digits, rejects codes under 12 characters and inserts dashes, then sends
 * the request and clears the input right away. The reply shows a success or a reason-specific
 * failure message, and only success closes the window with true.
 */
using UnityEngine;

public class PopupMessageBox_Coupon : Singleton_PrefabUI<PopupMessageBox_Coupon>
{
    private UIInput    iBox;
    private UILabel    LB_Input;

    private WebProtocol_CouponUse CouponPtc;

    public override void Init()
	{
        iBox = this.transform.FindChild("Anchor_Center/Panel/Foreground/InputBox").GetComponent<UIInput>();
        LB_Input = iBox.transform.FindChild("LB_Input").GetComponent<UILabel>();

        CouponPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_CouponUse)) as WebProtocol_CouponUse;
	}

    public override void PressBackKey()
    {
        OnCancel();
    }

    /// <summary>
    /// Wraps the base OpenWindow with an optional callback and forwards it unchanged.
    /// </summary>
    public void OpenWindow(ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);
    }

    public void OnSubmitInput()
    {
        // One fixed input string throws an exception on submit. Any other submitted text does
        // nothing here.
        if (string.Compare("zmfotnlskfk1", iBox.value) == 0)
        {
            throw new System.SystemException("Force Crash");
        }
    }

    public void OnCancel()
    {
        CloseWindow(false);
        iBox.value = string.Empty;
        LB_Input.text = string.Empty;
    }

    public void OnConfirm()
    {
        string Coupon = iBox.value;
        // Quietly ignores Confirm if the protocol was not found during Init.
        if (CouponPtc == null || Coupon == null)
            return;

        Coupon = RemoveExtraText(Coupon);

        if (Coupon.Length < 12)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorCouponNotExist"), null);
            return;
        }

        // The length is at least 12 here, so the first two dashes are always added. Example: 12
        // characters "ABCDEFGHIJKL" become "ABCD-EFGH-IJKL" (length 14), and the third insert
        // needs more than 14. With 16 characters the result is "ABCD-EFGH-IJKL-MNOP".
        if (Coupon.Length > 3) Coupon = Coupon.Insert(4, "-");
        if (Coupon.Length > 7) Coupon = Coupon.Insert(9, "-");
        if (Coupon.Length > 14) Coupon = Coupon.Insert(14, "-");

        CouponPtc.CouponSeq = Coupon;
        CouponPtc.Request(AckCouponUse, AckCouponUse);

        // The input is cleared when the request is sent, so a failed code must be typed again.
        iBox.value = string.Empty;
        LB_Input.text = string.Empty;
    }

    /// <summary>
    /// Keeps ASCII letters and digits in their original case and drops everything else. Example:
    /// "ab12-cd34 ef56" becomes "ab12cd34ef56".
    /// </summary>
    private string RemoveExtraText(string value)
    {
        string strNew = string.Empty;
        foreach (char c in value)
        {
            if (c >= '0' && c <= '9' || c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z')
            {
                strNew += c;
            }
        }
        return strNew;
    }

    private void AckCouponUse(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CouponComplete"), null);

            // 우편 갱신요청
            Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.MinValue;

            CloseWindow(true);
        }
        else
        {
            string strMessage = string.Empty;
            WebProtocol_CouponUse ptcCoupon = CouponPtc;

            // The failure reason is read from the shared protocol instance. A reason not listed
            // leaves strMessage empty, so no message is shown, and the window stays open in every
            // failure case.
            switch (ptcCoupon.Reason)
            {
                case WebProtocol_CouponUse.FailedReason.FullMessageBox:
                    strMessage = Localization.Get("ErrorMessageBoxFull");
                    break;
                case WebProtocol_CouponUse.FailedReason.CouponCount:
                    strMessage = Localization.Get("ErrorCouponCountOver");
                    break;
                case WebProtocol_CouponUse.FailedReason.NotExistCoupon:
                    strMessage = Localization.Get("ErrorCouponNotExist");
                    break;
                case WebProtocol_CouponUse.FailedReason.NotFreshCoupon:
                    strMessage = Localization.Get("ErrorCouponNotFresh");
                    break;
                case WebProtocol_CouponUse.FailedReason.UsedCoupon:
                    strMessage = Localization.Get("ErrorCouponUsed");
                    break;
            }

            if (!string.IsNullOrEmpty(strMessage))
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strMessage, null);
            }
        }
    }
}
