// 애드프레스카 마케팅 모멘트 : 번호로 부르는 모멘트 가운데 이름으로 부르는 것.
public class AdFrescaInfo
{
    public enum eMarketingMomentType
    {
        DetailView = 1,		// 튜토리얼을 마친 뒤 (SDK 의 기본 모멘트)
    }
}
