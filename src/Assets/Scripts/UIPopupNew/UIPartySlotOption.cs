using UnityEngine;

/// <summary>
/// 자동 스킬 설정창의 파티 슬롯 하나: 영웅 정보, 두 액티브 스킬 아이콘, 자동 스킬 체크 표시.
/// 영웅이 없으면 빈 슬롯을 보여준다. 누르는 것은 설정창(PopupUI_InGameAutoSkillOption)이 받는다.
/// </summary>
public class UIPartySlotOption : MonoBehaviour
{
	// 액티브 스킬이 들어 있는 ResCreature 스킬 번호.
	public static readonly int[] ActiveSkillSlots = { 2, 3 };

	public HeroItemElement hInfoElement = new HeroItemElement();

	public ResCreature ResCharInfo = null;
	public int PlayerStartSlotIdx = 0;

	GameObject GoHeroInfo;
	GameObject GoEmpty;
	GameObject GoAutoSkillCheck;
	UISprite[] SpActiveSkills = new UISprite[2];

	bool bEmptySlot = true;
	bool bAutoSkill = false;
	bool bInitUI = false;

	public bool IsEmptySlot
	{
		get { return bEmptySlot; }
	}

	void InitUI()
	{
		if (bInitUI)
			return;

		GoHeroInfo = transform.FindChild("HeroInfo").gameObject;
		hInfoElement.Init(GoHeroInfo);
		GoEmpty = transform.FindChild("SpEmpty").gameObject;
		GoAutoSkillCheck = transform.FindChild("SpAutoSkillCheck").gameObject;
		for (int i = 0; i < SpActiveSkills.Length; i++)
		{
			SpActiveSkills[i] = transform.FindChild(string.Format("SpActiveSkill{0}", i + 1)).GetComponent<UISprite>();
		}
		bInitUI = true;
	}

	public void SetHeroInfo(int InSlotIndex, HeroInfo InInfo, int InPlayerStartSlot)
	{
		InitUI();

		if (InInfo == null)
		{
			SetEmptyInfo();
			return;
		}

		PlayerStartSlotIdx = InPlayerStartSlot;
		ResCharInfo = ResouceManager.instance.GetRes(InInfo.ResID);
		bEmptySlot = false;

		GoHeroInfo.SetActive(true);
		GoEmpty.SetActive(false);
		hInfoElement.SetHeroInfo(InInfo);

		for (int i = 0; i < SpActiveSkills.Length; i++)
		{
			ResSkill skill = (ResCharInfo != null) ? ResouceManager.instance.GetResSkill(ResCharInfo.GetSkill(ActiveSkillSlots[i])) : null;
			SpActiveSkills[i].gameObject.SetActive(skill != null);
			if (skill != null)
				SpActiveSkills[i].spriteName = skill.IconName;
		}
	}

	public void SetEmptyInfo()
	{
		InitUI();

		bEmptySlot = true;
		ResCharInfo = null;
		hInfoElement.heroInfo = null;

		GoHeroInfo.SetActive(false);
		GoEmpty.SetActive(true);
		SetAutoSkill(false);
	}

	public void SetAutoSkill(bool bEnabled)
	{
		InitUI();

		bAutoSkill = bEnabled && !bEmptySlot;
		GoAutoSkillCheck.SetActive(bAutoSkill);
	}

	public bool IsAutoSkillEnabled()
	{
		return bAutoSkill;
	}
}
