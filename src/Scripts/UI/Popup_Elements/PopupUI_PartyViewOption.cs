/*
 * Holds the friend-list class filter as a bitmask of six flags and shows it as check sprites on
 * seven buttons. Each class button's click toggles one flag through ChangeViewOption, then
 * UpdateViewOption redraws every button from the mask. The "All" button sets the whole mask at
 * once. FilterFriend reads the same mask to decide whether a friend's hero should be hidden. The
 * mask is static, so it carries across openings of the popup and across instances.
 */
using UnityEngine;

public class PopupUI_PartyViewOption : Singleton_PrefabUI<PopupUI_PartyViewOption> {
	GameObject Panel_ViewOption;
	UIButton Button_All;
	UIButton Button_Attack;
	UIButton Button_Defence;
	UIButton Button_Magic;
	UIButton Button_Raid;
	UIButton Button_Support;
	UIButton Button_Throw;

	/// <summary>
	/// Union of all six class flags: 1|2|4|8|16|32 = 63.
	/// </summary>
	const FriendViewOption AllViewOption = FriendViewOption.Attack | FriendViewOption.Defence | FriendViewOption.Magic | FriendViewOption.Raid | FriendViewOption.Support | FriendViewOption.Throw;

	/// <summary>
	/// Static, so a selection made in one opening is still in effect the next time the popup or
	/// FilterFriend is used; starts with every class shown.
	/// </summary>
	static FriendViewOption ViewOption = AllViewOption;

	/// <summary>
	/// Looks up the buttons under the fixed hierarchy paths, draws the current mask onto them, then
	/// hides the popup until OpenWindow is called.
	/// </summary>
	public override void Init ()
	{
		Panel_ViewOption = transform.FindChild("Anchor_Center/Panel_ViewOption").gameObject;
		Button_All = Panel_ViewOption.transform.FindChild("Center/Button_All").gameObject.GetComponent<UIButton>();
		Button_Attack = Panel_ViewOption.transform.FindChild("Center/Button_Attack").gameObject.GetComponent<UIButton>();
		Button_Defence = Panel_ViewOption.transform.FindChild("Center/Button_Defence").gameObject.GetComponent<UIButton>();
		Button_Magic = Panel_ViewOption.transform.FindChild("Center/Button_Magic").gameObject.GetComponent<UIButton>();
		Button_Raid = Panel_ViewOption.transform.FindChild("Center/Button_Raid").gameObject.GetComponent<UIButton>();
		Button_Support = Panel_ViewOption.transform.FindChild("Center/Button_Support").gameObject.GetComponent<UIButton>();
		Button_Throw = Panel_ViewOption.transform.FindChild("Center/Button_Throw").gameObject.GetComponent<UIButton>();
		UpdateViewOption();
		this.gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClick_ViewOption_Confirm();
	}

	public void OpenPopupWindow(ResultDelegate rd = null)
	{
		base.OpenWindow(rd);
	}

