/// <summary>
/// 화면 코드에서 쓰는 공용 정의.
/// </summary>
public class Defines
{
    // 서버 응답 코드 (WebProtocol 의 ErrorCode). 0 이 성공.
    public enum ServerReturnCode
    {
        Success = 0,
    }

    // 영웅 등급 (HeroInfo.Grade 값).
    public enum HeroGrade
    {
        G3 = 3,
    }

    // WebProtocol_TutorialUpdate.SubStep: 서버의 tutorial_re_step (Account.TutorialStep2) 으로 저장된다.
    // 2 는 영웅 초월까지 끝난 단계: 유물전 진입은 이 값을 보내 튜토리얼을 유물전 단계로 넘긴다.
    public enum TutorialSubStep
    {
        UPDATE_INSERT_GOLD = 2,
    }
}
