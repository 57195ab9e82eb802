using System;

/// <summary>
/// 스피드핵 등 변조를 감지했을 때 던지는 예외.
/// bAlready: 감지 알림을 이미 띄웠는지 (타이틀로 돌아가면 다시 false).
/// </summary>
public class HackException : Exception
{
    public static bool bAlready = false;

    public HackException(string message)
        : base(message)
    {
    }
}
