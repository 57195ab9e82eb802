// 서버 응답 코드 (WebProtocol 의 ErrorCode). 0 이 성공.
public enum eResultCode
{
	RESULT_OK = 0,
}
