namespace Launch
{
    public enum eCountryCode
    {
        KOR,
        JPN,
        CHN,
    }

    /// <summary>
    /// 출시 국가와 컨텐츠 버전.
    /// 이 빌드는 일본판 (월드 버전: 한국판 서버와 다른 필드 이름을 쓴다).
    /// ContentVersion 은 서버가 알려 준다 (client_ver). 1.1 챔피언, 1.2 유물전, 1.3 이후 컨텐츠.
    /// </summary>
    public class LaunchConfig
    {
        public static eCountryCode CountryCode = eCountryCode.JPN;

        public static float ContentVersion = 1.0f;

        public static bool IsCountryCode(eCountryCode code)
        {
            return CountryCode == code;
        }

        public static bool IsWorldVersion()
        {
            return CountryCode != eCountryCode.KOR;
        }
    }
}
