/*
 * Shows one hero in the equipment list with three equipment slots. Init caches the hero widgets,
 * takes the ItemMngUI from the given object, and sets up the weapon, armor and accessory slots,
 * giving each its list index and slot index. SetHeroInfo stores the hero and calls UpdateData,
 * which fills the labels and looks up each equipped item by the ID kept on the hero. The remaining
 * methods forward to the slot components by index, and Init must run before them.
 */
using UnityEngine;

public class UIItemHeroList : MonoBehaviour {
    public HeroInfo heroInfo;
    private UILabel LB_HeroLevel;
    private UILabel LB_HeroEnchant;
    private UILabel LB_HeroName;
    private UISprite SP_HeroImage;
    private UISprite SP_HeroClass;
    private UISprite SP_HeroGrade;

    public ItemMngUI ParentMng;
    public UIItemEquipSlot[] itemSlot;
    /// <summary>
    /// The values double as indexes into itemSlot; Max is the slot count, 3, not a slot.
    /// </summary>
    public enum EItemSlot
    {
        Weapon = 0,
        Armor,
        Acces,
        Max,
    }


    // Use this for initialization
    public void Init (int InListIndex, GameObject InParentMng) {
        LB_HeroLevel = transform.FindChild("LB_HeroLevel").GetComponent<UILabel>();
        LB_HeroEnchant = transform.FindChild("LB_HeroEnchant").GetComponent<UILabel>();
        LB_HeroName = transform.FindChild("LB_HeroName").GetComponent<UILabel>();
        SP_HeroImage = transform.FindChild("SP_HeroImage").GetComponent<UISprite>();
        SP_HeroClass = transform.FindChild("SP_HeroClass").GetComponent<UISprite>();
        SP_HeroGrade = transform.FindChild("SP_HeroGrade").GetComponent<UISprite>();
        
        // The ItemMngUI found on InParentMng is shared with every slot.
        ParentMng = InParentMng.GetComponent<ItemMngUI>();

        itemSlot = new UIItemEquipSlot[(int)EItemSlot.Max];
        // Children SP_Slot01 to SP_Slot03 map in order to weapon, armor and accessory.
        itemSlot[(int)EItemSlot.Weapon] = transform.FindChild("SP_Slot01").GetComponent<UIItemEquipSlot>();
        itemSlot[(int)EItemSlot.Weapon].init(InListIndex, (int)EItemSlot.Weapon, ParentMng);

        itemSlot[(int)EItemSlot.Armor] = transform.FindChild("SP_Slot02").GetComponent<UIItemEquipSlot>();
        itemSlot[(int)EItemSlot.Armor].init(InListIndex, (int)EItemSlot.Armor, ParentMng);

        itemSlot[(int)EItemSlot.Acces] = transform.FindChild("SP_Slot03").GetComponent<UIItemEquipSlot>();
        itemSlot[(int)EItemSlot.Acces].init(InListIndex, (int)EItemSlot.Acces, ParentMng);
     }

    public void SetHeroInfo(HeroInfo hi, bool InEquipState = true)
    {
        heroInfo = hi;
        UpdateData(InEquipState);
    }

    public void UnEquipSlot(int Slot)
    {
        // Slot is an EItemSlot value cast to int, from 0 to 2.
        itemSlot[Slot].UnEquipSlot();
    }

    public bool GetFilledSlot(int Slot)
    {
        return itemSlot[Slot].FilledSlot;
    }

    public void ActiveSlot(int Slot, bool bActive)
    {
        itemSlot[Slot].ActiveSlot(bActive);
    }

    public void ActiveAllSlot(bool bActive)
    {
        // Before Init there is no slot array, so this returns without effect; null slots are
        // skipped.
        if (itemSlot == null)
        {
            return;
        }

        foreach (UIItemEquipSlot uis in itemSlot)
        {
            if (uis != null)
            {
                uis.ActiveSlot(bActive);
            }
        }
    }

    public void ClearAllSlot()
    {
        if (itemSlot == null)
        {
            return;
        }

        // Each slot's filled flag and item reference are reset directly, without calling
        // UnEquipSlot.
        foreach (UIItemEquipSlot uis in itemSlot)
        {
            if (uis != null)
            {
                uis.FilledSlot = false;
                uis.EquipItem = null;
            }
        }
    }

    public void UpdateData(bool InEquipState = true)
    {
        ResCreature selectedHeroRes = ResouceManager.instance.GetRes(heroInfo.ResID);

        LB_HeroLevel.text = string.Format(Localization.Get("Level"), (int)heroInfo.Level);
        LB_HeroEnchant.text = string.Format(Localization.Get("Enchant"), (int)heroInfo.Enchant);
        // The displayed name is taken from the creature resource using the hero's transcend value.
        LB_HeroName.text = selectedHeroRes.GetHeroName(heroInfo.Transcend);
        SP_HeroImage.spriteName = selectedHeroRes.IconName;
        SP_HeroClass.spriteName = Utility.Game.GetClassIconName(selectedHeroRes.Class);

        // Is2ndTranscend is passed along with the grade to choose the grade sprite.
        int heroGrade = (int)heroInfo.Grade;
        SP_HeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(heroGrade, heroInfo.Is2ndTranscend);

        // InEquipState chooses between the slots' EquipSlot and SetEquipSlot for the same three
        // lookups; SetHeroInfo passes true unless told otherwise.
        if (InEquipState)
        {
            EquipmentInfo equipmentInfo = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.WeaponID);
            itemSlot[(int)EItemSlot.Weapon].EquipSlot(equipmentInfo);

            equipmentInfo = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.ArmorID);
            itemSlot[(int)EItemSlot.Armor].EquipSlot(equipmentInfo);

            equipmentInfo = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.AccessoryID);
            itemSlot[(int)EItemSlot.Acces].EquipSlot(equipmentInfo);

        }
        else
        {
            EquipmentInfo equipmentInfo
                = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.WeaponID);
            itemSlot[(int)EItemSlot.Weapon].SetEquipSlot(equipmentInfo);

            equipmentInfo = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.ArmorID);
            itemSlot[(int)EItemSlot.Armor].SetEquipSlot(equipmentInfo);

            equipmentInfo = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.AccessoryID);
            itemSlot[(int)EItemSlot.Acces].SetEquipSlot(equipmentInfo);
        }
    }
}
