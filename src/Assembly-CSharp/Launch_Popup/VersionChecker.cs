/*
 * Builds a fingerprint of the installed Android build and compares it with a downloaded version
 * list before letting the game reach its servers. StartChecker appends signature data and SHA-1
 * hashes of three native libraries, then runs the AppendPackageHashes coroutine, which adds MD5
 * hashes of two APK entries and replaces the whole buffer with its SHA-1 hex. That coroutine
 * starts DownloadVersion, which decrypts and parses the list into dicVersions in GetData, and
 * CheckVersion then either shows a blocking popup or publishes server URLs and notifies the
 * caller. RefreshValid only rebuilds the fingerprint and reports through a delegate. Most
 * properties read fields from the "1.0.0" entry first and fall back to the "999" entry.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Security.Cryptography;
using Utility;

/// <summary>
/// One parsed entry of the downloaded version list; GetData fills every field from the JSON keys of
/// the same name, except Pkey, which comes from "PacketKey".
/// </summary>
public class VersionInfo
{
    public string Version;
    public string PackageName;
    public string ServerStatus;
    public string Message;
    public string ServerURL;
    public string AppURL;
    public string ChatServerURL;
    public string PatchURL;
    public string CSURL;
    public string IntroURL;
    public string Pkey;
    public bool AllowGuestLogin;
    public string SecretKey1;
    public string SecretKey2;
}

public class VersionChecker : Singleton<VersionChecker>
{
    /// <summary>
    /// The version key whose entry always passes GetData's package filter and serves as the
    /// fallback for every lookup property.
    /// </summary>
    public const string DefaultVersionString = "999";

    public static string PatchUrl = "203.0.113.10/patch";

    /// <summary>
    /// Overwritten with "1.0.0" by SetBundleVersion and again by CheckVersion before the
    /// comparison.
    /// </summary>
    public string BundleVersion = "0";
    private string BundleIdentifier = string.Empty;

    private string VersionURL = string.Empty;

    private GameObject SendTarget;
    private string MethodName;

    /// <summary>
    /// Keyed by each entry's Version string and rebuilt on every DownloadVersion.
    /// </summary>
    private Dictionary<string, VersionInfo> dicVersions = new Dictionary<string, VersionInfo>();

    private string Version;
    private string TableVersion;
    private bool CanSkip;
    private bool MatchFile;

    /// <summary>
    /// Holds the fingerprint while it is built. It is the SHA-1 hex after AppendPackageHashes and
    /// is emptied at the end of GetData.
    /// </summary>
    private StringBuilder text = new StringBuilder();

    /// <summary>
    /// True only when GetNetInfo returns a non-empty SSID, which happens only on an active Wi-Fi
    /// connection.
    /// </summary>
    public bool isConnectedWifi
    {
        get
        {
            string name = GetNetInfo();
            if (string.IsNullOrEmpty(name))
                return false;
            return true;
        }
    }

    /// <summary>
    /// Same fallback as the other lookups: the "1.0.0" entry if the field is non-empty, else the
    /// "999" entry, else empty.
    /// </summary>
    private string serverStatus
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.ServerStatus))
                return currentInfo.ServerStatus;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.ServerStatus))
                return defaultInfo.ServerStatus;
            return string.Empty;
        }
    }

    private string secretKey1
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.SecretKey1))
                return currentInfo.SecretKey1;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.SecretKey1))
                return defaultInfo.SecretKey1;
            return string.Empty;
        }
    }

    private string secretKey2
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.SecretKey2))
                return currentInfo.SecretKey2;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.SecretKey2))
                return defaultInfo.SecretKey2;
            return string.Empty;
        }
    }

    public string patchURL
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.PatchURL))
                return currentInfo.PatchURL;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.PatchURL))
                return defaultInfo.PatchURL;
            return string.Empty;
        }
    }

    public string appURL
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            // This lookup alone adds a further fallback: when there is no "1.0.0" entry, it takes
            // the last non-"999" entry in the dictionary's enumeration order.
            if (currentInfo == null)
            {
                foreach (var item in dicVersions)
                {
                    if (item.Value.Version.CompareTo(DefaultVersionString) != 0)
                        currentInfo = item.Value;
                }
            }
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.AppURL))
                return currentInfo.AppURL;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.AppURL))
                return defaultInfo.AppURL;
            return string.Empty;
        }
    }

    private string message
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.Message))
                return currentInfo.Message;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.Message))
                return defaultInfo.Message;
            return string.Empty;
        }
    }

    private string chatServerURL
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.ChatServerURL))
                return currentInfo.ChatServerURL;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.ChatServerURL))
                return defaultInfo.ChatServerURL;
            return string.Empty;
        }
    }

    private string serverURL
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.ServerURL))
                return currentInfo.ServerURL;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.ServerURL))
                return defaultInfo.ServerURL;
            return string.Empty;
        }
    }

    public string csUrl
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.CSURL))
                return currentInfo.CSURL;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.CSURL))
                return defaultInfo.CSURL;
            return string.Empty;
        }
    }

    public string introURL
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.IntroURL))
                return currentInfo.IntroURL;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.IntroURL))
                return defaultInfo.IntroURL;
            return string.Empty;
        }
    }

    public string pkey
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.Pkey))
                return currentInfo.Pkey;
            if (defaultInfo != null && !string.IsNullOrEmpty(defaultInfo.Pkey))
                return defaultInfo.Pkey;
            return string.Empty;
        }
    }

    public string tableVersion
    {
        get
        {
            return TableVersion;
        }
        set
        {
            TableVersion = value;
        }
    }

    /// <summary>
    /// Unlike the string lookups, this uses any existing entry as is, because a bool has no empty
    /// state; the "1.0.0" entry wins even when its value is false.
    /// </summary>
    public bool IsAllowGuestLogin
    {
        get
        {
            VersionInfo defaultInfo = GetVersionInfo(DefaultVersionString);
            VersionInfo currentInfo = GetVersionInfo("1.0.0");
            if (currentInfo != null)
            {
                return currentInfo.AllowGuestLogin;
            }
            if (defaultInfo != null)
            {
                return defaultInfo.AllowGuestLogin;
            }
            return false;
        }
    }

    public bool canSkip // /비밀코드를 가진 사람은 버전체크를 건너뜁니다.,
    {
        get
        {
            return CanSkip;
        }
    }

    /// <summary>
    /// Reads the live buffer, so its value depends on timing: the hash after AppendPackageHashes
    /// (or RefreshValid), and empty once GetData has run.
    /// </summary>
    public string secretKey
    {
        get
        {
            return text.ToString();
        }
    }

    public override void Init()
    {
        this.VersionURL = "http://patch.example/eternalhero/patch/android/Version.txt";

        SetBundleVersion();
    }

    protected override void Awake()
    {
        // Keeps the first instance alive across scene loads; a later duplicate removes only its
        // component, not its GameObject.
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<VersionChecker>();
            DontDestroyOnLoad(gameObject);
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public void SetBundleVersion()
    {
        BundleVersion = "1.0.0";

        BundleIdentifier = "com.jaldavex.eternalhero";
    }

    private void Start()
    {
    }

    /// <summary>
    /// The two synchronous appends must run before the coroutine, because it hashes the whole
    /// buffer they filled.
    /// </summary>
    public void StartChecker(GameObject InTarget, string strCompletedMethod)
    {
        SendTarget = InTarget;
        MethodName = strCompletedMethod;

        // Clears the buffer so that a repeated check does not hash the previous fingerprint along
        // with the new data.
        text.Length = 0;
        AppendSignatureInfo();
        AppendNativeLibraryHashes();

        StartCoroutine(AppendPackageHashes());
    }

    /// <summary>
    /// Builds the same fingerprint as StartChecker, but AppendPackageHashes calls dele(true)
    /// instead of downloading the version list.
    /// </summary>
    public void RefreshValid(ResultDelegate dele) 
    {
        text.Length = 0;
        AppendSignatureInfo();
        AppendNativeLibraryHashes();

        StartCoroutine(AppendPackageHashes(dele));
    }
    
    /// <summary>
    /// A null or empty argument means "1.0.0"; the method returns null when no entry has that key.
    /// </summary>
    public VersionInfo GetVersionInfo(string strVersion = null)
    {
        string version = null;
        if (string.IsNullOrEmpty(strVersion))
            version = "1.0.0";
        else
            version = strVersion;

        VersionInfo findInfo = null;
        if (dicVersions.TryGetValue(version, out findInfo))
        {
        }
            
        return findInfo;
    }

    IEnumerator DownloadVersion()
    {
        // Clears the previous list before downloading, so the lookup properties return fallbacks
        // or empty strings while the download is in progress.
        dicVersions.Clear();

        bool bConnected = true;
        while (!Caching.ready)
            yield return null;

        // The timestamp query makes each request URL unique, so caches cannot serve an older copy
        // of the list.
        string url = VersionURL + "?t=" + Math.ConvertToTimestamp(System.DateTime.Now);
        using (WWW www = new WWW(url))
        {
            yield return www;

            if (www.error != null)
            {
                bConnected = false;
            }
            else
            {
                // The response body is AES-decrypted before it is parsed as JSON.
                GetData(AES.AESDecrypt128(www.text));
            }
            
            www.Dispose();
        }

        // A failed request shows a popup whose confirm button quits the app; otherwise the version
        // check continues.
        if (bConnected)
            CheckVersion();
        else
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("Patch_CantConnectServer"), MessageBoxCallback_ServerStatus);
    }

    /// <summary>
    /// Both popup callbacks ignore the button result and quit; this one first opens the store URL
    /// from appURL.
    /// </summary>
    void MessageBoxCallback_BundleVersion(bool bResult)
    {
        Application.OpenURL(appURL);

        Application.Quit();
    }

    void MessageBoxCallback_ServerStatus(bool bResult)
    {
        Application.Quit();
    }

    private void CheckVersion()
    {
        BundleVersion = "1.0.0";

        // When CanSkip is set, the version, fingerprint and server-status checks are all bypassed.
        if (!CanSkip)
        {
            // Requires both the version match and the fingerprint match; if either fails, the
            // update popup appears.
            if (Version != BundleVersion || !MatchFile)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedUpdateApp"), MessageBoxCallback_BundleVersion);
                return;
            }

            // ServerStatus must parse as an integer; any nonzero value shows the server message
            // and quits on confirm.
            if (int.Parse(serverStatus) != 0)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, message, MessageBoxCallback_ServerStatus);
                return;
            }
        }

        // These assignments happen only when the checks pass or are skipped, just before the
        // completion method is sent to the caller's GameObject.
        WebProtocol.url2 = serverURL;
        GameClient.ServerIP = chatServerURL;

        SendTarget.SendMessage(MethodName);
    }

    private void GetData(string str)
    {
        var versionData = JSON.Parse(str);
        var patchLists = versionData["PatchList"];
        for (int i = 0; i < patchLists.Count; ++i)
        {
            var info = patchLists[i];

            var packageName = info["PackageName"].Value;
            // Keeps "999" entries, entries with no PackageName and entries for this bundle
            // identifier. For example, version "1.0.0" with another package name is skipped, while
            // version "999" is kept whatever its package.
            if (info["Version"].Value != DefaultVersionString && !string.IsNullOrEmpty(packageName) && packageName != BundleIdentifier)
                continue;

            var Data = new VersionInfo();
            Data.PackageName = info["PackageName"].Value;
            Data.Version = info["Version"].Value;
            Data.AppURL = info["AppURL"].Value;
            Data.PatchURL = info["PatchURL"].Value;
            Data.ServerURL = info["ServerURL"].Value;
            Data.ChatServerURL = info["ChatServerURL"].Value;
            Data.ServerStatus = info["ServerStatus"].Value;
            Data.Message = info["Message"].Value;

            Data.AllowGuestLogin = info["AllowGuestLogin"].Value == "1" ? true : false;
            Data.CSURL = info["CSURL"].Value;
            Data.IntroURL = info["IntroURL"].Value;
            Data.Pkey = info["PacketKey"].Value;

            Data.SecretKey1 = info["SecretKey1"].Value;
            Data.SecretKey2 = info["SecretKey2"].Value;

            // Dictionary.Add throws if two kept entries share a Version.
            dicVersions.Add(Data.Version, Data);
        }

        VersionInfo DefaultInfo = GetVersionInfo("1.0.0");
        if (DefaultInfo != null)
        {
            Version = DefaultInfo.Version;
        }
        else
        {
            Version = string.Empty;
        }

        // Publishes the resolved patch URL through the static field.
        PatchUrl = patchURL;

        string netSSID = GetNetInfo();
        // Skipping is possible only when SecretKey2 is non-empty. It is granted when the current
        // Wi-Fi SSID equals SecretKey2 or the fixed SSID string below.
        if (string.IsNullOrEmpty(secretKey2))
            CanSkip = false;
        else
        {
            CanSkip = netSSID == secretKey2 ? true : false;
            if (!CanSkip)
                CanSkip = netSSID == "SKIP_SSID_PLACEHOLDER" ? true : false;
        }

        // SecretKey1 holds up to two comma-separated accepted fingerprints. For "a,b", a
        // fingerprint equal to "b" still sets MatchFile.
        string[] sp = secretKey1.Split(new char[] { ',' });
        if (sp.Length > 0 && text.ToString() == sp[0])
            MatchFile = true;
        if (!MatchFile && sp.Length > 1)
            MatchFile = text.ToString() == sp[1] ? true : false;

        // On a skip, the native PrintLog method receives the fingerprint before the buffer is
        // cleared.
        if (CanSkip)
        {
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityJava = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            activityJava.Call("PrintLog", text.ToString());
        }

        text.Length = 0;
    }

    private string GetNetInfo()
    {
        string netSSID = string.Empty;

        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityJava = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject networkObject = activityJava.Call<AndroidJavaObject>("getSystemService", "connectivity");
        AndroidJavaObject manager = activityJava.Call<AndroidJavaObject>("getSystemService", "wifi");
        // getActiveNetworkInfo returns null when there is no active network, giving an empty SSID.
        AndroidJavaObject diskObject = networkObject.Call<AndroidJavaObject>("getActiveNetworkInfo");
        if (diskObject == null)
            return netSSID;
        
        int value = diskObject.Call<int>("getType");
        if (value == 1) //연결상태가 와이파이이면
        {
            AndroidJavaObject info = manager.Call<AndroidJavaObject>("getConnectionInfo");
            netSSID = info.Call<string>("getSSID");
            // Android reports the SSID wrapped in double quotes; removing them lets it compare
            // directly with SecretKey2.
            netSSID = netSSID.Replace("\"", string.Empty);
        }
        return netSSID;
    }

    private void AppendSignatureInfo()
    {
        // With this country code, no signature data is added, so the fingerprint covers only the
        // file hashes.
        if (Launch.LaunchConfig.IsCountryCode(Launch.eCountryCode.CHN))
            return;

        //사인정보
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityJava = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject pm = activityJava.Call<AndroidJavaObject>("getPackageManager");
        string packageName = activityJava.Call<string>("getPackageName");
        // The flag requests signature data, which the loop reads from pkgInfo's signatures field.
        AndroidJavaObject pkgInfo = pm.Call<AndroidJavaObject>("getPackageInfo", new object[2] { (object)packageName, (object)64 });
        AndroidJavaObject[] signatures = pkgInfo.Get<AndroidJavaObject[]>("signatures");
        for (int i = 0; i < signatures.Length; i++)
        {
            string charsString = signatures[i].Call<string>("toCharsString");
            // Each signature contributes its character form followed by its hash code in uppercase
            // hex.
            string hexHashCode = signatures[i].Call<int>("hashCode").ToString("X");

            text.Append(charsString);
            text.Append(hexHashCode);
        }
    }

    private IEnumerator AppendPackageHashes(ResultDelegate dele = null)
    {
        //패키지 정보
        string urlScheme = "jar:file://";
        string apkPath = Application.dataPath;

        string separator = "!/";
        string separator1 = "/";
        string entry = "classes.dex";

        // A jar:file URL reads one entry inside the APK at Application.dataPath; the part after
        // "!/" is the entry path.
        string url = urlScheme + apkPath + separator + entry;
        WWW www = new WWW(url);
        yield return www;

        MD5 md5 = new MD5CryptoServiceProvider();
        // The MD5 digest becomes 32 lowercase hex characters appended to the buffer.
        byte[] hash = md5.ComputeHash(www.bytes);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }

        text.Append(sb.ToString());

        entry = "assets";
        entry += separator1;
        entry += "bin";
        entry += separator1;
        entry += "Data";
        entry += separator1;
        entry += "Managed";
        entry += separator1;
        entry += "Assembly-CSharp.dll";

        url = urlScheme + apkPath + separator + entry;
        www = new WWW(url);
        yield return www;

        hash = md5.ComputeHash(www.bytes);
        sb.Length = 0;
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }

        text.Append(sb.ToString());

        SHA1 sha1 = new SHA1CryptoServiceProvider();
        // Collapses everything appended so far into one SHA-1 digest, which replaces the buffer as
        // 40 hex characters.
        hash = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text.ToString()));
        text.Length = 0;
        for (int i = 0; i < hash.Length; i++)
        {
            text.Append(hash[i].ToString("x2"));
        }

        yield return null;

        // Without a delegate, this continues the StartChecker flow by starting DownloadVersion by
        // name.
        if (dele != null)
            dele(true);
        else
            StartCoroutine("DownloadVersion");
    }

    private void AppendNativeLibraryHashes()
    {
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityJava = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject appInfo = activityJava.Call<AndroidJavaObject>("getApplicationInfo");

        string sPath = appInfo.Get<string>("nativeLibraryDir");

        // Computes SHA-1 digests, so each library adds 40 hex characters.
        System.Security.Cryptography.SHA1 md5 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
        byte[] data;
        StringBuilder sbData = new StringBuilder();

        // The three libraries are always hashed in this order; changing the order changes the
        // fingerprint.
        string path = System.IO.Path.Combine(sPath, "libunity.so");
        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
        data = md5.ComputeHash(fs);
        fs.Close();

        for (int i = 0; i < data.Length; i++)
        {
            sbData.Append(data[i].ToString("x2"));
        }

        text.Append(sbData.ToString());
        sbData.Length = 0;

        path = System.IO.Path.Combine(sPath, "libmono.so");
        fs = new FileStream(path, FileMode.Open, FileAccess.Read);
        data = md5.ComputeHash(fs);
        fs.Close();

        for (int i = 0; i < data.Length; i++)
        {
            sbData.Append(data[i].ToString("x2"));
        }

        text.Append(sbData.ToString());
        sbData.Length = 0;

        path = System.IO.Path.Combine(sPath, "libmain.so");
        fs = new FileStream(path, FileMode.Open, FileAccess.Read);
        data = md5.ComputeHash(fs);
        fs.Close();

        for (int i = 0; i < data.Length; i++)
        {
            sbData.Append(data[i].ToString("x2"));
        }

        text.Append(sbData.ToString());
        sbData.Length = 0;
    }
}
