/*
 * Runs automatic battle restarts as a singleton that survives scene loads. AttachAutoBattle reads
 * the saved on/off setting and remembers the UI icon. StartRestart closes leftover popups one per
 * second and then invokes the caller's restart callback, and DecreaseDiecCount turns the feature
 * off after three party wipes. AutoCount caps the number of restarts, the "AutoStartBattle" key in
 * EncryptedPlayerPrefs stores the setting, and the icon's original sprite is kept so it can be
 * restored when the feature turns off. A separate 40-second timer runs a callback when the network
 * stays down.
 */
using UnityEngine;
using System.Collections;

public class AutoStartBattleController : Singleton<AutoStartBattleController>
{
    /// <summary>
    /// True while an UpdateNetworkRetry countdown is pending; StopNetworkRetry clears it so the
    /// pending callback is skipped.
    /// </summary>
    private bool bNetworkRetrying = false;

    public bool bUseAutoStartBattle;                   // 현재 사용중인지
    public int RemainDiedCount = 3;                    // 남은 사망 회수 (3회 연속 적군에게 전멸할 경우)
    public int AutoCount = 0;                          // 현재 횟수 (30회 제한)
    public bool bLock = false;                         // 자동 사냥 잠시 멈추기 용
    private string OldIconImageName = string.Empty;
    private UISprite SpIcon = null;

    /// <summary>
    /// Destroys the live instance's GameObject immediately and clears the static reference.
    /// </summary>
    public static void ForceDelete()
    {
        if (Singleton<AutoStartBattleController>.s_Instance != null)
        {
            Object.DestroyImmediate(Singleton<AutoStartBattleController>.s_Instance.gameObject);
        }
        Singleton<AutoStartBattleController>.s_Instance = null;
    }

    /// <summary>
    /// The first instance registers itself and survives scene loads; any later duplicate removes
    /// only its own component, not its GameObject.
    /// </summary>
    protected override void Awake()
    {
        if (Singleton<AutoStartBattleController>.s_Instance == null)
        {
            Singleton<AutoStartBattleController>.s_Instance = gameObject.GetComponent<AutoStartBattleController>();
            Object.DontDestroyOnLoad(gameObject);
        }
        else if (Singleton<AutoStartBattleController>.s_Instance != this)
        {
            Object.Destroy(this);
        }
    }

    public override void Init()
    {
        ResetCount();
        OldIconImageName = string.Empty;
        SpIcon = null;
    }

    public void ResetCount()
    {
        AutoCount = 0;
        RemainDiedCount = 3;
        bLock = false;
        bNetworkRetrying = false;
    }

    // 자동 사냥 시작관련
    public void ActiveAutoStartBattle()
    {
        bUseAutoStartBattle = true;

        EncryptedPlayerPrefs.SetInt("AutoStartBattle", 1);

        if (SpIcon != null)
            SpIcon.spriteName = "AutoStart_off_Base";
    }

    // 자동 사냥 중지 관련
    public void DeactiveAutoStartBattle()
    {
        bUseAutoStartBattle = false;

        EncryptedPlayerPrefs.SetInt("AutoStartBattle", 0);

        if (SpIcon != null)
            SpIcon.spriteName = OldIconImageName;

        AutoCount = 0;
    }

