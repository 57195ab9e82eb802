using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// 전투 결과창의 파티 영웅 한 칸 (Formation_1 ~ 4): 영웅 정보와 경험치 변화.
/// PlayResult 는 전투 전(PrevLevel, PrevExp)에서 지금(Level, Exp)까지 경험치 퍼센트를 올리며 레벨 업을 보여준다.
/// </summary>
public class UIResultUnit : MonoBehaviour
{
	StringBuilder sb = new StringBuilder();

	public HeroItemElement hInfoElement = new HeroItemElement();

	GameObject EffLevelUp = null;
	GameObject SpEXPDisplay = null;
	UILabel LbOldEXP = null;
	UILabel LbNewEXP = null;

	bool bInitUI = false;

	void InitUI()
	{
		if (bInitUI)
			return;

		GameObject heroInfo = transform.FindChild("HeroInfo").gameObject;
		hInfoElement.Init(heroInfo);
		EffLevelUp = heroInfo.transform.FindChild("EffLevelUp").gameObject;
		EffLevelUp.SetActive(false);

		SpEXPDisplay = transform.FindChild("SpEXPDisplay").gameObject;
		LbOldEXP = SpEXPDisplay.transform.FindChild("LbOldExpPer").GetComponent<UILabel>();
		LbNewEXP = SpEXPDisplay.transform.FindChild("LbNewExpPer").GetComponent<UILabel>();
		SpEXPDisplay.SetActive(false);

		bInitUI = true;
	}

	// 영웅이 없는 칸은 감춘다.
	public void SetHeroInfo(HeroInfo hInfo)
	{
		InitUI();

		if (hInfo == null)
		{
			hInfoElement.heroInfo = null;
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
		hInfoElement.SetHeroInfo(hInfo);
		hInfoElement.SetLevel((int)hInfo.PrevLevel);
	}

	// bAnim: 경험치를 올라가게 보여준다 (아니면 바로 결과). bShowExp: 경험치 표시를 보여준다.
	public void PlayResult(bool bAnim, bool bShowExp)
	{
		InitUI();

		HeroInfo hInfo = hInfoElement.heroInfo;
		if (hInfo == null)
			return;

		SpEXPDisplay.SetActive(bShowExp);

		int iPrevLevel = (int)hInfo.PrevLevel;
		int iNowLevel = (int)hInfo.Level;

		float OldExpPer = ExpPercent(iPrevLevel, hInfo.PrevExp);
		float NewExpPer = ExpPercent(iNowLevel, hInfo.Exp);

		LbOldEXP.text = FormatPer(OldExpPer);

		if (bAnim)
		{
			StartCoroutine(AnimateRaiseEXP(OldExpPer, NewExpPer, 1.4f, iNowLevel - iPrevLevel));
		}
		else
		{
			hInfoElement.SetLevel(iNowLevel);
			LbNewEXP.text = FormatPer(NewExpPer);
			if (iNowLevel > iPrevLevel)
				EffLevelUp.SetActive(true);
		}
	}

	// 그 레벨 안에서 경험치가 찬 비율 (%).
	float ExpPercent(int Level, float Exp)
	{
		float StartExp = ResouceManager.instance.GetExp(Level);
		float EndExp = ResouceManager.instance.GetExp(Level + 1);
		if (EndExp <= StartExp)
			return 0f;

		return Mathf.Max(0f, (Exp - StartExp) / (EndExp - StartExp) * 100f);
	}

	string FormatPer(float Per)
	{
		sb.Length = 0;
		sb.AppendFormat("{0:F3}%", Per);
		return sb.ToString();
	}

	IEnumerator AnimateRaiseEXP(float From, float To, float IncMaxTime, int UpCount)
	{
		int CurLevel = (int)hInfoElement.heroInfo.Level;
		float StartTime = Time.time;

		// 레벨이 오를 때마다 100% 까지 채우고 다음 레벨로.
		while (UpCount > 0)
		{
			float Delta = Time.time - StartTime;
			if (Delta > 1.0f)
			{
				From = 0f;
				StartTime = Time.time;
				UpCount -= 1;
				hInfoElement.SetLevel(CurLevel - UpCount);

				if (EffLevelUp.activeSelf)
					EffLevelUp.SetActive(false);
				EffLevelUp.SetActive(true);

				if (Singleton<SoundManager>.instance.IsPlayedSound("sound_Ui_combat_level_up") == false)
					Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_level_up");

				LbNewEXP.text = FormatPer(From);
				continue;
			}

			LbNewEXP.text = FormatPer(Mathf.Lerp(From, 100f, Delta / 1.0f));
			yield return new WaitForSeconds(0.05f);
		}

		StartTime = Time.time;
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_result_count");

		while (true)
		{
			float Delta = Time.time - StartTime;
			if (Delta > IncMaxTime)
			{
				LbNewEXP.text = FormatPer(To);
				yield break;
			}

			LbNewEXP.text = FormatPer(Mathf.Lerp(From, To, Delta / IncMaxTime));
			yield return new WaitForSeconds(0.05f);
		}
	}
}
