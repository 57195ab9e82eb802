using UnityEngine;

/// <summary>
/// 서버 응답을 기다리는 동안 화면을 막는다. 지정한 시간이 지나도 응답이 없으면 대기 표시를 보여준다.
/// </summary>
public class WaitingIndicator : Singleton_PrefabUI<WaitingIndicator>
{
	private GameObject Indicator;
	private float fShowTime;

	public override void Init()
	{
		Indicator = this.transform.FindChild("Anchor_Center/Indicator").gameObject;
		Indicator.SetActive(false);
	}

	// 기다리는 동안에는 뒤로 가기를 받지 않는다.
	public override void PressBackKey()
	{
	}

	public void Open(float fDelayTime)
	{
		fShowTime = Time.realtimeSinceStartup + fDelayTime;

		gameObject.SetActive(true);
		Indicator.SetActive(fDelayTime <= 0f);
	}

	public void Close()
	{
		Indicator.SetActive(false);
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (!Indicator.activeSelf && Time.realtimeSinceStartup >= fShowTime)
			Indicator.SetActive(true);
	}
}
