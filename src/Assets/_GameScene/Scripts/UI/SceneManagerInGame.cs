/// <summary>
/// 빌드 설정의 씬 번호. 타이틀(인트로)이 0, 로비가 1 이다.
/// </summary>
public class SceneManagerInGame
{
	public enum eLevel
	{
		Intro = 0,
		Lobby = 1,
	}
}
