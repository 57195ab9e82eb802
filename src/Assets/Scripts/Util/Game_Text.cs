using System;
using UnityEngine;

namespace Utility
{
    public partial class Game
    {
        // 아이템 능력치 이름 (EItemStatus 값: 1 부터).
        public static string GetStatusName(int iStatusType)
        {
            return Localization.Get(string.Format("ItemStatus{0:D2}", iStatusType));
        }

        // 요일 이름: 월요일 Week001 ... 일요일 Week007.
        public static string GetDayOfWeekString(DayOfWeek eDayOfWeek)
        {
            int iDay = (eDayOfWeek == DayOfWeek.Sunday) ? 7 : (int)eDayOfWeek;
            return Localization.Get(string.Format("Week{0:D3}", iDay));
        }

        /// <summary>
        /// Application.RegisterLogCallback 에 거는 로그 콜백. 예외는 그 내용을 서버에 보낸다 (덤프).
        /// 변조 감지 예외 (HackException, MHException) 가 올라오면 한 번만 알림창을 띄운다.
        /// 알림창의 확인은 게임을 끝낸다.
        /// </summary>
        public static void LogCallback_Exception(string condition, string stackTrace, LogType type)
        {
            if (type != LogType.Exception)
                return;

            WebProtocol_SendExceptionInfo protocol = (WebProtocol_SendExceptionInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_SendExceptionInfo));
            protocol.dumpText = condition + "\n" + stackTrace;
            protocol.Request();

            if (HackException.bAlready)
                return;

            if (condition == null || (condition.Contains(typeof(HackException).Name) == false && condition.Contains(typeof(MHException).Name) == false))
                return;

            HackException.bAlready = true;

            Singleton_PrefabUI<PopupMessageBox_LogException>.instance.MessageBox(condition);
        }
    }
}
