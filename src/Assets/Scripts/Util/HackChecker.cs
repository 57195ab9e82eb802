using System;
using System.Globalization;

/// <summary>
/// 스피드핵 검사. 전투 시작과 끝에 서버 시간을 받아 두고,
/// 그 사이 이 기기에서 흐른 시간이 서버에서 흐른 시간의 strExtraMulti 배 (서버가 정해 준다) 를 넘으면 서버에 알리고 HackException.
/// </summary>
public class HackChecker
{
    public static string strExtraMulti = "1.5";

    private static bool bStarted = false;
    private static DateTime StartServerTime;
    private static DateTime StartLocalTime;

    public static void HackChecker_Start_Speed(string serverTime)
    {
        bStarted = DateTime.TryParse(serverTime, out StartServerTime);
        StartLocalTime = DateTime.Now;
    }

    public static void HackChecker_End_Speed(string serverTime, DateTime endLocalTime)
    {
        if (!bStarted)
            return;
        bStarted = false;

        DateTime endServerTime;
        if (!DateTime.TryParse(serverTime, out endServerTime))
            return;

        float fMulti;
        if (!float.TryParse(strExtraMulti, NumberStyles.Float, CultureInfo.InvariantCulture, out fMulti) || fMulti <= 0f)
            return;

        double serverSeconds = (endServerTime - StartServerTime).TotalSeconds;
        double localSeconds = (endLocalTime - StartLocalTime).TotalSeconds;

        // 서버 시간은 초 단위라 1초의 여유를 둔다.
        if (localSeconds > (serverSeconds + 1.0) * fMulti)
        {
            SendHackInfo(1, (float)localSeconds, (float)serverSeconds, string.Empty);
            throw new HackException("SpeedHack");
        }
    }

    /// <summary>
    /// 감지한 변조를 서버에 알린다 (CHECK_HACKING). hackType 1: 스피드핵 (기기와 서버에서 흐른 시간), 2: 메모리 변조 (변조된 값의 이름).
    /// </summary>
    public static void SendHackInfo(int hackType, float elapsedTime_Client, float elapsedTime_Server, string memoryTag)
    {
        WebProtocol_SendHackInfo protocol = (WebProtocol_SendHackInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_SendHackInfo));
        protocol.hackType = hackType;
        protocol.elapsedTime_Client = elapsedTime_Client;
        protocol.elapsedTime_Server = elapsedTime_Server;
        protocol.memoryTag = memoryTag;
        protocol.Request();
    }
}
