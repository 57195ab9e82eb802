/// <summary>
/// 영웅 등급 (HeroInfo.Grade). 전설 등급을 넘으면 얻은 것을 친구에게 알리고, 영웅 등급을 넘으면 채팅에도 알린다.
/// </summary>
public class Hero
{
	public static class EGrade
	{
		public const int Legend = 4;
		public const int Hero = 5;
	}
}
