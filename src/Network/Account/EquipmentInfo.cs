/*
 * Represents one piece of gear whose resource ID, grade, enchant, slot and two stat type/value
 * pairs are stored only as strings from the Utility.AES encrypt helpers, with plaintext copies of
 * some of them in public ForDisplay fields. Every encrypted property passes UID + Key to those
 * helpers, and Key is a random number picked per instance in the constructor. GetValue finds the
 * slot holding a requested stat type, and CalcValue applies the enchant level to a base value.
 * GetValueText, GetValueRangeText and GetOptionGauage turn those results into text or a gauge
 * fraction, and the latter two read min and max rolls for ResID from ResouceManager.
 */
using UnityEngine;

public class EquipmentInfo
{
	#region 필드

	public enum EEquipSlot
	{
		Weapon,
		Armor,
		Acces,
	}

	/// <summary>
	/// UID is part of the argument for every encrypted property below, so it needs to be set before
	/// any of them is written and left unchanged while they are read.
	/// </summary>
	public string UID;

	private string encryptedResID;
	/// <summary>
	/// The ForDisplay fields are written by the setters but never read by the getters, which always
	/// decrypt; editing them directly does not change the real value.
	/// </summary>
	public int ResIDForDisplay;
	private string resID;
	public float GradeForDisplay;
	private string encryptedGrade;
	public float EnchantForDisplay;
	private string encryptedEnchant;
	public float Enchant_Point;
	public int EnchantScore;
	public string EquipSlotForDisplay;
	private string encryptedEquipSlot;
	public string Stat1_TypeForDisplay;
	private string encryptedStat1_Type;
	private string encryptedStat1_Value;
	public string Stat2_TypeForDisplay;
	private string encryptedStat2_Type;
	private string encryptedStat2_Value;
	public int isEquip;
	public bool bIsNew;
	/// <summary>
	/// This per-instance value is mixed into the encryption argument, and the constructor replaces
	/// this initializer with a random one.
	/// </summary>
	public string Key = "675345677";

	#endregion

	#region 생성

	public EquipmentInfo()
	{
		// UnityEngine.Random.Range with int arguments excludes the upper bound, so Key becomes a
		// decimal number from 12234838 up to 209098771.
		Key = UnityEngine.Random.Range(12234838, 209098772).ToString();
	}
	#endregion

	#region 프로퍼티


	/// <summary>
	/// Setter and getter both use UID + Key, so changing either after a value is written makes the
	/// getter decrypt with a different argument than the one used to store it.
	/// </summary>
	public int ResID
	{
		set
		{
			ResIDForDisplay = value;
			encryptedResID = Utility.AES.AESEncrypt128(value.ToString(), UID + Key);
		}
		get
		{
			return int.Parse(Utility.AES.AESDecrypt128(encryptedResID, UID + Key));
		}
	}

	public float Grade
	{
		set
		{
			GradeForDisplay = value;
			encryptedGrade = Utility.AES.AESEncrypt128(value.ToString(), UID + Key);
		}
		get
		{
			return float.Parse(Utility.AES.AESDecrypt128(encryptedGrade, UID + Key));
		}
	}


	public float Enchant
	{
		set
		{
			EnchantForDisplay = value;
			encryptedEnchant = Utility.AES.AESEncrypt128(value.ToString(), UID + Key);
		}
		get
		{
			return float.Parse(Utility.AES.AESDecrypt128(encryptedEnchant, UID + Key));
		}
	}

	public string EquipSlot
	{
		set
		{
			EquipSlotForDisplay = value;
			encryptedEquipSlot = Utility.AES.AESEncrypt128(value, UID + Key);
		}
		get
		{
			return Utility.AES.AESDecrypt128(encryptedEquipSlot, UID + Key);
		}
	}

	public string Stat1_Type
	{
		set
		{
			Stat1_TypeForDisplay = value;
			encryptedStat1_Type = Utility.AES.AESEncrypt128(value, UID + Key);
		}
		get
		{
			return Utility.AES.AESDecrypt128(encryptedStat1_Type, UID + Key);
		}
	}

	/// <summary>
	/// Stat values get no display copy, unlike stat types, so the UI has to go through these
	/// getters or the text helpers.
	/// </summary>
	public float Stat1_Value
	{
		set
		{
			encryptedStat1_Value = Utility.AES.AESEncrypt128(value.ToString(), UID + Key);
		}
		get
		{
			return float.Parse(Utility.AES.AESDecrypt128(encryptedStat1_Value, UID + Key));
		}
	}

	public string Stat2_Type
	{
		set
		{
			Stat2_TypeForDisplay = value;
			encryptedStat2_Type = Utility.AES.AESEncrypt128(value, UID + Key);
		}
		get
		{
			return Utility.AES.AESDecrypt128(encryptedStat2_Type, UID + Key);
		}
	}

