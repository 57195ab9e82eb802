/*
 * Shows one hero's stats, skills, equipped items and experience in a lobby panel, and drives the
 * shared 3D hero viewer to match. InitUI has to run before SetHeroInfo, because it resolves the
 * child widgets by hierarchy path and UpdateData writes to them. SetHeroInfo stores the hero and
 * the item dictionary, builds the equipment bonuses, calls UpdateData to fill labels and sprites,
 * and then picks the 3D model. The click handlers pass skill or equipment slot numbers to two
 * tooltip builders. Both builders move one shared tooltip under the clicked icon and share one
 * StringBuilder.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Utility;

public class HeroViewWithItem : MonoBehaviour
{
    /// <summary>
    /// Guards InitUI so the child lookups run only once per component.
    /// </summary>
    private bool bInitUI = false;

    /// <summary>
    /// Assigned by SetHeroInfo; while it is null, UpdateData and both tooltip methods return
    /// without doing anything.
    /// </summary>
    public HeroInfo heroInfo;

    /// <summary>
    /// Child of the passive skill icon, found in InitUI; SetHeroInfo switches it on only when the
    /// hero's TreeSkillIndex resolves to a skill resource.
    /// </summary>
    private GameObject PassiveEffect = null;

    private UISprite SP_HeroItemGrade;

    // Stat Value
    private UILabel uiEnchant;
    private UILabel uiType;
    private UILabel uiAttack;
    private UILabel uiDefence;
    private UILabel uiHP;
    private UILabel uiCritical;
    private UILabel uiCriticalRate;
    private UILabel uiAttackSpeed;

    // Skill
    private UISprite uiRaceSkill;
    private UISprite uiPassiveSkill;
    /// <summary>
    /// Index 0 and 1 show the creature's skills 2 and 3; the loop in UpdateData and tooltip slots 2
    /// and 3 rely on this order.
    /// </summary>
    private UISprite[] uiActiveSkill = new UISprite[2];

    // In Center
    private UILabel uiLevel;
    private UILabel uiHeroName;
    private UISprite uiEquipItemWeapon;
    private UISprite uiEquipItemArmor;
    private UISprite uiEquipItemAccessory;

    private UISprite WeaponGrade;
    private UISprite ArmorGrade;
    private UISprite AccessoryGrade;
    /// <summary>
    /// The gauge and its percent label are optional; they are set only when Panel_Center/ExpGauge
    /// exists, and UpdateData skips the experience display when the gauge is null.
    /// </summary>
    private UISprite ExpGauge;
    private UILabel ExpPercent;

    private TooltipWithTitle ToolTip;

    /// <summary>
    /// Refilled from the hero and item dictionary on each SetHeroInfo; UpdateData reads its bonus
    /// totals to decide which stat labels get an added-value suffix.
    /// </summary>
    private Equipments equipments = new Equipments();

    /// <summary>
    /// Keyed by the item ID strings stored on the hero (WeaponID, ArmorID, AccessoryID).
    /// </summary>
    private Dictionary<string, EquipmentInfo> ItemDic;

    /// <summary>
    /// Scratch buffer shared by both tooltip builders; each resets Length to 0 after reading it so
    /// text never leaks into the next tooltip.
    /// </summary>
    System.Text.StringBuilder sb = new System.Text.StringBuilder();

    public void Awake()
    {
        // Clears the shared viewer when the component wakes, so no previously shown hero model
        // stays visible.
        Hero3DViewer.instance.ResetHeroView();        
    }

    /// <summary>
    /// Entry point for showing a hero: passive icon state first, then equipment totals, widget
    /// refresh, and finally the 3D model.
    /// </summary>
    public void SetHeroInfo(HeroInfo hInfo, Dictionary<string, EquipmentInfo> InItemDic)
    {
        heroInfo = hInfo;

        // A null hero only clears heroInfo; widgets and the 3D model keep showing whatever was set
        // before.
        if (heroInfo == null)
        {
            return;
        }

        // PassiveEffect is non-null only after InitUI. The passive icon switches between the
        // level-up default sprite and the plain default, depending on whether the tree skill
        // exists.
        if (null != PassiveEffect)
        {
            ResSkill passiveSkillRes = ResouceManager.instance.GetResSkill((int)heroInfo.TreeSkillIndex);
            if (passiveSkillRes != null)
            {
                uiPassiveSkill.spriteName = Game.DefaultHeroSkillIconName_LevelUP;
                PassiveEffect.SetActive(true);
                
            }
            else
            {
                uiPassiveSkill.spriteName = Game.DefaultHeroSkillIconName;
                PassiveEffect.SetActive(false);
            }
        }

        // Stored before UpdateData, which looks up equipped item icons in it; the item tooltips
        // read it later as well.
        ItemDic = InItemDic;

        // 장비 아이템 정리
        equipments.SetEquipInfoFromDic(hInfo, ItemDic);

        // Must come after SetEquipInfoFromDic so that the bonus values shown belong to this hero.
        UpdateData();

        // 변신 모델 처리
        if (hInfo.Transcend >= 1)
        {
            // Transcend 1 or higher loads the model with a second id and the 2nd-transcend flag;
            // level 2 or higher also attaches a bone effect.
            Hero3DViewer.instance.SetModel(hInfo.ResID, 7019, hInfo.Is2ndTranscend);

            // 2단계 이상 변신일 경우 이펙트 붙임.
            if (hInfo.Transcend >= 2)
            {
                Hero3DViewer.instance.AttachBoneEffect(7031);
            }
        }
        else
        {
            Hero3DViewer.instance.SetModel(hInfo.ResID, 0, false);
        }
    }

    /// <summary>
    /// Rewrites every stat, skill, level, name and equipment widget from heroInfo, its creature
    /// resource and the equipment totals.
    /// </summary>
    void UpdateData()
    {
        if (heroInfo == null)
        {
            return;
        }

        // If the hero's ResID has no creature resource, all widgets keep their previous content.
        ResCreature resCrt = ResouceManager.instance.GetRes(heroInfo.ResID);
        if (resCrt == null)
        {
            return;
        }

        // ProgressBar
        if (ExpGauge != null)
        {
            float preLevelExp = 0.0f;
            float remainExp = 0.0f;
            // Level 1 uses 0 as the base experience. Example: if GetExp(5)=1000, GetExp(6)=1500
            // and Exp=1200, the span is 500 and the progress 200, so fill is 0.4 and the label
            // reads "40%".
            if (heroInfo.Level > 1)
            {
                preLevelExp = ResouceManager.instance.GetExp((int)heroInfo.Level);
            }

            float nextLevelExp = ResouceManager.instance.GetExp((int)heroInfo.Level + 1) - preLevelExp;
            // Clamped at 0 so that experience below the level base never gives a negative fill.
            remainExp = Mathf.Max(0.0f, heroInfo.Exp - preLevelExp);

            ExpGauge.fillAmount = (remainExp / nextLevelExp);

            bool maxLevel = false;
            // Level 33 is treated as the top level; "MAX" appears only when the hero is at that
            // level and the gauge is full.
            if ((int)heroInfo.Level == 33)
            {
                maxLevel = true;
            }

            if (ExpGauge.fillAmount >= 1 && maxLevel)
            {
                ExpPercent.text = "MAX";
            }
            else
            {
                // Floors the percentage, so a fill of 0.999 shows "99%" rather than rounding up to
                // 100.
                ExpPercent.text = string.Format("{0}%", Mathf.FloorToInt(ExpGauge.fillAmount * 100));
            }
        }

        
        // The grade frame also depends on the 2nd-transcend flag, not on grade alone.
        SP_HeroItemGrade.spriteName = Game.GetSpNameByGradeInLobby((int)heroInfo.Grade, heroInfo.Is2ndTranscend);

        // 타입
        uiType.text = resCrt.ClassName;

        // The enchant label is optional, because InitUI sets it only when Label_Value_2 exists.
        if (null != uiEnchant)
            uiEnchant.text = string.Format(Localization.Get("Enchant"), heroInfo.Enchant);

        // 공격력
        float StatValue = 0.0f;
        // The base stat comes from the creature value scaled by level, enchant and transcend. When
        // equipment adds a positive amount, both numbers go through the AddItemStatText format,
        // each rounded up; for example 152.3 and 20 become 153 and 20.
        StatValue = Utility.Math.GetCalcStat(resCrt.Atk, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend);

        string formatString = Localization.Get("AddItemStatText");

        if (equipments.AtkLevel > 0)
        {
            uiAttack.text = string.Format(formatString, Mathf.CeilToInt(StatValue), Mathf.CeilToInt(equipments.AtkLevel));
        }
        else
        {
            uiAttack.text = Mathf.CeilToInt(StatValue).ToString();
        }

        // 방어력
        StatValue = Utility.Math.GetCalcStat(resCrt.Def, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend);
        if (equipments.DefLevel > 0)
        {
            uiDefence.text = string.Format(formatString, Mathf.CeilToInt(StatValue), Mathf.CeilToInt(equipments.DefLevel));
        }
        else
        {
            uiDefence.text = Mathf.CeilToInt(StatValue).ToString();
        }

        // 최대 HP
        StatValue = Utility.Math.GetCalcStat(resCrt.HP, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend);
        if (equipments.HP > 0)
        {
            uiHP.text = string.Format(formatString, Mathf.CeilToInt(StatValue), Mathf.CeilToInt(equipments.HP));
        }
        else
        {
            uiHP.text = Mathf.CeilToInt(StatValue).ToString();
        }

        // 크리티컬 대미지
        StatValue = resCrt.CritcalMultiple * 100;
        // The critical multiplier is shown as a percent, so 1.5 becomes 150; the equipment bonus
        // is scaled by 100 in the same way.
        if (equipments.Critical > 0)
        {
            uiCritical.text = string.Format(formatString, Mathf.CeilToInt(StatValue), Mathf.CeilToInt(equipments.Critical*100));
        }
        else
        {
            uiCritical.text = Mathf.CeilToInt(StatValue).ToString();
        }


        // 크리티컬 확률
        StatValue = resCrt.CriticalRate;
        if (equipments.CriticalRate > 0)
        {
            // The equipment critical rate is divided by 10 before formatting; the base rate goes
            // to a localized percent format.
            uiCriticalRate.text = string.Format(Localization.Get("PercentAddItemStatText"), StatValue, (equipments.CriticalRate/10));
        }
        else
        {
            // P1 multiplies by 100 with one decimal, so a rate of 0.15 shows as "15.0%", with
            // separators that follow the current culture.
            uiCriticalRate.text = string.Format("{0:P1}", StatValue);
        }


        // 공격 속도
        StatValue = resCrt.AtkSpd;
        if (equipments.AtkSpeed > 0)
        {
            uiAttackSpeed.text = string.Format(Localization.Get("FloatAddItemStatText"), StatValue, equipments.AtkSpeed);
        }
        else
        {
            // Attack speed is shown with one decimal, for example 1.25 becomes "1.3".
            uiAttackSpeed.text = string.Format("{0:0.0}", StatValue);
        }
             

        // Skill
        ResSkill res1 = null;
        res1 = null;
        // Creature skill slot 0 is the passive skill and slot 1 the racial skill. Their icons are
        // only shown or hidden here; their sprites are set in SetHeroInfo and InitUI.
        int skillCode1 = resCrt.GetSkill(0);
        if (skillCode1 > 0)
        {
            res1 = ResouceManager.instance.GetResSkill(skillCode1);
        }

        if (res1 != null)
        {
            // activeSelf is checked first so SetActive is called only when visibility actually
            // changes.
            if(!uiPassiveSkill.gameObject.activeSelf)
                uiPassiveSkill.gameObject.SetActive(true);
        }
        else if(uiPassiveSkill.gameObject.activeSelf)
        {
            uiPassiveSkill.gameObject.SetActive(false);            
        }

        ResSkill res2 = null;
        res2 = null;
        int skillCode2 = resCrt.GetSkill(1);
        if (skillCode2 > 0)
        {
            res2 = ResouceManager.instance.GetResSkill(skillCode2);
        }

        if (res2 != null)
        {
            if (!uiRaceSkill.gameObject.activeSelf)
                uiRaceSkill.gameObject.SetActive(true);
        }
        else if (uiRaceSkill.gameObject.activeSelf)
        {
            uiRaceSkill.gameObject.SetActive(false);
        }

        for (int i = 0; i < 2; i++)
        {
            ResSkill res = null;
            res = null;
            // Slots 2 and 3 are active skills; unlike passive and racial skills, their icon sprite
            // comes from the skill resource.
            int skillCode = resCrt.GetSkill(i + 2);
            if (skillCode > 0)
            {
                res = ResouceManager.instance.GetResSkill(skillCode);
            }

            if (res != null)
            {
                // active skill icon 원본
                uiActiveSkill[i].spriteName = res.IconName;
                if (!uiActiveSkill[i].gameObject.activeSelf)
                    uiActiveSkill[i].gameObject.SetActive(true);
            }
            else if (uiActiveSkill[i].gameObject.activeSelf)
            {
                uiActiveSkill[i].gameObject.SetActive(false);
            }
        }

        // The level is passed as an int into the localized "Level" format.
        uiLevel.text = string.Format(Localization.Get("Level"), (int)heroInfo.Level);

        // 영웅 이름
        uiHeroName.text = resCrt.GetHeroName(heroInfo.Transcend);

        // 웨폰 아이템
        if (heroInfo.WeaponID != null && heroInfo.WeaponID != string.Empty)
        {
            // A null or empty ID hides the slot. An ID that is missing from ItemDic leaves the
            // slot visible with its previous icon and grade.
            if (!uiEquipItemWeapon.gameObject.activeSelf)
                uiEquipItemWeapon.gameObject.SetActive(true);

            EquipmentInfo itemInfo = null;
            if (ItemDic.ContainsKey(heroInfo.WeaponID))
            {
                itemInfo = ItemDic[heroInfo.WeaponID];
            }

            if (itemInfo != null)
            {
                uiEquipItemWeapon.spriteName = ResouceManager.instance.GetResItem(itemInfo.ResID).ItemIconName;
                // The grade frame name is built from the grade number, so grade 3 gives
                // "Hero_base03".
                WeaponGrade.spriteName = string.Format("Hero_base0{0}", (int)itemInfo.Grade);
            }
        }
        else if (uiEquipItemWeapon.gameObject.activeSelf)
        {
            uiEquipItemWeapon.gameObject.SetActive(false);
        }

        // 아머 아이템
        if (heroInfo.ArmorID != null && heroInfo.ArmorID != string.Empty)
        {
            if (!uiEquipItemArmor.gameObject.activeSelf)
                uiEquipItemArmor.gameObject.SetActive(true);

            EquipmentInfo itemInfo = null;
            if (ItemDic.ContainsKey(heroInfo.ArmorID))
            {
                itemInfo = ItemDic[heroInfo.ArmorID];
            }

            if (itemInfo != null)
            {
                uiEquipItemArmor.spriteName = ResouceManager.instance.GetResItem(itemInfo.ResID).ItemIconName;
                ArmorGrade.spriteName = string.Format("Hero_base0{0}", (int)itemInfo.Grade);
            }
        }
        else if (uiEquipItemArmor.gameObject.activeSelf)
        {
            uiEquipItemArmor.gameObject.SetActive(false);
        }

        // 악세서리 아이템
        if (heroInfo.AccessoryID != null && heroInfo.AccessoryID != string.Empty)
        {
            if (!uiEquipItemAccessory.gameObject.activeSelf)
                uiEquipItemAccessory.gameObject.SetActive(true);

            EquipmentInfo itemInfo = null;

           
            if (ItemDic.ContainsKey(heroInfo.AccessoryID))
            {
                itemInfo = ItemDic[heroInfo.AccessoryID];
            }

            if (itemInfo != null)
            {
                uiEquipItemAccessory.spriteName = ResouceManager.instance.GetResItem(itemInfo.ResID).ItemIconName;
                AccessoryGrade.spriteName = string.Format("Hero_base0{0}", (int)itemInfo.Grade);
            }
        }
        else if (uiEquipItemAccessory.gameObject.activeSelf)
        {
            uiEquipItemAccessory.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Looks up every widget by a fixed path under this transform; apart from the enchant label and
    /// the experience gauge, each path must exist in the prefab.
    /// </summary>
    public void InitUI()
    {
        if (bInitUI)
            return;

        SP_HeroItemGrade = transform.FindChild("Left/HeroStat_Value/SP_HeroItemGrade").GetComponent<UISprite>();

        Transform trsTemp = transform.FindChild("Left/HeroStat_Value/Label_Value_2"); 
        if(null != trsTemp)
            uiEnchant = trsTemp.GetComponent<UILabel>();
        uiType = transform.FindChild("Left/HeroStat_Value/Label_Value_3").GetComponent<UILabel>();
        uiAttack = transform.FindChild("Left/HeroStat_Value/Label_Value_4").GetComponent<UILabel>();
        uiDefence = transform.FindChild("Left/HeroStat_Value/Label_Value_5").GetComponent<UILabel>();
        uiHP = transform.FindChild("Left/HeroStat_Value/Label_Value_6").GetComponent<UILabel>();
        uiCritical = transform.FindChild("Left/HeroStat_Value/Label_Value_7").GetComponent<UILabel>();
        uiCriticalRate = transform.FindChild("Left/HeroStat_Value/Label_Value_8").GetComponent<UILabel>();
        uiAttackSpeed = transform.FindChild("Left/HeroStat_Value/Label_Value_9").GetComponent<UILabel>();
        uiRaceSkill = transform.FindChild("Left/Skill/RaceSkill").GetComponent<UISprite>();
        // The racial icon gets its default sprite only here; UpdateData never changes it, only its
        // visibility.
        uiRaceSkill.spriteName = Game.DefaultRacialSkillIconName;
        uiPassiveSkill = transform.FindChild("Left/Skill/PassiveSkill").GetComponent<UISprite>();
        uiActiveSkill[0] = transform.FindChild("Left/Skill/ActiveSkill1").GetComponent<UISprite>();
        uiActiveSkill[1] = transform.FindChild("Left/Skill/ActiveSkill2").GetComponent<UISprite>();
        
        // Finding this child is what makes PassiveEffect non-null, which SetHeroInfo checks before
        // updating the passive icon.
        PassiveEffect = uiPassiveSkill.transform.FindChild("PassiveEffect").gameObject;

        uiLevel = transform.FindChild("Panel_Center/Label_Level").GetComponent<UILabel>();
        uiHeroName = transform.FindChild("Panel_Center/Label_HeroName").GetComponent<UILabel>();
        uiEquipItemWeapon = transform.FindChild("Panel_Center/Icon_Weapon/Icon").GetComponent<UISprite>();
        WeaponGrade = uiEquipItemWeapon.transform.FindChild("IconGrade").GetComponent<UISprite>();
        uiEquipItemArmor = transform.FindChild("Panel_Center/Icon_Armor/Icon").GetComponent<UISprite>();
        ArmorGrade = uiEquipItemArmor.transform.FindChild("IconGrade").GetComponent<UISprite>();
        uiEquipItemAccessory = transform.FindChild("Panel_Center/Icon_Accessory/Icon").GetComponent<UISprite>();
        AccessoryGrade = uiEquipItemAccessory.transform.FindChild("IconGrade").GetComponent<UISprite>();

        Transform trsTempGauge = transform.FindChild("Panel_Center/ExpGauge");                        
        if (null != trsTempGauge)
        {
            ExpGauge = trsTempGauge.GetComponent<UISprite>();
            // The percent label is looked up under the gauge, so it exists only when the gauge
            // does.
            this.ExpPercent = trsTempGauge.FindChild("Label_Percent").GetComponent<UILabel>();
        }


        ToolTip = transform.FindChild("Panel_ToolTip").GetComponent<TooltipWithTitle>();

        bInitUI = true;
    }

    /// <summary>
    /// SkillSlot is both the creature's skill index and the icon selector (0 passive, 1 racial, 2
    /// and 3 active). A skill code of zero or less shows nothing.
    /// </summary>
    void ShowSkillTooltip(int SkillSlot)
    {
        if (heroInfo == null)
        {
            return;
        }

        // Skill Tooltip
        ResCreature resCrt = ResouceManager.instance.GetRes(heroInfo.ResID);
        int skillCode = resCrt.GetSkill(SkillSlot);
        if (skillCode <= 0)
            return;

        string titleString2 = string.Empty;
        string descString2 = string.Empty;

        ResSkill resSkill = ResouceManager.instance.GetResSkill(skillCode);

        // The title takes the skill name and cooldown through the localized TooltipTitleSkill
        // format.
        sb.AppendFormat(Localization.Get("TooltipTitleSkill"), resSkill.Name, resSkill.CoolTime);

        string titleString = sb.ToString();
        sb.Length = 0;

        string descString = resSkill.Desc;

        Vector3 pos = Vector3.zero;
        UISprite sp = null;

        switch (SkillSlot)
        {
            case 0:
                // Only the passive slot adds a second section, taken from the hero's tree skill;
                // if that skill is missing, the second title and description stay empty.
                ResSkill resSkill2 = ResouceManager.instance.GetResSkill((int)heroInfo.TreeSkillIndex);
                if (resSkill2 != null)
                {                    
                    sb.AppendFormat(Localization.Get("TooltipTitleSkill"), resSkill2.Name, resSkill2.CoolTime);

                    titleString2 = sb.ToString();
                    sb.Length = 0;

                    descString2 = resSkill2.Desc;
                }
                
                sp = uiPassiveSkill;
                break;

            case 1:
                sp = uiRaceSkill;
                break;

            case 2:
                sp = uiActiveSkill[0];
                break;

            case 3:
                sp = uiActiveSkill[1];
                break;
        }

        // A slot outside 0 to 3 leaves sp null, so no tooltip is shown.
        if (sp == null)
            return;

        // The tooltip is parented to the clicked icon and placed half the icon's height above its
        // local origin. Rotation and scale are reset so the parent's transform does not distort
        // it.
        pos.y = sp.height / 2;

        ToolTip.gameObject.transform.parent = sp.gameObject.transform;
        ToolTip.gameObject.transform.localPosition = pos;
        ToolTip.gameObject.transform.localRotation = Quaternion.identity;
        ToolTip.gameObject.transform.localScale = Vector3.one;

        ToolTip.ShowTooltip2(titleString, descString, titleString2, descString2, 3f, 4f);
    }

    public void OnClick_PassiveSkill()
    {
        // Each click handler passes the slot number that ShowSkillTooltip maps to both a creature
        // skill index and an icon.
        ShowSkillTooltip(0);
    }

    public void OnClick_RaceSkill()
    {
        ShowSkillTooltip(1);
    }

    public void OnClick_ActiveSkill1()
    {
        ShowSkillTooltip(2);
    }

    public void OnClick_ActiveSkill2()
    {
        ShowSkillTooltip(3);
    }

    public void OnClick_EquippedWeapon()
    {
        ShowItemTooltip((int)EquipSlot.Weapon);
    }

    public void OnClick_EquippedArmor()
    {
        ShowItemTooltip((int)EquipSlot.Armor);
    }

    public void OnClick_EquippedAccessory()
    {
        ShowItemTooltip((int)EquipSlot.Access);
    }

    /// <summary>
    /// Builds an equipment tooltip whose title holds grade and name, and whose body has two lines,
    /// one per item stat.
    /// </summary>
    void ShowItemTooltip(int iSlot)
    {
        if (heroInfo == null)
        {
            return;
        }

        Vector3 pos = Vector3.zero;
        UISprite sp = null;
        EquipmentInfo equipItemInfo = null;

        switch (iSlot)
        {
            case (int)EquipSlot.Weapon:
                sp = uiEquipItemWeapon;
                if (ItemDic.ContainsKey(heroInfo.WeaponID))
                {
                    equipItemInfo = ItemDic[heroInfo.WeaponID];
                }                
                break;

            case (int)EquipSlot.Armor:
                sp = uiEquipItemArmor;
                if (ItemDic.ContainsKey(heroInfo.ArmorID))
                {
                    equipItemInfo = ItemDic[heroInfo.ArmorID];
                }
                break;

            case (int)EquipSlot.Access:
                sp = uiEquipItemAccessory;
                if (ItemDic.ContainsKey(heroInfo.AccessoryID))
                {
                    equipItemInfo = ItemDic[heroInfo.AccessoryID];
                }
                break;
        }

        // Nothing is shown when the slot is unknown or the hero's item ID is not in ItemDic.
        if (sp == null || equipItemInfo == null)
            return;
        
        ItemRes itemRes = ResouceManager.instance.GetResItem(equipItemInfo.ResID);
            
        string titleString =  string.Format(Localization.Get("TooltipEquipmentItem"), (int)equipItemInfo.Grade, itemRes.ItemName);

        sb.Length = 0;

        // Stat types are stored as strings and parsed to ints before looking up their display
        // names.
        string statusName = Game.GetStatusName(int.Parse(equipItemInfo.Stat1_Type));
        string statusvalue = equipItemInfo.GetValueText(0);
        
        int nameLength = statusName.Length;
        sb.Append(statusName);
        // Pads each stat name with spaces to 15 characters so the values line up; for example
        // "Attack" (6) gets 9 spaces, and names of 15 or more characters get none.
        for (int i = 0; i < 15 - nameLength; i++)
        {
            sb.Append(" ");
        }
        sb.Append(statusvalue);
        // Only the first stat line ends with a newline, so the description has no trailing blank
        // line.
        sb.Append("\n");

        statusName = Game.GetStatusName(int.Parse(equipItemInfo.Stat2_Type));
        statusvalue = equipItemInfo.GetValueText(1);
        sb.Append(statusName);
        nameLength = statusName.Length;
        for (int i = 0; i < 15 - nameLength; i++)
        {
            sb.Append(" ");
        }
        sb.Append(statusvalue);

        string descString = sb.ToString();
        sb.Length = 0;
        
        pos.y = sp.height / 2;

        ToolTip.gameObject.transform.parent = sp.gameObject.transform;
        ToolTip.gameObject.transform.localPosition = pos;
        ToolTip.gameObject.transform.localRotation = Quaternion.identity;
        ToolTip.gameObject.transform.localScale = Vector3.one;

        ToolTip.ShowTooltip(titleString, descString, 3f, 4f);
    }

    public void OnPress_Hero3DView()
    {
        // Press and release go straight to the shared viewer, which keeps track of the pressed
        // state.
        Hero3DViewer.instance.Pressed();
    }

    public void OnRelease_Hero3DView()
    {
        Hero3DViewer.instance.Released();
    }
}
