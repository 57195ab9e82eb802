/*
 * Shows a message box with one to three hero items and Cancel and Confirm buttons, then reports
 * the outcome back through the delegate given to OpenWindow. Init caches the child widgets and
 * their starting positions and sizes once. MessageBox lays out the heroes, texts and selection,
 * and FitWindow then grows the frame for long descriptions, offsetting everything from those
 * cached defaults. Confirm either finishes at once or, when an effect ID is set, runs the
 * MoveHeros shrink coroutine, then a UIEffectManager effect, and only then EffectResult.
 * bIsEffecting blocks Confirm and Cancel while that chain runs.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 일반 영웅이미지 포함 MessageBox.
/// 연출결과가 필요할 시 MessageBox_WithEffect_Hero로 넘겨주어 처리.
/// </summary>
public class PopupMessageBox_WithHero : Singleton_PrefabUI<PopupMessageBox_WithHero>
{
    private string EffectSound;
    private string ConfirmSound;
    // 연출중이면 열리지 않도록
    private bool bIsEffecting;

    // 툴팁의 위치에 맞는 default position 보관
    private Vector3 Default_TitleLabelPos;
    /// <summary>
    /// The Default_ values are captured once in Init, and FitWindow always offsets from them, so
    /// calling MessageBox repeatedly never adds up earlier resizes or shifts.
    /// </summary>
    private Vector3 Default_TitleBGPos;
    private Vector3 Default_ButtonCanelPos;
    private Vector3 Default_ButtonConfirmPos;
    /// <summary>
    /// Only x and y are used, holding a widget's width and height as floats for the size arithmetic
    /// in FitWindow.
    /// </summary>
    private Vector3 Default_BackgroundSize = new Vector3();
    private Vector3 Default_BackgroundFrameSize = new Vector3();
    private Vector3 Default_ForegroundSize = new Vector3();

    // normal objects
    private UISprite Background;
    private UISprite BackgroundFrame;
    private UISprite Foreground;
    private UISprite BG_Title;
    private UILabel Label_Title;
    private UILabel Desc;
    private GameObject Button_Cancel;
    private GameObject Button_Confirm;

    // 버튼 내 글 처리를 위해.
    private UILabel LbButtonCancel;
    private UILabel LbButtonConfirm;

    // Type에 따라 버튼을 재조정.
    MessageBoxType Type;

    private Vector3 Default_CenterPanelPos;
    private GameObject Panel_Center;

    /// <summary>
    /// Three fixed slots; MessageBox shows as many as there are heroes (one, two or three) and
    /// hides the rest.
    /// </summary>
    private GameObject[] HeroButtons = new GameObject[3];
    private GameObject Plus_Object;
    /// <summary>
    /// Exposes the current selection: the first hero or the last clicked one when selection is
    /// allowed, or null when MessageBox was called with bCanSelectHero false.
    /// </summary>
    public HeroInfo selectedHeroInfo
    {
        get { return SelectedHeroInfo; }
        set { SelectedHeroInfo = value; }
    }
    private HeroInfo SelectedHeroInfo;

    /// <summary>
    /// A positive value makes Confirm run the shrink-and-effect sequence instead of closing at
    /// once; EffectResult resets it to 0.
    /// </summary>
    private int EffectID;

    /// <summary>
    /// Must run before MessageBox, because every widget field stays null until these lookups by
    /// fixed hierarchy path fill it; a missing child makes FindChild return null and the chained
    /// call throw.
    /// </summary>
    public override void Init()
    {
        Background = transform.FindChild("Anchor_Center/Panel/Background").gameObject.GetComponent<UISprite>();
        BackgroundFrame = transform.FindChild("Anchor_Center/Panel/Background_Frame").gameObject.GetComponent<UISprite>();
        Foreground = transform.FindChild("Anchor_Center/Panel/Foreground").gameObject.GetComponent<UISprite>();

        Desc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").gameObject.GetComponent<UILabel>();

        BG_Title = transform.FindChild("Anchor_Center/Panel/Background_Title").gameObject.GetComponent<UISprite>();
        Label_Title = transform.FindChild("Anchor_Center/Panel/Label_Title").gameObject.GetComponent<UILabel>();

        Button_Cancel = transform.FindChild("Anchor_Center/Panel/Button_Cancel").gameObject;
        LbButtonCancel = Button_Cancel.transform.FindChild("LbCancel").GetComponent<UILabel>();

        Button_Confirm = transform.FindChild("Anchor_Center/Panel/Button_Confirm").gameObject;
        LbButtonConfirm = Button_Confirm.transform.FindChild("LbConfirm").GetComponent<UILabel>();

        Default_TitleBGPos = BG_Title.gameObject.transform.localPosition;
        Default_TitleLabelPos = Label_Title.gameObject.transform.localPosition;

        Default_ButtonCanelPos = Button_Cancel.transform.localPosition;
        Default_ButtonConfirmPos = Button_Confirm.transform.localPosition;

        Default_BackgroundSize.x = Background.width;
        Default_BackgroundSize.y = Background.height;

        Default_BackgroundFrameSize.x = BackgroundFrame.width;
        Default_BackgroundFrameSize.y = BackgroundFrame.height;

        Default_ForegroundSize.x = Foreground.width;
        Default_ForegroundSize.y = Foreground.height;

        um = null;

        UIButtonMessage[] arrBT;
        // Points every UIButtonMessage under this popup at this object, so button clicks arrive at
        // handlers such as OnClick_Confirm and OnClick_Cancel here.
        arrBT = gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < arrBT.Length; i++)
        {
            arrBT[i].target = gameObject;
        }

        Panel_Center = transform.FindChild("Anchor_Center/Panel/Panel_Center").gameObject;
        Default_CenterPanelPos = Panel_Center.transform.localPosition;

        HeroButtons[0] = Panel_Center.transform.FindChild("HeroItemButton1").gameObject;
        HeroButtons[1] = Panel_Center.transform.FindChild("HeroItemButton2").gameObject;
        HeroButtons[2] = Panel_Center.transform.FindChild("HeroItemButton3").gameObject;

        Plus_Object = Panel_Center.transform.FindChild("Sprite_Plus").gameObject;
    }

    /// <summary>
    /// The back key acts as Cancel only while the Cancel button is visible, so an MBT_Confirm box
    /// ignores it.
    /// </summary>
    public override void PressBackKey()
    {
        if (Button_Cancel.activeSelf == false)
            return;

        OnClick_Cancel();
    }

    /// <summary>
    /// _생성시_ 메세지박스의 형태를 정한다. (Type)
    /// 단순 확인, 단순확인, 양자택일 형태가 지원된다.
    /// </summary>
    public void MessageBox(
        MessageBoxType InType,
        string strDesc,
        ResultDelegate result,
        HeroInfo[] arrHeroInfo,
        bool bShowPlus = false,
        bool bCanSelectHero = false,
        string strTitle = null,
        string strConfirm = null,
        string strCancel = null,
        TextAlignment ta = TextAlignment.Center,
        int InEffectID = 0,
        string InConfirmSound = "Sound_Ui_lobby_button_click",
        string InEffectSound = "")
    {
        OpenWindow(result);

        EffectSound = InEffectSound;
        ConfirmSound = InConfirmSound;
        // The effect lock and the sounds are reset on every call, so a box reopened after an
        // effect sequence starts unlocked.
        bIsEffecting = false;
        EffectID = InEffectID;

        Type = InType;

        // 내용 갱신.
        Desc.text = strDesc;
        // There is no default case, so any other alignment keeps the pivot set by the previous
        // call.
        switch (ta)
        {
            case TextAlignment.Left:
                Desc.pivot = UIWidget.Pivot.Left;
                break;
            case TextAlignment.Center:
                Desc.pivot = UIWidget.Pivot.Center;
                break;
            case TextAlignment.Right:
                Desc.pivot = UIWidget.Pivot.Right;
                break;
        }

        // Only null falls back to the localized default text; an empty string is shown as given.
        // The same holds for both button labels below.
        if (strTitle != null)
            Label_Title.text = strTitle;
        else
			Label_Title.text = Localization.Get( "NoticeWinTitle");

        if (strConfirm != null)
            LbButtonConfirm.text = strConfirm;
        else
			LbButtonConfirm.text = Localization.Get( "Confirm");

        if (strCancel != null)
            LbButtonCancel.text = strCancel;
        else
			LbButtonCancel.text = Localization.Get( "Cancel");


        // 1. Setting Position
        Vector3 positionFristHeroItem = HeroButtons[0].transform.localPosition;
        // Starting from the current local positions keeps each item's y and z; only x is changed
        // below.
        Vector3 positionSecondHeroItem = HeroButtons[1].transform.localPosition;
        Vector3 positionThirdHeroItem = HeroButtons[1].transform.localPosition;

        // Three heroes sit at x -90, 0 and 90; two at -70 and 70 with the third slot hidden; any
        // other count, including one, centers the first slot at 0 and hides the other two.
        if (arrHeroInfo.Length == 3)
        {
            positionFristHeroItem.x = -90f;
            positionSecondHeroItem.x = 000f;
            positionThirdHeroItem.x = 090f;

            for (int i = 0; i < 3; ++i)
            {
                if (HeroButtons[i].activeSelf == false)
                    HeroButtons[i].SetActive(true);
            }
        }
        else if (arrHeroInfo.Length == 2)
        {
            positionFristHeroItem.x = -70f;
            positionSecondHeroItem.x = 070f;

            for (int i = 0; i < 2; ++i)
            {
                if (HeroButtons[i].activeSelf == false)
                    HeroButtons[i].SetActive(true);
            }

            if (HeroButtons[2].activeSelf == true)
                HeroButtons[2].SetActive(false);
        }
        else
        {
            positionFristHeroItem.x = 000f;

            for (int i = 1; i < 3; ++i)
            {
                if (HeroButtons[i].activeSelf == true)
                    HeroButtons[i].SetActive(false);
            }

            if (HeroButtons[0].activeSelf == false)
                HeroButtons[0].SetActive(true);
        }

        // Positions are written to all three slots, hidden ones included.
        HeroButtons[0].transform.localPosition = positionFristHeroItem;
        HeroButtons[1].transform.localPosition = positionSecondHeroItem;
        HeroButtons[2].transform.localPosition = positionThirdHeroItem;

        // 2. Setting Rotation & Scale
        for (int i = 0; i < HeroButtons.Length; ++i)
        {
            // MoveHeros spins the items and shrinks them to zero scale, so rotation and scale are
            // restored here; otherwise a box reused after an effect would show invisible, rotated
            // heroes.
            HeroButtons[i].transform.localRotation = Quaternion.identity;
            HeroButtons[i].transform.localScale = Vector3.one;
        }

        // 3. Setting Information
        for (int i = 0; i < arrHeroInfo.Length; ++i)
        {
            // Only the first arrHeroInfo.Length slots receive hero data and a selection state.
            HeroButtons[i].GetComponent<HeroItem>().SetHeroInfo(arrHeroInfo[i]);

            // With selection on, the first hero starts highlighted and stored as SelectedHeroInfo,
            // so confirming without clicking still has a hero to act on.
            if (bCanSelectHero == true && i == 0)
            {
                HeroButtons[i].GetComponent<HeroItem>().SelectItem(true);
                SelectedHeroInfo = arrHeroInfo[i];
            }
            else
                HeroButtons[i].GetComponent<HeroItem>().SelectItem(false);

            if (bCanSelectHero == true)
                HeroButtons[i].GetComponent<HeroItem>().target = gameObject;
            else
                HeroButtons[i].GetComponent<HeroItem>().target = null;
        }

        // With selection off the field is cleared, so OnClick_Confirm skips the enchant-only
        // check.
        if (bCanSelectHero == false)
            SelectedHeroInfo = null;

        if (Plus_Object.activeSelf != bShowPlus)
            Plus_Object.SetActive(bShowPlus);

        // FitWindow must come last, because it reads Desc.height after the new text is set and
        // uses the Type stored above.
        FitWindow();
    }

    // 메세지 박스.
    // ingame_back참照
    void FitWindow()
    {
        // 메세지 박스 사이즈 조절.
        // 문구가 많으면 조절거치.
        float fOverHeight = Desc.height * Desc.gameObject.transform.localScale.y + 12f; //상하단 여유공간
        // fOverHeight is the scaled description height plus 12 units of margin; fAddValue stays 0
        // while that fits in the default foreground.
        float fAddValue = 0.0f;

        // Example: a default foreground height of 100 and a description 120 high at scale 1 give
        // fOverHeight 132 and fAddValue 132 - 100 + 12 = 44. The foreground becomes 144, both
        // backgrounds grow by 44, the buttons move down 22, and the title and hero panel move up
        // 22.
        if (fOverHeight > Default_ForegroundSize.y)
        {
            fAddValue = fOverHeight - Default_ForegroundSize.y + 12f;
        }

        // Widget sizes are integers, so the sums are rounded up with CeilToInt.
        Foreground.height = Mathf.CeilToInt(Default_ForegroundSize.y + fAddValue);

        Background.height = Mathf.CeilToInt(Default_BackgroundSize.y + fAddValue);
        BackgroundFrame.height = Mathf.CeilToInt(Default_BackgroundFrameSize.y + fAddValue);

        Vector3 ButtonCanelPos = Default_ButtonCanelPos;
        Vector3 ButtonConfirmPos = Default_ButtonConfirmPos;

        // A single button is centered at x 0. Other Type values leave both buttons' visibility as
        // it was.
        switch (Type)
        {
            case MessageBoxType.MBT_Both:
                ActiveButton(true, true);

                break;
            case MessageBoxType.MBT_Cancel:
                ButtonCanelPos.x = 0f;

                ActiveButton(true, false);
                break;
            case MessageBoxType.MBT_Confirm:
                ButtonConfirmPos.x = 0f;

                ActiveButton(false, true);
                break;
        }

        // Buttons move down and the title and hero panel move up by half the added height each, so
        // together they spread across the full extra height.
        ButtonCanelPos.y -= fAddValue * 0.5f;
        ButtonConfirmPos.y -= fAddValue * 0.5f;
        Button_Cancel.transform.localPosition = ButtonCanelPos;
        Button_Confirm.transform.localPosition = ButtonConfirmPos;


        // 4. _제목은 위로 _올려준다.
        Vector3 vTitlePos = Default_TitleBGPos;
        Vector3 vLabelTitlePos = Default_TitleLabelPos;

        vTitlePos.y += fAddValue * 0.5f;
        vLabelTitlePos.y += fAddValue * 0.5f;

        BG_Title.gameObject.transform.localPosition = vTitlePos;
        Label_Title.gameObject.transform.localPosition = vLabelTitlePos;

        // 5. 영웅 포지션.
        Vector3 vHeroImgPos = Default_CenterPanelPos;
        vHeroImgPos.y += fAddValue * 0.5f;

        Panel_Center.transform.localPosition = vHeroImgPos;
    }

    /// <summary>
    /// Calls SetActive only when the state actually changes.
    /// </summary>
    private void ActiveButton(bool bCancel, bool bConfirm)
    {
        if (Button_Cancel.activeSelf != bCancel)
            Button_Cancel.SetActive(bCancel);
        if (Button_Confirm.activeSelf != bConfirm)
            Button_Confirm.SetActive(bConfirm);
    }

    /// <summary>
    /// HeroItem을 클릭했을때
    /// </summary>
    public void OnClick_HeroItem(GameObject Clicked)
    {
        // Highlights only the clicked slot among the active ones, then takes the selection from
        // the clicked object's HeroItem.
        if (Clicked == null)
            return;

        for (int i = 0; i < HeroButtons.Length; ++i)
        {
            if (HeroButtons[i].activeSelf == false)
                continue;

            if (HeroButtons[i] == Clicked)
            { HeroButtons[i].SendMessage("SelectItem", true); }
            else
            { HeroButtons[i].SendMessage("SelectItem", false); }
        }

        SelectedHeroInfo = Clicked.GetComponent<HeroItem>().GetHeroInfo();
    }



    // Confirm버튼 프로세스
    public void OnClick_Confirm()
    {
        // The click sound plays before the lock check, so taps during an effect still sound but do
        // nothing else.
        Singleton<SoundManager>.instance.Active(null, ConfirmSound);

        if (bIsEffecting == true)
            return;

        // The tutorial step advances before the box closes or starts its effect.
        if (PopupUI_Tutorial2.CheckTutorial() == true)
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        // With an effect, the lock is set and the visible heroes shrink toward the panel's local
        // origin; MoveHerosResult then plays the effect, and EffectResult closes the box.
        if (EffectID > 0)
        {
            bIsEffecting = true;
            StartCoroutine(MoveHeros(Vector3.zero, MoveHerosResult));
        }
        else
        {
            if(SelectedHeroInfo != null)
            {
                // A hero flagged IsOnlyEnchant needs a second confirmation box that shows its
                // grade. Yes goes on to EffectResult, and No cancels this box too.
                if (SelectedHeroInfo.IsOnlyEnchant == true)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("NotifySellOnlyEnchantHero"), (int)SelectedHeroInfo.Grade), MessageBoxDelegate_SellOnlyEnchantHero, null,
                        Localization.Get("Sell"), Localization.Get("Cancel"), TextAlignment.Center, "Sound_Ui_lobby_button_click");
                }
                else
                    EffectResult(true);
            }
            else
                EffectResult(true);
        }

    }

    /// <summary>
    /// Handles the answer from the enchant-only confirmation: true finishes like a plain confirm,
    /// false closes through OnClick_Cancel.
    /// </summary>
    private void MessageBoxDelegate_SellOnlyEnchantHero(bool bResult)
    {
        if(bResult == true)
            EffectResult(true);
        else
            OnClick_Cancel();
    }

    /// <summary>
    /// Hero의 크기를 줄이고 위치를 이동하는 연출
    /// </summary>
    /// <param name="vTo">위치</param>
    /// <param name="result">결과</param>
    private IEnumerator MoveHeros(Vector3 vTo, ResultDelegate result)
    {
        // Over 1.5 seconds, with a step about every 0.03 seconds, each visible hero rotates a
        // fixed amount about the popup's forward axis while its scale and position are
        // interpolated by t / 1.5. For example, at t = 0.75 the scale is 0.5 and the item is
        // halfway to vTo.
        float MaxTime = 1.5f;
        float StartTime = Time.time;

        // Start positions are recorded only for active slots; the hidden slots keep zero and are
        // skipped in the loop as well.
        Vector3[] vFrom = new Vector3[3];
        for (int i = 0; i < HeroButtons.Length; ++i)
        {
            if (HeroButtons[i].activeSelf == false)
                continue;

            vFrom[i] = HeroButtons[i].transform.localPosition;
        }

        
        Vector3 ScaleFrom = Vector3.one;
        Vector3 ScaleTo = Vector3.zero;

        while (true)
        {
            float t = Time.time - StartTime;

            if (MaxTime < t)
            {
                // Once the time has passed, the effect sound and the callback run only if a
                // callback was given, and the coroutine ends either way.
                if (result != null)
                {
                    Singleton<SoundManager>.instance.Active(null, EffectSound);
                    result(true);
                }
                yield break;
            }

            for (int i = 0; i < HeroButtons.Length; ++i)
            {
                if (HeroButtons[i].activeSelf == false)
                    continue;

                HeroButtons[i].transform.RotateAround(transform.forward, 0.2f);

                HeroButtons[i].transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / MaxTime);
                HeroButtons[i].transform.localPosition = Vector3.Lerp(vFrom[i], vTo, t / MaxTime);
            }

            yield return new WaitForSeconds(.03f);
        }
    }

    /// <summary>
    /// MoveHeros의 결과 처리
    /// </summary>
    private void MoveHerosResult(bool bResult)
    {
        if (bResult == false)
            return;

        // Plays the effect under Panel_Center with EffectResult as its callback, so the window
        // stays open until the effect reports back.
        Singleton<UIEffectManager>.instance.PlayParentCallBack(EffectID, Panel_Center.transform, 2.5f, EffectResult);
    }

    /// <summary>
    /// The light plays only when reached through the effect chain. The window is hidden with
    /// SetActive rather than CloseWindow, and then um is called with true if it is set.
    /// </summary>
    private void EffectResult(bool bResult)
    {
        if (bResult == false)
            return;

        if (bIsEffecting == true)
        {
            Singleton<UIEffectManager>.instance.PlayLight();
        }

        EffectID = 0;
        gameObject.SetActive(false);

        if (um != null)
        {
            um(true);
        }
    }

    /// <summary>
    /// 화면에서 없애기. 비우기.
    /// </summary>
    public void OnClick_Cancel()
    {
        // Cancel is ignored while the effect sequence runs; otherwise the window closes with a
        // false result.
        if (bIsEffecting == true)
            return;

        CloseWindow(false);
    }
}