	public float Stat2_Value
	{
		set
		{
			encryptedStat2_Value = Utility.AES.AESEncrypt128(value.ToString(), UID + Key);
		}
		get
		{
			return float.Parse(Utility.AES.AESDecrypt128(encryptedStat2_Value, UID + Key));
		}
	}

	#endregion

	#region Function


	/// <summary>
	/// Slot 1 is checked before slot 2, so an item carrying the same stat in both slots reports
	/// only slot 1, and 0 is returned when neither slot matches. Both type strings must parse as
	/// integers, or int.Parse throws.
	/// </summary>
	public float GetValue(Utility.Game.EItemStatus eIS)
	{
		if (int.Parse(Stat1_Type) == (int)eIS)
			return CalcValue(eIS, Stat1_Value);

		if (int.Parse(Stat2_Type) == (int)eIS)
			return CalcValue(eIS, Stat2_Value);

		return 0f;
	}




	/// <summary>
	/// StatIndex 0 selects slot 1 and any other value selects slot 2. The shared stringBuilder2 is
	/// cleared first so that text from earlier users is not carried over, and a stat type without a
	/// case returns an empty string.
	/// </summary>
	public string GetValueText(int StatIndex)
	{
		Utility.Game.stringBuilder2.Length = 0;

		Utility.Game.EItemStatus eIS;

		if (StatIndex == 0)
		{
			eIS = (Utility.Game.EItemStatus)(int.Parse(Stat1_Type));
		}
		else
		{
			eIS = (Utility.Game.EItemStatus)(int.Parse(Stat2_Type));
		}

		float fValue = GetValue(eIS);

		switch (eIS)
		{
			case Utility.Game.EItemStatus.Attack:
			case Utility.Game.EItemStatus.Defence:
			case Utility.Game.EItemStatus.HP:
			case Utility.Game.EItemStatus.HPRegen:
				Utility.Game.stringBuilder2.AppendFormat("{0}",
					Mathf.CeilToInt(fValue));
				break;
			case Utility.Game.EItemStatus.AttackSpeed:
				Utility.Game.stringBuilder2.AppendFormat("{0:0.0}",
					fValue);
				break;
			// Critical is held as a fraction; for example, 0.155 becomes 15.5 and is rounded up to
			// 16.
			case Utility.Game.EItemStatus.Critical:
				fValue *= 100f;
				Utility.Game.stringBuilder2.AppendFormat("{0}",
					Mathf.CeilToInt(fValue));
				break;
			// These stats are fractions shown in the P1 percent format, so 0.053 displays as about
			// 5.3 percent, with the symbol placed per the current culture.
			case Utility.Game.EItemStatus.CriticalRate:
			case Utility.Game.EItemStatus.Dodge:
			case Utility.Game.EItemStatus.BloodSuck:
				Utility.Game.stringBuilder2.AppendFormat("{0:P1}",
					fValue);
				break;
			// Fightback is shown as a whole number rounded up, like the flat stats above.
			case Utility.Game.EItemStatus.Fightback:
				int iFB = Mathf.CeilToInt(fValue);
				Utility.Game.stringBuilder2.AppendFormat("{0}", iFB);
				break;
		}

		return Utility.Game.stringBuilder2.ToString();
	}

	public string GetValueRangeText(int StatIndex)
	{
		Utility.Game.stringBuilder2.Length = 0;

		Utility.Game.EItemStatus eIS;
		float fMinValue = 0f, fMaxValue = 0f;
		// The bounds come from the resource entry for this item's ResID and pass through
		// CalcValue, so both ends include the current enchant bonus.
		ResItemStataus rIS = ResouceManager.instance.GetResItemStatus(ResID);
		if (StatIndex == 0)
		{
			eIS = (Utility.Game.EItemStatus)(int.Parse(Stat1_Type));
			fMinValue = CalcValue(eIS, rIS.ValueMin01);
			fMaxValue = CalcValue(eIS, rIS.ValueMax01);
		}
		else
		{
			eIS = (Utility.Game.EItemStatus)(int.Parse(Stat2_Type));
			fMinValue = CalcValue(eIS, rIS.ValueMin02);
			fMaxValue = CalcValue(eIS, rIS.ValueMax02);
		}

		switch (eIS)
		{
			case Utility.Game.EItemStatus.Attack:
			case Utility.Game.EItemStatus.Defence:
			case Utility.Game.EItemStatus.HP:
			case Utility.Game.EItemStatus.HPRegen:
				Utility.Game.stringBuilder2.AppendFormat("{0} ~ {1}",
					 Mathf.CeilToInt(fMinValue), Mathf.CeilToInt(fMaxValue));
				break;
			case Utility.Game.EItemStatus.AttackSpeed:
				Utility.Game.stringBuilder2.AppendFormat("{0:0.0} ~ {1:0.0}",
					fMinValue, fMaxValue);
				break;
			case Utility.Game.EItemStatus.Critical:
				Utility.Game.stringBuilder2.AppendFormat("{0} ~ {1}",
					Mathf.CeilToInt(fMinValue * 100f), Mathf.CeilToInt(fMaxValue * 100f));
				break;
			case Utility.Game.EItemStatus.CriticalRate:
			case Utility.Game.EItemStatus.Dodge:
			case Utility.Game.EItemStatus.BloodSuck:
				Utility.Game.stringBuilder2.AppendFormat("{0:P1} ~ {1:P1}",
					fMinValue, fMaxValue);
				break;
			case Utility.Game.EItemStatus.Fightback:
				Utility.Game.stringBuilder2.AppendFormat("{0} ~ {1}",
					Mathf.CeilToInt(fMinValue), Mathf.CeilToInt(fMaxValue));
				break;
		}

		return Utility.Game.stringBuilder2.ToString();
	}

