/// <summary>
/// 파티(덱) 한 개: 슬롯마다 영웅 UID (빈 슬롯은 string.Empty) 와 파티 시너지 여부.
/// 기본 파티는 4 슬롯. (Utility.DeckInfo 로 부르던 것도 이 클래스다.)
/// </summary>
public class DeckInfo
{
    public const int DefaultSlotCount = 4;

    protected string[] Slots;

    public bool[] PartySynergy;

    public DeckInfo()
        : this(DefaultSlotCount)
    {
    }

    protected DeckInfo(int iSlotCount)
    {
        Slots = new string[iSlotCount];
        PartySynergy = new bool[iSlotCount];
        Clear();
    }

    public int Length
    {
        get { return Slots.Length; }
    }

    public string GetSlot(int iSlot)
    {
        return Slots[iSlot];
    }

    public void SetSlot(int iSlot, string HeroUID)
    {
        Slots[iSlot] = (HeroUID == null) ? string.Empty : HeroUID;
    }

    public void Clear()
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            Slots[i] = string.Empty;
            PartySynergy[i] = false;
        }
    }

    // 영웅이 들어 있는 슬롯 수.
    public int ValidCount()
    {
        int iCount = 0;
        for (int i = 0; i < Slots.Length; i++)
        {
            if (!string.IsNullOrEmpty(Slots[i]))
                iCount++;
        }
        return iCount;
    }

    // 영웅이 한 명이라도 있으면 출전할 수 있는 파티.
    public bool IsValid()
    {
        return ValidCount() > 0;
    }
}
