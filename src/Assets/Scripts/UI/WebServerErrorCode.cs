// 서버 응답 코드 (WebProtocol 의 ErrorCode). 0 이 성공.
public enum WebServerErrorCode
{
    ERRORCODE_SUCCESS = 0,
}
