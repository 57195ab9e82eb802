// 씬 번호 (Application.loadedLevel). 0 타이틀, 1 로비.
public enum PACKAGE
{
    Lobby = 1,
}
