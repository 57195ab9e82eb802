using UnityEngine;

/// <summary>
/// 효과음 재생 요청을 받는다. 이 빌드에는 오디오 장치가 없어 요청한 소리를 기억만 한다.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	private string LastSound = string.Empty;

	public void Active(GameObject target, string soundName)
	{
		LastSound = soundName;
	}
}
