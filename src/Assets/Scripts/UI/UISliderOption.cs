using UnityEngine;

/// <summary>
/// 켜기/끄기 스위치 (길드 자동 가입 허용 등). CheckState 가 켜짐이면 On 을, 꺼짐이면 Off 를 보여준다.
/// 스위치를 누르는 것은 화면 쪽 (OnClick…)에서 CheckState 를 뒤집어 처리한다.
/// </summary>
public class UISliderOption : MonoBehaviour
{
	GameObject GoOn;
	GameObject GoOff;

	bool bCheckState = false;
	bool bInitUI = false;

	void InitUI()
	{
		if (bInitUI)
			return;

		GoOn = transform.FindChild("On").gameObject;
		GoOff = transform.FindChild("Off").gameObject;
		bInitUI = true;
	}

	public bool CheckState
	{
		get { return bCheckState; }
		set
		{
			InitUI();
			bCheckState = value;
			if (GoOn.activeSelf != bCheckState)
				GoOn.SetActive(bCheckState);
			if (GoOff.activeSelf == bCheckState)
				GoOff.SetActive(!bCheckState);
		}
	}
}
