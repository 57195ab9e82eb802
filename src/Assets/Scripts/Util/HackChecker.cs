using System;

/// <summary>
/// 스피드핵 검사. 전투 시작과 끝에 서버 시간을 받아 두고,
/// 그 사이 이 기기에서 흐른 시간이 서버에서 흐른 시간의 strExtraMulti 배 (서버가 정해 준다) 를 넘으면 HackException.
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
        if (!float.TryParse(strExtraMulti, out fMulti) || fMulti <= 0f)
            return;

        double serverSeconds = (endServerTime - StartServerTime).TotalSeconds;
        double localSeconds = (endLocalTime - StartLocalTime).TotalSeconds;

        // 서버 시간은 초 단위라 1초의 여유를 둔다.
        if (localSeconds > (serverSeconds + 1.0) * fMulti)
            throw new HackException("SpeedHack");
    }
}
