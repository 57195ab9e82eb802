// 서버 응답 코드 (WebProtocol 의 ErrorCode). 0 이 오류 없음.
public enum Protocol_Error
{
	No_Error = 0,
}
