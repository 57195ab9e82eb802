// 빌드 설정의 씬 번호 (Application.loadedLevel): 시작(타이틀) 0, 로비 1, 타이틀에서 로비로 넘어가는 로딩 2.
public enum e_SceneType
{
	Startup = 0,
	Lobby = 1,
	TitleLobby = 2,
}
