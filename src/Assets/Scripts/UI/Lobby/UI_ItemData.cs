/*
 * Represents one equipment item cell in item screens. init caches the child widgets, several of
 * them optional, and may bind the cell to an ItemMngUI or an ItemMngUI_Enchant. SetData loads the
 * item's resource, caches its grade, enchant, enchant point and slot, then fills sprites and
 * labels. SetEmpty hides them and drops the item, and RefreshStatData prepares the two stat
 * entries for other code to read. A click reports the cell to whichever manager it was bound to.
 */
using UnityEngine;

public class UIItemData : MonoBehaviour {
    /// <summary>
    /// Set at the end of init; until then, SetData only updates the cached numbers and leaves
    /// widgets untouched.
    /// </summary>
    private bool bUIInit;

    private Transform mTrans;

    public bool bHasSticker;
    private Transform mParent;

    private float PressedTime;

    public bool CanDrag;

    public EquipmentInfo userItem;

    public ItemRes itemRes;

    public ItemMngUI ItemMng;
    public ItemMngUI_Enchant ItemMngEnchant;

    public GameObject SelectedImage;

    public struct Status
    {
        public string KeyName;
        public string StatusValue;
        public float OptionGauage;
    }

    private UISprite SpGradeBG;
    private UISprite SP_EqItemGrade;
    private UISprite SpEqItemBG;
    private UISprite ItemImage;
    private UISprite SpItemType;

    private UILabel ItemName;
    private UILabel ItemEnchant;

    public GameObject GmSharedDisplay;

    // 중복된 연산을 줄이기 위해 선언.
    public int Grade;
    public int Enchant;
    public float EnchantPoint;
    public EquipmentInfo.EEquipSlot EquipSlot;

    /// <summary>
    /// Two entries, one for each stat index 0 and 1, filled only by RefreshStatData.
    /// </summary>
    public Status[] stats = new Status[2];

    // Use this for initialization
    public void init(GameObject MngUI = null, System.Type MngType = null) {
        // Both arguments are needed to bind a manager; any type other than ItemMngUI is treated as
        // ItemMngUI_Enchant.
        if (MngType != null && MngUI != null)
        {
            if (MngType == typeof(ItemMngUI))
            {
                ItemMng = MngUI.GetComponent<ItemMngUI>();
            }
            else
            {
                ItemMngEnchant = MngUI.GetComponent<ItemMngUI_Enchant>();
            }
        }

        ItemImage = transform.FindChild("SP_EqItem").GetComponent<UISprite>();
        ItemName = transform.FindChild("LB_EqItemName").GetComponent<UILabel>();
        // The enchant label, shared marker, selection image, type icon and item background are
        // optional. Their fields stay null when the child is absent, and later code checks them
        // before use.
        Transform SubLB_Trans = transform.FindChild("LB_Enchant");
        if (SubLB_Trans != null)
        {
            ItemEnchant = SubLB_Trans.GetComponent<UILabel>();
        }

        SP_EqItemGrade = transform.FindChild("SP_EqItemGrade").GetComponent<UISprite>();
        SpGradeBG = transform.FindChild("SP_GradeBG").GetComponent<UISprite>();

        Transform SubGO_Trans = transform.FindChild("Shared");
        if (SubGO_Trans != null)
        {
            GmSharedDisplay = SubGO_Trans.gameObject;
            GmSharedDisplay.SetActive(false);
        }

        SubGO_Trans = transform.FindChild("SP_EqItemSelect");
        if (SubGO_Trans != null)
        {
            SelectedImage = SubGO_Trans.gameObject;
            SelectedImage.SetActive(false);
        }

        SubGO_Trans = transform.FindChild("SP_ItemType");
        if (SubGO_Trans != null)
        {
            SpItemType = SubGO_Trans.GetComponent<UISprite>();
        }

        SubGO_Trans = transform.FindChild("SP_EqItemBG");
        if (SubGO_Trans != null)
        {
            SpEqItemBG = SubGO_Trans.GetComponent<UISprite>();
        }

        bUIInit = true;
    }

