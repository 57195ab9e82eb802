using UnityEngine;

/// <summary>
/// 아이템 옵션 두 줄 (OptionGroupBG01, OptionGroupBG02): 옵션 이름, 값, 옵션 게이지(최대치 대비 비율).
/// 줄마다 StatusGroup01 에 이름/값 라벨, StatusGroup02/PG_StatusValue 에 게이지와 그 퍼센트 라벨이 있다.
/// </summary>
public class UIStatusLabel : MonoBehaviour
{
	public const int LineCount = 2;

	UILabel[] LbKeys = new UILabel[LineCount];
	UILabel[] LbValues = new UILabel[LineCount];
	UISlider[] PgGauages = new UISlider[LineCount];
	UILabel[] LbGauages = new UILabel[LineCount];

	bool bInitUI = false;

	void InitUI()
	{
		if (bInitUI)
			return;

		for (int i = 0; i < LineCount; i++)
		{
			Transform line = transform.FindChild(string.Format("OptionGroupBG0{0}", i + 1));
			LbKeys[i] = line.FindChild("StatusGroup01/LB_StatusKey").GetComponent<UILabel>();
			LbValues[i] = line.FindChild("StatusGroup01/LB_StatusValue").GetComponent<UILabel>();
			PgGauages[i] = line.FindChild("StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
			LbGauages[i] = PgGauages[i].transform.FindChild("LB_GauageValue").GetComponent<UILabel>();
		}

		bInitUI = true;
	}

	// 옵션 이름.
	public void ChangeKey(string[] keys)
	{
		InitUI();
		for (int i = 0; i < LineCount && i < keys.Length; i++)
		{
			LbKeys[i].text = keys[i];
		}
	}

	// 옵션 값 (표시할 문자열).
	public void SetValue(string[] values)
	{
		InitUI();
		for (int i = 0; i < LineCount && i < values.Length; i++)
		{
			LbValues[i].text = values[i];
		}
	}

	// 옵션 게이지 0 ~ 1: 막대와 퍼센트.
	public void SetOptionGauage(float[] gauages)
	{
		InitUI();
		for (int i = 0; i < LineCount && i < gauages.Length; i++)
		{
			float fGauage = Mathf.Clamp01(gauages[i]);
			PgGauages[i].value = fGauage;
			LbGauages[i].text = string.Format("{0}%", Mathf.RoundToInt(fGauage * 100f));
		}
	}
}