	/// <summary>
	/// Multiplicative stats scale by 1.03 to the power of Enchant, but only when Enchant is
	/// positive; a base of 100 at Enchant 2 gives 100 × 1.0609 = 106.09. The other stats add a
	/// fixed amount per level, BloodSuck and Dodge are then divided by 100, and unlisted types
	/// return 0.
	/// </summary>
	public float CalcValue(Utility.Game.EItemStatus eIS, float fValue)
	{
		float fResult = 0f;

		switch (eIS)
		{
			case Utility.Game.EItemStatus.Attack:
				fResult = fValue * ((Enchant > 0)
					? Mathf.Pow(1.03f, Enchant)
					: 1f);
				break;
			case Utility.Game.EItemStatus.AttackSpeed:
				fResult = fValue + Enchant * 0.1f;
				break;
			// For example, a base of 5 at Enchant 3 becomes 5.3 and then 0.053, which GetValueText
			// shows as a percentage.
			case Utility.Game.EItemStatus.BloodSuck:
				fResult = fValue + Enchant * 0.1f;
				fResult *= 0.01f;
				break;
			case Utility.Game.EItemStatus.Critical:
				fResult = fValue + Enchant * 0.01f;
				break;
			case Utility.Game.EItemStatus.CriticalRate:
				// CriticalRate is not divided by 100, so its base value is already a fraction, and
				// each enchant level adds 0.001, a tenth of a percent.
				fResult = fValue + Enchant * 0.001f;
				break;
			case Utility.Game.EItemStatus.Defence:
				fResult = fValue * ((Enchant > 0)
					? Mathf.Pow(1.03f, Enchant)
					: 1f);
				break;
			case Utility.Game.EItemStatus.Dodge:
				fResult = fValue + Enchant * 0.15f;
				fResult *= 0.01f;
				break;
			case Utility.Game.EItemStatus.Fightback:
				fResult = fValue * ((Enchant > 0)
					? Mathf.Pow(1.03f, Enchant)
					: 1f);
				break;
			case Utility.Game.EItemStatus.HP:
				fResult = fValue * ((Enchant > 0)
					? Mathf.Pow(1.03f, Enchant)
					: 1f);
				break;
			case Utility.Game.EItemStatus.HPRegen:
				fResult = fValue * ((Enchant > 0)
					? Mathf.Pow(1.03f, Enchant)
					: 1f);
				break;
		}

		return fResult;
	}

	/// <summary>
	/// Returns where the raw slot value sits within its roll range. With ValueMin 10, Multi 2,
	/// Random 4 and a value of 14, the result is (14 - 10 + 2) / ((4 + 1) × 2) = 0.6, while a value
	/// at the minimum gives 0.2 and a value of 18 gives 1. No enchant bonus is applied, and a
	/// missing resource entry or a StatIndex other than 0 or 1 returns 0.
	/// </summary>
	public float GetOptionGauage(int StatIndex)
	{
		Utility.Game.EItemStatus eIS;
		float fValue = 0f;

		if (StatIndex == 0)
		{
			eIS = (Utility.Game.EItemStatus)(int.Parse(Stat1_Type));
		}
		else
		{
			eIS = (Utility.Game.EItemStatus)(int.Parse(Stat2_Type));
		}

		fValue = GetValue(eIS);
		ResItemStataus rIS = ResouceManager.instance.GetResItemStatus(ResID);
		if (rIS != null)
		{
			switch (StatIndex)
			{
				case 0:
					return (float)(Stat1_Value - rIS.ValueMin01 + rIS.Multi01) / ((rIS.Random01 + 1) * rIS.Multi01);
				case 1:
					return (float)(Stat2_Value - rIS.ValueMin02 + rIS.Multi02) / ((rIS.Random02 + 1) * rIS.Multi02);
			}
		}

		return 0f;
	}

	#endregion
}