	/// <summary>
	/// Returns true when the friend should be hidden, false when shown. A hero whose class matches
	/// none of the checks below is always shown.
	/// </summary>
	public bool FilterFriend(FriendInfo fInfo)
	{
		// A cleared mask hides nothing. ChangeViewOption never leaves the mask at None, so in
		// practice this covers only an outside assignment.
		if (ViewOption == FriendViewOption.None)
			return false;

		ResCreature res = ResouceManager.instance.GetRes(fInfo.HeroResIdx);
		// A friend whose hero resource can't be found is hidden whatever the mask says.
		if (res == null)
			return true;

		if (res.Class == ResCreature.eClassType.Melee_Deal && (ViewOption & FriendViewOption.Attack) != FriendViewOption.Attack)
			return true;
		if (res.Class == ResCreature.eClassType.Defense && (ViewOption & FriendViewOption.Defence) != FriendViewOption.Defence)
			return true;
		if (res.Class == ResCreature.eClassType.Ranged_Magic && (ViewOption & FriendViewOption.Magic) != FriendViewOption.Magic)
			return true;
		// The Raid flag is matched against the class enum's default value, not against a named
		// member.
		if (res.Class == default(ResCreature.eClassType) && (ViewOption & FriendViewOption.Raid) != FriendViewOption.Raid)
			return true;
		// Four classes share the single Support flag, so unchecking Support hides all four
		// together.
		if (res.Class == ResCreature.eClassType.Support_Heal || res.Class == ResCreature.eClassType.Support_Mix || res.Class == ResCreature.eClassType.Summon || res.Class == ResCreature.eClassType.Summon_Object)
		{
			if ((ViewOption & FriendViewOption.Support) != FriendViewOption.Support)
				return true;
		}
		// Both of these classes are governed by the Throw flag.
		if (res.Class == ResCreature.eClassType.Ranged_Explosion || res.Class == ResCreature.eClassType.Ranged_Piercing)
		{
			if ((ViewOption & FriendViewOption.Throw) != FriendViewOption.Throw)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Index 1 ("check") marks a set flag and index 0 ("checkpanel") an unset one. Only the normal
	/// sprite is changed.
	/// </summary>
	void UpdateViewOption()
	{
		string[] spriteNames = new string[]{"checkpanel", "check"};

		Button_Defence.normalSprite = (ViewOption & FriendViewOption.Defence) == FriendViewOption.Defence ? spriteNames[1] : spriteNames[0];
		Button_Support.normalSprite = (ViewOption & FriendViewOption.Support) == FriendViewOption.Support ? spriteNames[1] : spriteNames[0];
		Button_Attack.normalSprite = (ViewOption & FriendViewOption.Attack) == FriendViewOption.Attack ? spriteNames[1] : spriteNames[0];
		Button_Raid.normalSprite = (ViewOption & FriendViewOption.Raid) == FriendViewOption.Raid ? spriteNames[1] : spriteNames[0];
		Button_Throw.normalSprite = (ViewOption & FriendViewOption.Throw) == FriendViewOption.Throw ? spriteNames[1] : spriteNames[0];
		Button_Magic.normalSprite = (ViewOption & FriendViewOption.Magic) == FriendViewOption.Magic ? spriteNames[1] : spriteNames[0];
		// All shows as checked only when all six bits are set. For example, mask 62 (Attack off)
		// leaves All unchecked.
		Button_All.normalSprite = (ViewOption & AllViewOption) == AllViewOption ? spriteNames[1] : spriteNames[0];
	}

	public void OnClick_ViewOption_Confirm()
	{
		base.CloseWindow(true);
	}

	public void OnClick_ViewOption_All()
	{
		ViewOption = AllViewOption;
		UpdateViewOption();
	}

	/// <summary>
	/// XOR toggles one flag, and if that clears the whole mask the flag is put back, so at least
	/// one class always stays selected. Example: with mask = Attack (1), toggling Attack gives 0,
	/// so it is restored to 1 and the click has no effect.
	/// </summary>
	void ChangeViewOption(FriendViewOption fvo)
	{
		ViewOption ^= fvo;
		if (ViewOption == FriendViewOption.None)
			ViewOption |= fvo;
	}

	public void OnClick_ViewOption_Defence()
	{
		ChangeViewOption(FriendViewOption.Defence);
		UpdateViewOption();
	}

	public void OnClick_ViewOption_Support()
	{
		ChangeViewOption(FriendViewOption.Support);
		UpdateViewOption();
	}

	public void OnClick_ViewOption_Attack()
	{
		ChangeViewOption(FriendViewOption.Attack);
		UpdateViewOption();
	}

	public void OnClick_ViewOption_Raid()
	{
		ChangeViewOption(FriendViewOption.Raid);
		UpdateViewOption();
	}

	public void OnClick_ViewOption_Throw()
	{
		ChangeViewOption(FriendViewOption.Throw);
		UpdateViewOption();
	}

	public void OnClick_ViewOption_Magic()
	{
		ChangeViewOption(FriendViewOption.Magic);
		UpdateViewOption();
	}

	/// <summary>
	/// Each member is a distinct power of two, so members can be combined with | and tested with
	/// &amp;.
	/// </summary>
	public enum FriendViewOption : int
	{
		None = 0,
		Attack = 1,
		Defence = 2,
		Magic = 4,
		Raid = 8,
		Support = 16,
		Throw = 32,
	}
}
