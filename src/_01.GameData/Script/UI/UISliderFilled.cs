using UnityEngine;

/// <summary>
/// 강화 게이지. 최대치(Max) 안에서 지금 점수(Old)를 채우고, 오를 점수(New)까지를 미리 보여준다.
/// StartAnimGuage 를 부르면 fTime 초마다 최대치 한 칸씩 Old 에서 New 까지 차오르며,
/// 최대치를 넘을 때마다 (강화 단계가 오를 때마다) 콜백을 부르고 게이지를 비운다.
/// </summary>
public class UISliderFilled : MonoBehaviour
{
	public delegate void OnGuageMax();

	UISprite SpCurrent;		// 지금 점수
	UISprite SpExpect;		// 오를 점수

	int MaxValue = 1;
	int OldValue;
	int NewValue;
	float fFillTime;
	OnGuageMax GuageMaxCallback;

	float fAnimValue;
	bool bAnimating = false;
	bool bInitUI = false;

	void InitUI()
	{
		if (bInitUI)
			return;

		SpCurrent = transform.FindChild("Foreground").GetComponent<UISprite>();
		SpExpect = transform.FindChild("Expectground").GetComponent<UISprite>();
		bInitUI = true;
	}

	public void SetValue(int InMax, int InOld, int InNew, float InTime, OnGuageMax InCallback = null)
	{
		InitUI();

		MaxValue = Mathf.Max(1, InMax);
		OldValue = InOld;
		NewValue = Mathf.Max(InOld, InNew);
		fFillTime = InTime;
		GuageMaxCallback = InCallback;
		bAnimating = false;

		fAnimValue = OldValue;
		SpCurrent.fillAmount = Fill(OldValue);

		// 새 점수가 최대치를 넘으면 꽉 찬 게이지로 보여준다.
		if (NewValue / MaxValue > OldValue / MaxValue)
			SpExpect.fillAmount = 1f;
		else
			SpExpect.fillAmount = Fill(NewValue);
	}

	public void StartAnimGuage()
	{
		InitUI();
		fAnimValue = OldValue;
		bAnimating = (NewValue > OldValue);
		if (bAnimating == false)
			SpCurrent.fillAmount = Fill(NewValue);
	}

	// 한 칸(최대치) 안에서의 비율.
	float Fill(float value)
	{
		return (value % MaxValue) / MaxValue;
	}

	void Update()
	{
		if (bAnimating == false)
			return;

		float fSpeed = (fFillTime > 0f) ? MaxValue / fFillTime : float.MaxValue;
		float fNext = Mathf.Min(NewValue, fAnimValue + fSpeed * Time.deltaTime);

		// 칸을 넘을 때마다 알린다.
		int iPassed = (int)(fNext / MaxValue) - (int)(fAnimValue / MaxValue);
		fAnimValue = fNext;
		for (int i = 0; i < iPassed; i++)
		{
			if (GuageMaxCallback != null)
				GuageMaxCallback();
		}

		if (fAnimValue >= NewValue)
		{
			bAnimating = false;
			OldValue = NewValue;
			SpCurrent.fillAmount = Fill(NewValue);
			SpExpect.fillAmount = Fill(NewValue);
			return;
		}

		SpCurrent.fillAmount = Fill(fAnimValue);
		if (iPassed > 0)
			SpExpect.fillAmount = (NewValue / MaxValue > (int)(fAnimValue / MaxValue)) ? 1f : Fill(NewValue);
	}
}
