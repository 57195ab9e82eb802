// 서버 응답 코드 (WebProtocol 의 ErrorCode).
public class ErrorCode
{
	public enum Type
	{
		Success = 0,
	}
}
