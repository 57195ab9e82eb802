/*
 * Shows the in-battle banners and gold pickups, then hands off to a mode-specific result panel.
 * InitUI picks the game controller component for the battle mode, caches the banner sprites, the
 * gradation panel, the gold popup and the NPC guide, and hides them. One of the Init*Mode methods
 * must then spawn a result prefab under the anchor's ResultParent child and keep it as
 * BattleResult, which EndGame calls. During play, DisplayGoldGain adds to the gold totals and the
 * win and fail messages record the outcome, and EndGame passes both to BattleResult.BattleEnd.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class UIBattleMsg_Base : MonoBehaviour
{
    /// <summary>
    /// Seconds a banner stays at full size before it shrinks or its completion callback runs.
    /// </summary>
    const float WaitTime = 2.0f;

    /// <summary>
    /// Outcome passed to BattleEnd. Only LastWinMesssage and FailMesssage set it, and it is false
    /// by default.
    /// </summary>
    bool bWin;
    /// <summary>
    /// Running totals filled by DisplayGoldGain; SetGoldGain can also overwrite BattleGoldSum.
    /// </summary>
    float BattleGoldSum;
    int OrigGlodSum;
    int BuffGoldSum;
    int CharGoldSum;

    GameController GC;

    GameObject Pn_Msg;
    Transform SP_BattleStart;
    Transform SP_BattleFail;
    UILabel LB_BattleStart;
    UILabel LB_BattleFail;

    GameObject PN_Gradation;
    UILabel LB_BattleGetGold;
    Transform SP_BattleGetGold;

    /// <summary>
    /// Scale vector shared by both banner coroutines; each writes x and y before assigning it to a
    /// transform.
    /// </summary>
    Vector3 vScale;

    UIButton BtNextMission; // '다음 스테이지'버튼
    UILabel LbNextMission;

    /// <summary>
    /// Must be set before InitUI; when true, InitUI disables the gradation panel's 2D collider.
    /// </summary>
    public bool bDisableCollider = false;   // 보상 정보창에 Collider를 쓰지 않는다.

    /// <summary>
    /// Result panel created by whichever Init*Mode method ran last; EndGame needs one to exist.
    /// </summary>
    IUIBattleResult BattleResult;
    Transform Anchor;

    public UIBattleMsg_NpcGuide UINpcGuide;

    StringBuilder sb = new StringBuilder();

    public delegate void CompletedMsgDelegate();

    /// <summary>
    /// Must run before the other members, since they use the objects it caches. The controller is
    /// fetched as the component type that matches the mode: GameController_Antiq for Antique,
    /// GameController_BattleHero for FriendVS and HeroVS, and plain GameController for the rest.
    /// </summary>
    public void InitUI()
    {
        // GameController의 이름을 검증
        switch (SceneController.Mode)
        {
            case SceneController.EBattleMode.Antique:
                GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController_Antiq>();
                break;
            case SceneController.EBattleMode.FriendVS:
            case SceneController.EBattleMode.HeroVS:
                GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController_BattleHero>();
                break;
            default:
                GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
                break;
        }

        // Found by name anywhere in the scene, while the gold popup below is looked up under this
        // object's own transform.
        Pn_Msg = GameObject.Find("PN_BattleMsg");

        SP_BattleStart = Pn_Msg.transform.FindChild("SP_BattleStart");
        LB_BattleStart = SP_BattleStart.transform.FindChild("LB_BattleStart").GetComponent<UILabel>();
        SP_BattleFail = Pn_Msg.transform.FindChild("SP_BattleFail");
        LB_BattleFail = SP_BattleFail.transform.FindChild("LB_BattleFail").GetComponent<UILabel>();
        SP_BattleGetGold = transform.FindChild("SP_BattleGetGold");
        LB_BattleGetGold = SP_BattleGetGold.FindChild("LB_BattleGetGold").GetComponent<UILabel>();

        PN_Gradation = Pn_Msg.transform.FindChild("PN_Gradation").gameObject;

        if (bDisableCollider)
        {
            PN_Gradation.collider2D.enabled = false;
        }

        SP_BattleStart.gameObject.SetActive(false);
        SP_BattleFail.gameObject.SetActive(false);
        PN_Gradation.SetActive(false);
        SP_BattleGetGold.gameObject.SetActive(false);
        LB_BattleGetGold.gameObject.SetActive(false);


        // Parent of this object; the Init*Mode methods place result prefabs under its ResultParent
        // child.
        Anchor = transform.parent;

        GameObject go = GameObject.FindGameObjectWithTag("UIMsgCamera");
        UINpcGuide = go.transform.FindChild("NPC_Guide").GetComponent<UIBattleMsg_NpcGuide>();
        UINpcGuide.gameObject.SetActive(false);

        // UI 초기화 과정에서 체크 비활성
        Singleton<InputTimeChecker>.instance.DisableCheckInputTime();
    }

    /// <summary>
    /// Every Init method follows the same steps. It instantiates the mode's prefab from Resources
    /// and parents it under ResultParent. It resets local position and scale so the panel lines up
    /// with that parent, then gets the mode's result component and initializes it with GC.
    /// </summary>
    public IUIBattleResult InitNormalMode()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/PnBattleResult_Normal"), Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.parent = Anchor.FindChild("ResultParent"); ;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        BattleResult = go.GetComponent<UIBattleMsg_Normal>();
        BattleResult.InitUI(GC);

        return BattleResult;
    }

    public IUIBattleResult InitHeroBattleMode()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/PnBattleResult_HeroMode"), Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.parent = Anchor.FindChild("ResultParent"); ;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        BattleResult = go.GetComponent<UIBattleMsg_BattleHero>();
        BattleResult.InitUI(GC);

        return BattleResult;
    }

    /// <summary>
    /// The arena panel's own InitUI also spawns its unit result panel next to itself.
    /// </summary>
    public IUIBattleResult InitArenaBattleMode()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/PnBattleResult_Arena"), Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.parent = Anchor.FindChild("ResultParent");
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        BattleResult = go.GetComponent<UIBattleMsg_Arena>();
        BattleResult.InitUI(GC);

        return BattleResult;
    }

    public IUIBattleResult InitTowerDefMode()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/PnBattleResult_TowerDef"), Vector3.zero, Quaternion.identity) as GameObject;

        go.transform.parent = Anchor.FindChild("ResultParent");
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        BattleResult = go.GetComponent<UIBattleMsg_TowerDef>();
        BattleResult.InitUI(GC);

        return BattleResult;
    }

    public IUIBattleResult InitInfiniteTowerMode()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/PnBattleResult_InfiniteTower"), Vector3.zero, Quaternion.identity) as GameObject;

        go.transform.parent = Anchor.FindChild("ResultParent");
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        BattleResult = go.GetComponent<UIBattleMsg_InfiniteTower>();
        BattleResult.InitUI(GC);

        return BattleResult;
    }

    public IUIBattleResult InitWeeklyDungeon()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/PnBattleResult_WeeklyDungeon"), Vector3.zero, Quaternion.identity) as GameObject;

        go.transform.parent = Anchor.FindChild("ResultParent");
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        BattleResult = go.GetComponent<UIBattleMsg_WeeklyDungeon>();
        BattleResult.InitUI(GC);

        return BattleResult;
    }

    public IUIBattleResult InitAntiqueMode()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/PnBattleResult_Antique"), Vector3.zero, Quaternion.identity) as GameObject;

        go.transform.parent = Anchor.FindChild("ResultParent"); ;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        BattleResult = go.GetComponent<UIBattleMsg_Antique>();
        BattleResult.InitUI(GC);

        return BattleResult;
    }

    // Npc가이드를 보여줄 것인지 파악하고, 보여준다
    public void SetNpcGuide(int MapNum)
    {
        // The guide appears only in Normal mode, only on map numbers divisible by 3, and only for
        // a map above the stored StoryMapGuide value. With 6 stored, map 3 and map 6 are skipped,
        // while map 9 shows the guide and stores 9.
        if (SceneController.Mode != SceneController.EBattleMode.Normal)
            return;

        if ((MapNum % 3) != 0)
            return;

        if (PlayerPrefs.HasKey("StoryMapGuide"))
        {
            int TempStageValue = PlayerPrefs.GetInt("StoryMapGuide");

            if (TempStageValue >= MapNum)
            {
                return;
            }
        }
            
        PlayerPrefs.SetInt("StoryMapGuide", MapNum);

        PN_Gradation.SetActive(true);
        UINpcGuide.InitUI(MapNum);
        UINpcGuide.PlayGuide(PN_Gradation.gameObject);
    }

    /// <summary>
    /// Completion callback of the banner animation: it hides the gradation panel and the gold
    /// popup.
    /// </summary>
    public void FinishedMsg()
    {
        PN_Gradation.SetActive(false);
        SP_BattleGetGold.gameObject.SetActive(false);
        LB_BattleGetGold.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the win banner only if it is not already showing, but always plays the win music and
    /// records a win.
    /// </summary>
    public void LastWinMesssage(string text)
    {
        if (SP_BattleStart.gameObject.activeSelf == false)
        {
            LB_BattleStart.text = sb.ToString();
            sb.Length = 0;

            SP_BattleStart.gameObject.SetActive(true);
            PN_Gradation.SetActive(true);
            LB_BattleStart.text = text;

            StartCoroutine(AnimMsgComeScale(SP_BattleStart.gameObject, FinishedMsg));
        }

        Singleton<MusicManager>.instance.PlayMusic("Sound_BattleResult_Win");
        bWin = true;
    }

    /// <summary>
    /// Same banner as LastWinMesssage, but without music and without touching bWin, so it does not
    /// change the outcome EndGame reports.
    /// </summary>
    public void WinMesssage(string text)
    {
        if (SP_BattleStart.gameObject.activeSelf == false)
        {
            LB_BattleStart.text = sb.ToString();
            sb.Length = 0;
            SP_BattleStart.gameObject.SetActive(true);
            PN_Gradation.SetActive(true);
            LB_BattleStart.text = text;

            StartCoroutine(AnimMsgComeScale(SP_BattleStart.gameObject, FinishedMsg));
        }
    }

    /// <summary>
    /// The fail banner skips the TV-off effect, so it stays visible after its animation until
    /// EndGame hides it. The lose music and the loss are recorded every time.
    /// </summary>
    public void FailMesssage(string text)
    {
        if (SP_BattleFail.gameObject.activeSelf == false)
        {
            SP_BattleFail.gameObject.SetActive(true);
            PN_Gradation.SetActive(true);
            LB_BattleFail.text = text;

            StartCoroutine(AnimMsgComeScale(SP_BattleFail.gameObject, FinishedMsg, false));
        }

        Singleton<MusicManager>.instance.PlayMusic("Sound_BattleResult_Lose");
        bWin = false;
    }

    /// <summary>
    /// Grows the object from scale 0 to 1 over 0.2 s in steps of about 0.01 s; at 0.1 s the scale
    /// is 0.5. It then holds for WaitTime seconds, optionally starts the TV-off shrink, and finally
    /// invokes complete.
    /// </summary>
    IEnumerator AnimMsgComeScale(GameObject go, CompletedMsgDelegate complete = null, bool bUseTVOff = true)
    {
        Transform tr = go.transform;

        float MaxTime = 0.2f;
        float StartTime = Time.time;

        while (true)
        {
            float time = Time.time - StartTime;

            vScale.y = Mathf.Lerp(0, 1, (time / MaxTime));
            vScale.x = Mathf.Lerp(0, 1, (time / MaxTime));
            tr.localScale = vScale;

            if (MaxTime <= time)
            {
                vScale.y = 1;
                vScale.x = 1;
                tr.localScale = vScale;

                yield return new WaitForSeconds(UIBattleMsg_Base.WaitTime);

                // TV OFF 이펙트
                if (bUseTVOff)
                {
                    StartCoroutine(AnimMsgTVOff(go));
                }

                complete();

                yield break;
            }

            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Closes in two phases. First, over 0.2 s the height drops from 1 to 0.01 while the width
    /// grows from 1 to 2. Then the clock restarts and the width shrinks from 2 to 0 over 0.4 s. Two
    /// seconds into that second phase the original scale is restored and the object is deactivated,
    /// so the next activation shows it at its old size.
    /// </summary>
    IEnumerator AnimMsgTVOff(GameObject go)
    {
        Transform tr = go.transform;

        Vector3 OldScale = tr.localScale;

        bool bSwitch = false;

        float StartTime = Time.time;

        float OneStep = 0.2f;  // Y값 조절
        float TwoStep = 0.4f;  // X값 조절
        float xTime = 2f;   // 화면 Off

        while (true)
        {
            float time = Time.time - StartTime;
            if (bSwitch == false && time <= OneStep)
            {
                vScale.y = Mathf.Lerp(1, 0.01f, (time / OneStep));
                vScale.x = Mathf.Lerp(1, 2, (time / OneStep));
            }
            else if (bSwitch == false)
            {
                vScale.y = 0.01f;
                StartTime = Time.time;
                bSwitch = true;
            }

            if (bSwitch)
            {
                vScale.x = Mathf.Lerp(2, 0, (time / TwoStep));

                if (time > xTime)
                {
                    go.transform.localScale = OldScale;
                    go.SetActive(false);
                    yield break;
                }
            }

            tr.localScale = vScale;

            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Shows the gold popup with the total and adds each amount to its running sum; FinishedMsg
    /// hides the popup again.
    /// </summary>
    public void DisplayGoldGain(int TotGold, int OrigGold, int BuffGold, int CharGold)
    {
        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_Combat_Bonus_Gold");

        SP_BattleGetGold.gameObject.SetActive(true);
        LB_BattleGetGold.gameObject.SetActive(true);

        sb.Append(Localization.Get("Gold"));
        sb.Append(" +");
        sb.Append(TotGold.ToString());
        LB_BattleGetGold.text = sb.ToString();
        sb.Length = 0;

        BattleGoldSum += (float)TotGold;
        OrigGlodSum += OrigGold;
        BuffGoldSum += BuffGold;
        CharGoldSum += CharGold;
    }

    public void SetGainStone() { }
    /// <summary>
    /// Replaces only the total; the three breakdown sums keep their accumulated values.
    /// </summary>
    public void SetGoldGain(float Amount) { BattleGoldSum = Amount; }


    /// <summary>
    /// Final step after the fight: restores normal time scale, shows the gradation panel, calls
    /// BattleEnd with bWin and the sums, and hides any banner still showing.
    /// </summary>
    public void EndGame()
    {
        Time.timeScale = 1.0f;
        PN_Gradation.SetActive(true);
        BattleResult.BattleEnd(bWin, BattleGoldSum, OrigGlodSum, BuffGoldSum, CharGoldSum);

        if (SP_BattleStart.gameObject.activeSelf)
            SP_BattleStart.gameObject.SetActive(false);

        if (SP_BattleFail.gameObject.activeSelf)
            SP_BattleFail.gameObject.SetActive(false);

        //전투 완료 봉인 해제로 인한 봉인 알림 설정 추가
        int EndAlarm = PlayerPrefs.GetInt("BattleEndAlarm");
        // PlayerPrefs.GetInt returns 0 for a missing key, so the device vibrates only when
        // BattleEndAlarm was saved as 1.
        if (EndAlarm == 1)
        {
            Handheld.Vibrate();
        }

        // Pairs with the DisableCheckInputTime call in InitUI.
        Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();
    }

}