    public void DecreaseDiecCount()
    {
        if (!bUseAutoStartBattle) return;

        RemainDiedCount--;
        // Starting from 3, the third call reaches 0: the StopDiedParty message appears, the device
        // vibrates three times, auto mode turns off and the counter is refilled to 3. The saved
        // setting is not changed here.
        if (RemainDiedCount <= 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("StopDiedParty"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            StartCoroutine(CallVibrate(3));
            
            bUseAutoStartBattle = false;
            if (SpIcon != null)
                SpIcon.spriteName = OldIconImageName;
            RemainDiedCount = 3;
        }
    }

    public bool CheckHasAutoBattle()
    {
        // int.Parse throws a FormatException if the level string is not numeric. Below the
        // required level this returns false without resetting the current state.
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) < Utility.Game.AutoRestartLevel)
        {
            return false;
        }
        ResGlobalBuff ResBuff = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[(int)GBuffWindow.GBuffEffectType.eAutoBattle].BuffIndex));
        // Auto mode is available only when the global buff resource exists and CheckGlobalBuffCool
        // passes for the auto-battle slot.
        if ((ResBuff != null) && Singleton<AccountInfo>.instance.CheckGlobalBuffCool((int)GBuffWindow.GBuffEffectType.eAutoBattle)) return true;

        // 버프가 풀린 상태라면 리셋한다.
        bUseAutoStartBattle = false;
        if (SpIcon != null)
            SpIcon.spriteName = OldIconImageName;
        AutoCount = 0;

        return false;
    }

    public bool CanUseAutoStartInMode()
    {
        return (SceneController.Mode == SceneController.EBattleMode.Antique ||
               SceneController.Mode == SceneController.EBattleMode.Arena7 ||
               SceneController.Mode == SceneController.EBattleMode.HeroVS ||
               SceneController.Mode == SceneController.EBattleMode.Normal);
    }

    /// <summary>
    /// Always starts from off, so in a mode outside CanUseAutoStartInMode auto mode stays disabled
    /// whatever was saved.
    /// </summary>
    public void AttachAutoBattle(UISprite InSpIcon = null)
    {
        SpIcon = InSpIcon;
        if (SpIcon != null)
            OldIconImageName = SpIcon.spriteName;

        bUseAutoStartBattle = false;

        if (CanUseAutoStartInMode())
        {
            // Clearing the saved flag when the buff is missing makes the read below yield off.
            if (!CheckHasAutoBattle())
            {
                EncryptedPlayerPrefs.SetInt("AutoStartBattle", 0);
            }

            if (EncryptedPlayerPrefs.HasKey("AutoStartBattle"))
            {
                bUseAutoStartBattle = EncryptedPlayerPrefs.GetInt("AutoStartBattle") > 0 ? true : false;
            }
        }

        if (bUseAutoStartBattle && SpIcon != null)
        {
            SpIcon.spriteName = "AutoStart_off_Base";
        }

        bLock = false;
    }

    public void StartRestart(ResultDelegate CallbackRestert = null)
    {
        if (bUseAutoStartBattle)
        {
            // Incremented before the popup loop, so calls 1 to 29 lead to restarts, and the 30th
            // shows MaxAutoCount and resets the counters instead.
            AutoCount++;

            StartCoroutine(ClosePopupTick(CallbackRestert));
        }
    }

    /// <summary>
    /// bLock stays true while this runs; it is cleared on the stop paths, and by ResetCount at the
    /// limit.
    /// </summary>
    private IEnumerator ClosePopupTick(ResultDelegate CallbackRestert = null)
    {
        // 열린 팝업이 없을때까지 계속 닫음
        bLock = true;
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            if (!bUseAutoStartBattle || Application.loadedLevel == 0 || Application.loadedLevel == 1 || Application.loadedLevel == 2)
            {
                bLock = false;
                yield break;    // 멈추라는 명령이 있는지 꾸준히 체크
            }

            // Each tick closes at most one popup, so several open popups take several seconds; the
            // restart logic runs only on the first tick that finds nothing to close.
            if (!ClosePopup())
            {
                if (AutoCount >= 30)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MaxAutoCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                    ResetCount();
                    StartCoroutine(CallVibrate(3));
                    yield break;
                }

                if (CallbackRestert != null)
                {
                    yield return new WaitForSeconds(1f);
                    // The stop conditions are checked again after the extra second, since auto
                    // mode may have been turned off or a level at index 0 to 2 loaded in the
                    // meantime.
                    if (!bUseAutoStartBattle || Application.loadedLevel == 0 || Application.loadedLevel == 1 || Application.loadedLevel == 2)
                    {
                        bLock = false;
                        yield break;    // 멈추라는 명령이 있는지 꾸준히 체크
                    }

                    CallbackRestert(true); // restart명령
                }
                yield break;
            }
        }
    }

    IEnumerator CallVibrate(int Count)
    {
        for (int i = 0; i < Count; i++)
        {
            Handheld.Vibrate();
            yield return new WaitForSeconds(0.5f);
        }

    }

    // 팝업 강제종료
    private bool ClosePopup()
    {
        // Looks only at the first entry of activeGameObjects; an empty dictionary leaves Current
        // null and returns false, and an inactive first entry also returns false.
        System.Collections.Generic.Dictionary<int, GameObject>.ValueCollection.Enumerator Enum = Singleton_PrefabUI_Count.activeGameObjects.Values.GetEnumerator();

        Enum.MoveNext();
        if (Enum.Current != null && Enum.Current.activeSelf)
        {
            Enum.Current.SendMessage("CloseWindow", false);
            return true;
        }
        return false;
    }

    #region 네트워크 끊겼을 시 귀환 체크관련

    /// <summary>
    /// A second call while a countdown is pending is ignored.
    /// </summary>
    public void StartNetworkRetry(ResultDelegate CallbackRetry, GameObject PopupGO)
    {
        if (!bNetworkRetrying)
        {
            StartCoroutine(UpdateNetworkRetry(CallbackRetry, PopupGO));
        }
    }

    public void StopNetworkRetry()
    {
        bNetworkRetrying = false;
    }

    private IEnumerator UpdateNetworkRetry(ResultDelegate CallbackRetry, GameObject PopupGO)
    {
        bNetworkRetrying = true;
        // The coroutine always waits the full 40 seconds; a cancel takes effect only through the
        // flag check afterwards.
        yield return new WaitForSeconds(40.0f);         //40초
        if (bNetworkRetrying && CallbackRetry != null)
        {
            bNetworkRetrying = false;
            if (PopupGO != null && PopupGO.activeSelf)
                PopupGO.SetActive(false);
            CallbackRetry(true);
        }
    }
    #endregion

}
