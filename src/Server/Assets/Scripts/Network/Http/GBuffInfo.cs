using UnityEngine;

// 글로벌 버프 (AccountInfo.gBuffArray)
public class GBuffInfo
{
	// gBuffArray 의 칸: 0 은 길드 버프, 1 부터 구입한 버프
	public enum slotNum
	{
		Exp = 1,
		Gold,
		SummonHero,
	}
}