    public void SetData(EquipmentInfo InUserItem)
    {
        // A reused cell must not keep showing the previous item's selection.
        if (SelectedImage != null && SelectedImage.activeSelf)
        {
            SelectedImage.SetActive(false);
        }

        userItem = InUserItem;

		itemRes = ResouceManager.instance.GetResItem(userItem.ResIDForDisplay);

        // This runs before the UI check, so Grade, Enchant, EnchantPoint and EquipSlot are current
        // even on a cell whose init has not run.
        RefreshItemData();

        if (!bUIInit)
        {
            return;
        }

        //이하부터 UI가 준비되지 않았으면 UI 대입을 하지 않는다.
        SP_EqItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(Grade);
        // Grade is written after Hero_base0, so grade 4 gives Hero_base04.
        SpGradeBG.spriteName = string.Format("Hero_base0{0}", Grade);

        if (SpItemType != null)
        {
			// Other item types leave the type icon's previous sprite name in place.
			switch (itemRes.ItemType)
            {
				case ItemRes.EItemType.Weapon:
                    {
                        SpItemType.spriteName = "Icon_Item_Weapon";
                    }
                    break;
                case ItemRes.EItemType.Armor:
                    {
                        SpItemType.spriteName = "Icon_Item_Armor";
                    }
                    break;
                case ItemRes.EItemType.Acces:
                    {
                        SpItemType.spriteName = "Icon_Item_Access";
                    }
                    break;
            }
        }

		ItemImage.spriteName = itemRes.ItemIconName;
		ItemName.text = itemRes.ItemName;

        if (ItemEnchant != null)
        {
			ItemEnchant.text = string.Format(Localization.Get("Enchant"), (int)userItem.EnchantForDisplay);
        }
        // The other widgets are turned back on only when the grade sprite was hidden, as SetEmpty
        // leaves it; the shared marker is not reactivated here.
        if (SP_EqItemGrade.gameObject.activeSelf == false)
        {
            SP_EqItemGrade.gameObject.SetActive(true);

            if (SpGradeBG.gameObject.activeSelf == false)
            {
                SpGradeBG.gameObject.SetActive(true);
            }

            if (ItemImage.gameObject.activeSelf == false)
            {
                ItemImage.gameObject.SetActive(true);
            }

            if (SpItemType != null)
            {
                if (SpItemType.gameObject.activeSelf == false)
                {
                    SpItemType.gameObject.SetActive(true);
                }
            }

            if (SpEqItemBG != null)
            {
                if (SpEqItemBG.gameObject.activeSelf == false)
                {
                    SpEqItemBG.gameObject.SetActive(true);
                }
            }
        }
    }

    public void RefreshStatData()
    {
        // Stat types arrive as strings and are parsed to ints, so a non-numeric type throws
        // FormatException.
        stats[0].StatusValue = userItem.GetValueText(0);
		stats[0].KeyName = Utility.Game.GetStatusName(int.Parse(userItem.Stat1_TypeForDisplay));
		stats[1].StatusValue = userItem.GetValueText(1);
		stats[1].KeyName = Utility.Game.GetStatusName(int.Parse(userItem.Stat2_TypeForDisplay));
        stats[0].OptionGauage = userItem.GetOptionGauage(0);
        stats[1].OptionGauage = userItem.GetOptionGauage(1);

        // The cached numbers are refreshed too, so they match the stats just read.
        RefreshItemData();
    }

    public void RefreshItemData()
    {
		Enchant = (int)userItem.EnchantForDisplay;
		Grade = (int)userItem.GradeForDisplay;
		// Divided by 100, so a raw 250 becomes 2.5.
		EnchantPoint = userItem.Enchant_Point / 100F;
		// The slot also arrives as a numeric string and is cast to the enum.
		EquipSlot = (EquipmentInfo.EEquipSlot)(int.Parse(userItem.EquipSlotForDisplay));
	}

    /// <summary>
    /// init must have run first, because the grade, background and image widgets are used without
    /// null checks. After userItem is cleared, RefreshItemData and RefreshStatData would
    /// dereference null until the next SetData.
    /// </summary>
    public void SetEmpty()
    {
        if (SP_EqItemGrade.gameObject.activeSelf)
        {
            SP_EqItemGrade.gameObject.SetActive(false);
        }

        if (SpGradeBG.gameObject.activeSelf)
        {
            SpGradeBG.gameObject.SetActive(false);
        }

        if (ItemImage.gameObject.activeSelf)
        {
            ItemImage.gameObject.SetActive(false);
        }

        ItemName.text = string.Empty;
        if (ItemEnchant != null)
        {
            ItemEnchant.text = string.Empty;
        }
        userItem = null;

        if (SpItemType != null)
        {
            if (SpItemType.gameObject.activeSelf)
            {
                SpItemType.gameObject.SetActive(false);
            }
        }

        if (GmSharedDisplay != null)
        {
            if (GmSharedDisplay.gameObject.activeSelf)
            {
                GmSharedDisplay.SetActive(false);
            }
        }
        if (SpEqItemBG != null)
        {
            if (SpEqItemBG.gameObject.activeSelf)
            {
                SpEqItemBG.gameObject.SetActive(false);
            }
        }
    }

    void OnClick()
    {
        // Clicks are ignored while all buttons are disabled.
        if( UIButton.DisableAll )
        {
            return;
        }

        // An ItemMngUI binding takes priority. An enchant manager receives the cell only in
        // Enchant or Divide state; any other state ignores the click.
        if (ItemMng != null)
        {
            ItemMng.OnSelectItem(this);
        }
        else if (ItemMngEnchant != null)
        {
            if (ItemMngEnchant.eMngUIState == ItemMngUI_Enchant.EMngUIState.Enchant)
            {
                ItemMngEnchant.OnSelectEnchantItem(this);
            }
            else if (ItemMngEnchant.eMngUIState == ItemMngUI_Enchant.EMngUIState.Divide)
            {
                ItemMngEnchant.OnSelectDivideItem(this);
            }
        }
    }

}
