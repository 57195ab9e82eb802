/*
 * Drives the in-game popup that picks which party members use their skills automatically, and
 * shows a skill tooltip that fades out on a timer. The enabled members are kept as one bit mask.
 * Each member's bit position is its PlayerStartSlotIdx, not its party slot index. Each toggle
 * handler flips a bit through SetAutoSkillSlot and then saves the whole mask to PlayerPrefs under
 * "AutoSkillOptionFlag". Awake caches the four party slots and the tooltip parts, and both the
 * mask setter and the count use those cached slots. The tooltip state is shared by three pieces:
 * UpdateSkillTooltip fills it and stamps the time, Update starts the fade-out, and the tween's
 * finish callback hides it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 인게임 자동 스킬 설정창
/// </summary>
public class PopupUI_InGameAutoSkillOption : Singleton_PrefabUI<PopupUI_InGameAutoSkillOption> {
	/////---------------------------------------------------------------------------------------------
	/// 클래스 변수
	public int SkillTooltipTimeStamp = 3000;   // 스킬선택후 이게 지나기전에 다시 누르지 않으면 정보가 사라지는 타임스탬프(밀리초 단위)


	/////---------------------------------------------------------------------------------------------
	private int AutoSkillSlotFlag = 0;      // 자동 스킬설정 플래그 (PlayerStartSlotIdx 비트)
	
	/// <summary>
	/// Setting the mask also recounts the active members, so it must run after Awake has filled
	/// PartySlotInfo.
	/// </summary>
	public int AutoSkillFlag {
		set {
			AutoSkillSlotFlag = value;
			UpdateActiveAutoSkillCount();
		}
	}
	private int ActiveAutoSkillCount = 0;      // 현재 자동 스킬설정되어있는 캐릭터 수
	public int ActiveAutoSkillCnt {
		get {
			return ActiveAutoSkillCount;
		}
		set {
			ActiveAutoSkillCount = value;
		}
	}
	
	// 파티슬롯 캐릭터 정보
	UIPartySlotOption[] PartySlotInfo = new UIPartySlotOption[4];

	// 스킬쿨타임 툴팁
	GameObject GmSkillTooltip;
	UILabel LbSkillCooltime;
	UILabel LbSkillDesc;
	UILabel LbSkillName;

	GameObject EventReceiver;
	TweenAlpha tweenAlphaComp;

	StringBuilder sb = new StringBuilder(20);
	
	/////---------------------------------------------------------------------------------------------
	/// 초기화
	/// 
	public override void Init() {
		// Points every child button at this popup so that the OnClick* methods below receive the
		// button messages.
		UIButtonMessage[] buttons = base.gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].target = base.gameObject;
		}
	}
	
	public override void PressBackKey() {
		OnClick_Close();
	}
	
	/// <summary>
	/// 	창 열기
	/// </summary>
	public void OpenWindow(GameObject InEventReceiver, ResultDelegate InResultDelegate = null) {
		// The receiver is kept only so the close handler can send it "OnClickContinue".
		base.OpenWindow(InResultDelegate);
		EventReceiver = InEventReceiver;
		
		// 선택 제한 시간 리셋		
		Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();
	}
	
	public override void CloseWindow(bool bConfirm = true) {
		base.CloseWindow(bConfirm);
		// Stops the input time check that OpenWindow restarted.
		Singleton<InputTimeChecker>.instance.DisableCheckInputTime();
	}


	/// <summary>
	/// 	Active 된 자동스킬 캐릭터 수 계산
	/// </summary>
	void UpdateActiveAutoSkillCount() {
        // Counts only non-empty slots whose bit is set, so a stale bit from a member who has left
        // is not counted.
        ActiveAutoSkillCount = 0;
		for (int i = 0; i < PartySlotInfo.Length; i++) {
			if (!PartySlotInfo[i].IsEmptySlot) {
				if (IsAutoSkillSlot(i)) {
					ActiveAutoSkillCount++;
				}
			}
		}
	}
	
	/// <summary>
	/// 	On 닫기
	/// </summary>
	public void OnClick_Close() {
		// Recounts before closing so that whoever reads ActiveAutoSkillCnt after close sees the
		// final selection.
		UpdateActiveAutoSkillCount();
		CloseWindow(true);
		if (EventReceiver != null) {
			EventReceiver.SendMessage("OnClickContinue");
		}
		// Hides the tooltip directly, so a fade that is still running does not carry over to the
		// next opening.
		GmSkillTooltip.SetActive(false);
	}

	public void OnClickAllSelectSkill() {
		// Empty slots are skipped, so their bits keep whatever value they had.
		for (int i = 0; i < PartySlotInfo.Length; i++) {
            if (PartySlotInfo[i].IsEmptySlot == true)
            { continue; }
            SetAutoSkillSlot(i, true);
		}
		PlayerPrefs.SetInt("AutoSkillOptionFlag", AutoSkillSlotFlag);
	}
	
	public void OnClickAllDeselectSkill() {
		for (int i = 0; i < PartySlotInfo.Length; i++) {
			if (PartySlotInfo[i].IsEmptySlot == true)
			{ continue; }
            SetAutoSkillSlot(i, false);
		}
        PlayerPrefs.SetInt("AutoSkillOptionFlag", AutoSkillSlotFlag);
	}

	public void OnClickAutoSkillSlot1() {
        if (PartySlotInfo[0].IsEmptySlot == true) return;
        
        // The toggle direction is read from the slot's displayed state, not from the mask.
        if (PartySlotInfo[0].IsAutoSkillEnabled()) { 
			SetAutoSkillSlot(0, false);
		}
        else 
		{ 
			SetAutoSkillSlot(0, true);
        }
        // Each handler saves after its change, so the stored value always matches the mask.
        PlayerPrefs.SetInt("AutoSkillOptionFlag", AutoSkillSlotFlag);
	}

	public void OnClickAutoSkillSlot2() {
        if (PartySlotInfo[1].IsEmptySlot == true)
		{ return; }
        
        if (PartySlotInfo[1].IsAutoSkillEnabled()) { 
			SetAutoSkillSlot(1, false);
		}
        else 
		{ 
			SetAutoSkillSlot(1, true);
        }
        PlayerPrefs.SetInt("AutoSkillOptionFlag", AutoSkillSlotFlag);
	}

	public void OnClickAutoSkillSlot3() {
        if (PartySlotInfo[2].IsEmptySlot == true)
		{ return; }
        
        if (PartySlotInfo[2].IsAutoSkillEnabled()) { 
			SetAutoSkillSlot(2, false);
		}
        else 
		{ 
			SetAutoSkillSlot(2, true);
        }
        PlayerPrefs.SetInt("AutoSkillOptionFlag", AutoSkillSlotFlag);
	}
	
	public void OnClickAutoSkillSlot4() {
            if (PartySlotInfo[3].IsEmptySlot == true)
			{ return; }
            
            if (PartySlotInfo[3].IsAutoSkillEnabled()) { 
			SetAutoSkillSlot(3, false);
		}
            else 
			{ 
			SetAutoSkillSlot(3, true);
            }
            PlayerPrefs.SetInt("AutoSkillOptionFlag", AutoSkillSlotFlag);
	}

	// 스킬 툴팁 표시 
	public void OnClickActiveSkill1_1() {
		// The second argument is the character's skill slot index, so 2 and 3 select the
		// character's two active skills.
		UpdateSkillTooltip(0, 2);
	}

	public void OnClickActiveSkill1_2() {
        UpdateSkillTooltip(0, 3);
	}
	
	public void OnClickActiveSkill2_1() {
        UpdateSkillTooltip(1, 2);
	}

    public void OnClickActiveSkill2_2()
    {
        UpdateSkillTooltip(1, 3);
    }
	
	public void OnClickActiveSkill3_1() {
        UpdateSkillTooltip(2, 2);
	}

    public void OnClickActiveSkill3_2()
    {
        UpdateSkillTooltip(2, 3);
    }
	
	public void OnClickActiveSkill4_1() {
        UpdateSkillTooltip(3, 2);
	}

    public void OnClickActiveSkill4_2()
    {
        UpdateSkillTooltip(3, 3);
    }

	private void UpdateSkillTooltip(int SlotIndex, int ActiveSkillSlotIndex) {
        // An empty slot, a missing character resource or an unknown skill leaves the tooltip
        // unchanged.
        if (PartySlotInfo[SlotIndex].IsEmptySlot != true)
		{
            if (PartySlotInfo[SlotIndex].ResCharInfo != null)
			{
                ResSkill skill = ResouceManager.instance.GetResSkill(PartySlotInfo[SlotIndex].ResCharInfo.GetSkill(ActiveSkillSlotIndex));
				if (skill != null) {
					LbSkillName.text = skill.Name;
					LbSkillDesc.text = skill.Desc;
					// The StringBuilder is reused and cleared right after its text is taken, so
					// formats from earlier taps never pile up.
					sb.AppendFormat(Localization.Get("DisplaySkillCoolTime"), (int)skill.CoolTime);
					LbSkillCooltime.text = sb.ToString();
					sb.Remove(0, sb.Length);
					
					// Every tap restarts the countdown, so tapping other skills keeps the tooltip
					// open.
					lastSkillTooltipTime = DateTime.Now.Ticks;
					
					// The fade-in runs only when the tooltip is hidden, so tapping while it is
					// visible just swaps the text.
					if (GmSkillTooltip.activeSelf == false) {
						GmSkillTooltip.SetActive(true);
						tweenAlphaComp.from	= 0;
						tweenAlphaComp.to	= 1;
						
						tweenAlphaComp.ResetToBeginning();
						tweenAlphaComp.enabled = true;
					}

					// Lets Update schedule a new fade-out. It also keeps a fade-out that has
					// already started from hiding the tooltip when it finishes.
					IsShowTooltipClose = false;
				}
			}
		}
	}

	void Awake () {
		// The four party slots are found by fixed child paths, and slot i of the array is
		// UIPartySlot0(i+1).
		Transform ParentTransform = transform.FindChild("Anchor_Center/Panel_Root/CharGroup");
        PartySlotInfo[0] = ParentTransform.FindChild("UIPartySlot01").GetComponent<UIPartySlotOption>();
        PartySlotInfo[1] = ParentTransform.FindChild("UIPartySlot02").GetComponent<UIPartySlotOption>();
        PartySlotInfo[2] = ParentTransform.FindChild("UIPartySlot03").GetComponent<UIPartySlotOption>();
        PartySlotInfo[3] = ParentTransform.FindChild("UIPartySlot04").GetComponent<UIPartySlotOption>();

		// 스킬 쿨타임 툴팁
		GmSkillTooltip = transform.FindChild("Anchor_Center/Panel_Root/Panel_SkillTooltip").gameObject;
		GmSkillTooltip.SetActive(false);

		LbSkillCooltime = GmSkillTooltip.transform.FindChild("Label_SkillCoolTime").GetComponent<UILabel>();
		LbSkillDesc = GmSkillTooltip.transform.FindChild("Label_SkillDesc").GetComponent<UILabel>();
		LbSkillName = GmSkillTooltip.transform.FindChild("Label_SkillName").GetComponent<UILabel>();

		tweenAlphaComp = GmSkillTooltip.GetComponent<TweenAlpha>();
		tweenAlphaComp.style		= UITweener.Style.Once;
		tweenAlphaComp.duration		= 0.5f;		
		// The tween calls ShowTooltipFinished whenever a fade ends, whether it was fading in or
		// fading out.
		tweenAlphaComp.onFinished.Add(new EventDelegate(this, "ShowTooltipFinished"));
	}
	
	void Start () {
		// Start runs after Awake, so the references are cached before the popup hides itself until
		// it is opened.
		transform.gameObject.SetActive(false);
	}

	void Update () {
		// 스킬 툴팁에서 선택한 지 일정 시간이 지났는 데
		// 다른 스킬을 선택하지 않으면 툴팁을 닫아준다
		if (GmSkillTooltip.activeSelf == true) {
			// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds. For example,
			// 35,000,000 ticks become 3500 ms, which is past the 3000 limit.
			long elapsedTime = (DateTime.Now.Ticks - lastSkillTooltipTime) / 10000;
			// The flag keeps the fade-out from restarting on every frame once it has begun.
			if (elapsedTime >= SkillTooltipTimeStamp && IsShowTooltipClose == false) {
				tweenAlphaComp.from		= 1;
				tweenAlphaComp.to		= 0;
				tweenAlphaComp.ResetToBeginning();
				tweenAlphaComp.enabled	= true;
				
				IsShowTooltipClose		= true;
			}
		}
	}

	/// <summary>
	/// 	히어로 정보 설정
	/// </summary>
	public void SetHeroInfo (int SlotIndex, HeroInfo InInfo, int PlayerStartSlot) {
		PartySlotInfo[SlotIndex].SetHeroInfo(SlotIndex, InInfo, PlayerStartSlot);
	}

	/// <summary>
	/// 	빈슬롯 정보 설정
	/// </summary>
	public void SetEmptyInfo (int SlotIndex) {
		PartySlotInfo[SlotIndex].SetEmptyInfo();
	}
	
	// 자동 스킬설정 슬롯 설정
	public void SetAutoSkillSlot (int SlotIndex, bool bEnabled) {		
		int iMask = 1;
		if (bEnabled) {
			// Bit = 1 << (PlayerStartSlotIdx & 31). With a start slot of 2, enabling ORs in 4 and
			// disabling clears 4. This method does not save the mask; callers save it.
			AutoSkillSlotFlag |= (iMask << (PartySlotInfo[SlotIndex].PlayerStartSlotIdx & 31));
		} else {
			AutoSkillSlotFlag &= ~(iMask << (PartySlotInfo[SlotIndex].PlayerStartSlotIdx & 31));
		}

		// 화면에도 갱신한다
		PartySlotInfo[SlotIndex].SetAutoSkill(bEnabled);
	}
	
	// Party 슬롯이 자동 스킬설정 슬롯인지 확인
	public bool IsAutoSkillSlot(int SlotIndex) {
		int iMask = 1;
		// Reads the same bit position that SetAutoSkillSlot writes, using the slot's
		// PlayerStartSlotIdx.
		return ((AutoSkillSlotFlag & (iMask << PartySlotInfo[SlotIndex].PlayerStartSlotIdx)) != 0);
	}

	bool IsShowTooltipClose = false;
	long lastSkillTooltipTime;
	void ShowTooltipFinished() {
		// Only a fade-out deactivates the tooltip. When a fade-in finishes, it stays visible.
		if (IsShowTooltipClose) {
			GmSkillTooltip.SetActive(false);
		}
	}
}
