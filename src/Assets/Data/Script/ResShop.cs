/*
 * Describes one shop product: price and currency, purchase category, linked entries, sale and
 * availability flags, VIP points and display priority.
 */
using UnityEngine;

[System.Serializable]
public class ResShop
{
    /// <summary>
    /// Both enums take implicit values from zero in declaration order, so inserting a member shifts
    /// every later value.
    /// </summary>
    public enum ECashType
    {
        Jewel,
        Gold,
        Heart,
        Cash,
        ETime,
    };

    public enum EBuyType
    {
        Hero,
        Item,
        Gold,
        Battle,
        Exp,
        Shout,
        Nickname,
        Guildname,
        Guildheart,
        Key,
        Jewel,
        Magicpowder,
        Package,
        Hammer,
        AutoStart,
        RelicTicket,
        ChooseStone,
        MonthlyCard,
    };

    public int Index;
    public int FirstBuyLink;
    public string IxriniaID;
    public int Category;
    public string Name;
    public ECashType CashType;
    public float Price;
    public float DiscountPrice;
    public string ShopEventType;
    public int ItemIndex;
    public bool bIsSell;
    public int VIPPoint;
    public string IconName;
    public string ItemDesc;
    public EBuyType BuyType;
    public int LinkedIndex;
    public int FreeTimeIndex;
    public bool bCanBuy;
    public int AddCrystal;
    /// <summary>
    /// A byte, so priority ranges from 0 to 255.
    /// </summary>
    public byte Priority;
};
