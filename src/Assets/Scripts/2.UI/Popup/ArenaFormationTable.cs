/*
 * Holds a fixed table of six arena formations and answers lookups on it by formation type. Each
 * formation gives grid coordinates for five party slots and a skill number. Init fills the list
 * once in enum order, so a type's integer value is its list index. The getters return 0 or
 * Vector2.zero for types at or past the list count. OnApplicationQuit calls Clear and drops the
 * singleton instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaFormationTable : Singleton<ArenaFormationTable>
{
	/// <summary>
	/// Values run from 0 in the same order Init adds formations. Max equals the count of real types
	/// and is never stored, so lookups with it fall back to the defaults.
	/// </summary>
	public enum EFormationType : int
	{
		Normal = 0,
		Defence,
		Charge,
		Health,
		Attack,
		Balance,
		Max
	}
	
	public class SFormation
	{
		/// <summary>
		/// Five slots per formation. In every entry Init sets, the first coordinate is between 0
		/// and 2 and the second between 0 and 4.
		/// </summary>
		public Vector2[] PartysMatrixIdx = new Vector2[5];
		/// <summary>
		/// The skill number is kept only in this CryptoFloat and is read or written through
		/// BuffIndex.
		/// </summary>
		private CryptoFloat encryptedBuffIndex = new CryptoFloat("FormationSkill");
		public float BuffIndex
		{
			get{ return encryptedBuffIndex.value; }
			set{ encryptedBuffIndex.value = value; }
		}
	}
	
	List<SFormation> ListFormation = new List<SFormation>();
	
	void OnApplicationQuit()
	{
		Clear();
		s_Instance = null;
	}
	
	public void Clear()
	{
	}
	
	/// <summary>
	/// Maps each type to a localization key. Max, or any value outside the enum, yields an empty
	/// string.
	/// </summary>
	public string GetFormationName( EFormationType type )
	{
		switch(type)
		{
		case EFormationType.Normal:
			return Localization.Get("Class_Normal");
		case EFormationType.Defence:
			return Localization.Get("Class_Defence");
		case EFormationType.Charge:
			return Localization.Get("Class_Charge");
		case EFormationType.Health:
			return Localization.Get("Class_Health");
		case EFormationType.Attack:
			return Localization.Get("Class_Attack");
		case EFormationType.Balance:
			return Localization.Get("Class_Balance");
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Returns the stored number truncated to int, for example 50003 for Charge at index 2. A type
	/// at or above the list count, including Max or any call made before Init, returns 0.
	/// </summary>
	public int GetFormationSkillIndex( EFormationType type )
	{
		if(type >= (EFormationType)ListFormation.Count)
			return 0;
		return (int)ListFormation[(int)type].BuffIndex;
	}
	
	/// <summary>
	/// Both the type and SlotIndex must be in range, or Vector2.zero is returned. For example, slot
	/// 4 of Attack gives (0,2), while slot 5 gives zero.
	/// </summary>
	public Vector2 GetFormationMatrixIndex( int SlotIndex, EFormationType type )
	{
		if(type >= (EFormationType)ListFormation.Count)
			return Vector2.zero;
		if(ListFormation[(int)type].PartysMatrixIdx.Length <= SlotIndex)
			return Vector2.zero;
		return ListFormation[(int)type].PartysMatrixIdx[SlotIndex];
	}
	
	/// <summary>
	/// The order of the Add calls must match EFormationType, since lookups index the list by the
	/// enum value. Calling Init again would append a second set after the first.
	/// </summary>
	public override void Init()
	{
		SFormation oFormation = new SFormation();
		oFormation.PartysMatrixIdx[0] = new Vector2(2,2);
		oFormation.PartysMatrixIdx[1] = new Vector2(1,1);
		oFormation.PartysMatrixIdx[2] = new Vector2(1,3);
		oFormation.PartysMatrixIdx[3] = new Vector2(0,1);
		oFormation.PartysMatrixIdx[4] = new Vector2(0,3);
		oFormation.BuffIndex = 50001; // Normal
		ListFormation.Add(oFormation);
		
		oFormation = new SFormation();
		oFormation.PartysMatrixIdx[0] = new Vector2(2,2);
		oFormation.PartysMatrixIdx[1] = new Vector2(1,1);
		oFormation.PartysMatrixIdx[2] = new Vector2(1,2);
		oFormation.PartysMatrixIdx[3] = new Vector2(1,3);
		oFormation.PartysMatrixIdx[4] = new Vector2(0,2);
		oFormation.BuffIndex = 50002; // Defence
		ListFormation.Add(oFormation);
		
		oFormation = new SFormation();
		oFormation.PartysMatrixIdx[0] = new Vector2(2,2);
		oFormation.PartysMatrixIdx[1] = new Vector2(1,1);
		oFormation.PartysMatrixIdx[2] = new Vector2(1,3);
		oFormation.PartysMatrixIdx[3] = new Vector2(0,0);
		oFormation.PartysMatrixIdx[4] = new Vector2(0,4);
		oFormation.BuffIndex = 50003; // Charge
		ListFormation.Add(oFormation);
		
		oFormation = new SFormation();
		oFormation.PartysMatrixIdx[0] = new Vector2(2,2);
		oFormation.PartysMatrixIdx[1] = new Vector2(1,2);
		oFormation.PartysMatrixIdx[2] = new Vector2(0,1);
		oFormation.PartysMatrixIdx[3] = new Vector2(0,2);
		oFormation.PartysMatrixIdx[4] = new Vector2(0,3);
		oFormation.BuffIndex = 50004; // Health
		ListFormation.Add(oFormation);
		
		oFormation = new SFormation();
		oFormation.PartysMatrixIdx[0] = new Vector2(2,1);
		oFormation.PartysMatrixIdx[1] = new Vector2(2,2);
		oFormation.PartysMatrixIdx[2] = new Vector2(2,3);
		oFormation.PartysMatrixIdx[3] = new Vector2(1,2);
		oFormation.PartysMatrixIdx[4] = new Vector2(0,2);
		oFormation.BuffIndex = 50005; // Attack
		ListFormation.Add(oFormation);
		
		oFormation = new SFormation();
		oFormation.PartysMatrixIdx[0] = new Vector2(2,0);
		oFormation.PartysMatrixIdx[1] = new Vector2(2,4);
		oFormation.PartysMatrixIdx[2] = new Vector2(1,1);
		oFormation.PartysMatrixIdx[3] = new Vector2(1,3);
		oFormation.PartysMatrixIdx[4] = new Vector2(0,2);
		oFormation.BuffIndex = 50006; // Balance
		ListFormation.Add(oFormation);
	}
}
