// 맵 번호 (ResMap.Index). Map_10: 처음 하는 기본 전투 튜토리얼 맵.
public enum MapName
{
	Map_10 = 10,
}
