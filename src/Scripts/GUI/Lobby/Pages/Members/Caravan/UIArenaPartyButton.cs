/*
 * Drives one party-slot button. InitUI labels the slot as main or sub by its number and caches the
 * icon parts, the optional grade sprite, the arrow and the synergy effect. SetHeroData fills or
 * hides the icon, toggles the synergy effect and clears the arrow. The parent shows the arrow
 * through ActiveButton. OnClick then uses SendMessage on the parent object: it sends
 * SelectArenaPartySlot with the hero when the arrow is hidden, or SelectArenaParty with the slot
 * number when it is shown.
 */
using UnityEngine;

public class UIArenaPartyButton : MonoBehaviour
{
	// 데이터 슬롯
	int SlotNum;
	bool bActiveButton = false;

	GameObject ParentUI = null;
	GameObject	Arrow = null;

	UISprite	SpIcon;
	UILabel		LbEnchant;
	UILabel		LbLevel;
	UISprite	SpGrade;
	HeroInfo hInfo;
	GameObject	HeroDeckEffect	= null;

	public void InitUI( GameObject InParentUI, int InSlot )
	{
		ParentUI	= InParentUI;
		SlotNum		= InSlot;

		UILabel LbSlot = transform.FindChild("LbSlot").GetComponent<UILabel>();
		UISprite SpLine = transform.FindChild("SpBGLine").GetComponent<UISprite>();
		// Zero-based slots 0 to 4 (shown as 1 to 5) are main slots. Slot 5 is labeled as sub slot
		// 6.
		if( SlotNum > 4 )
		{
			LbSlot.text = string.Format(Localization.Get("ArenaPartySub"), SlotNum + 1);
		}
		else
		{
			LbSlot.text = string.Format(Localization.Get("ArenaPartyMain"), SlotNum + 1);
		}

		UILabel LbSlotNumber	= transform.FindChild("LbSlotNum").GetComponent<UILabel>();
		LbSlotNumber.text		= (SlotNum + 1).ToString();

		SpIcon			= transform.FindChild("SpIcon").GetComponent<UISprite>();
		LbEnchant		= SpIcon.transform.FindChild("LbEnchant").GetComponent<UILabel>();
		LbLevel			= SpIcon.transform.FindChild("LbLevel").GetComponent<UILabel>();
		
		// When this child is absent, SpGrade stays null and SetHeroData skips the grade sprite.
		if (null != SpIcon.transform.FindChild("SpGrade"))	// 강화서에는 없다.
		{
			SpGrade			= SpIcon.transform.FindChild("SpGrade").GetComponent<UISprite>();			
		}

		// Without an Arrow child, both ActiveButton and OnClick return immediately, so the button
		// cannot select anything.
		Transform TrArrow	= transform.FindChild("Arrow");
		if( null != TrArrow )
		{
			Arrow = TrArrow.gameObject;
			Arrow.SetActive( false );
		}

		Transform TrHeroDeckEffect = transform.FindChild("SpBGLine/EffSynergy");
		if (null != TrHeroDeckEffect)
		{
			HeroDeckEffect	= TrHeroDeckEffect.gameObject;
		}
	}

	public void SetHeroData( HeroInfo hInInfo )
	{
		hInfo = hInInfo;

		if( null != hInfo )
		{
			SpIcon.gameObject.SetActive( true );

			ResCreature res = ResouceManager.instance.GetRes(hInfo.ResID);
			if (null != res)
			{
				SpIcon.spriteName = res.IconName;
			}	

			LbEnchant.text		= string.Format("+{0}", hInfo.Enchant);
			LbLevel.text		= string.Format("LV{0}", hInfo.Level);

			if (null != SpGrade)
			{
				SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)hInfo.Grade, hInfo.Is2ndTranscend);
			}
		}
		else
		{
			SpIcon.gameObject.SetActive( false );
		}

		if (HeroDeckEffect != null)
		{
			// The effect is shown only when the synergy check for this slot is true and hidden
			// otherwise; the first argument matches the party used by GetHero in the arena start
			// panel.
			if (Singleton<AccountInfo>.instance.GetHeroPartySynergy(4, SlotNum))
			{
				HeroDeckEffect.SetActive(true);
			}
			else
			{
				if (HeroDeckEffect.activeSelf)
				{
					HeroDeckEffect.SetActive(false);
				}
			}
		}

		// Every data refresh clears the selection arrow.
		ActiveButton( false );
	}

	public HeroInfo GetHeroInfo()
	{
		return hInfo;
	}

	public void ActiveButton( bool bActive )
	{
		if( null == Arrow )
			return;

		// Skips SetActive when the state already matches.
		if( Arrow.activeSelf == bActive )
			return;

		Arrow.SetActive( bActive );
	}

	void OnClick()
	{
		// A global disable flag blocks all clicks.
		if (UIButton.DisableAll) return;

		if( null == Arrow )
			return;

		// An empty slot with its arrow hidden sends nothing.
		if (false == Arrow.activeSelf && null != hInfo)
		{
			ParentUI.SendMessage("SelectArenaPartySlot", hInfo);			
		}
		else if( true == Arrow.activeSelf )
		{
			ParentUI.SendMessage("SelectArenaParty", SlotNum);
		}
	}
}
