// 서버 응답 코드 (WebProtocol 의 ErrorCode, int 로 받는다). 0 이 성공.
public class ERROR_CODE
{
    public const int OK = 0;
}
