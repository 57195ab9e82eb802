/// <summary>
/// 서버 값의 상수.
/// </summary>
public class Consts
{
    // GlobalBuff.consumeType: 0 사용중 아님, 1 횟수제, 그 밖은 기간제.
    public enum ConsumeType
    {
        TYPE_NONE = 0,
    }
}
