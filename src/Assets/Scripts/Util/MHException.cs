using System;

namespace Utility
{
    /// <summary>
    /// 메모리 변조(핵) 감지 시 던지는 예외. Tag 는 변조된 값의 이름 (서버에 알린다).
    /// </summary>
    public class MHException : Exception
    {
        public MHException(string tag)
            : base(tag)
        {
            HackChecker.SendHackInfo(2, 0f, 0f, tag);
        }
    }
}
