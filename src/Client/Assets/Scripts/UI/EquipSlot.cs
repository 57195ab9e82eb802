// 영웅의 장비 칸. 번호는 EquipmentInfo.EEquipSlot 과 같다 (무기 0, 갑옷 1, 장신구 2).
public enum EquipSlot
{
	Weapon = 0,
	Armor,
	Access,
}
