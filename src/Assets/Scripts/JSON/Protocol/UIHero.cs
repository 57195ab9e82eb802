using UnityEngine;

/// <summary>
/// 영웅 장비 칸. 번호는 EquipmentInfo.EquipSlot 으로 서버와 주고받는다.
/// </summary>
public class UIHero : MonoBehaviour
{
	public enum EItemPosIndex
	{
		Weapon = 0,
		Amor,
		Accessories,
	}
}
