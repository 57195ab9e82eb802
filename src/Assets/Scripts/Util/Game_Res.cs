using System;
using System.Collections.Generic;

namespace Utility
{
    public partial class Game
    {
        // 직업 아이콘.
        public static string GetClassIconName(ResCreature.eClassType eClass)
        {
            return string.Format("Icon_Class_{0}", eClass);
        }

        // 스토어 상품 ID: 상품 종류와 상점 번호.
        public static string GetPurchaseID(int iShopIndex, ResShop.EBuyType eBuyType)
        {
            return string.Format("eternalhero_{0}_{1}", eBuyType.ToString().ToLowerInvariant(), iShopIndex);
        }

        // 금칙어가 들어 있지 않으면 true.
        public static bool CheckFilterNickWord(string str)
        {
            if (string.IsNullOrEmpty(str))
                return true;

            List<string> words = ResouceManager.instance.FilterWordList;
            for (int i = 0; i < words.Count; i++)
            {
                if (str.IndexOf(words[i], StringComparison.OrdinalIgnoreCase) >= 0)
                    return false;
            }
            return true;
        }

        // 금칙어를 같은 길이의 '*' 로 바꾼다.
        public static string ReplaceFilterWord(string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            List<string> words = ResouceManager.instance.FilterWordList;
            for (int i = 0; i < words.Count; i++)
            {
                int iPos = str.IndexOf(words[i], StringComparison.OrdinalIgnoreCase);
                while (iPos >= 0)
                {
                    str = str.Substring(0, iPos) + new string('*', words[i].Length) + str.Substring(iPos + words[i].Length);
                    iPos = str.IndexOf(words[i], iPos + words[i].Length, StringComparison.OrdinalIgnoreCase);
                }
            }
            return str;
        }

        // 고객센터 주소 (버전 파일의 CSURL). bWithUser: 문의자를 알 수 있게 계정 식별자를 붙인다.
        public static string MakeCSURL(bool bWithUser)
        {
            string url = Singleton<VersionChecker>.instance.csUrl;
            if (bWithUser == false || string.IsNullOrEmpty(AccountInfo.UniqueIdentifier))
                return url;

            return url + (url.Contains("?") ? "&" : "?") + "uid=" + Uri.EscapeDataString(AccountInfo.UniqueIdentifier);
        }
    }
}
