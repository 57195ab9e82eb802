using UnityEngine;
using System.Collections;

/// <summary>
/// 타이틀의 패치 단계. TitleController.ProcessPatch 가 타이틀 오브젝트에 붙인다.
/// 패치서버(VersionChecker.PatchUrl)에서 에셋번들을 받아 AssetBundleManager 에 넣고,
/// 모두 받으면 타이틀에 CompletedPatch 를 보내고 떨어진다.
/// </summary>
public class LoadBundlesScene : MonoBehaviour
{
    // 받을 번들 (Gd_A : 게임 테이블, Ch_A : 캐릭터 모델과 재질)
    public static readonly string[] BundleNames = { "Gd_A", "Ch_A" };

    private const string strBundleExt = ".unity3d";

    void Start()
    {
        StartCoroutine(DownloadBundles());
    }

    IEnumerator DownloadBundles()
    {
        for (int i = 0; i < BundleNames.Length; ++i)
        {
            string url = VersionChecker.PatchUrl + "/" + BundleNames[i] + strBundleExt;
            using (WWW www = new WWW(url))
            {
                yield return www;

                AssetBundle bundle = null;
                if (www.error == null)
                {
                    bundle = www.assetBundle;
                }

                if (bundle == null)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("Patch_CantConnectServer"), MessageBoxCallback_FailedPatch);
                    yield break;
                }

                AssetBundleManager.instance.AddAssetBundle(BundleNames[i], bundle);
            }
        }

        SendMessage("CompletedPatch");

        Destroy(this);
    }

    void MessageBoxCallback_FailedPatch(bool bResult)
    {
        Application.Quit();
    }
}
